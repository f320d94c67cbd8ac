/// <summary>
/// A declared type split into its name, its type arguments and its array brackets, e.g. a method's
/// return type or the type a qualifier expression resolves to.
/// </summary>
internal sealed class _g388
{
    public string TypeName { get; }

    public string _g368 { get; }

    public string ArrayBrackets { get; }

    public _g388(string typeName, string typeArguments, string arrayBrackets)
    {
        TypeName = typeName ?? "";
        _g368 = typeArguments ?? "";
        ArrayBrackets = arrayBrackets ?? "";
    }
}
