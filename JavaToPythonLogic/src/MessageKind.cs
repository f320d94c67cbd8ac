/// <summary>
/// The kinds of message the converter writes as a comment before a line it could not convert
/// faithfully. Each kind is registered once, with its text and severity, in
/// AppTask.AddConversionMessages (with ConversionMessages.AddCommonMessages, JavaConversionMessages
/// and PythonConversionMessages).
/// </summary>
internal enum MessageKind
{
    RecordsNotConverted,
    JavaFormatSpecifierCannotBeConverted,
    SettingFormatSpecifierMaximumStringWidth,
    JavaIsLetterVsPythonIsAlpha,
    JavaIsLetterOrDigitVsPythonIsAlnum,
    FinalParameter,
    UnsignedRightShift,
    LabelsOrGotos,
    JavaImportStaticCouldNotBeConverted,
    SynchronizedMethod,
    SynchronizedBlock,
    NativeInterface,
    ComplexEnum,
    AnnotationInterface,
    Annotations,
    MethodThrowsClause,
    LocalClass,
    SwitchExpressionNotConverted,
    ConstructorOutsideOfClass,
    AnonymousInnerClassCouldNotBeConverted,
    CasePatternVariable,
    FinalCatchParameter,
    FlexibleConstructorBody,
    ForLoopPatternVariable,
    GenericSuperConstraint,
    InstanceOfOperatorPatternVariable,
    MethodOverloads,
    MultipleConstructors,
    NonSealedClass,
    OriginalVariableMarkedFinal,
    SealedInterface,
    Strictfp
}
