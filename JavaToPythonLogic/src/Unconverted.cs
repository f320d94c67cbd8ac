using System;
using System.Collections.Generic;
using JavaToPythonLogicCS;

/// <summary>
/// Helpers for constructs that span several lines: comment out a line or a whole block, tell
/// whether a block follows, find the line that closes a block, search forward, and put braces
/// around the unbraced body of a control statement. Lines are expected in the pre-processed
/// layout: block braces on lines of their own, consumed lines replaced by "ignore".
/// </summary>
internal static class Unconverted
{
    /// <summary>
    /// Drops the locals declared at block depth <paramref name="depth"/> or deeper; called after a
    /// block closes with the remaining depth + 1.
    /// </summary>
    public static void TrimLocals(int depth, List<MemberDataCS> locals)
    {
        locals?.RemoveAll(local => local.DeclarationLevel >= depth);
    }

    /// <summary>
    /// Comments out the line and every following line of its block or statement (a construct that
    /// cannot be converted); the caller records the message.
    /// </summary>
    public static void CommentOutBlock(ref string line, List<string> lines, int lineIndex)
    {
        if (!IsComment(line))
            line = CommentHelper.CommentOut(line);

        CommentOutFollowingLines(lines, lineIndex);
    }

    /// <summary>
    /// Comments out the lines after lineIndex up to the end of the statement or block that starts
    /// at lineIndex (its last closing brace, or the ";" that ends it); the caller handles the
    /// line at lineIndex itself.
    /// </summary>
    public static void CommentOutFollowingLines(List<string> lines, int lineIndex)
    {
        int end = FindStatementEnd(lines, lineIndex);
        string headerIndent = lineIndex >= 0 && lineIndex < lines.Count ? CodeText.GetIndent(lines[lineIndex]) : "";
        for (int i = lineIndex + 1; i <= end && i < lines.Count; i++)
        {
            string text = lines[i];
            if (text == "ignore" || string.IsNullOrWhiteSpace(text) || IsComment(text))
                continue;

            // The marker goes at the header's indentation and the line keeps its own indentation
            // behind it, so the commented block still shows its structure.
            if (text.StartsWith(headerIndent, StringComparison.Ordinal))
                lines[i] = headerIndent + CommentHelper.Marker + text.Substring(headerIndent.Length);
            else
                lines[i] = CommentHelper.CommentOut(text);
        }
    }

    /// <summary>True if a block follows the line: it ends with "{", or the next code line starts with "{".</summary>
    public static bool IsFollowedByBlock(string line, List<string> lines, int lineIndex) => IsFollowedByBlock(line, lines, lineIndex, out _);

    /// <summary>As <see cref="IsFollowedByBlock(string, List{string}, int)"/>; openBraceLine is the line of the "{" (-1 if none).</summary>
    public static bool IsFollowedByBlock(string line, List<string> lines, int lineIndex, out int openBraceLine)
    {
        openBraceLine = -1;
        string text = StripComment(line ?? "").Trim();
        if (text.EndsWith(';') || text.EndsWith('='))
            return false;

        if (text.EndsWith('{'))
        {
            openBraceLine = lineIndex;
            return true;
        }

        if (lines is null)
            return false;

        int next = CodeParser.FindNextCodeLine(lines, lineIndex + 1);
        if (next > -1 && lines[next].TrimStart().StartsWith('{'))
        {
            openBraceLine = next;
            return true;
        }

        return false;
    }

