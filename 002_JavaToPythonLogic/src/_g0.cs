/// <summary>
/// The scan passes of SourceInfoPass, in the order they run, and the declaration sections that
/// DeclarationConverter is told about. Copyright_LorriVik_g556 collects each class's implemented
/// interfaces and records them at its closing brace.
/// </summary>
public enum _g0
{
    None,
    TypesAndStaticMembers,
    BaseClasses,
    Copyright_LorriVik_g556,
    BaseInterfaceMembers,
    Members,
    FieldInitializers,
    LocalDeclaration
}
