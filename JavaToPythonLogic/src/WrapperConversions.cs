using System.Collections.Generic;

/// <summary>
/// Java wrapper classes (Integer, Long, Double, ...): their constructors, which only box a value,
/// and their constants.
/// </summary>
internal static class WrapperConversions
{
    private static readonly HashSet<string> WrapperTypes = new HashSet<string>
    {
        "Integer", "Long", "Short", "Byte", "Double", "Float", "Boolean", "Character",
        "java.lang.Integer", "java.lang.Long", "java.lang.Short", "java.lang.Byte", "java.lang.Double", "java.lang.Float", "java.lang.Boolean", "java.lang.Character",
    };

    /// <summary>
    /// The values of the wrapper constants, as Python literals.
    /// </summary>
    private static readonly Dictionary<string, string> Constants = new Dictionary<string, string>
    {
        { "Integer.MAX_VALUE", "2147483647" },
        { "Integer.MIN_VALUE", "-2147483648" },
        { "Integer.SIZE", "32" },
        { "Integer.BYTES", "4" },
        { "Long.MAX_VALUE", "9223372036854775807" },
        { "Long.MIN_VALUE", "-9223372036854775808" },
        { "Long.SIZE", "64" },
        { "Long.BYTES", "8" },
        { "Short.MAX_VALUE", "32767" },
        { "Short.MIN_VALUE", "-32768" },
        { "Byte.MAX_VALUE", "127" },
        { "Byte.MIN_VALUE", "-128" },
        { "Character.MAX_VALUE", "'\\uffff'" },
        { "Character.MIN_VALUE", "'\\u0000'" },
        { "Double.MAX_VALUE", "1.7976931348623157e+308" },
        { "Double.MIN_VALUE", "5e-324" },
        { "Double.POSITIVE_INFINITY", "float('inf')" },
        { "Double.NEGATIVE_INFINITY", "float('-inf')" },
        { "Double.NaN", "float('nan')" },
        { "Float.MAX_VALUE", "3.4028234663852886e+38" },
        { "Float.MIN_VALUE", "1.401298464324817e-45" },
        { "Float.POSITIVE_INFINITY", "float('inf')" },
        { "Float.NEGATIVE_INFINITY", "float('-inf')" },
        { "Float.NaN", "float('nan')" },
        { "Boolean.TRUE", "true" },
        { "Boolean.FALSE", "false" },
    };

    /// <summary>
    /// Types whose declaration without an initializer holds a new instance. A Java field or
    /// variable of any class type starts out as null, whatever the class, so no type does: the
    /// declaration converters then give None or the primitive default.
    /// </summary>
    public static bool IsInstantiatedByDefault(string typeName)
    {
        return false;
    }

    /// <summary>
    /// The wrapper constants become their values: "Integer.MAX_VALUE" gives "2147483647",
    /// "Double.NaN" gives "float('nan')".
    /// </summary>
    public static void ReplaceWrapperConstants(ref string line, bool isVariableDeclaration)
    {
        if (line.IndexOf('.') == -1)
            return;

        foreach (KeyValuePair<string, string> constant in Constants)
        {
            int index = -1;
            while ((index = CodeText.IndexOfWord(line, constant.Key, index + 1, true)) > -1)
            {
                if (index > 0 && line[index - 1] == '.')
                    continue;

                line = StringHelper.ReplaceAt(line, index, constant.Key.Length, constant.Value);
                index += constant.Value.Length - 1;
            }
        }
    }

    /// <summary>
    /// True for the wrapper classes, whose "new Integer(5)" is only the value 5 in Python.
    /// </summary>
    public static bool IsWrapperType(string typeName)
    {
        return typeName is not null && WrapperTypes.Contains(typeName.Trim());
    }
}
