/*
 * Resolves a declared variable's type and keeps its name, field status and the type converter
 * built from the resolved type. The constructor swaps in a registered class's full name when one
 * matches the type name and the generic arity. It also keeps a separate DeclaredTypeInfo made from
 * the name as written. ResolveAlias can later replace the type from an alias entry. Each change to
 * the type rebuilds the converter, so TypeConverter always matches the current TypeName,
 * GenericParameters and ArrayBrackets.
 */
using JavaToPythonLogicCS;
using JavaToPythonLogic;
using System.Collections.Generic;

#nullable disable

namespace LorriVik_for_Java_To_Python_Logic;

/// <summary>
/// Holds a declared variable's name and type details.
/// </summary>
internal sealed class VariableDeclarationInfo
{
    public string Name { get; }

    public bool IsField { get; }

    public DeclaredTypeInfo DeclaredType { get; private set; }

    public string TypeName { get; private set; }

    public string GenericParameters { get; private set; }

    public string ArrayBrackets { get; private set; }

    public VariableTypeConverter TypeConverter { get; private set; }

    public HashSet<BuiltInType> AssignedTypes { get; private set; } = new HashSet<BuiltInType>();

    public VariableDeclarationInfo(string name, string typeName, string arrayBrackets, string genericParameters,
        bool isField)
    {
        // The count is passed to the class lookup, so only a registered class with a matching
        // generic arity replaces the name.
        int genericParameterCount = GenericParameterFunctions.CountParameters(genericParameters);

        if (MemberRegistry.Instance.TryGetClass(typeName, genericParameterCount, out ClassConversionCS classDefinition))
            TypeName = classDefinition.FullName;
        else
            TypeName = typeName;

        ArrayBrackets = arrayBrackets;
        GenericParameters = genericParameters;
        // This is built from the typeName argument, not the resolved TypeName, so it keeps the
        // type as it was written.
        DeclaredType = new DeclaredTypeInfo(typeName, genericParameters);
        Name = name;
        IsField = isField;
        // This must run after the three type properties are set, because the converter is built
        // from them.
        CreateTypeConverter();
    }

    /// <summary>
    /// Gets a copy of this instance with its own set of assigned types and declared type details.
    /// </summary>
    public VariableDeclarationInfo Clone
    {
        get
        {
            // MemberwiseClone shares reference members with the original, so the set and the
            // declared type are replaced below to keep changes to the copy apart from the
            // original.
            VariableDeclarationInfo copy = (VariableDeclarationInfo)MemberwiseClone();

            if (AssignedTypes != null)
                copy.AssignedTypes = CloneObjs.Clone<BuiltInType>(AssignedTypes, null);

            if (DeclaredType != null)
                copy.DeclaredType = DeclaredType.Clone;

            return copy;
        }
    }

    /// <summary>
    /// Replaces the declared type with the type that its alias stands for.
    /// </summary>
    public void ResolveAlias()
    {
        // An AliasIndex of -1 or lower means the declared type has no alias, and nothing changes.
        if (DeclaredType.AliasIndex > -1)
        {
            string aliasTarget = TypeAliasRegistry.Instance.GetAliasTargetAt(DeclaredType.AliasIndex);

            // An empty alias target leaves the type, its generics, its brackets and the converter
            // as they were.
            if (aliasTarget.Length > 0)
            {
                DeclaredType.ClearAlias();

                CodeParser.SplitDeclaredType(aliasTarget, out string aliasType, out string aliasGenericParameters,
                    out string aliasArrayBrackets);
                TypeName = aliasType;
                GenericParameters = aliasGenericParameters;
                ArrayBrackets = aliasArrayBrackets;
                // The converter is rebuilt because all three values it was built from have just
                // changed.
                CreateTypeConverter();
            }
        }
    }

    private void CreateTypeConverter()
    {
        TypeConverter = new VariableTypeConverter(TypeName, GenericParameters, ArrayBrackets);
    }
}
