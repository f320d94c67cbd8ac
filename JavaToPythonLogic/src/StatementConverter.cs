using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Statement-level rewrites of the final pass (ConvertJava): statements spread over several
/// lines, and the conditional operator.
/// </summary>
internal static class StatementConverter
{
    /// <summary>A statement is not joined over more lines than this; it is left as it is.</summary>
    const int MaxStatementLines = 40;

    /// <summary>Words after which an operand, and so a ternary's condition, starts.</summary>
    static readonly HashSet<string> ConditionStartWords = new(StringComparer.Ordinal)
    {
        "return", "raise", "yield", "if", "elif", "while", "else", "assert", "print", "case"
    };

    /// <summary>
    /// Joins a statement that goes on over the next lines (an open bracket, a trailing binary
    /// operator, or a next line that starts with one, such as "? a" or ".map(f)") into one line, so
    /// that the per-line rewrites see it whole. The joined statement, with the comments of its
    /// lines gathered at its end, is written over the statement's last line; the lines before it
    /// are consumed (they become "ignore"), <paramref name="lineIndex"/> is left at the last
    /// consumed one and true is returned, so the caller goes on with the joined line. It is built
    /// from the unconverted lines, so no rewrite runs twice on it. A statement that does not end
    /// within MaxStatementLines lines is left alone.
    /// </summary>
    public static bool ConvertMultiLineStatement(string line, List<string> lines, ref int lineIndex, string comment)
    {
        if (lines is null || lineIndex < 0 || lineIndex >= lines.Count - 1)
            return false;

        int first = lineIndex;
        int last = first;
        int depth = 0;
        string code = line;
        while (true)
        {
            depth += BracketBalance(code);
            int next = NextStatementLine(lines, last);
            if (next == -1 || next - first > MaxStatementLines)
                return false;

            string nextCode = CodeOf(lines[next]);
            if (depth <= 0 && !EndsWithOperator(code) && !StartsWithOperator(nextCode))
                break;

            if (nextCode.Length == 0)
                return false;

            last = next;
            code = nextCode;
        }

        if (last == first)
            return false;

        StringBuilder joined = new(CodeText.GetIndent(lines[first]));
        List<string> comments = new();
        string previous = "";
        for (int k = first; k <= last; k++)
        {
            if (lines[k] == "ignore")
                continue;

            string part = lines[k];
            CommentHelper.ExtractComment(ref part, out string partComment);
            if (partComment.Trim().Length > 0)
                comments.Add(partComment);

            part = part.Trim();
            if (part.Length == 0)
                continue;

            if (previous.Length > 0 && !previous.EndsWith('(') && !previous.EndsWith('[') && !part.StartsWith(')') && !part.StartsWith(']')
                && !part.StartsWith(',') && !(part.StartsWith('.') && !part.StartsWith("..")))
                joined.Append(' ');

            joined.Append(part);
            previous = part;

            if (k < last)
                lines[k] = "ignore";
        }

        if (comments.Count == 1)
            joined.Append(' ').Append(CommentHelper.Marker).Append(comments[0]);
        else if (comments.Count > 1)
            joined.Append(' ').Append(CommentHelper.Marker).Append(' ').Append(string.Join(" ", comments.ConvertAll(c => c.Trim())));

        lines[last] = joined.ToString();
        lineIndex = last - 1;
        return true;
    }

