/// <summary>
/// Bracket matching. Brackets inside string and char literals are skipped, and an index that
/// is out of range or not on a bracket gives -1 (or "") rather than an exception.
/// </summary>
internal static class Brackets
{
    private static char CloseOf(char open) => open switch
    {
        '(' => ')',
        '[' => ']',
        '{' => '}',
        '<' => '>',
        _ => '\0'
    };

    private static char OpenOf(char close) => close switch
    {
        ')' => '(',
        ']' => '[',
        '}' => '{',
        '>' => '<',
        _ => '\0'
    };

    private static char OpenOf(BracketType type) => type switch
    {
        BracketType.Round => '(',
        BracketType.Square => '[',
        BracketType.Curly => '{',
        _ => '<'
    };

    /// <summary>True when the '>' at i is the arrow of "->", which never closes a bracket.</summary>
    private static bool IsArrow(string text, int i) => text[i] == '>' && i > 0 && text[i - 1] == '-';

    /// <summary>
    /// Index of the bracket that matches the opening bracket at index; its kind ( [ { &lt; is taken
    /// from the char. Returns -1 if there is none.
    /// </summary>
    public static int FindClosingBracket(string text, int index)
    {
        if (text is null || index < 0 || index >= text.Length)
            return -1;
        char open = text[index];
        char close = CloseOf(open);
        if (close == '\0')
            return -1;
        bool[] mask = CodeText.LiteralMask(text);
        if (mask[index])
            return -1;
        int depth = 0;
        for (int i = index; i < text.Length; i++)
        {
            if (mask[i])
                continue;
            char c = text[i];
            if (c == open)
                depth++;
            else if (c == close && !(close == '>' && IsArrow(text, i)))
            {
                depth--;
                if (depth == 0)
                    return i;
            }
        }
        return -1;
    }

    /// <summary>Index of the opening bracket that matches the closing bracket at index, or -1.</summary>
    public static int FindOpeningBracket(string text, int index)
    {
        if (text is null || index < 0 || index >= text.Length)
            return -1;
        char close = text[index];
        char open = OpenOf(close);
        if (open == '\0')
            return -1;
        bool[] mask = CodeText.LiteralMask(text);
        if (mask[index])
            return -1;
        int depth = 0;
        for (int i = index; i >= 0; i--)
        {
            if (mask[i])
                continue;
            char c = text[i];
            if (c == close && !(close == '>' && IsArrow(text, i)))
                depth++;
            else if (c == open)
            {
                depth--;
                if (depth == 0)
                    return i;
            }
        }
        return -1;
    }

    /// <summary>Index of the '&lt;' that matches the '&gt;' at index, or -1 (so a '&gt;' with no match is a shift operator).</summary>
    public static int FindOpeningAngle(string text, int index)
    {
        if (text is null || index < 0 || index >= text.Length || text[index] != '>')
            return -1;
        return FindOpeningBracket(text, index);
    }

    /// <summary>Index of the '&gt;' that matches the '&lt;' at index, or -1.</summary>
    public static int FindClosingAngle(string text, int index)
    {
        if (text is null || index < 0 || index >= text.Length || text[index] != '<')
            return -1;
        return FindClosingBracket(text, index);
    }

    /// <summary>
    /// The '&gt;' that closes the '&lt;' at index when the text between them can be type arguments
    /// (names, '.', ',', '?', '&amp;', [], nested &lt;&gt; and spaces); -1 otherwise, so a comparison
    /// such as "a &lt; b" is not taken as a bracket.
    /// </summary>
    internal static int FindGenericClose(string text, int index, bool[] mask = null)
    {
        if (text is null || index < 0 || index >= text.Length || text[index] != '<')
            return -1;
        mask ??= CodeText.LiteralMask(text);
        int depth = 0;
        for (int i = index; i < text.Length; i++)
        {
            if (mask[i])
                return -1;
            char c = text[i];
            if (c == '<')
                depth++;
            else if (c == '>')
            {
                depth--;
                if (depth == 0)
                    return i;
            }
            else if (c == '&' && i + 1 < text.Length && text[i + 1] == '&')
                return -1;
            else if (!(CodeText.IsWordChar(c) || c == '.' || c == ',' || c == '?' || c == '&' || c == '[' || c == ']' || char.IsWhiteSpace(c)))
                return -1;
        }
        return -1;
    }

