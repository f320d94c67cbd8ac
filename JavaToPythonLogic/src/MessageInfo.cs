using JavaToPythonLogic;

/// <summary>
/// The registered text of one message kind. LineIsConverted is true where the line the message
/// concerns is still converted (the message only warns), false where it is left unconverted.
/// </summary>
internal sealed class MessageInfo
{
    public string Text { get; }
    public AnnotationTypes Severity { get; }
    public bool LineIsConverted { get; }

    public MessageInfo(string text, AnnotationTypes severity, bool lineIsConverted)
    {
        Text = text;
        Severity = severity;
        LineIsConverted = lineIsConverted;
    }
}
