/// <summary>
/// Statement rewrites of the final pass (ConvertJava).
/// </summary>
internal static class StatementHelper
{
    /// <summary>
    /// Java increments and decrements. As a statement, "i++" and "--a[k]" become "i += 1" and
    /// "a[k] -= 1". The main pass moves most increments inside expressions out into statements of
    /// their own; one still left inside an expression on a plain name becomes an assignment
    /// expression: "++i" gives "(i := i + 1)" and "i++" gives "(i := i + 1) - 1", the old value.
    /// On anything other than a plain name it stays as written.
    /// </summary>
    public static void ConvertIncrements(ref string line)
    {
        if (!line.Contains("++") && !line.Contains("--"))
            return;

        string code = line.Trim();
        string op = "";
        string target = "";
        if (code.EndsWith("++") || code.EndsWith("--"))
        {
            op = code[^2..];
            target = code[..^2].TrimEnd();
        }
        else if (code.StartsWith("++") || code.StartsWith("--"))
        {
            op = code[..2];
            target = code[2..].TrimStart();
        }

        if (target.Length > 0 && ExpressionConverter.ReceiverStart(target, target.Length) == 0)
        {
            line = CodeText.GetIndent(line) + target + (op == "++" ? " += 1" : " -= 1");
            return;
        }

        ConvertEmbeddedIncrements(ref line, "++", " + 1");
        ConvertEmbeddedIncrements(ref line, "--", " - 1");
    }

    static void ConvertEmbeddedIncrements(ref string line, string op, string step)
    {
        int index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(line, op, index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            char before = CodeText.PreviousNonSpaceChar(line, index - 1);
            if (CodeText.IsWordChar(before) || before is ')' or ']')
            {
                // Postfix: the expression's value is the old one.
                int start = ExpressionConverter.ReceiverStart(line, index);
                string name = line[start..index].Trim();
                if (!Identifiers.IsIdentifier(name))
                    continue;

                string replacement = "(" + name + " := " + name + step + ")" + (op == "++" ? " - 1" : " + 1");
                line = StringHelper.ReplaceAt(line, start, index + op.Length - start, replacement);
                index = start + replacement.Length - 1;
            }
            else
            {
                string name = Identifiers.GetIdentifier(line, index + op.Length);
                if (name.Length == 0)
                    continue;

                int nameStart = line.IndexOf(name, index + op.Length, System.StringComparison.Ordinal);
                int end = nameStart + name.Length;
                if (end < line.Length && line[end] is '.' or '[' or '(')
                    continue;

                string replacement = "(" + name + " := " + name + step + ")";
                line = StringHelper.ReplaceAt(line, index, end - index, replacement);
                index += replacement.Length - 1;
            }
        }
    }
}
