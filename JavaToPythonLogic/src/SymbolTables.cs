using JavaToPythonLogic;

/// <summary>
/// Answers whether a member access in the code names a member the user declared, so that the
/// translator leaves it alone instead of treating it as the Java library method of that name.
/// </summary>
internal sealed class SymbolTables
{
    /// <summary>
    /// The tables of the conversion in progress (they live in the member registry).
    /// </summary>
    public static SymbolTables Current { get; } = new SymbolTables();

    private SymbolTables()
    {
    }

    /// <summary>
    /// For "qualifier.member" (with its "()" when includesArguments is true), returns the user
    /// method the call reaches: a method of that name in the user class that is the static type
    /// of the qualifier (this, super and self mean the current class). Returns null for a library
    /// member, or when the qualifier's type is unknown or not a user class.
    /// </summary>
    public object Find(string memberText, bool includesArguments)
    {
        string text = memberText.Trim();
        if (includesArguments)
        {
            int open = text.LastIndexOf('(');
            if (open > -1)
                text = text.Substring(0, open);
        }

        int dot = text.LastIndexOf('.');
        if (dot <= 0)
            return MemberRegistry.Instance.FindMethod("", text);

        string qualifier = text.Substring(0, dot).Trim();
        string member = text.Substring(dot + 1).Trim();
        if (qualifier == "this" || qualifier == "super" || qualifier == "self")
            return MemberRegistry.Instance.FindMethod("", member);

        if (!TypeAnalyzer.SplitTypeName(qualifier, out string typeName, out _, out string arrayBrackets, false, false) ||
            arrayBrackets.Length > 0 || !MemberRegistry.Instance.IsDefinedClass(typeName))
            return null;

        return MemberRegistry.Instance.FindMethod(typeName, member);
    }
}
