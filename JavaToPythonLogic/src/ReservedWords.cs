using System.Collections.Generic;

/// <summary>
/// Python-safe names for Java names that are Python keywords or names the generated code
/// needs (built-ins and the typing names it imports). A clashing name gets a trailing '_'.
/// The member functions return "" when the name can stay as it is.
/// </summary>
internal static class ReservedWords
{
    private static readonly HashSet<string> PythonReserved = new HashSet<string>
    {
        "False", "None", "True", "and", "as", "assert", "async", "await", "break", "class", "continue",
        "def", "del", "elif", "else", "except", "finally", "for", "from", "global", "if", "import",
        "in", "is", "lambda", "nonlocal", "not", "or", "pass", "raise", "return", "try", "while",
        "with", "yield", "self", "cls", "print", "len", "range", "str", "list", "dict", "set",
        "isinstance"
    };

    /// <summary>Type names the generated code uses itself (class names must not hide them).</summary>
    private static readonly HashSet<string> ReservedTypeNames = new HashSet<string>
    {
        "Enum", "List", "Dict", "Set", "Optional", "Any", "Callable", "Tuple", "TypeVar", "Generic",
        "ABC", "object", "str", "int", "float", "bool", "list", "dict", "set", "type", "math", "sys",
        "datetime"
    };

    /// <summary>Type names replaced so far in this conversion, with their replacements.</summary>
    private static readonly Dictionary<string, string> ReplacedTypes = new Dictionary<string, string>();

    private static bool IsReserved(string name) => !string.IsNullOrEmpty(name) && PythonReserved.Contains(name);

    /// <summary>
    /// True when the type name (class, interface or enum) needs a Python-safe replacement, which
    /// is given in replacement; later lines get their references renamed by RenameReplacedTypes.
    /// </summary>
    public static bool TryGetReplacement(string name, out string replacement)
    {
        replacement = "";
        if (string.IsNullOrEmpty(name) || !(IsReserved(name) || ReservedTypeNames.Contains(name)))
            return false;
        replacement = name + "_";
        lock (ReplacedTypes)
            ReplacedTypes[name] = replacement;
        return true;
    }

    /// <summary>Renames, in a line, the references to type names that were replaced.</summary>
    public static void RenameReplacedTypes(ref string line)
    {
        if (string.IsNullOrEmpty(line))
            return;
        KeyValuePair<string, string>[] replaced;
        lock (ReplacedTypes)
        {
            if (ReplacedTypes.Count == 0)
                return;
            replaced = new KeyValuePair<string, string>[ReplacedTypes.Count];
            ((ICollection<KeyValuePair<string, string>>)ReplacedTypes).CopyTo(replaced, 0);
        }
        foreach (KeyValuePair<string, string> pair in replaced)
        {
            int index = -1;
            while ((index = CodeText.IndexOfWord(line, pair.Key, index + 1, true)) > -1)
            {
                // A member access such as x.List is not a reference to the type.
                if (CodeText.PreviousNonSpaceChar(line, index - 1) != '.')
                    line = StringHelper.ReplaceAt(line, index, pair.Key.Length, pair.Value);
                index += pair.Value.Length - 1;
            }
        }
    }

    /// <summary>Forgets the replaced type names (at the start of a conversion).</summary>
    public static void Reset()
    {
        lock (ReplacedTypes)
            ReplacedTypes.Clear();
    }

    /// <summary>The Python name of a constant, or "" when it can stay.</summary>
    public static bool TryGetConstantName(string name, out string convertedName)
    {
        convertedName = IsReserved(name) ? name + "_" : "";
        return convertedName.Length > 0;
    }

    /// <summary>The Python name of a local variable, or "" when it can stay.</summary>
    public static string GetLocalVariableName(string name, bool isFinal)
    {
        return IsReserved(name) ? name + "_" : "";
    }

    /// <summary>The Python name of a field, or "" when it can stay.</summary>
    public static string GetFieldName(string name, bool isFinal, bool isPrivate)
    {
        return IsReserved(name) ? name + "_" : "";
    }

    /// <summary>The Python name of a method, or "" when it can stay.</summary>
    public static string GetMethodName(string name, bool isStatic)
    {
        return IsReserved(name) ? name + "_" : "";
    }
}
