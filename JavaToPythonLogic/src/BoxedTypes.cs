using System.Collections.Generic;

/// <summary>
/// The Java wrapper classes of the primitive types.
/// </summary>
internal static class BoxedTypes
{
    private static readonly HashSet<string> Names = new HashSet<string>
    {
        "Boolean", "Byte", "Character", "Short", "Integer", "Long", "Float", "Double",
        "java.lang.Boolean", "java.lang.Byte", "java.lang.Character", "java.lang.Short",
        "java.lang.Integer", "java.lang.Long", "java.lang.Float", "java.lang.Double"
    };

    /// <summary>
    /// True for a wrapper class name, simple or qualified with java.lang.
    /// </summary>
    public static bool IsBoxedType(string typeName)
    {
        return typeName != null && Names.Contains(typeName.Trim());
    }
}
