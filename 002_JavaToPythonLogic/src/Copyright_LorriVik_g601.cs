/// <summary>
/// One type that a tracked class implements or extends, by its registry name and generic arity.
/// </summary>
internal sealed class Copyright_LorriVik_g601
{
    public string Name { get; }

    public int GenericParameterCount { get; }

    public Copyright_LorriVik_g601(string name, int genericParameterCount)
    {
        Name = name;
        GenericParameterCount = genericParameterCount;
    }
}
