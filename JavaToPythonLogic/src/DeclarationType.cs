/// <summary>
/// What a statement at type level declares. MethodLogic (the default) is an ordinary statement;
/// NoDeclaration is a line that declares nothing (used by the enum member parser).
/// </summary>
internal enum DeclarationType
{
    MethodLogic,
    NoDeclaration,
    APIDeclaration,
    StandardMethodHeader,
    ConstructorMethodHeader,
    ClassHeader,
    InterfaceHeader,
    RecordHeader,
    EnumHeader,
    EnumConstant,
    FieldDeclaration,
    ImportStatement,
    PackageStatement
}
