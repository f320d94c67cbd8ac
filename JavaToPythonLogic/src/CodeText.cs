using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Scans code text while skipping string and char literals. Searches never look inside a
/// literal (the opening quote itself can still be found), the literal state is always computed
/// from index 0, and an index out of range gives -1, false or '\0' rather than an exception.
/// The helpers are not comment-aware: text after "//" is searched like any other text.
/// A whole-word match only checks the ends of the searched text that are identifier
/// characters, so '.' counts as a word boundary.
/// </summary>
internal static class CodeText
{
    /// <summary>The indentation of the line being converted; set once per line.</summary>
    public static string CurrentIndent { get; set; } = "";

    /// <summary>True for a letter, a digit, '_' or '$'.</summary>
    internal static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '$';

    /// <summary>
    /// Marks every char that lies inside a string or char literal. The opening quote is not
    /// marked, so a search for the quote itself still finds it; the content and the closing
    /// quote are marked. A single quote only opens a literal when it is closed on the same text,
    /// so an apostrophe in a comment does not hide the rest of the line.
    /// </summary>
    internal static bool[] LiteralMask(string text)
    {
        bool[] mask = new bool[text.Length];
        int i = 0;
        while (i < text.Length)
        {
            char c = text[i];
            if (c == '"' || c == '\'')
            {
                int end = FindLiteralEnd(text, i);
                if (end == -1 && c == '\'')
                {
                    i++;
                    continue;
                }
                int last = end == -1 ? text.Length - 1 : end;
                for (int k = i + 1; k <= last; k++)
                    mask[k] = true;
                i = last + 1;
                continue;
            }
            i++;
        }
        return mask;
    }

