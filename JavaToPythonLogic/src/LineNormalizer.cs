using System.Collections.Generic;
using System.Text;

/// <summary>
/// The first per-line rewrites of the main pass. They run on every line except imports, whose
/// package path they would change.
/// </summary>
internal static class LineNormalizer
{
    private const string TextBlockQuotes = "\"\"\"";

    /// <summary>
    /// A Java text block ("""...""" over several lines) becomes one ordinary string literal on
    /// this line, so the line-by-line steps after it see a single statement: the incidental
    /// indentation is removed as Java does, each line ends in "\n" (a closing delimiter on its own
    /// line gives a final "\n"), quotes are escaped and a "\" at a line end joins the lines. The
    /// lines it took are marked "ignore".
    /// </summary>
    public static void ConvertTextBlock(ref string line, List<string> lines, int lineIndex)
    {
        if (lines is null || lineIndex < 0 || lineIndex >= lines.Count)
            return;

        int open = line.IndexOf(TextBlockQuotes, System.StringComparison.Ordinal);
        if (open == -1 || (open > 0 && line[open - 1] == '\\') || line[(open + TextBlockQuotes.Length)..].Trim().Length > 0)
            return;

        // The content lines up to the line that holds the closing delimiter.
        List<string> content = new List<string>();
        int closeLine = -1;
        int closeIndex = -1;
        for (int i = lineIndex + 1; i < lines.Count; i++)
        {
            int index = lines[i].IndexOf(TextBlockQuotes, System.StringComparison.Ordinal);
            while (index > 0 && lines[i][index - 1] == '\\')
                index = lines[i].IndexOf(TextBlockQuotes, index + 1, System.StringComparison.Ordinal);

            if (index > -1)
            {
                closeLine = i;
                closeIndex = index;
                break;
            }

            content.Add(lines[i]);
        }

        if (closeLine == -1)
            return;

        string lastPart = lines[closeLine][..closeIndex];
        bool closesOnOwnLine = lastPart.Trim().Length == 0;
        if (!closesOnOwnLine)
            content.Add(lastPart);

        // Incidental indentation: the smallest indentation of the non-blank lines, and of the
        // closing delimiter when it stands on its own line.
        int indent = int.MaxValue;
        foreach (string text in content)
        {
            if (text.Trim().Length > 0)
                indent = System.Math.Min(indent, text.Length - text.TrimStart().Length);
        }

        if (closesOnOwnLine)
            indent = System.Math.Min(indent, lastPart.Length);

        if (indent == int.MaxValue)
            indent = 0;

        StringBuilder value = new StringBuilder();
        for (int i = 0; i < content.Count; i++)
        {
            string text = content[i].Length >= indent ? content[i][indent..] : content[i].TrimStart();
            text = text.TrimEnd();

            bool isLast = i == content.Count - 1;
            if (text.EndsWith('\\') && !text.EndsWith("\\\\", System.StringComparison.Ordinal))
            {
                value.Append(Escape(text[..^1]));
                continue;
            }

            value.Append(Escape(text));
            if (!isLast || closesOnOwnLine)
                value.Append("\\n");
        }

        string rest = lines[closeLine][(closeIndex + TextBlockQuotes.Length)..];
        line = line[..open] + "\"" + value + "\"" + rest.TrimEnd();

        for (int i = lineIndex + 1; i <= closeLine; i++)
            lines[i] = "ignore";

        lines[lineIndex] = line;
    }

    /// <summary>
    /// Names qualified with the package that Java imports implicitly lose it:
    /// "java.lang.Math.abs(x)" gives "Math.abs(x)" and "java.lang.String s" gives "String s", so
    /// the later rewrites that know the short names apply. Subpackages ("java.lang.reflect") stay.
    /// </summary>
    public static void RemoveJavaLangPrefix(ref string line)
    {
        const string prefix = "java.lang.";
        int index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(line, prefix, index + 1, true)) > -1)
        {
            if (index > 0 && (char.IsLetterOrDigit(line[index - 1]) || line[index - 1] is '_' or '.' or '$'))
                continue;

            int after = index + prefix.Length;
            if (after < line.Length && char.IsUpper(line[after]))
            {
                line = line.Remove(index, prefix.Length);
                index--;
            }
        }
    }

    /// <summary>
    /// Escapes a text block line for an ordinary string literal: quotes get a backslash (an
    /// escaped quote stays as it is); other escape sequences are the same in both.
    /// </summary>
    private static string Escape(string text)
    {
        StringBuilder escaped = new StringBuilder();
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '\\' && i + 1 < text.Length)
            {
                escaped.Append(c).Append(text[i + 1]);
                i++;
            }
            else if (c == '"')
            {
                escaped.Append("\\\"");
            }
            else
            {
                escaped.Append(c);
            }
        }

        return escaped.ToString();
    }
}
