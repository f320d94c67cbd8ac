using System.Collections.Generic;

/// <summary>
/// The names of the instance pseudo-fields every class registers ("this", typed as the class;
/// "super", typed as its base class) and the other Java words the main pass treats specially.
/// Self is written as the qualifier of an instance member ("this.x"); the final pass turns it
/// into "self".
/// </summary>
internal static class PythonKeywords
{
    public const string Self = "this";
    public const string Super = "super";

    /// <summary>The "new" keyword.</summary>
    public const string New = "new";

    private static readonly HashSet<string> JavaReserved = new HashSet<string>
    {
        "abstract", "assert", "boolean", "break", "byte", "case", "catch", "char", "class", "const",
        "continue", "default", "do", "double", "else", "enum", "extends", "final", "finally", "float",
        "for", "goto", "if", "implements", "import", "instanceof", "int", "interface", "long", "native",
        "new", "package", "private", "protected", "public", "return", "short", "static", "strictfp",
        "super", "switch", "synchronized", "this", "throw", "throws", "transient", "try", "void",
        "volatile", "while", "true", "false", "null"
    };

    /// <summary>True when the word is a Java keyword or literal, so it cannot be a variable name.</summary>
    public static bool IsReservedWord(string word)
    {
        return word is not null && JavaReserved.Contains(word);
    }
}
