using System.Collections.Generic;

/// <summary>
/// The java.lang.Object methods called on a variable of a wrapper type or of a library reference
/// type (not a user class, whose own methods stay): equals, toString, hashCode, getClass and
/// compareTo become Python operators and built-ins.
/// </summary>
internal static class ObjectMethodConverter
{
    private static readonly IReadOnlyList<MethodConversion> Conversions = new List<MethodConversion>
    {
        new MethodConversion("equals", 1, "{0} == {1}"),
        new MethodConversion("toString", 0, "str({0})"),
        new MethodConversion("hashCode", 0, "hash({0})"),
        new MethodConversion("getClass", 0, "type({0})"),
        new MethodConversion("compareTo", 1, "(({0} > {1}) - ({0} < {1}))")
    };

    private static readonly IReadOnlyList<MethodConversion> NegatedEquals = new List<MethodConversion>
    {
        new MethodConversion("equals", 1, "{0} != {1}")
    };

    /// <summary>
    /// Rewrites the Object method call that follows the usage at end; start and end stay on the
    /// variable's text. A "!" right before a negated equals is taken into the "!=".
    /// </summary>
    public static void Convert(ref string code, string variableText, ref int start, ref int end)
    {
        int notIndex = start - 1;
        while (notIndex >= 0 && char.IsWhiteSpace(code[notIndex]))
        {
            notIndex--;
        }

        if (notIndex >= 0 && code[notIndex] == '!' && MethodCallConverter.FindCall(code, end, out string methodName, out _, out int closeParenthesis)
            && methodName == "equals" && IsEndOfOperand(code, closeParenthesis + 1))
        {
            int variableStart = start;
            if (MethodCallConverter.TryConvert(ref code, NegatedEquals, variableText, ref start, ref end, out _))
            {
                code = code.Remove(notIndex, variableStart - notIndex);
                start = start - (variableStart - notIndex);
                end = end - (variableStart - notIndex);
            }
            return;
        }

        MethodCallConverter.TryConvert(ref code, Conversions, variableText, ref start, ref end, out _);
    }

    /// <summary>
    /// True when nothing that binds tighter than "!" follows (such as a further member access).
    /// </summary>
    private static bool IsEndOfOperand(string code, int index)
    {
        while (index < code.Length && char.IsWhiteSpace(code[index]))
        {
            index++;
        }
        return index >= code.Length || code[index] != '.';
    }
}
