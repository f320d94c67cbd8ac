/*
 * Fills a shared message table for Java to Python conversion. The common, Java and Python message
 * sets go in first, then one entry for each construct this converter does not carry over. Each
 * entry pairs a message kind with the text placed above the affected line, an annotation type
 * (Task or Warning) and a flag. Dictionary.Add throws ArgumentException on a duplicate key, so
 * none of these kinds may already be in the table, and calling this twice on one dictionary fails.
 */
using JavaToPythonLogic;

internal static class AppTask
{
    public static void AddConversionMessages(System.Collections.Generic.Dictionary<MessageKind, MessageInfo> messages)
    {
        // The shared sets are registered first. If one of them already holds a kind added below,
        // the matching Add throws rather than overriding it.
        ConversionMessages.AddCommonMessages(messages);
        JavaConversionMessages.AddMessages(messages);
        PythonConversionMessages.AddMessages(messages);

        // The product name is read when this method runs and built into the text, so a later
        // change to AppCore.CurrentProductName does not reach entries already added.
        messages.Add(MessageKind.RecordsNotConverted, new MessageInfo("Java 'records' are not converted by " + AppCore.CurrentProductName + ":", AnnotationTypes.Task, false));
        messages.Add(MessageKind.JavaFormatSpecifierCannotBeConverted, new MessageInfo("The following line has a Java format specifier which cannot be directly translated to Python:", AnnotationTypes.Task, false));
        messages.Add(MessageKind.SettingFormatSpecifierMaximumStringWidth, new MessageInfo("Python does not allow setting maximum string width in format specifiers:", AnnotationTypes.Task, true));
        messages.Add(MessageKind.JavaIsLetterVsPythonIsAlpha, new MessageInfo("Java 'isLetter' is not identical to Python 'isalpha' (review Java and Python documentation):", AnnotationTypes.Warning, true));
        messages.Add(MessageKind.JavaIsLetterOrDigitVsPythonIsAlnum, new MessageInfo("Java 'isLetterOrDigit' is not identical to Python 'isalnum' (review Java and Python documentation):", AnnotationTypes.Warning, true));
        messages.Add(MessageKind.FinalParameter, new MessageInfo("There is no Python equivalent to Java's 'final' parameters:", AnnotationTypes.Task, true));
        messages.Add(MessageKind.UnsignedRightShift, new MessageInfo("There is no Python equivalent to Java's unsigned right shift operator:", AnnotationTypes.Task, false));
        messages.Add(MessageKind.LabelsOrGotos, new MessageInfo("There is no Python equivalent to Java labels and gotos:", AnnotationTypes.Task, false));
        messages.Add(MessageKind.JavaImportStaticCouldNotBeConverted, new MessageInfo("Java 'import static' statements are not converted by " + AppCore.CurrentProductName + ":", AnnotationTypes.Task, false));
        messages.Add(MessageKind.SynchronizedMethod, new MessageInfo("Synchronized methods are not converted by " + AppCore.CurrentProductName + ":", AnnotationTypes.Task, true));
        messages.Add(MessageKind.SynchronizedBlock, new MessageInfo("Synchronized blocks are not converted by " + AppCore.CurrentProductName + ":", AnnotationTypes.Task, false));
        messages.Add(MessageKind.NativeInterface, new MessageInfo("Java Native Interface methods are not converted by " + AppCore.CurrentProductName + ":", AnnotationTypes.Task, false));
        messages.Add(MessageKind.ComplexEnum, new MessageInfo("Complex Java enums are not converted by " + AppCore.CurrentProductName + ":", AnnotationTypes.Task, false));
        messages.Add(MessageKind.AnnotationInterface, new MessageInfo("There is no Python equivalent to Java annotation interfaces:", AnnotationTypes.Task, false));
        messages.Add(MessageKind.Annotations, new MessageInfo("Java annotations have no direct Python equivalent:", AnnotationTypes.Task, true));
        // This entry names the target language through LanguageInfo rather than the product, and
        // it is a Warning, like the isLetter entries, rather than a Task.
        messages.Add(MessageKind.MethodThrowsClause, new MessageInfo("Method 'throws' clauses are not available in " + LanguageInfo.TargetLanguageName + ":", AnnotationTypes.Warning, true));
        messages.Add(MessageKind.LocalClass, new MessageInfo("Local classes are not converted by " + AppCore.CurrentProductName + ":", AnnotationTypes.Task, false));
        messages.Add(MessageKind.SwitchExpressionNotConverted, new MessageInfo("The following 'switch expression' cannot be converted by " + AppCore.CurrentProductName + ":", AnnotationTypes.Task, false));
        messages.Add(MessageKind.ConstructorOutsideOfClass, new MessageInfo("The following constructor is declared outside of its associated class:", AnnotationTypes.Warning, true));
    }
}
