using System.Collections.Generic;
using System.Linq;
using JavaToPythonLogic;

/// <summary>
/// Type names that stand for another type in the current scope: the type parameters of the open
/// classes and of the current method, whose target is their first bound ("T extends Number" makes
/// T stand for Number). Each type parameter seen in a declaration gets a slot that keeps the
/// target of the scope it was declared in, so it can be looked up again by index later.
/// </summary>
internal sealed class TypeAliasRegistry
{
    public static TypeAliasRegistry Instance { get; } = new TypeAliasRegistry();

    private readonly List<string> _slotNames = new List<string>();
    private readonly List<string> _slotTargets = new List<string>();

    private TypeAliasRegistry()
    {
    }

    /// <summary>
    /// Forgets every slot; called when a new conversion starts.
    /// </summary>
    public void Clear()
    {
        _slotNames.Clear();
        _slotTargets.Clear();
    }

    /// <summary>
    /// The declared-type text (such as "Comparable&lt;T&gt;") that a type name stands for in the
    /// current scope; "" when the name is no type parameter or has no bound.
    /// </summary>
    public string GetAliasTarget(string typeName)
    {
        if (typeName == null || typeName.Length == 0)
        {
            return "";
        }

        return FindBound(typeName, out _);
    }

    /// <summary>
    /// The slot of a type name that is a type parameter in scope, -1 for any other name.
    /// </summary>
    public int GetAliasIndex(string typeName)
    {
        if (typeName == null || typeName.Length == 0)
        {
            return -1;
        }

        string bound = FindBound(typeName, out bool isTypeParameter);
        if (!isTypeParameter)
        {
            return -1;
        }

        _slotNames.Add(typeName);
        _slotTargets.Add(bound);
        return _slotNames.Count - 1;
    }

    /// <summary>
    /// The target stored in the slot; "" for an unbounded type parameter or an unknown slot.
    /// </summary>
    public string GetAliasTargetAt(int index)
    {
        if (index < 0 || index >= _slotTargets.Count)
        {
            return "";
        }

        return _slotTargets[index];
    }

    /// <summary>
    /// Looks the name up among the type parameters of the current method, then of the open
    /// classes, innermost first. The target is the first bound ("" when unbounded).
    /// </summary>
    private static string FindBound(string typeName, out bool isTypeParameter)
    {
        isTypeParameter = false;
        string methodHeader = JavaClassTracker.Instance.CurrentMethodHeader;
        if (methodHeader != null && methodHeader.Length > 0)
        {
            TypeNames.GetTypeParameters(methodHeader, out List<string> methodTypeParameters, out Dictionary<string, List<string>> methodBounds);
            if (methodTypeParameters.Contains(typeName))
            {
                isTypeParameter = true;
                return FirstBound(methodBounds, typeName);
            }
        }

        foreach (JavaClassTrackerBase.ClassEntry openClass in JavaClassTracker.Instance.OpenClasses)
        {
            if (openClass.TypeParameterNames != null && openClass.TypeParameterNames.Contains(typeName))
            {
                isTypeParameter = true;
                return FirstBound(openClass.TypeParameterBounds, typeName);
            }
        }

        return "";
    }

    private static string FirstBound(IReadOnlyDictionary<string, List<string>> bounds, string typeName)
    {
        if (bounds != null && bounds.TryGetValue(typeName, out List<string> typeBounds) && typeBounds != null && typeBounds.Count > 0)
        {
            return typeBounds[0].Trim();
        }
        return "";
    }
}
