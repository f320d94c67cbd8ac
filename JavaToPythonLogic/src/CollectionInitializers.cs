using System.Collections.Generic;

/// <summary>
/// Library calls that build a list, a map or an Optional, rewritten to Python literals when their
/// value is assigned to (or compared with) a variable of that type.
/// </summary>
internal static class CollectionInitializers
{
    private static readonly HashSet<string> ListFactories = new HashSet<string>
    {
        "Arrays.asList", "java.util.Arrays.asList", "List.of", "java.util.List.of"
    };

    private static readonly HashSet<string> EmptyListFactories = new HashSet<string>
    {
        "Collections.emptyList", "java.util.Collections.emptyList"
    };

    private static readonly HashSet<string> MapFactories = new HashSet<string>
    {
        "Map.of", "java.util.Map.of"
    };

    private static readonly HashSet<string> EmptyMapFactories = new HashSet<string>
    {
        "Collections.emptyMap", "java.util.Collections.emptyMap"
    };

    /// <summary>
    /// "Arrays.asList(a, b)" and "List.of(a, b)" become "[a, b]", "Collections.emptyList()" becomes
    /// "[]". Returns true when the value was rewritten.
    /// </summary>
    public static bool ConvertList(ref string value, string listTypeName, string genericParameters)
    {
        if (!SplitFactoryCall(value, out string factory, out List<string> arguments))
        {
            return false;
        }

        if (EmptyListFactories.Contains(factory) && arguments.Count == 0)
        {
            value = "[]";
            return true;
        }

        if (ListFactories.Contains(factory))
        {
            value = "[" + string.Join(", ", arguments) + "]";
            return true;
        }

        return false;
    }

    /// <summary>
    /// "Map.of(k1, v1, k2, v2)" becomes "{k1: v1, k2: v2}", "Collections.emptyMap()" becomes "{}".
    /// Returns true when the value was rewritten.
    /// </summary>
    public static bool ConvertMap(ref string value, string mapTypeName, string genericParameters)
    {
        if (!SplitFactoryCall(value, out string factory, out List<string> arguments))
        {
            return false;
        }

        if (EmptyMapFactories.Contains(factory) && arguments.Count == 0)
        {
            value = "{}";
            return true;
        }

        if (MapFactories.Contains(factory) && arguments.Count % 2 == 0)
        {
            List<string> entries = new List<string>();
            for (int i = 0; i < arguments.Count; i += 2)
            {
                entries.Add(arguments[i] + ": " + arguments[i + 1]);
            }
            value = "{" + string.Join(", ", entries) + "}";
            return true;
        }

        return false;
    }

    /// <summary>
    /// An Optional is held as its value or None: "Optional.empty()" becomes "None",
    /// "Optional.of(x)" and "Optional.ofNullable(x)" become "x". Returns true when the value was
    /// rewritten.
    /// </summary>
    public static bool ConvertOptional(ref string value)
    {
        if (!SplitFactoryCall(value, out string factory, out List<string> arguments))
        {
            return false;
        }

        if (factory.StartsWith("java.util."))
        {
            factory = factory.Substring("java.util.".Length);
        }

        if (factory == "Optional.empty" && arguments.Count == 0)
        {
            value = "None";
            return true;
        }

        if ((factory == "Optional.of" || factory == "Optional.ofNullable") && arguments.Count == 1)
        {
            value = arguments[0];
            return true;
        }

        return false;
    }

    /// <summary>
    /// Splits "Factory.method&lt;T&gt;(args)" (the whole value) into "Factory.method" and the
    /// arguments.
    /// </summary>
    private static bool SplitFactoryCall(string value, out string factory, out List<string> arguments)
    {
        factory = "";
        arguments = null;
        string text = value.Trim();
        int openParenthesis = text.IndexOf('(');
        if (openParenthesis <= 0 || !text.EndsWith(')') || Brackets.FindClosingBracket(text, openParenthesis) != text.Length - 1)
        {
            return false;
        }

        factory = text.Substring(0, openParenthesis).Replace(" ", "");
        // Explicit type arguments ("Collections.<String>emptyList") are not part of the name.
        int typeArgumentsStart;
        while ((typeArgumentsStart = factory.IndexOf('<')) > -1)
        {
            int typeArgumentsEnd = factory.IndexOf('>', typeArgumentsStart);
            if (typeArgumentsEnd == -1)
            {
                return false;
            }
            factory = factory.Remove(typeArgumentsStart, typeArgumentsEnd - typeArgumentsStart + 1);
        }

        arguments = MethodCallConverter.SplitArguments(text.Substring(openParenthesis + 1, text.Length - openParenthesis - 2));
        return true;
    }
}
