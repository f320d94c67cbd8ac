/// <summary>
/// A declared type split into its name, its type arguments and its array brackets, e.g. a method's
/// return type or the type a qualifier expression resolves to.
/// </summary>
internal sealed class ParsedType
{
    public string TypeName { get; }

    public string TypeArguments { get; }

    public string ArrayBrackets { get; }

    public ParsedType(string typeName, string typeArguments, string arrayBrackets)
    {
        TypeName = typeName ?? "";
        TypeArguments = typeArguments ?? "";
        ArrayBrackets = arrayBrackets ?? "";
    }
}
