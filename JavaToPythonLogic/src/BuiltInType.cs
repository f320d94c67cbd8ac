/// <summary>
/// The kind of a Java built-in type: a primitive, its boxed class (which gives the same kind), or
/// String. None stands for every other type.
/// </summary>
internal enum BuiltInType
{
    None,
    Boolean,
    Byte,
    Char,
    Short,
    Int,
    Long,
    Float,
    Double,
    String
}
