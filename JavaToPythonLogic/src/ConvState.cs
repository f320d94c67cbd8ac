/*
 * Holds the state of one open block during conversion: its block type, whether it still waits for
 * its opening or its closing brace, and the text to emit when it closes.
 */
using System.Text;

internal sealed class ConvState
{
    public BlockType Type { get; private set; }
    public BlockState State { get; private set; }
    public string ExitText { get; private set; } = "";

    public ConvState(BlockType type)
    {
        Type = type;
        State = BlockState.WaitingForOpeningBrace;
    }

    public ConvState(BlockType type, BlockState state)
    {
        Type = type;
        State = state;
    }

    public ConvState Clone => (ConvState)MemberwiseClone();

    public void SetExitText(string text)
    {
        ExitText = text;
    }

    public void WaitForClosingBrace() => State = BlockState.WaitingForClosingBrace;

    public void ChangeElseIfToElse()
    {
        if (Type == BlockType.ElseIfBlock) Type = BlockType.ElseBlock;
    }

    /// <summary>
    /// Writes the exit text first, then the closing line unless it is only "}" or "};", then the
    /// pending comment. Clearing comment through the ref stops the caller from writing the comment
    /// a second time.
    /// </summary>
    public void AppendClosingLine(string line, StringBuilder converted, ref string comment, bool keepSemicolon)
    {
        if (ExitText.Length > 0)
            converted.Append(ExitText);

        if (line.Trim() != "}" && line.Trim() != "};")
        {
            if (keepSemicolon)
                converted.Append("\r\n" + line);
            else
                converted.Append("\r\n" + line.TrimEnd(';'));
        }

        if (comment.Length > 0)
        {
            converted.Append(" " + CommentHelper.Marker + comment);
            comment = "";
        }
    }
}