    /// <summary>
    /// "c ? a : b" becomes "a if c else b". Nested conditionals are converted innermost first, so
    /// "c1 ? a : c2 ? b : c" gives "a if c1 else b if c2 else c". The condition runs back to an
    /// assignment, an open bracket, a comma or a word such as return; the else part runs to the
    /// end of the expression (a closing bracket, a comma, or the ':' that ends a Python header).
    /// </summary>
    public static void ConvertTernary(ref string line)
    {
        if (line.IndexOf('?') == -1)
            return;

        for (int guard = 0; guard < 50; guard++)
        {
            if (AppCore.IsAborted)
                return;

            bool[] code = ExpressionConverter.CodeMask(line);
            int question = -1;
            for (int i = line.Length - 1; i >= 0; i--)
            {
                if (code[i] && IsTernaryMark(line, i))
                {
                    question = i;
                    break;
                }
            }

            if (question == -1)
                return;

            int colon = BranchEnd(line, code, question + 1, true);
            if (colon >= line.Length || line[colon] != ':')
                return;

            int conditionStart = ConditionStart(line, code, question);
            int falseEnd = BranchEnd(line, code, colon + 1, false);
            while (falseEnd > colon + 1 && line[falseEnd - 1] == ' ')
                falseEnd--;

            string condition = line[conditionStart..question].Trim();
            string whenTrue = line[(question + 1)..colon].Trim();
            string whenFalse = line[(colon + 1)..falseEnd].Trim();
            if (condition.Length == 0 || whenTrue.Length == 0 || whenFalse.Length == 0)
                return;

            if (condition.StartsWith('(') && Brackets.FindClosingBracket(condition, 0) == condition.Length - 1 && !HasConditionalOrLambda(condition))
                condition = condition[1..^1].Trim();

            if (HasConditionalOrLambda(whenTrue) && !(whenTrue.StartsWith('(') && Brackets.FindClosingBracket(whenTrue, 0) == whenTrue.Length - 1))
                whenTrue = "(" + whenTrue + ")";

            line = StringHelper.ReplaceAt(line, conditionStart, falseEnd - conditionStart, whenTrue + " if " + condition + " else " + whenFalse);
        }
    }

    /// <summary>A '?' of the conditional operator, not the wildcard of "&lt;?&gt;" or "&lt;? extends T&gt;".</summary>
    static bool IsTernaryMark(string line, int i)
    {
        if (line[i] != '?')
            return false;

        char before = CodeText.PreviousNonSpaceChar(line, i - 1);
        char after = CodeText.NextNonSpaceChar(line, i + 1);
        string rest = line[(i + 1)..].TrimStart();
        if (before is '<' or ',' && (after is '>' or ',' || rest.StartsWith("extends ", StringComparison.Ordinal) || rest.StartsWith("super ", StringComparison.Ordinal)))
            return false;

        return true;
    }

    static bool HasConditionalOrLambda(string text) =>
        CodeText.IndexOfWord(text, "if", 0, true) > -1 || CodeText.IndexOfWord(text, "lambda", 0, true) > -1;

    /// <summary>
    /// Scans from <paramref name="start"/> to the end of a branch at bracket depth 0: with
    /// <paramref name="toColon"/> the ':' that matches the '?' (nested '?' and lambdas take their
    /// own ':'), otherwise the end of the expression. Returns the index of the stopping char, or
    /// the line length.
    /// </summary>
    static int BranchEnd(string line, bool[] code, int start, bool toColon)
    {
        int depth = 0;
        int pending = 0;
        for (int i = start; i < line.Length; i++)
        {
            if (!code[i])
                continue;

            char c = line[i];
            if (c is '(' or '[' or '{')
            {
                depth++;
            }
            else if (c is ')' or ']' or '}')
            {
                if (--depth < 0)
                    return i;
            }
            else if (depth > 0)
            {
                continue;
            }
            else if (c is ',' or ';')
            {
                return i;
            }
            else if (c == '?' && IsTernaryMark(line, i))
            {
                pending++;
            }
            else if (c == ':')
            {
                if (i + 1 < line.Length && line[i + 1] == ':' || i > 0 && line[i - 1] == ':')
                    continue;

                if (pending == 0)
                    return i;
                pending--;
            }
            else if (c == 'l' && (i == 0 || !CodeText.IsWordChar(line[i - 1])) && Identifiers.GetIdentifier(line, i) == "lambda")
            {
                pending++;
            }
        }

        return line.Length;
    }

