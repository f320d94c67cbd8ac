using System.Collections.Generic;

/// <summary>Helpers for generic type arguments.</summary>
internal static class GenericHelper
{
    /// <summary>
    /// Turns "&lt;String, Map&lt;K,V&gt;&gt;" into ["String", "Map&lt;K,V&gt;"]: the text inside the outer
    /// angle brackets split at top-level commas and trimmed. Text without the brackets is split
    /// as it is.
    /// </summary>
    public static IReadOnlyList<string> SplitTypeArguments(string typeArguments)
    {
        string inner = (typeArguments ?? "").Trim();
        if (inner.StartsWith('<'))
        {
            int close = Brackets.FindClosingAngle(inner, 0);
            inner = close > -1 ? inner.Substring(1, close - 1) : inner.Substring(1);
        }
        List<string> result = new List<string>();
        if (inner.Trim().Length == 0)
            return result;
        foreach (string part in CodeText.SplitOutsideBrackets(inner, ',', false))
            result.Add(part.Trim());
        return result;
    }
}
