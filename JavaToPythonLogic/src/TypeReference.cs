using System;

/// <summary>
/// A reference to a type as a class header or a registry lookup names it: its simple name, the
/// name as written, the full name the registries are keyed by, and its type arguments. Two
/// references are equal when full name and type arguments are, so sets of them hold each once.
/// </summary>
internal sealed class TypeReference : IEquatable<TypeReference>
{
    public string SimpleName { get; }

    public string WrittenName { get; }

    public string Name { get; }

    public string TypeArguments { get; }

    public int GenericParameterCount { get; }

    public TypeReference(string simpleName, string writtenName, string name, string typeArguments)
    {
        SimpleName = simpleName ?? "";
        WrittenName = writtenName ?? "";
        Name = name ?? "";
        TypeArguments = typeArguments ?? "";
        GenericParameterCount = GenericParameterFunctions.CountParameters(TypeArguments);
    }

    public bool Equals(TypeReference other)
    {
        return other is not null && Name == other.Name && TypeArguments == other.TypeArguments;
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as TypeReference);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Name, TypeArguments);
    }

    public override string ToString()
    {
        return Name + TypeArguments;
    }
}
