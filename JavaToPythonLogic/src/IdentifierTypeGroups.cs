using System.Collections.Generic;
using System.Text;
using JavaToPythonLogic;

/// <summary>
/// Java library type names that behave in Python like another type of their group, and the
/// rewriting of library type names inside value expressions.
/// </summary>
internal static class IdentifierTypeGroups
{
    /// <summary>
    /// Types converted as the first type of their group.
    /// </summary>
    private static readonly Dictionary<string, string> GroupLeaders = new Dictionary<string, string>
    {
        { "CharSequence", "String" },
        { "java.lang.CharSequence", "String" },
        { "Iterable", "Collection" },
        { "java.lang.Iterable", "Collection" },
        { "AbstractCollection", "Collection" },
        { "java.util.AbstractCollection", "Collection" },
        { "AbstractMap", "Map" },
        { "java.util.AbstractMap", "Map" },
        { "NavigableMap", "Map" },
        { "java.util.NavigableMap", "Map" },
        { "LinkedHashMap", "Map" },
        { "java.util.LinkedHashMap", "Map" },
        { "WeakHashMap", "Map" },
        { "java.util.WeakHashMap", "Map" },
        { "IdentityHashMap", "Map" },
        { "java.util.IdentityHashMap", "Map" }
    };

    /// <summary>
    /// Python names of library types written inside a value, after the diamond was removed.
    /// </summary>
    private static readonly Dictionary<string, string> ValueTypeNames = new Dictionary<string, string>
    {
        { "ArrayList", "list" },
        { "LinkedList", "list" },
        { "Vector", "list" },
        { "HashMap", "dict" },
        { "TreeMap", "dict" },
        { "LinkedHashMap", "dict" },
        { "Hashtable", "dict" },
        { "ConcurrentHashMap", "dict" },
        { "HashSet", "set" },
        { "TreeSet", "set" },
        { "LinkedHashSet", "set" }
    };

    /// <summary>
    /// Returns true when the declared type belongs to a group and is to be converted as another
    /// type, or when its type arguments are wildcards ("? extends Number" stands for Number, "?"
    /// and "? super T" for Object). outType and outGenerics give the replacement, "" where the
    /// declared text stays.
    /// </summary>
    public static bool TryGetConvertedType(string typeName, string genericParameters, out string outType, out string outGenerics)
    {
        outType = "";
        outGenerics = "";
        bool replaced = false;

        if (typeName != null && GroupLeaders.TryGetValue(typeName, out string leader))
        {
            outType = leader;
            replaced = true;
        }

        // The wildcards of a user class's type arguments are left to the class lookup.
        if (genericParameters != null && genericParameters.IndexOf('?') > -1
            && MemberRegistry.Instance.FindClass(typeName ?? "", GenericParameterFunctions.CountParameters(genericParameters)) == null)
        {
            List<string> parameters = GenericParameterFunctions.SplitParameters(genericParameters);
            for (int i = 0; i < parameters.Count; i++)
            {
                parameters[i] = RemoveWildcard(parameters[i]);
            }

            outGenerics = GenericParameterFunctions.FormatParameters(parameters);
            if (outType.Length == 0)
            {
                outType = typeName ?? "";
            }
            replaced = true;
        }

        // The caller keeps only non-empty outputs, so the declared arguments are handed back too.
        if (replaced && outGenerics.Length == 0)
        {
            outGenerics = genericParameters ?? "";
        }

        return replaced;
    }

    /// <summary>
    /// Rewrites library collection creations inside a value to Python: "new ArrayList()" becomes
    /// "[]", "new HashMap()" "{}", "new HashSet(x)" "set(x)"; other names are left as written.
    /// </summary>
    public static void ReplaceTypes(ref string value)
    {
        StringBuilder result = new StringBuilder();
        int i = 0;
        string text = value;
        while (i < text.Length)
        {
            if (IsWordStart(text, i) && string.CompareOrdinal(text, i, "new ", 0, 4) == 0)
            {
                int nameStart = i + 4;
                while (nameStart < text.Length && text[nameStart] == ' ')
                {
                    nameStart++;
                }

                int nameEnd = nameStart;
                while (nameEnd < text.Length && (char.IsLetterOrDigit(text[nameEnd]) || text[nameEnd] == '_' || text[nameEnd] == '.'))
                {
                    nameEnd++;
                }

                string name = text.Substring(nameStart, nameEnd - nameStart);
                string simpleName = name.Substring(name.LastIndexOf('.') + 1);
                if (ValueTypeNames.TryGetValue(simpleName, out string pythonName) && nameEnd < text.Length && text[nameEnd] == '(')
                {
                    int closeParenthesis = Brackets.FindClosingBracket(text, nameEnd);
                    if (closeParenthesis == nameEnd + 1 && pythonName != "set")
                    {
                        // An empty list or map is written as a literal.
                        result.Append(pythonName == "list" ? "[]" : "{}");
                        i = closeParenthesis + 1;
                        continue;
                    }

                    result.Append(pythonName);
                    i = nameEnd;
                    continue;
                }
            }

            result.Append(text[i]);
            i++;
        }

        value = result.ToString();
    }

    private static bool IsWordStart(string text, int index)
    {
        return index == 0 || !(char.IsLetterOrDigit(text[index - 1]) || text[index - 1] == '_' || text[index - 1] == '.');
    }

    private static string RemoveWildcard(string parameter)
    {
        string text = parameter.Trim();
        if (text == "?")
        {
            return "Object";
        }

        if (text.StartsWith("? extends "))
        {
            return text.Substring("? extends ".Length).Trim();
        }

        if (text.StartsWith("? super "))
        {
            return "Object";
        }

        return text;
    }
}
