using System.Text;

/// <summary>Merges a blank final-pass line into the blank line before it (ConvertJava).</summary>
internal static class LineMerger
{
    /// <summary>
    /// A blank line is merged into the blank line before it: runs of blank lines (the main pass
    /// leaves one wherever a Java brace line or a removed declaration stood) become one, and the
    /// output does not start with one. Returns true when the line is merged, so the caller does not
    /// append it; any other line gives false.
    /// </summary>
    public static bool TryMergeLine(string line, StringBuilder converted)
    {
        if (!string.IsNullOrWhiteSpace(line))
            return false;

        if (converted.Length == 0)
            return true;

        int lastLineStart = converted.Length;
        while (lastLineStart > 0 && converted[lastLineStart - 1] != '\n')
            lastLineStart--;

        for (int i = lastLineStart; i < converted.Length; i++)
        {
            if (!char.IsWhiteSpace(converted[i]))
                return false;
        }

        return true;
    }
}
