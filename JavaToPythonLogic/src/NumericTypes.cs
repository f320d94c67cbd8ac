using System;
using System.Collections.Generic;

/// <summary>Java numeric type names.</summary>
internal static class NumericTypes
{
    static readonly HashSet<string> IntegralTypes = new(StringComparer.Ordinal)
    {
        "byte", "short", "int", "long",
        "Byte", "Short", "Integer", "Long", "BigInteger",
        "AtomicInteger", "AtomicLong"
    };

    /// <summary>
    /// True for the whole-number types, primitive or boxed (also BigInteger and the atomic
    /// counters), simple or qualified ("java.lang.Integer"). char is not one: its default value is
    /// a character, not 0.
    /// </summary>
    public static bool IsIntegralType(string typeName)
    {
        if (string.IsNullOrEmpty(typeName))
            return false;

        string name = typeName.Trim();
        int dot = name.LastIndexOf('.');
        if (dot > -1 && (name.StartsWith("java.lang.", StringComparison.Ordinal) || name.StartsWith("java.math.", StringComparison.Ordinal)
            || name.StartsWith("java.util.concurrent.atomic.", StringComparison.Ordinal)))
            name = name[(dot + 1)..];

        return IntegralTypes.Contains(name);
    }
}
