/// <summary>
/// The scan passes of SourceInfoPass, in the order they run, and the declaration sections that
/// DeclarationConverter is told about. The InheritedMembers pass records each class's implemented
/// interfaces at its closing brace and copies its base class's members.
/// </summary>
public enum ScanPass
{
    None,
    TypesAndStaticMembers,
    BaseClasses,
    InheritedMembers,
    BaseInterfaceMembers,
    Members,
    FieldInitializers,
    LocalDeclaration
}
