/// <summary>
/// The header of a method or constructor as the reference matchers need it. The arguments are
/// taken in the order its two callers pass them: CustomMemberDataCS passes "has a return value"
/// second and "is static" eighth, ConstructorHeader passes true third.
/// </summary>
internal sealed class MemberInfoCS
{
    public string Name { get; }

    /// <summary>
    /// True when the method returns a value (its header has no void); only such methods get a
    /// return-type node and type-argument inference.
    /// </summary>
    public bool HasReturnValue { get; }

    public bool IsConstructor { get; }

    public bool IsAbstract { get; }

    public int ParameterCount { get; }

    /// <summary>
    /// The number of arguments a call must at least pass: the index of the varargs parameter, or
    /// the parameter count when there is none.
    /// </summary>
    public int MinimumArgumentCount { get; }

    public bool HasVarArgs { get; }

    public bool IsStatic { get; }

    /// <summary>
    /// Excluded methods are never rewritten by the reference converters.
    /// </summary>
    public bool IsExcluded { get; }

    public MemberInfoCS(string name, bool hasReturnValue, bool isConstructor, bool isAbstract, int parameterCount, int minimumArgumentCount, bool hasVarArgs, bool isStatic, bool isExcluded)
    {
        Name = name;
        HasReturnValue = hasReturnValue;
        IsConstructor = isConstructor;
        IsAbstract = isAbstract;
        ParameterCount = parameterCount;
        MinimumArgumentCount = minimumArgumentCount;
        HasVarArgs = hasVarArgs;
        IsStatic = isStatic;
        IsExcluded = isExcluded;
    }

    /// <summary>
    /// True when a call with this many arguments can reach this header.
    /// </summary>
    public bool AcceptsArgumentCount(int argumentCount)
    {
        if (HasVarArgs)
        {
            return argumentCount >= MinimumArgumentCount;
        }
        return argumentCount == ParameterCount;
    }
}