    /// <summary>
    /// The index of the line holding the "}" that closes the first block opened at or after
    /// lineIndex, or -1.
    /// </summary>
    public static int FindBlockEnd(List<string> lines, int lineIndex)
    {
        int depth = 0;
        bool opened = false;
        for (int i = Math.Max(lineIndex, 0); i < lines.Count; i++)
        {
            string text = lines[i];
            if (text == "ignore" || IsComment(text))
                continue;

            foreach (char c in CodeChars(text))
            {
                if (c == '{')
                {
                    depth++;
                    opened = true;
                }
                else if (c == '}' && opened)
                {
                    depth--;
                    if (depth == 0)
                        return i;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Searches the lines from startIndex for find as code (outside literals and comments; a
    /// whole word when find is a name). With matchAtLineStart only a line that starts with find
    /// counts. foundLine is the first line found, or -1.
    /// </summary>
    public static bool TryFindCodeLine(List<string> lines, string find, int startIndex, bool matchAtLineStart, bool ignoreCase, out int foundLine)
    {
        foundLine = -1;
        StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
        bool isName = find.Length > 0 && CodeText.IsWordChar(find[0]) && CodeText.IsWordChar(find[find.Length - 1]);

        for (int i = Math.Max(startIndex, 0); i < lines.Count; i++)
        {
            string text = lines[i];
            if (text == "ignore" || IsComment(text))
                continue;

            string code = BlankLiterals(StripComment(text));
            if (matchAtLineStart)
            {
                string trimmed = code.TrimStart();
                if (trimmed.StartsWith(find, comparison) && (!isName || trimmed.Length == find.Length || !CodeText.IsWordChar(trimmed[find.Length])))
                {
                    foundLine = i;
                    return true;
                }

                continue;
            }

            int index = -1;
            while ((index = code.IndexOf(find, index + 1, comparison)) > -1)
            {
                bool before = !isName || index == 0 || !CodeText.IsWordChar(code[index - 1]);
                bool after = !isName || index + find.Length >= code.Length || !CodeText.IsWordChar(code[index + find.Length]);
                if (before && after)
                {
                    foundLine = i;
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Called on an if, for, while or do header before it is rewritten: when its body is a single
    /// statement without braces, puts "{" and "}" lines (at the header's indentation) around it.
    /// The else / else if clauses that follow get the same treatment, since their headers are
    /// converted without this call.
    /// </summary>
    public static void AddMissingBraces(List<string> lines, int lineIndex)
    {
        if (lineIndex < 0 || lineIndex >= lines.Count)
            return;

        string header = lines[lineIndex];
        string headerCode = StripComment(header).Trim();
        if (headerCode.EndsWith('{'))
            return;

        // "while (c);" has an empty body; the caller has already put a body line after it.
        if (headerCode.EndsWith(';') && !StartsWithWord(headerCode, "while"))
            return;

        int bodyStart = CodeParser.FindNextCodeLine(lines, lineIndex + 1);
        if (bodyStart == -1)
            return;

        string bodyText = lines[bodyStart].Trim();

        // A closing brace here means the header has no body at all.
        if (bodyText.StartsWith('}'))
            return;

        int bodyEnd;
        if (bodyText.StartsWith('{'))
        {
            bodyEnd = FindBlockEnd(lines, bodyStart);
            if (bodyEnd == -1)
                return;
        }
        else
        {
            if (IsControlHeader(bodyText))
                AddMissingBraces(lines, bodyStart);

            bodyEnd = FindStatementEnd(lines, bodyStart);
            string indent = CodeText.GetIndent(header);
            lines.Insert(bodyEnd + 1, indent + "}");
            lines.Insert(bodyStart, indent + "{");
            bodyEnd += 2;
        }

        if (StartsWithWord(headerCode, "if") || StartsWithWord(headerCode, "else"))
        {
            int next = CodeParser.FindNextCodeLine(lines, bodyEnd + 1);
            if (next > -1 && StartsWithWord(StripComment(lines[next]).Trim(), "else"))
                AddMissingBraces(lines, next);
        }
    }

    // ---- private helpers ----

    /// <summary>
    /// The last line of the statement that starts at start: a line ending with ";" (at brace
    /// depth 0), or the closing brace of its block, extended over else/catch/finally clauses and
    /// the "} while (…);" of a do-while.
    /// </summary>
    private static int FindStatementEnd(List<string> lines, int start)
    {
        if (start < 0 || start >= lines.Count)
            return start;

        string first = StripComment(lines[start]).Trim();
        bool isDo = first == "do" || first.StartsWith("do ", StringComparison.Ordinal) || first.StartsWith("do{", StringComparison.Ordinal);
        int depth = 0;
        int parens = 0;
        bool openedBlock = false;

        for (int i = start; i < lines.Count; i++)
        {
            string text = lines[i];
            if (text == "ignore" || string.IsNullOrWhiteSpace(text) || IsComment(text))
                continue;

            foreach (char c in CodeChars(text))
            {
                if (c == '{')
                {
                    depth++;
                    openedBlock = true;
                }
                else if (c == '}')
                    depth--;
                else if (c == '(')
                    parens++;
                else if (c == ')')
                    parens--;
            }

            string code = StripComment(text).Trim();
            if (depth > 0 || parens > 0)
                continue;

            if (!openedBlock)
            {
                if (code.EndsWith(';') || code.EndsWith('}'))
                    return i;

                // An unbraced control statement: its body is the next statement.
                if (IsControlHeader(code) && (i == start))
                {
                    int next = CodeParser.FindNextCodeLine(lines, i + 1);
                    if (next == -1)
                        return i;
                    if (!lines[next].TrimStart().StartsWith('{'))
                        return ExtendOverClauses(lines, FindStatementEnd(lines, next), isDo);
                }

                continue;
            }

            // The block of the statement has closed at this line.
            if (isDo && !IsDoWhileEnd(code))
            {
                int next = CodeParser.FindNextCodeLine(lines, i + 1);
                if (next > -1 && IsDoWhileEnd(StripComment(lines[next]).Trim()))
                    return next;
                return i;
            }

            if (code.EndsWith('}') || code.EndsWith(';') || code.EndsWith(','))
                return ExtendOverClauses(lines, i, false);
        }

        return lines.Count - 1;
    }

    /// <summary>Extends a statement end over following else / else if / catch / finally clauses.</summary>
    private static int ExtendOverClauses(List<string> lines, int end, bool isDo)
    {
        if (isDo)
            return end;

        int next = CodeParser.FindNextCodeLine(lines, end + 1);
        if (next == -1)
            return end;

        string code = StripComment(lines[next]).Trim();
        if (StartsWithWord(code, "else") || StartsWithWord(code, "catch") || StartsWithWord(code, "finally"))
            return FindStatementEnd(lines, next);

        return end;
    }

    private static bool IsControlHeader(string code)
    {
        return StartsWithWord(code, "if") || StartsWithWord(code, "for") || StartsWithWord(code, "while") && !code.EndsWith(';')
            || StartsWithWord(code, "else") || StartsWithWord(code, "do") || StartsWithWord(code, "try")
            || StartsWithWord(code, "catch") || StartsWithWord(code, "finally") || StartsWithWord(code, "synchronized")
            || StartsWithWord(code, "switch");
    }

    private static bool IsDoWhileEnd(string code)
    {
        string text = code.TrimStart('}').TrimStart();
        return code.StartsWith('}') && StartsWithWord(text, "while");
    }

    private static bool StartsWithWord(string text, string word)
    {
        return text.StartsWith(word, StringComparison.Ordinal) && (text.Length == word.Length || !CodeText.IsWordChar(text[word.Length]));
    }

    private static bool IsComment(string line) => line.TrimStart().StartsWith(CommentHelper.Marker, StringComparison.Ordinal);

    /// <summary>The characters of the line that are code (literals and a trailing comment left out).</summary>
    private static IEnumerable<char> CodeChars(string line)
    {
        string code = BlankLiterals(StripComment(line));
        foreach (char c in code)
            yield return c;
    }

    /// <summary>The line without a trailing "//" comment (outside literals).</summary>
    private static string StripComment(string line)
    {
        int index = CommentHelper.IndexOfComment(line);
        return index == -1 ? line : line.Substring(0, index).TrimEnd();
    }

    /// <summary>The line with the contents of string and char literals replaced by spaces.</summary>
    private static string BlankLiterals(string line)
    {
        bool[] mask = CodeText.LiteralMask(line);
        char[] chars = line.ToCharArray();
        for (int i = 0; i < chars.Length; i++)
        {
            if (mask[i])
                chars[i] = ' ';
        }

        return new string(chars);
    }
}
