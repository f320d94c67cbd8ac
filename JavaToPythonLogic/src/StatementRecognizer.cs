using System;
using System.Collections.Generic;
using JavaToPythonLogicCS;

/// <summary>
/// Statement recognisers of the main pass: if, else if, for, while and do-while heads, the
/// for-header split, the static initializer, a cast at a position, and the comment pre-mark
/// that ProcessComments runs first.
/// </summary>
internal static class StatementRecognizer
{
    /// <summary>
    /// First step of ProcessComments: drops the "*" decoration of block comments - the second "*"
    /// of an opening "/**" and the "*" at the start of each continuation line (" * text" becomes
    /// " text") - so the converted comment lines carry only their text.
    /// </summary>
    public static void StripCommentDecoration(List<string> lines)
    {
        bool insideBlockComment = false;
        for (int i = 0; i < lines.Count; i++)
        {
            string line = lines[i];
            if (insideBlockComment)
            {
                string trimmed = line.TrimStart();
                if (trimmed.StartsWith('*') && !trimmed.StartsWith("*/", StringComparison.Ordinal))
                {
                    int star = line.Length - trimmed.Length;
                    int removeCount = trimmed.Length > 1 && trimmed[1] == ' ' ? 2 : 1;
                    line = line.Remove(star, removeCount);
                    lines[i] = line;
                }

                if (line.IndexOf("*/", StringComparison.Ordinal) > -1)
                    insideBlockComment = false;
                continue;
            }

            int open = IndexOfCommentOpen(line);
            if (open == -1)
                continue;

            // "/**" opens a doc comment; its second "*" is decoration as well ("/**/" is empty).
            if (string.CompareOrdinal(line, open, "/**", 0, 3) == 0 && string.CompareOrdinal(line, open, "/**/", 0, 4) != 0)
            {
                line = line.Remove(open + 2, 1);
                lines[i] = line;
            }

            if (line.IndexOf("*/", open + 2, StringComparison.Ordinal) == -1)
                insideBlockComment = true;
        }
    }

    /// <summary>
    /// Splits "for (init; condition; update)" at its top-level semicolons; the parts are trimmed
    /// ("" when a part is empty or missing).
    /// </summary>
    public static void SplitForHeader(string forHeader, out string init, out string condition, out string update)
    {
        init = "";
        condition = "";
        update = "";

        int open = forHeader.IndexOf('(');
        if (open == -1)
            return;

        int close = Brackets.FindClosingBracket(forHeader, open);
        string inner = close == -1 ? forHeader.Substring(open + 1) : forHeader.Substring(open + 1, close - open - 1);

        List<string> parts = new List<string>();
        int depth = 0;
        int start = 0;
        for (int i = 0; i < inner.Length; i++)
        {
            char c = inner[i];
            if (c == '"' || c == '\'')
            {
                i = CodeText.FindStringLiteralEndOrLast(inner, i);
                continue;
            }

            if (c is '(' or '[' or '{')
                depth++;
            else if (c is ')' or ']' or '}')
                depth--;
            else if (c == ';' && depth == 0)
            {
                parts.Add(inner.Substring(start, i - start).Trim());
                start = i + 1;
            }
        }

        parts.Add(inner.Substring(start).Trim());
        init = parts[0];
        if (parts.Count > 1)
            condition = parts[1];
        if (parts.Count > 2)
            update = parts[2];
    }

    /// <summary>True if the line starts with "if (".</summary>
    public static bool IsIfHeader(string line) => StartsWithKeywordAndParen(line.TrimStart(), "if");

    /// <summary>True if the line starts with "else if (".</summary>
    public static bool IsElseIfHeader(string line)
    {
        string text = line.TrimStart();
        if (!text.StartsWith("else", StringComparison.Ordinal) || text.Length == "else".Length || !char.IsWhiteSpace(text["else".Length]))
            return false;

        return StartsWithKeywordAndParen(text.Substring("else".Length).TrimStart(), "if");
    }

    /// <summary>True if the line starts with "for (".</summary>
    public static bool IsForHeader(string line) => StartsWithKeywordAndParen(line.TrimStart(), "for");

    /// <summary>
    /// True for a "while (…)" line (isWhileStart) or the "} while (…);" line that ends a do-while
    /// (isDoWhileCondition).
    /// </summary>
    public static bool IsWhileLine(string line, out bool isWhileStart, out bool isDoWhileCondition)
    {
        isWhileStart = false;
        isDoWhileCondition = false;
        string text = line.TrimStart();

        if (text.StartsWith('}'))
        {
            isDoWhileCondition = StartsWithKeywordAndParen(text.Substring(1).TrimStart(), "while");
            return isDoWhileCondition;
        }

        isWhileStart = StartsWithKeywordAndParen(text, "while");
        return isWhileStart;
    }

