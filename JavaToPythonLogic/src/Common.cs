/*
 * Java-to-Python type helpers: a default-value literal for a Java type, a Python type hint for a
 * declared type, a test for Java map types, and a splitter that breaks a declaration into type
 * name, type arguments, array brackets and the remaining text. SplitDeclaration's three type parts
 * match PythonTypeHint's first three parameters. PythonTypeHint calls itself on each generic
 * argument with isNested set and uses IsMapType to choose Dict. When a ConversionContext is given,
 * each typing name the hint uses is recorded in its imports; with a null context the hint is still
 * built but nothing is recorded.
 */
using JavaToPythonLogic;
using System.Collections.Generic;

internal static class Common
{
    /// <summary>
    /// Returns Python source text, not a value. Numeric types give "0", booleans give "False", char
    /// types give the literal '\0', and String, Object and any other type the member registry does
    /// not know as numeric give Keywords.NullValue. For example, "Boolean" gives "False", while an
    /// unknown class name falls to the default branch and gives the null keyword.
    /// </summary>
    public static string DefaultValue(string typeName)
    {
        if (NumericTypes.IsIntegralType(typeName))
            return "0";

        switch (typeName)
        {
            case "String":
                return Keywords.NullValue;
            case "boolean":
            case "Boolean":
                return "False";
            case "double":
            case "Double":
                return "0";
            case "BigDecimal":
                return "0";
            case "float":
            case "Float":
                return "0";
            case "char":
            case "Character":
                return @"'\0'";
            case "Object":
                return Keywords.NullValue;
            default:
                if (MemberRegistry.Instance.IsNumericType(typeName))
                    return "0";

                return Keywords.NullValue;
        }
    }

    /// <summary>
    /// Primitive Java types give a plain hint; String, Character, the wrapper types and every
    /// default-branch type are optional. With LimitOptionalTypeHintsToOuterLevel off, "String" with
    /// "[]" gives Optional[List[Optional[str]]]; with it on, the result is Optional[List[str]].
    /// "int" with "[]" gives Optional[List[int]] either way, because int is never optional.
    /// </summary>
    public static string PythonTypeHint(string typeName, string typeArguments, string arrayBrackets, ConversionContext? context, bool isNested = false)
    {
        bool isOptional = true;
        string type;

        switch (typeName)
        {
            case "String":
            case "java.lang.String":
            case "Character": // In Java the Character type is treated like a string, but is represented by a single character.
                type = "str";
                break;
            case "char":
                type = "str";
                isOptional = false;
                break;
            case "long":
            case "byte":
            case "int":
            case "short":
                type = "int";
                isOptional = false;
                break;
            case "Long":
            case "Byte":
            case "Short":
            case "Integer":
                type = "int";
                break;
            case "double":
            case "float":
                type = "float";
                isOptional = false;
                break;
            case "Double":
            case "Float":
                type = "float";
                break;
            case "boolean":
                type = "bool";
                isOptional = false;
                break;
            case "Boolean":
                type = "bool";
                break;
            default:
                string subtypes = "";

                if (typeArguments.Length > 0) // For example Dict<int, str>
                {
                    IReadOnlyList<string> arguments = GenericHelper.SplitTypeArguments(typeArguments);

                    for (int i = 0; i < arguments.Count; i++)
                    {
                        if (i > 0)
                            subtypes += ", ";

                        CodeParser.SplitDeclaredType(arguments[i], out string argTypeName, out string argTypeArguments, out string argArrayBrackets);
                        subtypes += Common.PythonTypeHint(argTypeName, argTypeArguments, argArrayBrackets, context, true);
                    }
                }

                if (TypeNames.IsListType(typeName))
                {
                    type = "List";
                    context?.Imports.AddList();
                }
                else if (IsMapType(typeName))
                {
                    type = "Dict";
                    context?.Imports.AddDict();
                }
                else if (typeName == "Optional" || typeName == "java.util.Optional")
                {
                    // For Optional<String>, subtypes holds "Optional[str]", or "str" when nested
                    // hints are limited. It becomes the whole type, and the StartsWith check below
                    // keeps it from getting a second Optional wrapper, so both cases end as
                    // Optional[str].
                    type = subtypes;
                    subtypes = "";
                }
                else if (FunctionalInterfaces.IsFunctionalInterface(typeName))
                {
                    type = "Callable";
                    context?.Imports.AddCallable();
                }
                else
                {
                    type = typeName;
                }

                if (subtypes.Length > 0)
                    type += "[" + subtypes + "]";

                break;
        }

        // Nested hints skip this wrapping only when the limit option is on. With the option on,
        // outer array types skip it too, because the array step below supplies the outer Optional.
        if (isOptional && (!isNested || !Options.PythonOptions.LimitOptionalTypeHintsToOuterLevel))
        {
            if (arrayBrackets.Length == 0 || !Options.PythonOptions.LimitOptionalTypeHintsToOuterLevel)
            {
                if (!StringHelper.StartsWithOrdinal(type, "Optional["))
                {
                    type = "Optional[" + type + "]";
                    context?.Imports.AddOptional();
                }
            }
        }

        // The element hint goes inside List. Only an outer-level array, or any array when the
        // limit is off, also gets Optional around the List.
        if (arrayBrackets.Length > 0)
        {
            if (isNested && Options.PythonOptions.LimitOptionalTypeHintsToOuterLevel)
                type = "List[" + type + "]";
            else
            {
                type = "Optional[List[" + type + "]]";
                context?.Imports.AddOptional();
            }

            context?.Imports.AddList();
        }

        return type;
    }

