using System.Collections.Generic;
using System.Text;
using JavaToPythonLogic;
using JavaToPythonLogicCS;
using LorriVik_for_Java_To_Python_Logic;

/// <summary>
/// Generic type-argument text such as "&lt;String, List&lt;Integer&gt;&gt;": counting, picking and
/// formatting arguments, and substituting type parameters in a declared type.
/// </summary>
internal static class GenericParameterFunctions
{
    /// <summary>
    /// The top-level arguments of a type-argument text, trimmed; the outer angle brackets are
    /// optional. "&lt;A, B&lt;C, D&gt;&gt;" gives "A" and "B&lt;C, D&gt;".
    /// </summary>
    public static List<string> SplitParameters(string genericParameters)
    {
        List<string> parameters = new List<string>();
        if (genericParameters == null)
        {
            return parameters;
        }

        string text = genericParameters.Trim();
        if (text.StartsWith('<') && text.EndsWith('>'))
        {
            text = text.Substring(1, text.Length - 2);
        }

        int depth = 0;
        int partStart = 0;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '<' || c == '(' || c == '[')
            {
                depth++;
            }
            else if (c == '>' || c == ')' || c == ']')
            {
                depth--;
            }
            else if (c == ',' && depth == 0)
            {
                parameters.Add(text.Substring(partStart, i - partStart).Trim());
                partStart = i + 1;
            }
        }

        string last = text.Substring(partStart).Trim();
        if (last.Length > 0 || parameters.Count > 0)
        {
            parameters.Add(last);
        }

        return parameters;
    }

    /// <summary>
    /// The number of top-level type arguments; 0 for "".
    /// </summary>
    public static int CountParameters(string genericParameters)
    {
        return SplitParameters(genericParameters).Count;
    }

    /// <summary>
    /// The element type of a collection's type arguments: the only argument, or for a map the
    /// value type (the last argument), as reached by get(key) and indexing. "" if none.
    /// </summary>
    public static string GetElementParameter(string genericParameters)
    {
        List<string> parameters = SplitParameters(genericParameters);
        return parameters.Count == 0 ? "" : parameters[parameters.Count - 1];
    }

    /// <summary>
    /// The argument at index, "" when there is none.
    /// </summary>
    public static string GetParameterAt(string genericParameters, int index)
    {
        List<string> parameters = SplitParameters(genericParameters);
        return index >= 0 && index < parameters.Count ? parameters[index] : "";
    }

    /// <summary>
    /// Type-argument text for a list of names: ["K", "V"] gives "&lt;K, V&gt;"; null or empty gives
    /// "".
    /// </summary>
    public static string FormatParameters(IReadOnlyList<string> parameters)
    {
        if (parameters == null || parameters.Count == 0)
        {
            return "";
        }

        return "<" + string.Join(", ", parameters) + ">";
    }

    /// <summary>
    /// Substitutes type parameters in a declared type (a field, parameter or return type). The
    /// values come from the type arguments of the qualifier's type ("box.value" where box is a
    /// Box&lt;String&gt; and value is declared T) or, for the type parameters still open, from the
    /// explicit or inferred type arguments of a call, in order. Returns true and the rewritten
    /// type when something was substituted; otherwise the type is left as it was.
    /// </summary>
    public static bool ResolveGenerics(string typeArguments, DeclaredTypeInfo declaredType, string qualifier, ref string typeName, ref string genericParameters, ref string arrayBrackets, bool unused)
    {
        if (declaredType == null || typeName == null || typeName.Length == 0)
        {
            return false;
        }

        Dictionary<string, string> values = new Dictionary<string, string>();
        AddQualifierTypeArguments(qualifier, values);

        List<string> openParameters = new List<string>();
        CollectTypeParameterNames(declaredType.TypeName, openParameters);
        foreach (string parameter in SplitParameters(declaredType.GenericParameters))
        {
            CollectTypeParameterNames(parameter, openParameters);
        }
        openParameters.RemoveAll(values.ContainsKey);

        List<string> explicitArguments = SplitParameters(typeArguments);
        if (explicitArguments.Count > 0 && explicitArguments.Count == openParameters.Count)
        {
            for (int i = 0; i < openParameters.Count; i++)
            {
                values[openParameters[i]] = explicitArguments[i];
            }
        }

        if (values.Count == 0)
        {
            return false;
        }

        bool changed = false;
        if (values.TryGetValue(declaredType.TypeName, out string value) && value.Length > 0 && value != "?")
        {
            CodeParser.SplitDeclaredType(value, out string valueType, out string valueGenerics, out string valueBrackets);
            typeName = valueType;
            genericParameters = valueGenerics;
            arrayBrackets = valueBrackets + (arrayBrackets ?? "");
            changed = true;
        }
        else if (declaredType.GenericParameters.Length > 0)
        {
            string substituted = SubstituteWords(declaredType.GenericParameters, values);
            if (substituted != declaredType.GenericParameters)
            {
                genericParameters = substituted;
                changed = true;
            }
        }

        return changed;
    }

    /// <summary>
    /// Infers the type arguments of a call to a generic method from its argument expressions:
    /// each parameter declared as a type parameter (T, or List&lt;T&gt;) takes the type of the
    /// argument passed for it. Returns "&lt;...&gt;" in order of first use, or "" when nothing
    /// can be inferred.
    /// </summary>
    public static string InferTypeArguments(string line, int position, int end, IReadOnlyList<VariableDeclarationInfo> parameters)
    {
        if (parameters == null || parameters.Count == 0 || line == null || end < 0 || end > line.Length)
        {
            return "";
        }

        int openParenthesis = line.IndexOf('(', end);
        if (openParenthesis == -1 || line.Substring(end, openParenthesis - end).Trim().Length > 0)
        {
            return "";
        }

        int closeParenthesis = Brackets.FindClosingBracket(line, openParenthesis);
        if (closeParenthesis == -1)
        {
            return "";
        }

        List<string> arguments = SplitParameters("<" + line.Substring(openParenthesis + 1, closeParenthesis - openParenthesis - 1) + ">");
        Dictionary<string, string> values = new Dictionary<string, string>();
        List<string> order = new List<string>();
        for (int i = 0; i < parameters.Count && i < arguments.Count; i++)
        {
            DeclaredTypeInfo declared = parameters[i].DeclaredType;
            if (declared == null || arguments[i].Length == 0)
            {
                continue;
            }

            if (!TypeAnalyzer.SplitTypeName(arguments[i], out string argumentType, out string argumentGenerics, out string argumentBrackets, false, false))
            {
                continue;
            }

            if (IsTypeParameterName(declared.TypeName))
            {
                AddInferred(declared.TypeName, argumentType + argumentGenerics + argumentBrackets, values, order);
            }
            else if (declared.GenericParameters.Length > 0)
            {
                List<string> declaredArguments = SplitParameters(declared.GenericParameters);
                List<string> passedArguments = SplitParameters(argumentGenerics);
                for (int j = 0; j < declaredArguments.Count && j < passedArguments.Count; j++)
                {
                    if (IsTypeParameterName(declaredArguments[j]))
                    {
                        AddInferred(declaredArguments[j], passedArguments[j], values, order);
                    }
                }
            }
        }

        if (order.Count == 0)
        {
            return "";
        }

        List<string> inferred = new List<string>();
        foreach (string name in order)
        {
            inferred.Add(values[name]);
        }
        return FormatParameters(inferred);
    }

    private static void AddInferred(string name, string value, Dictionary<string, string> values, List<string> order)
    {
        if (value.Length > 0 && !values.ContainsKey(name))
        {
            values[name] = value;
            order.Add(name);
        }
    }

    /// <summary>
    /// Maps the type parameters of the qualifier's class to the qualifier's type arguments.
    /// </summary>
    private static void AddQualifierTypeArguments(string qualifier, Dictionary<string, string> values)
    {
        if (qualifier == null || qualifier.Length == 0 || qualifier == Keywords.This || qualifier == Keywords.Super)
        {
            return;
        }

        if (!TypeAnalyzer.SplitTypeName(qualifier, out string qualifierType, out string qualifierGenerics, out string qualifierBrackets, false, false)
            || qualifierBrackets.Length > 0 || qualifierGenerics.Length == 0)
        {
            return;
        }

        List<string> arguments = SplitParameters(qualifierGenerics);
        ClassConversionCS classInfo = MemberRegistry.Instance.FindClass(qualifierType, arguments.Count);
        if (classInfo == null)
        {
            return;
        }

        for (int i = 0; i < classInfo.TypeParameters.Count && i < arguments.Count; i++)
        {
            values[classInfo.TypeParameters[i]] = arguments[i];
        }
    }

    /// <summary>
    /// Adds the type-parameter names used in a declared type text, in order of appearance.
    /// </summary>
    private static void CollectTypeParameterNames(string typeText, List<string> names)
    {
        if (typeText == null)
        {
            return;
        }

        int i = 0;
        while (i < typeText.Length)
        {
            if (char.IsLetter(typeText[i]) || typeText[i] == '_')
            {
                int start = i;
                while (i < typeText.Length && (char.IsLetterOrDigit(typeText[i]) || typeText[i] == '_' || typeText[i] == '.'))
                {
                    i++;
                }

                string word = typeText.Substring(start, i - start);
                if (IsTypeParameterName(word) && !names.Contains(word))
                {
                    names.Add(word);
                }
            }
            else
            {
                i++;
            }
        }
    }

    /// <summary>
    /// A type-parameter name: not a user class, and one capital letter optionally followed by a
    /// digit or capital ("T", "K", "T2"), or a name the alias registry knows as a bounded type
    /// parameter in scope.
    /// </summary>
    private static bool IsTypeParameterName(string name)
    {
        if (string.IsNullOrEmpty(name) || MemberRegistry.Instance.IsDefinedClass(name))
        {
            return false;
        }

        if (name.Length <= 2 && char.IsUpper(name[0]) && (name.Length == 1 || char.IsUpper(name[1]) || char.IsDigit(name[1])))
        {
            return true;
        }

        return TypeAliasRegistry.Instance.GetAliasTarget(name).Length > 0;
    }

    private static string SubstituteWords(string text, Dictionary<string, string> values)
    {
        StringBuilder result = new StringBuilder();
        int i = 0;
        while (i < text.Length)
        {
            if (char.IsLetter(text[i]) || text[i] == '_')
            {
                int start = i;
                while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '.'))
                {
                    i++;
                }

                string word = text.Substring(start, i - start);
                result.Append(values.TryGetValue(word, out string value) && value.Length > 0 && value != "?" ? value : word);
            }
            else
            {
                result.Append(text[i]);
                i++;
            }
        }
        return result.ToString();
    }
}
