/// <summary>
/// Line comments: the marker, finding and extracting a trailing comment, and commenting a line
/// out. Lines still carry Java "//" comments after the main pass; the final pass turns them
/// into "#".
/// </summary>
internal static class CommentHelper
{
    /// <summary>The line-comment marker.</summary>
    public const string Marker = "//";

    /// <summary>The line-comment marker, as tested at the start of a line.</summary>
    public const string CommentLinePrefix = "//";

    /// <summary>The line-comment marker, as tested at the start of a source line in the first pass.</summary>
    public const string SourceCommentPrefix = "//";

    /// <summary>
    /// Index of the "//" that starts a trailing line comment outside literals, or -1. A "/*" after
    /// it is part of the comment.
    /// </summary>
    public static int IndexOfComment(string line)
    {
        return CodeText.IndexOfOutsideLiterals(line, Marker, 0, true);
    }

    /// <summary>
    /// Splits off a trailing "//" comment: comment is the text after the marker, and line keeps
    /// the text before it without trailing whitespace. Without a comment, comment is "" and line
    /// is unchanged.
    /// </summary>
    public static void ExtractComment(ref string line, out string comment)
    {
        comment = "";
        if (string.IsNullOrEmpty(line))
            return;
        int index = IndexOfComment(line);
        if (index == -1)
            return;
        comment = line.Substring(index + Marker.Length);
        line = line.Substring(0, index).TrimEnd();
    }

    /// <summary>The line commented out, keeping its indentation.</summary>
    public static string CommentOut(string line)
    {
        line ??= "";
        string indent = CodeText.GetIndent(line);
        return indent + Marker + line.Substring(indent.Length);
    }
}
