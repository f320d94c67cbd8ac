using System;
using System.Collections.Generic;
using System.Text;
using JavaToPythonLogic;

/// <summary>
/// The messages the converter writes as comment lines before the lines they concern: the registry
/// of every kind's text (filled once per process by AppTask.AddConversionMessages) and the kinds
/// raised for the line being converted.
/// </summary>
internal static class ConversionMessages
{
    /// <summary>
    /// The text, severity and flag of each kind; registered once, before the first conversion.
    /// </summary>
    public static readonly Dictionary<MessageKind, MessageInfo> Registry = new();

    /// <summary>
    /// The comment marker of the pass that writes the messages: "//" in the main pass, whose
    /// comment lines the final pass turns into "#"; AppCore sets "#" for the final pass, whose
    /// output is not processed again.
    /// </summary>
    public static string CommentMarker = "//";

    /// <summary>
    /// Kinds raised for the current line, in the order raised; a kind raised twice on one line
    /// is kept once.
    /// </summary>
    static readonly List<MessageKind> _pending = new();

    static ConversionMessages()
    {
        AppTask.AddConversionMessages(Registry);
    }

    /// <summary>
    /// Language-independent kinds: pattern variables, which the converter does not carry over in
    /// any of its statement forms.
    /// </summary>
    public static void AddCommonMessages(Dictionary<MessageKind, MessageInfo> messages)
    {
        messages.Add(MessageKind.CasePatternVariable, new MessageInfo("'case' pattern variables are not converted by " + AppCore.CurrentProductName + ":", AnnotationTypes.Task, false));
        messages.Add(MessageKind.ForLoopPatternVariable, new MessageInfo("'for' loop pattern variables are not converted by " + AppCore.CurrentProductName + ":", AnnotationTypes.Task, false));
        messages.Add(MessageKind.InstanceOfOperatorPatternVariable, new MessageInfo("'instanceof' pattern variables are not converted by " + AppCore.CurrentProductName + ":", AnnotationTypes.Task, false));
    }

    public static void AddMessage(MessageKind kind)
    {
        if (!_pending.Contains(kind))
            _pending.Add(kind);
    }

    public static void ResetLine()
    {
        _pending.Clear();
    }

    /// <summary>
    /// Writes the pending messages as comment lines, indented like the current line, and clears
    /// them. Output lines are joined by CRLF, so only a non-empty output gets a leading CRLF.
    /// </summary>
    public static void InsertMessages(StringBuilder output)
    {
        string indent = LeadingWhitespace(ConversionState.CurrentLine);

        foreach (MessageKind kind in _pending)
        {
            if (output.Length > 0)
                output.Append("\r\n");

            output.Append(indent + MessageLine(kind, CommentMarker));
        }

        _pending.Clear();
    }

    /// <summary>
    /// True for a message line written by InsertMessagesBefore or AttachMessage, so the main pass leaves its
    /// indentation as it is.
    /// </summary>
    public static bool IsMessageLine(string rawLine)
    {
        string trimmed = rawLine.TrimStart();

        foreach (AnnotationTypes severity in Enum.GetValues<AnnotationTypes>())
        {
            if (trimmed.StartsWith(CommentHelper.Marker + " " + SeverityLabel(severity), StringComparison.Ordinal))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Inserts the pending messages as Java comment lines before lines[i] (used before the passes
    /// run, while comments are still Java comments); addLines is the number inserted.
    /// </summary>
    public static void InsertMessagesBefore(List<string> lines, int i, out int addLines)
    {
        addLines = 0;
        string indent = LeadingWhitespace(lines[i]);

        foreach (MessageKind kind in _pending)
        {
            lines.Insert(i + addLines, indent + MessageLine(kind, CommentHelper.Marker));
            addLines++;
        }

        _pending.Clear();
    }

    /// <summary>
    /// Attaches a message to the later line lines[i] by inserting its comment line before it;
    /// a second call for the same line inserts nothing.
    /// </summary>
    public static void AttachMessage(List<string> lines, int i, MessageKind kind)
    {
        string messageLine = LeadingWhitespace(lines[i]) + MessageLine(kind, CommentHelper.Marker);

        if (i > 0 && lines[i - 1] == messageLine)
            return;

        lines.Insert(i, messageLine);
    }

    /// <summary>
    /// Reports a line whose conversion threw: the line itself is not written, so the message
    /// and the original line are written as comments in its place. A nested conversion writes
    /// nothing, because its output is spliced into a line of the outer one.
    /// </summary>
    public static void AddConversionError(StringBuilder output, bool isNested = false, Exception ex = null)
    {
        if (Diagnostics.IsEnabled)
            Diagnostics.LogLine(ConversionState.CurrentLine + " -> " + ex?.GetType().Name, "ConversionError", "", isNested);

        _pending.Clear();

        if (isNested)
            return;

        string indent = LeadingWhitespace(ConversionState.CurrentLine);

        if (output.Length > 0)
            output.Append("\r\n");

        output.Append(indent + CommentMarker + " " + SeverityLabel(AnnotationTypes.Task) + " The following line could not be converted by " + AppCore.CurrentProductName + ":");
        output.Append("\r\n" + indent + CommentMarker + " " + ConversionState.CurrentLine.Trim());
    }

    static string MessageLine(MessageKind kind, string marker)
    {
        if (Registry.TryGetValue(kind, out MessageInfo info))
            return marker + " " + SeverityLabel(info.Severity) + " " + info.Text;

        return marker + " " + SeverityLabel(AnnotationTypes.Task) + " " + kind + ":";
    }

    static string SeverityLabel(AnnotationTypes severity)
    {
        return severity switch
        {
            AnnotationTypes.Task => "TODO TASK:",
            AnnotationTypes.Warning => "WARNING:",
            _ => "NOTE:"
        };
    }

    static string LeadingWhitespace(string line)
    {
        if (line == null)
            return "";

        return line.Substring(0, line.Length - line.TrimStart().Length);
    }
}
