using System;
using System.Collections.Generic;

/// <summary>Finishing of the whole final-pass output (ConvertJava), before its header is added.</summary>
internal static class PostProcessing
{
    /// <summary>Modules that the final pass's own rewrites may start to use (Math.sqrt -> math.sqrt).</summary>
    static readonly string[] Modules = { "math", "random" };

    /// <summary>
    /// The translator writes Java's console output as "python_print", so that no rename of a
    /// user's own "print" member can reach it; here it becomes "print". A generic method header
    /// loses the type-parameter list the declaration converter leaves before its '(' ("def
    /// convert&lt;U&gt;(self, u):" gives "def convert(self, u):"; U is already a TypeVar). Then
    /// "import math" and "import random" are added when the output uses the module and does not
    /// import it yet: the main pass wrote its imports before the final pass converted what it had
    /// left. They go after the imports at the top, or first with a blank line after them.
    /// Trailing blank lines are removed.
    /// </summary>
    public static void Finish(ref string code)
    {
        List<string> lines = CodeText.SplitLines(code);
        while (lines.Count > 0 && string.IsNullOrWhiteSpace(lines[^1]))
            lines.RemoveAt(lines.Count - 1);

        for (int i = 0; i < lines.Count; i++)
        {
            if (lines[i].Contains("python_print", StringComparison.Ordinal))
                lines[i] = CodeText.ReplaceCode(lines[i], "python_print", "print", true, true);

            RemoveMethodTypeParameters(lines, i);
        }

        List<string> missing = new();
        foreach (string module in Modules)
        {
            if (Uses(lines, module) && !Imports(lines, module))
                missing.Add("import " + module);
        }

        if (missing.Count > 0)
        {
            int insertAt = 0;
            for (int i = 0; i < lines.Count; i++)
            {
                string trimmed = lines[i].Trim();
                if (IsImport(trimmed))
                    insertAt = i + 1;
                else if (trimmed.Length > 0 && !trimmed.StartsWith('#'))
                    break;
            }

            if (insertAt == 0 && lines.Count > 0)
                missing.Add("");

            lines.InsertRange(insertAt, missing);
        }

        code = string.Join("\r\n", lines);
    }

    static void RemoveMethodTypeParameters(List<string> lines, int i)
    {
        string line = lines[i];
        string trimmed = line.TrimStart();
        if (!trimmed.StartsWith("def ", StringComparison.Ordinal))
            return;

        int nameStart = line.Length - trimmed.Length + "def ".Length;
        string name = Identifiers.GetIdentifier(line, nameStart);
        int angle = line.IndexOf(name, nameStart, StringComparison.Ordinal) + name.Length;
        if (name.Length == 0 || CodeText.NextNonSpaceChar(line, angle) != '<')
            return;

        angle = line.IndexOf('<', angle);
        int close = Brackets.FindClosingAngle(line, angle);
        if (close > -1 && CodeText.NextNonSpaceChar(line, close + 1) == '(')
            lines[i] = line[..angle] + line[(close + 1)..].TrimStart();
    }

    static bool IsImport(string trimmed) =>
        trimmed.StartsWith("import ", StringComparison.Ordinal) || (trimmed.StartsWith("from ", StringComparison.Ordinal) && trimmed.Contains(" import "));

    static bool Uses(List<string> lines, string module)
    {
        foreach (string line in lines)
        {
            if (line.TrimStart().StartsWith('#'))
                continue;

            if (CodeText.IndexOfWord(line, module + ".", 0, true) > -1)
                return true;
        }

        return false;
    }

    static bool Imports(List<string> lines, string module)
    {
        foreach (string line in lines)
        {
            string trimmed = line.Trim();
            if (trimmed == "import " + module || trimmed.StartsWith("import " + module + " ", StringComparison.Ordinal)
                || trimmed.StartsWith("import " + module + ",", StringComparison.Ordinal))
                return true;
        }

        return false;
    }
}
