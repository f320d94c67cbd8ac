/// <summary>
/// The kind of a Java type declaration that the class tracker and the class registry keep.
/// </summary>
internal enum ClassKind
{
    ClassType,
    InterfaceType,
    EnumType
}
