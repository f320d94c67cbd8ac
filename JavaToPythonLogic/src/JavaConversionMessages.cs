/*
 * Fills a message table keyed by MessageKind with the text shown for Java constructs that have no
 * direct Python form or are left unconverted. Each entry pairs that text with an annotation type,
 * either Task or Warning, and a flag.
 */
using System.Collections.Generic;
using JavaToPythonLogic;

/// <summary>
/// Messages about Java-source constructs that AppTask does not register itself.
/// </summary>
internal static class JavaConversionMessages
{
    /// <summary>
    /// Dictionary.Add throws ArgumentException on a key already present, so this runs once per
    /// dictionary and no other registrar may add these kinds.
    /// </summary>
    public static void AddMessages(Dictionary<MessageKind, MessageInfo> messages)
    {
        // The product name is read and concatenated when AddMessages runs, so a later change to it
        // does not reach this text.
        messages.Add(MessageKind.AnonymousInnerClassCouldNotBeConverted, new MessageInfo("This anonymous inner class could not be converted by " + AppCore.CurrentProductName + ":", AnnotationTypes.Task, false));
        messages.Add(MessageKind.FinalCatchParameter, new MessageInfo("There is no Python equivalent to Java's 'final' catch parameters:", AnnotationTypes.Task, true));
        messages.Add(MessageKind.FlexibleConstructorBody, new MessageInfo("Statements before a 'this' or 'super' constructor call are not converted by " + AppCore.CurrentProductName + ":", AnnotationTypes.Task, false));
        messages.Add(MessageKind.GenericSuperConstraint, new MessageInfo("There is no Python equivalent to Java's generic 'super' constraints:", AnnotationTypes.Warning, true));
        messages.Add(MessageKind.NonSealedClass, new MessageInfo("There is no Python equivalent to Java's 'non-sealed' classes:", AnnotationTypes.Warning, true));
        messages.Add(MessageKind.OriginalVariableMarkedFinal, new MessageInfo("There is no Python equivalent to Java's 'final' local variables:", AnnotationTypes.Warning, true));
        messages.Add(MessageKind.SealedInterface, new MessageInfo("There is no Python equivalent to Java's 'sealed' interfaces:", AnnotationTypes.Warning, true));
        messages.Add(MessageKind.Strictfp, new MessageInfo("There is no Python equivalent to Java's 'strictfp' modifier:", AnnotationTypes.Warning, true));
    }
}