    /// <summary>
    /// Matches exact names only, in short and java.util forms, so a name still carrying its type
    /// arguments is not matched.
    /// </summary>
    public static bool IsMapType(string typeName)
    {
        switch (typeName)
        {
            case "Hashtable":
            case "SortedMap":
            case "java.util.Hashtable":
            case "java.util.SortedMap":
            case "HashMap":
            case "TreeMap":
            case "java.util.HashMap":
            case "java.util.TreeMap":
            case "ConcurrentHashMap":
            case "Map":
            case "java.util.Map":
            case "java.util.concurrent.ConcurrentHashMap":
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Returns false when the text does not start with an identifier, or when the type is followed
    /// by neither brackets nor a space. "int[] values" gives "int", "" and "[]" with rest "
    /// values"; "String name" gives rest " name". "x=5" returns false because "=5" starts with
    /// neither '[' nor a space. All outs are assigned before any return.
    /// </summary>
    public static bool SplitDeclaration(string declaration, out string typeName, out string typeArguments, out string arrayBrackets, out string rest)
    {
        typeArguments = "";
        arrayBrackets = "";
        rest = "";
        typeName = Identifiers.GetQualifiedIdentifier(declaration, 0);
        if (typeName.Length == 0)
            return false;

        rest = declaration.Substring(typeName.Length);

        if (CodeText.MatchesAt(rest, 0, '<', true))
        {
            int openAngle = CodeText.IndexOfOutsideLiterals(rest, '<', 0);

            if (openAngle > -1)
            {
                int closeAngle = Brackets.FindClosingAngle(rest, openAngle);
                typeArguments = "<" + Brackets.GetContents(rest, openAngle) + ">";

                // A nested type after the arguments, as in Map<K, V>.Entry.
                if (rest.Length > closeAngle + 1 && rest[closeAngle + 1] == '.')
                {
                    string nestedName = CodeParser.ReadIdentifier(rest, closeAngle + 1, IdentifierOptions.UnaryOps);
                    typeArguments += "." + nestedName;
                    rest = rest.Remove(closeAngle + 1, nestedName.Length + 1);
                }

                // This removal runs after the one above, which only touched text after
                // closeAngle, so openAngle and closeAngle are still valid indexes.
                rest = rest.Remove(openAngle, 1 + closeAngle - openAngle);
            }
        }

        if (CodeText.MatchesAt(rest, 0, '[', true))
        {
            int start = rest.IndexOf('[');
            int end = Brackets.FindEndOfBracketGroups(rest, start);

            if (end > -1)
            {
                // end is treated as inclusive, so the slice runs from the first '[' through the
                // character at end, and rest keeps only what follows.
                arrayBrackets = rest.Substring(start, 1 + end - start);
                rest = rest.Substring(end + 1);
            }
        }
        else if (!rest.StartsWith(' ')) // No brackets and no space after the type: not a declaration.
            return false;

        return true;
    }
}