    /// <summary>Index of the first char of the condition that ends at the '?' at <paramref name="question"/>.</summary>
    static int ConditionStart(string line, bool[] code, int question)
    {
        int depth = 0;
        int i = question - 1;
        for (; i >= 0; i--)
        {
            if (!code[i])
                continue;

            char c = line[i];
            if (c is ')' or ']' or '}')
            {
                depth++;
            }
            else if (c is '(' or '[' or '{')
            {
                if (--depth < 0)
                    break;
            }
            else if (depth > 0)
            {
                continue;
            }
            else if (c is ',' or ';' or '?')
            {
                break;
            }
            else if (c == ':' && !(i > 0 && line[i - 1] == ':') && !(i + 1 < line.Length && line[i + 1] == ':'))
            {
                break;
            }
            else if (c == '=' && IsAssignment(line, i))
            {
                break;
            }
            else if (CodeText.IsWordChar(c) && (i == 0 || !CodeText.IsWordChar(line[i - 1])))
            {
                string word = Identifiers.GetIdentifier(line, i);

                // "in" is part of a condition ("x in s", from s.contains(x)) except the "in" of a
                // for header: "for v in c ? a : b:".
                if (ConditionStartWords.Contains(word)
                    || (word == "in" && line.TrimStart().StartsWith("for ", StringComparison.Ordinal) && CodeText.IndexOfWord(line, "in", 0, true) == i))
                {
                    i += word.Length - 1;
                    break;
                }
            }
        }

        int start = i + 1;
        while (start < question && line[start] == ' ')
            start++;
        return start;
    }

    /// <summary>True when the '=' at <paramref name="i"/> assigns (=, +=, &lt;&lt;=, ...) rather than compares.</summary>
    static bool IsAssignment(string line, int i)
    {
        if (i + 1 < line.Length && line[i + 1] == '=')
            return false;

        if (i == 0)
            return true;

        char before = line[i - 1];
        if (before is '=' or '!')
            return false;

        if (before is '<' or '>')
            return i > 1 && line[i - 2] == before;

        return true;
    }

    /// <summary>The code of a line without its trailing comment, trimmed.</summary>
    static string CodeOf(string line)
    {
        CommentHelper.ExtractComment(ref line, out _);
        return line.Trim();
    }

    /// <summary>The next line that belongs to the output (not "ignore"), or -1.</summary>
    static int NextStatementLine(List<string> lines, int index)
    {
        for (int k = index + 1; k < lines.Count; k++)
        {
            if (lines[k] != "ignore")
                return k;
        }

        return -1;
    }

    /// <summary>Opening minus closing brackets in the code of the line.</summary>
    static int BracketBalance(string code)
    {
        bool[] mask = ExpressionConverter.CodeMask(code);
        int balance = 0;
        for (int i = 0; i < code.Length; i++)
        {
            if (!mask[i])
                continue;
            if (code[i] is '(' or '[' or '{')
                balance++;
            else if (code[i] is ')' or ']' or '}')
                balance--;
        }

        return balance;
    }

    static readonly string[] ContinuationOperators =
    {
        "&&", "||", "+", "-", "*", "/", "%", "?", "=", "&", "|", "^", "<", ">", "."
    };

    /// <summary>A line that ends with a binary operator goes on (not "i++" or "i--").</summary>
    static bool EndsWithOperator(string code)
    {
        code = code.TrimEnd();
        if (code.Length == 0 || code.StartsWith("import ", StringComparison.Ordinal) || code.StartsWith("from ", StringComparison.Ordinal) || code.EndsWith("++", StringComparison.Ordinal) || code.EndsWith("--", StringComparison.Ordinal)
            || code.EndsWith("->", StringComparison.Ordinal) || code.EndsWith("-:>", StringComparison.Ordinal))
            return false;

        bool[] mask = ExpressionConverter.CodeMask(code);
        if (!mask[^1])
            return false;

        // "x = 1." is a number, not a member access going on.
        if (code.EndsWith('.') && code.Length > 1 && char.IsDigit(code[^2]))
            return false;

        foreach (string op in ContinuationOperators)
        {
            if (code.EndsWith(op, StringComparison.Ordinal))
                return true;
        }

        return false;
    }

    /// <summary>A line that starts with a binary operator, "?", ":" or ".name" continues the line before.</summary>
    static bool StartsWithOperator(string code)
    {
        if (code.Length == 0)
            return false;

        if (code.StartsWith("++", StringComparison.Ordinal) || code.StartsWith("--", StringComparison.Ordinal))
            return false;

        if (code[0] == '.')
            return code.Length > 1 && CodeText.IsWordChar(code[1]);

        return code[0] is '?' or ':' or '+' or '-' or '*' or '/' or '%' or '&' or '|' or '^' or '<' or '>' or '='
            || (code[0] == '!' && code.Length > 1 && code[1] == '=');
    }
}
