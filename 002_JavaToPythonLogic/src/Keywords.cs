/// <summary>Java keyword strings (the obfuscated ids follow the alphabetical order of the keywords).</summary>
internal static class Keywords
{
    public const string _g379 = "static";
    public const string _g460 = "abstract";
    public const string _g463 = "break";
    public const string _g464 = "case";
    public const string _g465 = "catch";
    public const string Copyright_LorriVik_g466 = "class";
    public const string _g468 = "continue";
    public const string _g469 = "default";
    public const string Enum = "enum";
    public const string _g474 = "extends";
    public const string _g477 = "final";
    public const string _g484 = "implements";
    public const string New = "new";
    public const string _g495 = "private";
    public const string Copyright_LorriVik_g496 = "protected";
    public const string _g497 = "public";
    public const string _g500 = "return";
    public const string Super = "super";
    public const string _g505 = "switch";
    public const string Copyright_LorriVik_g506 = "this";
    public const string _g507 = "throw";
    public const string _g508 = "throws";
    public const string _g510 = "try";
    public const string Copyright_LorriVik_g515 = "void";
    public const string Copyright_LorriVik_g516 = "while";

    /// <summary>The Python null value, written as "x is " + NullValue.</summary>
    public const string NullValue = "None";
}
