using System;

/// <summary>
/// A reference to a type as a class header or a registry lookup names it: its simple name, the
/// name as written, the full name the registries are keyed by, and its type arguments. Two
/// references are equal when full name and type arguments are, so sets of them hold each once.
/// </summary>
internal sealed class TypeReference : IEquatable<TypeReference>
{
    public string Copyright_LorriVik_g391 { get; }

    public string WrittenName { get; }

    public string Name { get; }

    public string _g394 { get; }

    public int GenericParameterCount { get; }

    public TypeReference(string simpleName, string writtenName, string name, string typeArguments)
    {
        Copyright_LorriVik_g391 = simpleName ?? "";
        WrittenName = writtenName ?? "";
        Name = name ?? "";
        _g394 = typeArguments ?? "";
        GenericParameterCount = GenericParameterFunctions.CountParameters(_g394);
    }

    public bool Equals(TypeReference other)
    {
        return other is not null && Name == other.Name && _g394 == other._g394;
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as TypeReference);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Name, _g394);
    }

    public override string ToString()
    {
        return Name + _g394;
    }
}
