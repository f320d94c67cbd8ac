using System;
using System.Text;

/// <summary>
/// Plain ordinal string operations. They ignore literals and never throw on a bad index: an
/// index out of range is clamped, or the search returns -1.
/// </summary>
internal static class StringHelper
{
    /// <summary>The text with every whitespace char removed.</summary>
    public static string RemoveWhitespace(string text)
    {
        if (string.IsNullOrEmpty(text))
            return "";
        StringBuilder result = new StringBuilder(text.Length);
        foreach (char c in text)
        {
            if (!char.IsWhiteSpace(c))
                result.Append(c);
        }
        return result.ToString();
    }

    /// <summary>Returns text[..index] + replacement + text[(index + length)..], with index and length clamped.</summary>
    public static string ReplaceAt(string text, int index, int length, string replacement)
    {
        text ??= "";
        index = Math.Clamp(index, 0, text.Length);
        length = Math.Clamp(length, 0, text.Length - index);
        return text.Substring(0, index) + (replacement ?? "") + text.Substring(index + length);
    }

    /// <summary>A copy of the text with the char at index replaced (unchanged when out of range).</summary>
    public static string ReplaceCharAt(string text, int index, char replacement)
    {
        if (text is null || index < 0 || index >= text.Length)
            return text ?? "";
        char[] chars = text.ToCharArray();
        chars[index] = replacement;
        return new string(chars);
    }

    /// <summary>Ordinal prefix test, without trimming.</summary>
    public static bool StartsWithOrdinal(string text, string prefix)
    {
        return text is not null && prefix is not null && text.StartsWith(prefix, StringComparison.Ordinal);
    }

    /// <summary>Ordinal suffix test.</summary>
    public static bool EndsWithOrdinal(string text, string suffix)
    {
        return text is not null && suffix is not null && text.EndsWith(suffix, StringComparison.Ordinal);
    }

    /// <summary>Ordinal index of find at or after start, or -1.</summary>
    public static int IndexOf(string text, string find, int start = 0)
    {
        if (text is null || string.IsNullOrEmpty(find))
            return -1;
        if (start < 0)
            start = 0;
        if (start > text.Length)
            return -1;
        return text.IndexOf(find, start, StringComparison.Ordinal);
    }

    /// <summary>
    /// Ordinal last index of find lying within [0..start] (start clamped to the last char); the
    /// two-argument form searches the whole text. Returns -1 if none.
    /// </summary>
    public static int LastIndexOfOrdinal(string text, string find, int start = int.MaxValue)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(find) || start < 0)
            return -1;
        if (start >= text.Length)
            start = text.Length - 1;
        return text.LastIndexOf(find, start, StringComparison.Ordinal);
    }
}
