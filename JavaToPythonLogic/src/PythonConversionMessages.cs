using System.Collections.Generic;
using JavaToPythonLogic;

/// <summary>
/// Messages about what Python cannot express, for kinds that AppTask does not register itself.
/// </summary>
internal static class PythonConversionMessages
{
    public static void AddMessages(Dictionary<MessageKind, MessageInfo> messages)
    {
        messages.Add(MessageKind.MethodOverloads, new MessageInfo("Python does not allow method overloads (only the last definition is kept):", AnnotationTypes.Task, true));
        messages.Add(MessageKind.MultipleConstructors, new MessageInfo("Python does not allow multiple constructors (only one '__init__' is kept):", AnnotationTypes.Task, true));
    }
}