    /// <summary>The text between open and close (exclusive), untrimmed; "" when the range is invalid.</summary>
    public static string GetContents(string text, int open, int close)
    {
        if (text is null || open < 0 || close <= open || close >= text.Length)
            return "";
        return text.Substring(open + 1, close - open - 1);
    }

    /// <summary>The text inside the bracket at index and its match; "" when there is no match.</summary>
    public static string GetContents(string text, int open)
    {
        int close = FindClosingBracket(text, open);
        return close == -1 ? "" : GetContents(text, open, close);
    }

    /// <summary>The trimmed text inside the bracket at index and its match; "" when there is no match.</summary>
    public static string GetInnerText(string text, int open)
    {
        return GetContents(text, open).Trim();
    }

    /// <summary>The trimmed text between open and close.</summary>
    public static string GetInnerText(string text, int open, int close)
    {
        return GetContents(text, open, close).Trim();
    }

    /// <summary>True when index lies inside an unclosed pair of the given kind.</summary>
    public static bool IsInsideBrackets(string text, int index, BracketType type)
    {
        return FindOpen(text, index, type) > -1;
    }

    /// <summary>The innermost unmatched opening bracket of the given kind before index, or -1.</summary>
    public static int FindOpen(string text, int index, BracketType type)
    {
        if (text is null || index <= 0)
            return -1;
        if (index > text.Length)
            index = text.Length;
        char open = OpenOf(type);
        char close = CloseOf(open);
        bool[] mask = CodeText.LiteralMask(text);
        int depth = 0;
        for (int i = index - 1; i >= 0; i--)
        {
            if (mask[i])
                continue;
            char c = text[i];
            if (c == close && !(close == '>' && IsArrow(text, i)))
                depth++;
            else if (c == open)
            {
                if (depth == 0)
                    return i;
                depth--;
            }
        }
        return -1;
    }

    /// <summary>
    /// The last ']' of the run of consecutive [..] groups that starts at the '[' at index
    /// ("[][]" gives the last ']'), or -1 when the first group is unmatched.
    /// </summary>
    public static int FindEndOfBracketGroups(string text, int index)
    {
        return FindEndOfIndexers(text, index, int.MaxValue, out _);
    }

    /// <summary>
    /// Consumes up to max consecutive [..] groups from the '[' at open and returns the last ']'
    /// (-1 if the first is unmatched); count is the number of groups consumed.
    /// </summary>
    public static int FindEndOfIndexers(string text, int open, int max, out int count)
    {
        count = 0;
        if (text is null || open < 0 || open >= text.Length || text[open] != '[' || max <= 0)
            return -1;
        int end = -1;
        int next = open;
        while (count < max && next < text.Length && text[next] == '[')
        {
            int close = FindClosingBracket(text, next);
            if (close == -1)
                break;
            end = close;
            count++;
            next = close + 1;
            while (next < text.Length && char.IsWhiteSpace(text[next]))
                next++;
        }
        return end;
    }

    /// <summary>
    /// The first '[' of the run of [..] groups that ends at the ']' at index ("int[][]" gives the
    /// first '['), or -1.
    /// </summary>
    public static int FindStartOfBracketGroups(string text, int index)
    {
        if (text is null || index < 0 || index >= text.Length || text[index] != ']')
            return -1;
        int start = -1;
        int current = index;
        while (current >= 0 && text[current] == ']')
        {
            int open = FindOpeningBracket(text, current);
            if (open == -1)
                break;
            start = open;
            current = open - 1;
            while (current >= 0 && char.IsWhiteSpace(text[current]))
                current--;
        }
        return start;
    }

    /// <summary>Number of top-level groups of the given kind ("[i][j]" gives 2).</summary>
    public static int CountBracketGroups(string text, BracketType type)
    {
        if (string.IsNullOrEmpty(text))
            return 0;
        char open = OpenOf(type);
        int count = 0;
        int i = 0;
        bool[] mask = CodeText.LiteralMask(text);
        while (i < text.Length)
        {
            if (!mask[i] && text[i] == open)
            {
                int close = FindClosingBracket(text, i);
                if (close == -1)
                    break;
                count++;
                i = close + 1;
                continue;
            }
            i++;
        }
        return count;
    }
}
