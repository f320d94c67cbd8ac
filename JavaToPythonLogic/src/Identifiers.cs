/// <summary>Reads Java identifiers and dotted names from code text.</summary>
internal static class Identifiers
{
    /// <summary>True for a letter, a digit, '_' or '$'.</summary>
    public static bool IsIdentifierCharacter(char c) => CodeText.IsWordChar(c);

    /// <summary>True when the whole text is one Java identifier.</summary>
    public static bool IsIdentifier(string text)
    {
        if (string.IsNullOrEmpty(text) || char.IsDigit(text[0]))
            return false;
        foreach (char c in text)
        {
            if (!IsIdentifierCharacter(c))
                return false;
        }
        return true;
    }

    private static int SkipWhitespace(string text, int start)
    {
        if (start < 0)
            start = 0;
        while (start < text.Length && char.IsWhiteSpace(text[start]))
            start++;
        return start;
    }

    /// <summary>The simple identifier at start (leading whitespace skipped), or "".</summary>
    public static string GetIdentifier(string text, int start)
    {
        if (text is null)
            return "";
        int i = SkipWhitespace(text, start);
        int begin = i;
        while (i < text.Length && IsIdentifierCharacter(text[i]))
            i++;
        return text.Substring(begin, i - begin);
    }

    /// <summary>
    /// The dotted identifier at start (leading whitespace skipped). It stops before '&lt;', '[',
    /// '(', spaces and a trailing '.', and is "" when there is none.
    /// </summary>
    public static string GetQualifiedIdentifier(string text, int start)
    {
        if (text is null)
            return "";
        int i = SkipWhitespace(text, start);
        int begin = i;
        int end = i;
        while (i < text.Length)
        {
            if (IsIdentifierCharacter(text[i]))
            {
                i++;
                end = i;
            }
            else if (text[i] == '.' && i > begin && i + 1 < text.Length && IsIdentifierCharacter(text[i + 1]))
                i++;
            else
                break;
        }
        return text.Substring(begin, end - begin);
    }

    private static int SkipWhitespaceBackwards(string text, int index)
    {
        if (index < 0 || index >= text.Length)
            index = text.Length - 1;
        while (index >= 0 && char.IsWhiteSpace(text[index]))
            index--;
        return index;
    }

    /// <summary>
    /// The simple identifier that ends at index (-1 = end of text), trailing whitespace skipped:
    /// "Exception e" gives "e".
    /// </summary>
    public static string GetLastWord(string text, int index)
    {
        if (string.IsNullOrEmpty(text))
            return "";
        int end = SkipWhitespaceBackwards(text, index);
        int i = end;
        while (i >= 0 && IsIdentifierCharacter(text[i]))
            i--;
        return text.Substring(i + 1, end - i);
    }

    /// <summary>The dotted identifier that ends at index (-1 = end of text), trailing whitespace skipped.</summary>
    public static string GetIdentifierBefore(string text, int index)
    {
        if (string.IsNullOrEmpty(text))
            return "";
        int end = SkipWhitespaceBackwards(text, index);
        int i = end;
        while (i >= 0)
        {
            if (IsIdentifierCharacter(text[i]))
                i--;
            else if (text[i] == '.' && i < end && i > 0 && IsIdentifierCharacter(text[i - 1]))
                i--;
            else
                break;
        }
        return text.Substring(i + 1, end - i);
    }
}
