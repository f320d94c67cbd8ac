using System.Collections.Generic;
using System.Linq;
using JavaToPythonLogic;

/// <summary>
/// Type names that stand for another type in the current scope: the type parameters of the open
/// classes, whose target is their first bound ("T extends Number" makes T stand for Number). Each
/// type parameter seen in a declaration gets a slot, so a declaration made before its bound was
/// known can look the target up again by index.
/// </summary>
internal sealed class TypeAliasRegistry
{
    public static TypeAliasRegistry Instance { get; } = new TypeAliasRegistry();

    private readonly List<string> _slotNames = new List<string>();
    private readonly List<string> _slotTargets = new List<string>();
    private readonly Dictionary<string, string> _declaredBounds = new Dictionary<string, string>();

    private TypeAliasRegistry()
    {
    }

    /// <summary>
    /// Forgets every slot and bound; called when a new conversion starts.
    /// </summary>
    public void Clear()
    {
        _slotNames.Clear();
        _slotTargets.Clear();
        _declaredBounds.Clear();
    }

    /// <summary>
    /// Records the bound of a type parameter declared in a method or class header ("" = none).
    /// </summary>
    public void DeclareTypeParameter(string name, string bound)
    {
        if (name == null || name.Length == 0)
        {
            return;
        }

        _declaredBounds[name] = bound ?? "";
        for (int i = 0; i < _slotNames.Count; i++)
        {
            if (_slotNames[i] == name && _slotTargets[i].Length == 0)
            {
                _slotTargets[i] = bound ?? "";
            }
        }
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

        string bound = FindBound(typeName, out bool isTypeParameter);
        if (isTypeParameter)
        {
            return bound;
        }

        return _declaredBounds.TryGetValue(typeName, out string declared) ? declared : "";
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
            if (!_declaredBounds.TryGetValue(typeName, out bound))
            {
                return -1;
            }
        }

        _slotNames.Add(typeName);
        _slotTargets.Add(bound);
        return _slotNames.Count - 1;
    }

    /// <summary>
    /// The target stored in the slot, "" while nothing is stored (the caller tries again later).
    /// </summary>
    public string GetAliasTargetAt(int index)
    {
        if (index < 0 || index >= _slotTargets.Count)
        {
            return "";
        }

        if (_slotTargets[index].Length == 0)
        {
            string bound = GetAliasTarget(_slotNames[index]);
            if (bound.Length > 0)
            {
                _slotTargets[index] = bound;
            }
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
            TypeNames._g805(methodHeader, out List<string> methodTypeParameters, out Dictionary<string, List<string>> methodBounds);
            if (methodTypeParameters.Contains(typeName))
            {
                isTypeParameter = true;
                return FirstBound(methodBounds, typeName);
            }
        }

        foreach (Copyright_LorriVik_g1185.Copyright_LorriVik_g1187 openClass in JavaClassTracker.Instance.Copyright_LorriVik_g1138)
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
