/// <summary>
/// One type that a tracked class implements or extends, by its registry name and generic arity.
/// </summary>
internal sealed class InheritedType
{
    public string Name { get; }

    public int GenericParameterCount { get; }

    public InheritedType(string name, int genericParameterCount)
    {
        Name = name;
        GenericParameterCount = genericParameterCount;
    }
}
