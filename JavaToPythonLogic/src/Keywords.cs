/// <summary>Java keyword strings.</summary>
internal static class Keywords
{
    /// <summary>
    /// Each value is the lowercase Java keyword exactly as it appears in source. Because these are
    /// const, their values are copied into the code that uses them, so changing one means
    /// rebuilding that code.
    /// </summary>
    public const string Static = "static";
    public const string Abstract = "abstract";
    public const string Break = "break";
    public const string Case = "case";
    public const string Catch = "catch";
    public const string Class = "class";
    public const string Continue = "continue";
    public const string Default = "default";
    public const string Enum = "enum";
    public const string Extends = "extends";
    public const string Final = "final";
    public const string Implements = "implements";
    public const string New = "new";
    public const string Private = "private";
    public const string Protected = "protected";
    public const string Public = "public";
    public const string Return = "return";
    public const string Super = "super";
    public const string Switch = "switch";
    public const string This = "this";
    public const string Throw = "throw";
    /// <summary>
    /// This value begins with the text of Throw, so a check for whether text starts with Throw also
    /// matches "throws". Whole-word matching is needed to tell the two keywords apart.
    /// </summary>
    public const string Throws = "throws";
    public const string Try = "try";
    public const string Void = "void";
    public const string While = "while";

    /// <summary>The Python null value, written as "x is " + NullValue.</summary>
    public const string NullValue = "None";
}