    /// <summary>
    /// At type level, a bare "static" (the header of a static initializer block) becomes the header
    /// of a method named "_static_initializer", which the converter calls after the method ends.
    /// </summary>
    public static bool TryConvertStaticInitializer(ref string line, out bool isStaticInitializer)
    {
        isStaticInitializer = line.Trim() == "static";
        if (!isStaticInitializer)
            return false;

        line = CodeText.GetIndent(line) + "static void _static_initializer()";
        return true;
    }

    /// <summary>
    /// Drops the locals already registered under name, so a new declaration of that name replaces
    /// them.
    /// </summary>
    public static void RemoveLocalsNamed(string name, List<MemberDataCS> locals)
    {
        locals?.RemoveAll(local => local.Name == name);
    }

    /// <summary>
    /// True if a cast "(Type) operand" starts at the "(" at openParenIndex: the parentheses hold a
    /// type (a primitive, or a name that is capitalised or qualified, with optional type arguments
    /// and array brackets) and an operand follows. castType is the type text, closeParenIndex its
    /// ")" and operand the text of the operand (a name, literal, call chain or parenthesised
    /// expression).
    /// </summary>
    public static bool TryParseCast(ref string line, int openParenIndex, out int closeParenIndex, out string castType, out string operand)
    {
        closeParenIndex = -1;
        castType = "";
        operand = "";

        if (openParenIndex < 0 || openParenIndex >= line.Length || line[openParenIndex] != '(')
            return false;

        int close = Brackets.FindClosingBracket(line, openParenIndex);
        if (close == -1)
            return false;

        string type = line.Substring(openParenIndex + 1, close - openParenIndex - 1).Trim();
        if (!IsCastType(type, out bool isPrimitive))
            return false;

        int start = close + 1;
        while (start < line.Length && line[start] == ' ')
            start++;
        if (start >= line.Length)
            return false;

        char first = line[start];
        bool operandStarts = char.IsLetterOrDigit(first) || first is '_' or '$' or '"' or '\'' or '(' or '!' or '~'
            || isPrimitive && first is '-' or '+';
        if (!operandStarts)
            return false;

        int end = OperandEnd(line, start);
        closeParenIndex = close;
        castType = type;
        operand = line.Substring(start, end - start).Trim();
        return operand.Length > 0;
    }

    // ---- private helpers ----

    private static bool IsCastType(string type, out bool isPrimitive)
    {
        isPrimitive = false;
        if (type.Length == 0)
            return false;

        string name = type;
        int angle = name.IndexOf('<');
        int bracket = name.IndexOf('[');
        int cut = angle > -1 ? angle : bracket;
        if (angle > -1 && bracket > -1)
            cut = Math.Min(angle, bracket);
        if (cut > -1)
        {
            string tail = name.Substring(cut).Replace(" ", "");
            if (tail.StartsWith('<') && !tail.Contains('>') || tail.StartsWith('[') && !tail.EndsWith(']'))
                return false;
            name = name.Substring(0, cut).Trim();
        }

        foreach (char c in name)
        {
            if (!(char.IsLetterOrDigit(c) || c is '_' or '$' or '.'))
                return false;
        }

        if (name.Length == 0 || char.IsDigit(name[0]))
            return false;

        isPrimitive = name is "int" or "long" or "short" or "byte" or "char" or "boolean" or "float" or "double";
        if (isPrimitive)
            return true;

        string last = name.Substring(name.LastIndexOf('.') + 1);
        return last.Length > 0 && char.IsUpper(last[0]);
    }

    /// <summary>The end (exclusive) of the operand that starts at start.</summary>
    private static int OperandEnd(string line, int start)
    {
        int i = start;
        if (i < line.Length && line[i] is '-' or '+' or '!' or '~')
            i++;

        while (i < line.Length)
        {
            char c = line[i];
            if (c == '"' || c == '\'')
            {
                i = CodeText.FindStringLiteralEndOrLast(line, i) + 1;
                continue;
            }

            if (c is '(' or '[')
            {
                int close = Brackets.FindClosingBracket(line, i);
                if (close == -1)
                    return line.Length;
                i = close + 1;
                continue;
            }

            if (char.IsLetterOrDigit(c) || c is '_' or '$' or '.')
            {
                i++;
                continue;
            }

            break;
        }

        return i;
    }

    private static bool StartsWithKeywordAndParen(string text, string keyword)
    {
        if (!text.StartsWith(keyword, StringComparison.Ordinal))
            return false;

        int i = keyword.Length;
        if (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '$'))
            return false;

        while (i < text.Length && char.IsWhiteSpace(text[i]))
            i++;

        return i < text.Length && text[i] == '(';
    }

    /// <summary>The index of a "/*" that opens a block comment (outside literals and line comments), or -1.</summary>
    private static int IndexOfCommentOpen(string line)
    {
        for (int i = 0; i < line.Length - 1; i++)
        {
            char c = line[i];
            if (c == '"' || c == '\'')
            {
                i = CodeText.FindStringLiteralEndOrLast(line, i);
                continue;
            }

            if (c == '/' && line[i + 1] == '/')
                return -1;
            if (c == '/' && line[i + 1] == '*')
                return i;
        }

        return -1;
    }
}
