/// <summary>
/// A variable's type as it was written in its declaration, before class or alias resolution.
/// When the type name is a type parameter in scope, AliasIndex is its slot in the
/// TypeAliasRegistry (-1 otherwise), so the bound can be looked up again later.
/// </summary>
internal sealed class DeclaredTypeInfo
{
    public string TypeName { get; }
    public string GenericParameters { get; }
    public int AliasIndex { get; private set; }

    public DeclaredTypeInfo(string typeName, string genericParameters)
    {
        TypeName = typeName ?? "";
        GenericParameters = genericParameters ?? "";
        AliasIndex = TypeAliasRegistry.Instance.GetAliasIndex(TypeName);
    }

    public DeclaredTypeInfo Clone
    {
        get
        {
            return (DeclaredTypeInfo)MemberwiseClone();
        }
    }

    public void ClearAlias()
    {
        AliasIndex = -1;
    }
}
