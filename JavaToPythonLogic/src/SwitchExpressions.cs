using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Checks a method-logic statement before the multi-line step. A Java switch expression
/// ("x = switch (v)" followed by its block of "case A -&gt; value;" arms) yields a value, which
/// neither an if/elif chain nor a match statement does line by line, so it is reported.
/// </summary>
internal static class SwitchExpressions
{
    public static void CommentOutArms(string line, List<string> lines, int lineIndex)
    {
        if (!IsSwitchExpression(line))
            return;

        ConversionMessages.AddMessage(MessageKind.SwitchExpressionNotConverted);

        // Its arms would read as lambdas and labels, so the block and the end of the statement
        // after it are commented out and stay readable next to the note.
        int open = lineIndex + 1;
        while (open < lines.Count && (lines[open].Trim().Length == 0 || lines[open] == "ignore"))
            open++;

        if (open >= lines.Count || lines[open].Trim() != "{")
            return;

        int depth = 0;
        for (int i = open; i < lines.Count; i++)
        {
            if (lines[i] == "ignore")
                continue;

            string code = lines[i];
            CommentHelper.ExtractComment(ref code, out _);
            foreach (char c in code)
                depth += c == '{' ? 1 : c == '}' ? -1 : 0;

            lines[i] = CommentHelper.CommentOut(lines[i]);
            if (depth > 0)
                continue;

            // The ";" that ends the statement may stand on the next line.
            int next = i + 1;
            if (!code.TrimEnd().EndsWith(';') && next < lines.Count && lines[next].Trim().StartsWith(';'))
                lines[next] = CommentHelper.CommentOut(lines[next]);

            break;
        }
    }

    /// <summary>
    /// True when the line holds a switch expression: a switch statement starts the line, and
    /// anything before the keyword ("x =", "return", "foo(") makes it an expression. The
    /// multi-line step (ClassStructureHelper.JoinMultiLineStatement) comments such a line out.
    /// </summary>
    public static bool IsSwitchExpression(string line)
    {
        int index = CodeText.IndexOfWord(line, Keywords.Switch, 0, true);
        if (index <= 0 || CodeText.NextNonSpaceChar(line, index + Keywords.Switch.Length) != '(')
            return false;

        string before = line[..index].Trim();
        return before.Length > 0 && Regex.IsMatch(before, @"(=|\(|,|return|->|\?|:|yield)$");
    }
}