    private static int FindLiteralEnd(string text, int open)
    {
        char quote = text[open];
        for (int i = open + 1; i < text.Length; i++)
        {
            if (text[i] == '\\')
            {
                i++;
                continue;
            }
            if (text[i] == quote)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// True when find occurs at pos and, if wholeWord is set, its identifier ends are not glued
    /// to other identifier characters.
    /// </summary>
    private static bool IsMatchAt(string text, int pos, string find, bool wholeWord)
    {
        if (pos < 0 || pos + find.Length > text.Length)
            return false;
        if (string.CompareOrdinal(text, pos, find, 0, find.Length) != 0)
            return false;
        if (!wholeWord)
            return true;
        return IsWordBoundedAt(text, pos, find);
    }

    private static bool IsWordBoundedAt(string text, int pos, string find)
    {
        if (IsWordChar(find[0]) && pos > 0 && IsWordChar(text[pos - 1]))
            return false;
        int after = pos + find.Length;
        if (IsWordChar(find[^1]) && after < text.Length && IsWordChar(text[after]))
            return false;
        return true;
    }

    /// <summary>Returns the leading whitespace of the line ("" if none).</summary>
    public static string GetIndent(string line)
    {
        if (line is null)
            return "";
        int i = 0;
        while (i < line.Length && char.IsWhiteSpace(line[i]))
            i++;
        return line.Substring(0, i);
    }

    /// <summary>Splits the source into its lines on "\r\n", "\n" or "\r", keeping empty lines.</summary>
    public static List<string> SplitLines(string text)
    {
        List<string> lines = new List<string>();
        if (text is null)
            return lines;
        int start = 0;
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == '\r' || text[i] == '\n')
            {
                lines.Add(text.Substring(start, i - start));
                if (text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    i++;
                start = i + 1;
            }
        }
        lines.Add(text.Substring(start));
        return lines;
    }

    /// <summary>
    /// True when the text at start begins with find (after whitespace when skipWhitespace is
    /// set). When find ends in an identifier character, the next char must not continue the
    /// word, so "class" does not match "className".
    /// </summary>
    public static bool MatchesAt(string text, int start, string find, bool skipWhitespace, bool wholeWord)
    {
        if (text is null || string.IsNullOrEmpty(find) || start < 0)
            return false;
        if (skipWhitespace)
        {
            while (start < text.Length && char.IsWhiteSpace(text[start]))
                start++;
        }
        if (!IsMatchAt(text, start, find, false))
            return false;
        int after = start + find.Length;
        return !(wholeWord && IsWordChar(find[^1]) && after < text.Length && IsWordChar(text[after]));
    }

    /// <summary>True when the char at start (after whitespace when skipWhitespace is set) is find.</summary>
    public static bool MatchesAt(string text, int start, char find, bool skipWhitespace)
    {
        if (text is null || start < 0)
            return false;
        if (skipWhitespace)
        {
            while (start < text.Length && char.IsWhiteSpace(text[start]))
                start++;
        }
        return start < text.Length && text[start] == find;
    }

    /// <summary>
    /// Backward mirror of MatchesAt: true when the text ending at end (inclusive) ends with find,
    /// after whitespace before end is skipped when skipWhitespace is set.
    /// </summary>
    public static bool EndsWithAt(string text, int end, string find, bool skipWhitespace, bool wholeWord)
    {
        if (text is null || string.IsNullOrEmpty(find) || end < 0 || end >= text.Length)
            return false;
        if (skipWhitespace)
        {
            while (end >= 0 && char.IsWhiteSpace(text[end]))
                end--;
        }
        int pos = end - find.Length + 1;
        if (!IsMatchAt(text, pos, find, false))
            return false;
        return !(wholeWord && IsWordChar(find[0]) && pos > 0 && IsWordChar(text[pos - 1]));
    }

    /// <summary>True when the char at end (or the last non-blank char before it) is find.</summary>
    public static bool EndsWithAt(string text, int end, char find, bool skipWhitespace)
    {
        if (text is null || end < 0 || end >= text.Length)
            return false;
        if (skipWhitespace)
        {
            while (end >= 0 && char.IsWhiteSpace(text[end]))
                end--;
        }
        return end >= 0 && text[end] == find;
    }

    /// <summary>
    /// Returns the header statement of the method or constructor at lines[index]: the line
    /// without its trailing comment, joined with its continuation lines when the parameter list
    /// is spread over several lines.
    /// </summary>
    public static string GetMethodHeader(List<string> lines, int index)
    {
        if (lines is null || index < 0 || index >= lines.Count)
            return "";
        StringBuilder header = new StringBuilder();
        for (int i = index; i < lines.Count; i++)
        {
            string part = lines[i];
            int comment = CommentHelper.IndexOfComment(part);
            if (comment > -1)
                part = part.Substring(0, comment);
            part = part.TrimEnd();
            if (i > index)
            {
                if (part == "ignore")
                    break;
                part = part.Trim();
                if (part.Length > 0)
                    header.Append(' ');
            }
            header.Append(part);
            string sofar = header.ToString();
            if (ParenthesesBalanced(sofar) || sofar.Contains('{') || sofar.Contains(';') || i - index > 50)
                break;
        }
        return header.ToString();
    }

    private static bool ParenthesesBalanced(string text)
    {
        bool[] mask = LiteralMask(text);
        int depth = 0;
        for (int i = 0; i < text.Length; i++)
        {
            if (mask[i])
                continue;
            if (text[i] == '(')
                depth++;
            else if (text[i] == ')')
                depth--;
        }
        return depth <= 0;
    }

    /// <summary>
    /// Replaces every occurrence of find outside literals, left to right, resuming after each
    /// inserted replacement. wholeWord applies the whole-word rule.
    /// </summary>
    public static string ReplaceCode(string text, string find, string replacement, bool wholeWord, bool caseSensitive)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(find))
            return text;
        replacement ??= "";
        int pos = 0;
        while (pos <= text.Length - find.Length)
        {
            int index = Find(text, find, pos, wholeWord);
            if (index == -1)
                break;
            text = text.Substring(0, index) + replacement + text.Substring(index + find.Length);
            pos = index + replacement.Length;
        }
        return text;
    }

    /// <summary>Like ReplaceCode, but only the first qualifying occurrence is replaced.</summary>
    public static string ReplaceFirstCode(string text, string find, string replacement, bool wholeWord, bool caseSensitive)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(find))
            return text;
        int index = Find(text, find, 0, wholeWord);
        if (index == -1)
            return text;
        return text.Substring(0, index) + (replacement ?? "") + text.Substring(index + find.Length);
    }

    private static int Find(string text, string find, int start, bool wholeWord)
    {
        if (text is null || string.IsNullOrEmpty(find))
            return -1;
        if (start < 0)
            start = 0;
        if (start >= text.Length)
            return -1;
        int index = text.IndexOf(find, start, StringComparison.Ordinal);
        if (index == -1)
            return -1;
        bool[] mask = LiteralMask(text);
        while (index > -1)
        {
            if (!mask[index] && (!wholeWord || IsWordBoundedAt(text, index, find)))
                return index;
            index = index + 1 <= text.Length - find.Length ? text.IndexOf(find, index + 1, StringComparison.Ordinal) : -1;
        }
        return -1;
    }

    /// <summary>
    /// Splits the text at the delimiter where it is not inside (), [], {}, a generic &lt;&gt; or a
    /// literal. The pieces are not trimmed; empty text gives one empty piece. A '&lt;' only nests
    /// when it opens type arguments, and the '&gt;' of "-&gt;" closes nothing. The last argument
    /// is false at every call site and changes nothing.
    /// </summary>
    public static List<string> SplitOutsideBrackets(string text, char delimiter, bool unused)
    {
        List<string> parts = new List<string>();
        if (string.IsNullOrEmpty(text))
        {
            parts.Add("");
            return parts;
        }
        bool[] mask = LiteralMask(text);
        int depth = 0;
        int start = 0;
        for (int i = 0; i < text.Length; i++)
        {
            if (mask[i])
                continue;
            char c = text[i];
            if (c == '"' || c == '\'')
                continue;
            if (depth == 0 && c == delimiter && !IsPartOfLongerOperator(text, i))
            {
                parts.Add(text.Substring(start, i - start));
                start = i + 1;
                continue;
            }
            switch (c)
            {
                case '(':
                case '[':
                case '{':
                    depth++;
                    break;
                case ')':
                case ']':
                case '}':
                    if (depth > 0)
                        depth--;
                    break;
                case '<':
                    int close = Brackets.FindGenericClose(text, i, mask);
                    if (close > -1)
                        i = close;
                    break;
            }
        }
        parts.Add(text.Substring(start));
        return parts;
    }

    /// <summary>
    /// True when the operator char at i belongs to "++", "--", "+=", "->" and the like, which are
    /// not the binary operator the split is looking for.
    /// </summary>
    private static bool IsPartOfLongerOperator(string text, int i)
    {
        char c = text[i];
        if (c != '+' && c != '-' && c != '*' && c != '/' && c != '|' && c != '&')
            return false;
        char next = i + 1 < text.Length ? text[i + 1] : '\0';
        char prev = i > 0 ? text[i - 1] : '\0';
        if (next == '=' || next == c || prev == c)
            return true;
        if (c == '-' && next == '>')
            return true;
        return false;
    }

    /// <summary>First index at or after start where find occurs outside literals, or -1.</summary>
    public static int IndexOfOutsideLiterals(string text, char find, int start)
    {
        return IndexOfOutsideLiterals(text, find.ToString(), start, true);
    }

    /// <summary>First index at or after start where find occurs outside literals (no whole-word check), or -1.</summary>
    public static int IndexOfOutsideLiterals(string text, string find, int start, bool caseSensitive)
    {
        return Find(text, find, start, false);
    }

    /// <summary>First index at or after start where find occurs outside literals as a whole word, or -1.</summary>
    public static int IndexOfWord(string text, string find, int start, bool caseSensitive)
    {
        return Find(text, find, start, true);
    }

    /// <summary>
    /// Collapses every run of two or more spaces outside literals into one, keeping the leading
    /// indentation.
    /// </summary>
    public static void CollapseSpaces(ref string line)
    {
        if (string.IsNullOrEmpty(line))
            return;
        string indent = GetIndent(line);
        string body = line.Substring(indent.Length);
        bool[] mask = LiteralMask(body);
        StringBuilder result = new StringBuilder(body.Length);
        for (int i = 0; i < body.Length; i++)
        {
            if (body[i] == ' ' && !mask[i] && i > 0 && body[i - 1] == ' ' && !mask[i - 1])
                continue;
            result.Append(body[i]);
        }
        line = indent + result.ToString();
    }

    /// <summary>
    /// Last index of find that lies entirely within [0..start] and outside literals (.NET
    /// LastIndexOf semantics); start -1 searches from the end. Returns -1 if none.
    /// </summary>
    public static int LastIndexOfOutsideLiterals(string text, string find, int start, bool caseSensitive)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(find))
            return -1;
        if (start < 0 || start >= text.Length)
            start = text.Length - 1;
        bool[] mask = LiteralMask(text);
        for (int pos = start - find.Length + 1; pos >= 0; pos--)
        {
            if (!mask[pos] && IsMatchAt(text, pos, find, false))
                return pos;
        }
        return -1;
    }

    /// <summary>Char form of the backward search.</summary>
    public static int LastIndexOfOutsideLiterals(string text, char find, int start)
    {
        return LastIndexOfOutsideLiterals(text, find.ToString(), start, true);
    }

    /// <summary>First non-whitespace char at or after start, or '\0'.</summary>
    public static char NextNonSpaceChar(string text, int start)
    {
        if (text is null)
            return '\0';
        if (start < 0)
            start = 0;
        for (int i = start; i < text.Length; i++)
        {
            if (!char.IsWhiteSpace(text[i]))
                return text[i];
        }
        return '\0';
    }

    /// <summary>First non-whitespace char at or before index, scanning backwards, or '\0'.</summary>
    public static char PreviousNonSpaceChar(string text, int index)
    {
        if (text is null || index < 0)
            return '\0';
        if (index >= text.Length)
            index = text.Length - 1;
        for (int i = index; i >= 0; i--)
        {
            if (!char.IsWhiteSpace(text[i]))
                return text[i];
        }
        return '\0';
    }

    /// <summary>Returns the indentation with count chars removed, or "" when it is not longer.</summary>
    public static string ReduceIndent(string indent, int count)
    {
        if (indent is null || indent.Length <= count)
            return "";
        return indent.Substring(count);
    }

    /// <summary>Index of the quote that closes the literal opened at openQuote, or -1.</summary>
    public static int FindStringLiteralEnd(string text, int openQuote)
    {
        if (text is null || openQuote < 0 || openQuote >= text.Length)
            return -1;
        return FindLiteralEnd(text, openQuote);
    }

    /// <summary>The quote that closes the literal opened at start, or the last char when it is unclosed.</summary>
    public static int FindStringLiteralEndOrLast(string text, int start)
    {
        int end = FindStringLiteralEnd(text, start);
        return end == -1 ? text.Length - 1 : end;
    }

    /// <summary>The line without its trailing whitespace.</summary>
    public static string TrimTrailing(string line)
    {
        return line?.TrimEnd() ?? "";
    }

    /// <summary>The text repeated count times ("" for 0).</summary>
    public static string Repeat(int count, string text)
    {
        if (count <= 0 || string.IsNullOrEmpty(text))
            return "";
        StringBuilder result = new StringBuilder(text.Length * count);
        for (int i = 0; i < count; i++)
            result.Append(text);
        return result.ToString();
    }

    /// <summary>Number of times the char occurs in the text.</summary>
    public static int CountOccurrences(string text, char find)
    {
        if (text is null)
            return 0;
        int count = 0;
        foreach (char c in text)
        {
            if (c == find)
                count++;
        }
        return count;
    }

    /// <summary>
    /// Index of the occurrence of find (outside literals, whole word when asked) that lies
    /// nearest to position, or -1. Used to find a usage again after the text around it changed.
    /// </summary>
    public static int FindNearest(string text, string find, int position, bool wholeWord)
    {
        int best = -1;
        int index = -1;
        while ((index = Find(text, find, index + 1, wholeWord)) > -1)
        {
            if (best == -1 || Math.Abs(index - position) < Math.Abs(best - position))
                best = index;
            if (index > position)
                break;
        }
        return best;
    }
}
