/// <summary>
/// The scan passes of SourceInfoPass, in the order they run, and the declaration sections that
/// DeclarationConverter is told about. InheritedMembers collects each class's implemented
/// interfaces and records them at its closing brace.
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
