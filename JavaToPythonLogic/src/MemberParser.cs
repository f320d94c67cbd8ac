using System;
using System.Collections.Generic;

/// <summary>Parses the lines of an enum body for the enum converter (ConvertEnum).</summary>
internal static class MemberParser
{
    static readonly string[] Modifiers = { "public ", "private ", "protected ", "static ", "final ", "abstract " };

    /// <summary>
    /// Reads one line of an enum body. A line of braces only ("{", "}", "};") gives
    /// <paramref name="isBraceLine"/>. While the constants are still being listed
    /// (<paramref name="membersEnded"/> false) the line is split at its top-level commas into
    /// <paramref name="members"/>, "A, B(5), C;" giving "A", " B(5)", " C;" (the ';' stays, so the
    /// caller sees the list end), with <paramref name="memberType"/> EnumConstant. A constant whose
    /// arguments go on over the next lines is joined with them first, and those lines become
    /// "ignore". After the constants, the line is a field, method or constructor of the enum, left
    /// to the normal conversion: NoDeclaration, or RecordHeader for a nested record.
    /// </summary>
    public static void ParseMembers(ref string line, List<string> lines, int lineIndex, out List<string> members, out bool isBraceLine,
        out DeclarationType memberType, bool membersEnded)
    {
        members = new List<string>();
        memberType = DeclarationType.NoDeclaration;
        string code = line.Trim();
        isBraceLine = code.Length > 0 && code.Trim('{', '}', ';', ' ').Length == 0 && code != ";";
        if (isBraceLine)
            return;

        if (IsRecordHeader(code))
        {
            memberType = DeclarationType.RecordHeader;
            return;
        }

        if (membersEnded)
            return;

        JoinContinuationLines(ref line, lines, lineIndex);

        members = CodeText.SplitOutsideBrackets(line, ',', false);
        memberType = DeclarationType.EnumConstant;
    }

    static bool IsRecordHeader(string code)
    {
        bool removed = true;
        while (removed)
        {
            removed = false;
            foreach (string modifier in Modifiers)
            {
                if (code.StartsWith(modifier, StringComparison.Ordinal))
                {
                    code = code[modifier.Length..].TrimStart();
                    removed = true;
                }
            }
        }

        if (!code.StartsWith("record ", StringComparison.Ordinal))
            return false;

        string name = Identifiers.GetIdentifier(code, "record ".Length);
        return name.Length > 0 && CodeText.NextNonSpaceChar(code, code.IndexOf(name, "record ".Length, StringComparison.Ordinal) + name.Length) is '(' or '<';
    }

    /// <summary>Joins the lines that close the brackets left open on this line.</summary>
    static void JoinContinuationLines(ref string line, List<string> lines, int lineIndex)
    {
        if (lines is null || lineIndex < 0)
            return;

        int depth = Balance(line);
        for (int k = lineIndex + 1; depth > 0 && k < lines.Count; k++)
        {
            if (lines[k] == "ignore")
                continue;

            string next = lines[k];
            CommentHelper.ExtractComment(ref next, out _);
            line = line.TrimEnd() + (line.TrimEnd().EndsWith('(') ? "" : " ") + next.Trim();
            lines[k] = "ignore";
            depth += Balance(next);
        }
    }

    static int Balance(string text)
    {
        bool[] code = ExpressionConverter.CodeMask(text);
        int depth = 0;
        for (int i = 0; i < text.Length; i++)
        {
            if (code[i] && text[i] is '(' or '[')
                depth++;
            else if (code[i] && text[i] is ')' or ']')
                depth--;
        }

        return depth;
    }
}
