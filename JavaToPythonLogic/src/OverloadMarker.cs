using System.Collections.Generic;
using JavaToPythonLogic;
using JavaToPythonLogicCS;

/// <summary>
/// Marks overloads as the registry files members: when a class gets a second method or
/// constructor of one name, every one of that name is marked, so that a call is matched against
/// them by its argument types and not by its argument count alone.
/// </summary>
internal static class OverloadMarker
{
    /// <summary>
    /// Called before method is added; scopeSuffix names a nested scope of the class ("" for none).
    /// </summary>
    public static void MarkMethodOverloads(CustomMemberDataCS method, Dictionary<string, List<CustomMemberDataCS>> methods, string scopeSuffix)
    {
        string key = scopeSuffix.Length > 0 ? method.ClassName + "." + scopeSuffix : method.ClassName;
        if (!methods.TryGetValue(key, out List<CustomMemberDataCS> existing))
        {
            return;
        }
        foreach (CustomMemberDataCS other in existing)
        {
            if (other.Member.Name == method.Member.Name)
            {
                other.MarkOverloaded();
                method.MarkOverloaded();
            }
        }
    }

    /// <summary>
    /// Called before constructor is added under the current class.
    /// </summary>
    public static void MarkConstructorOverloads(ConstructorHeader constructor, Dictionary<string, List<ConstructorHeader>> constructors)
    {
        if (!constructors.TryGetValue(JavaClassTracker.Instance.ClassName, out List<ConstructorHeader> existing) || existing.Count == 0)
        {
            return;
        }
        foreach (ConstructorHeader other in existing)
        {
            other.MarkOverloaded();
        }
        constructor.MarkOverloaded();
    }
}
