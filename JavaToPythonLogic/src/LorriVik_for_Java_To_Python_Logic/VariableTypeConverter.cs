using JavaToPythonLogic;
using System.Collections.Generic;

#nullable disable

namespace LorriVik_for_Java_To_Python_Logic;

/// <summary>
/// Converts values that are assigned to or compared with a variable of a given type.
/// </summary>
internal sealed class VariableTypeConverter
{
    private readonly string TypeName;
    private readonly string ArrayBrackets;
    private readonly string GenericParameters;
    private readonly bool IsList;
    private readonly bool IsMap;
    private readonly bool IsNumeric;
    private readonly bool IsOptional;

    /// <summary>
    /// Gets the built-in type that the variable's type corresponds to.
    /// </summary>
    public BuiltInType BuiltInKind { get; }

    public VariableTypeConverter(string typeName, string genericParameters, string arrayBrackets)
    {
        TypeName = typeName;
        GenericParameters = genericParameters;
        ArrayBrackets = arrayBrackets;

        // Any array, generic or bracket-suffixed type name is never a built-in kind.
        if (ArrayBrackets.Length > 0 || GenericParameters.Length > 0 || TypeName.EndsWith('>') || TypeName.EndsWith(']'))
            BuiltInKind = BuiltInType.None;
        else
            BuiltInKind = TypeAnalyzer.GetBuiltInType(TypeName);

        if (ArrayBrackets.Length == 0 && BuiltInKind == BuiltInType.None && GenericParameters.Length > 0)
            IsOptional = TypeName == "java.util.Optional" || TypeName == "Optional";

        // An Optional of a built-in type takes on that type, so its values convert like the inner
        // type.
        if (IsOptional)
        {
            string optionalType = GenericParameterFunctions.GetElementParameter(GenericParameters);
            BuiltInKind = TypeAnalyzer.GetBuiltInType(optionalType);

            if (BuiltInKind != BuiltInType.None)
            {
                TypeName = optionalType;
                GenericParameters = "";
            }
        }

        if (ArrayBrackets.Length == 0)
        {
            if (BuiltInKind == BuiltInType.None)
            {
                if (TypeName == "java.util.List" || TypeName == "List" || TypeName == "java.util.ArrayList" ||
                    TypeName == "ArrayList")
                {
                    IsList = true;

                    // A list without generic parameters is treated as a list of Object.
                    if (GenericParameters.Length == 0)
                        GenericParameters = "<Object>";
                }
                else if (GenericParameters.Length > 0 && (TypeName == "java.util.Map" || TypeName == "Map" ||
                                                          TypeName == "java.util.HashMap" || TypeName == "HashMap" ||
                                                          TypeName == "java.util.TreeMap" || TypeName == "TreeMap" ||
                                                          TypeName == "java.util.SortedMap" || TypeName == "SortedMap" ||
                                                          TypeName == "java.util.concurrent.ConcurrentHashMap" ||
                                                          TypeName == "ConcurrentHashMap"))
                {
                    IsMap = true;
                }
            }
            else
                IsNumeric = TypeAnalyzer.IsNumeric(BuiltInKind);
        }
    }

    /// <summary>
    /// Converts the given value to suit the variable's type.
    /// </summary>
    public bool TryConvertValue(ref string value, bool isAssignment)
    {
        // A conditional expression is tried first, so each branch gets the full conversion on its
        // own.
        if (TryConvertConditional(ref value))
            return true;

        // An Optional is held as its value or None.
        if (IsOptional && CollectionInitializers.ConvertOptional(ref value))
            return true;

        if (IsNumeric)
        {
            if (ConvertNumericOperands(ref value, BuiltInKind))
                return true;
        }
        else if (BuiltInKind == BuiltInType.Char && TypeAnalyzer.IsIntegerExpression(value))
        {
            // An integer expression assigned to a char becomes chr(...), for example 65 becomes
            // chr(65).
            value = "chr(" + value + ")";
            return true;
        }

        if (GenericParameters.Length > 0 && value.IndexOf('<') > -1)
        {
            // "Type <>" is joined to "Type<>" first, so the diamond search below finds it.
            value = CodeText.ReplaceCode(value, TypeName + " <>", TypeName + "<>", true, true);
            int diamondIndex = CodeText.IndexOfOutsideLiterals(value, "<>", 0, true);

            // A diamond outside round brackets is removed and the types in the value are replaced.
            if (diamondIndex > -1 && !Brackets.IsInsideBrackets(value, diamondIndex, BracketType.Round))
            {
                value = CodeText.ReplaceCode(value, "<>", "", true, true);
                IdentifierTypeGroups.ReplaceTypes(ref value);
                return true;
            }
        }

        if (IsList)
        {
            if (CollectionInitializers.ConvertList(ref value, TypeName, GenericParameters))
                return true;
        }
        else if (IsMap && CollectionInitializers.ConvertMap(ref value, TypeName, GenericParameters))
            return true;

        return false;
    }

    /// <summary>
    /// Converts the operands of an arithmetic expression for the given numeric type.
    /// </summary>
    public static bool ConvertNumericOperands(ref string value, BuiltInType targetType)
    {
        // Outer parentheses are stripped only for the search; replacements are made in the
        // original value.
        string expression = CodeParser.StripOuterParentheses(value.Trim());
        bool isConverted = false;

        foreach (char operatorChar in OperatorCharacters.Arithmetic)
        {
            // An operator at index 0 is a sign, not a binary operator, so the expression is not
            // split on it.
            if (expression.IndexOf(operatorChar) > 0)
            {
                List<string> operands = CodeText.SplitOutsideBrackets(expression, operatorChar, false);

                if (operands.Count > 1)
                {
                    // Operands are found left to right, each after the previous one, so equal
                    // operands are each replaced once, in their own place.
                    int searchFrom = 0;

                    for (int i = 0; i < operands.Count; i++)
                    {
                        string operand = operands[i].Trim();
                        int operandIndex = value.IndexOf(operand, searchFrom, System.StringComparison.Ordinal);

                        if (AppCore.IsAborted)
                            return false;

                        if (ConvertNumericOperands(ref operand, targetType) && operandIndex > -1)
                        {
                            value = StringHelper.ReplaceAt(value, operandIndex, operands[i].Trim().Length, operand);
                            isConverted = true;
                        }

                        if (operandIndex > -1)
                            searchFrom = operandIndex + operand.Length;
                    }

                    // The operands were handled at this operator, so a later operator must not
                    // convert them a second time.
                    break;
                }
            }
        }

        // A single char operand takes its code, e.g. 'a' becomes ord('a'), so that char arithmetic
        // gives a number as it does in Java. Any other operand is left as it was.
        if (!isConverted && IsCharOperand(expression))
        {
            value = "ord(" + value.Trim() + ")";
            return true;
        }

        return isConverted;
    }

    /// <summary>
    /// A char takes the value on the other side of "=" or a comparison; with arithmetic ("c + 1")
    /// the other operand stays a number. Other types take it with any operator.
    /// </summary>
    private bool IsValueOperator(string operatorText)
    {
        if (BuiltInKind != BuiltInType.Char)
            return true;

        return operatorText == "=" || operatorText == "==" || operatorText == "!=" || operatorText == "<" ||
               operatorText == ">" || operatorText == "<=" || operatorText == ">=";
    }

    /// <summary>
    /// The text from start up to the ';', ',' or "//" that ends the expression, or the bracket
    /// that closes around it, outside string and char literals.
    /// </summary>
    private static string GetAssignedValue(string code, int start)
    {
        int depth = 0;
        char quote = '\0';
        for (int i = start; i < code.Length; i++)
        {
            char c = code[i];
            if (quote != '\0')
            {
                if (c == '\\')
                    i++;
                else if (c == quote)
                    quote = '\0';
            }
            else if (c == '"' || c == '\'')
                quote = c;
            else if (c == '(' || c == '[' || c == '{')
                depth++;
            else if (c == ')' || c == ']' || c == '}')
            {
                if (depth == 0)
                    return code.Substring(start, i - start);
                depth--;
            }
            else if ((c == ';' || c == ',' || c == '/' && i + 1 < code.Length && code[i + 1] == '/') && depth == 0)
                return code.Substring(start, i - start);
        }

        return code.Substring(start);
    }

    /// <summary>
    /// True when the static type of the expression is a number (primitive or wrapper).
    /// </summary>
    private static bool IsNumericOperand(string operand)
    {
        return TypeAnalyzer.SplitTypeName(operand, out string typeName, out string genericParameters, out string arrayBrackets, false, false) &&
               genericParameters.Length == 0 && arrayBrackets.Length == 0 &&
               TypeAnalyzer.IsNumeric(TypeAnalyzer.GetBuiltInType(typeName));
    }

    /// <summary>
    /// True for a char literal, or an operand whose static type is char.
    /// </summary>
    private static bool IsCharOperand(string operand)
    {
        if (operand.Length >= 3 && operand[0] == '\'' && operand[operand.Length - 1] == '\'' &&
            (operand.Length == 3 || operand[1] == '\\'))
            return true;

        if (operand.Length == 0 || operand.StartsWith("ord(", System.StringComparison.Ordinal))
            return false;

        return TypeAnalyzer.SplitTypeName(operand, out string typeName, out _, out string arrayBrackets, false, false) &&
               arrayBrackets.Length == 0 && (typeName == "char" || typeName == "Character" || typeName == "java.lang.Character");
    }

    /// <summary>
    /// Converts both branches of a conditional expression, casting object creations of
    /// different classes that share a base class to that base class.
    /// </summary>
    private bool TryConvertConditional(ref string value)
    {
        if (CodeParser.TrySplitConditional(value, out int trueStart, out string trueValue, out int falseStart, out string falseValue))
        {
            // Only object creations without casts, generics or arrays are compared for a shared
            // base class.
            if (BuiltInKind == BuiltInType.None && !trueValue.StartsWith('(') && !falseValue.StartsWith('(') &&
                TypeAnalyzer.SplitTypeName(trueValue, out string trueClass, out string trueGenerics, out string trueArrayBrackets,
                    false, false) &&
                trueArrayBrackets.Length == 0 && trueGenerics.Length == 0)
            {
                TypeReference trueBaseType = MemberRegistry.Instance.GetBaseType(trueClass,
                    GenericParameterFunctions.CountParameters(trueGenerics));

                if (trueBaseType != null &&
                    TypeAnalyzer.SplitTypeName(falseValue, out string falseClass, out string falseGenerics,
                        out string falseArrayBrackets, false, false) &&
                    falseArrayBrackets.Length == 0 && falseGenerics.Length == 0 && trueClass != falseClass)
                {
                    TypeReference falseBaseType = MemberRegistry.Instance.GetBaseType(falseClass,
                        GenericParameterFunctions.CountParameters(falseGenerics));

                    // Both classes need the same named base; only the true branch gets the cast,
                    // and the false branch is left as it was.
                    if (falseBaseType != null && trueBaseType.Name == falseBaseType.Name)
                    {
                        value = StringHelper.ReplaceAt(value, trueStart, trueValue.Length,
                            "(" + trueBaseType.Name + ")" + trueValue);
                        return true;
                    }
                }
            }

            bool isFalseConverted = false;

            // A null branch is left as it was.
            if (!CodeParser.IsNullLiteral(falseValue))
            {
                int originalLength = falseValue.Length;

                // The false branch is replaced before the true branch, because it comes later in
                // the text and so the true branch's start stays valid.
                if (TryConvertValue(ref falseValue, false))
                {
                    isFalseConverted = true;
                    value = StringHelper.ReplaceAt(value, falseStart, originalLength, falseValue);
                }
            }

            bool isTrueConverted = false;

            if (!CodeParser.IsNullLiteral(trueValue))
            {
                int originalLength = trueValue.Length;

                if (TryConvertValue(ref trueValue, false))
                {
                    isTrueConverted = true;
                    value = StringHelper.ReplaceAt(value, trueStart, originalLength, trueValue);
                }
            }

            // The non-short-circuit operator is harmless here, since both flags are already set.
            if (isTrueConverted | isFalseConverted)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Converts the operand that follows or precedes the variable's usage between
    /// <paramref name="start"/> and <paramref name="end"/>.
    /// </summary>
    public void ConvertAdjacentOperand(ref string code, ref int start, ref int end)
    {
        // A usage just after a closing parenthesis, such as a cast, is left alone.
        if (start > 0 && CodeText.PreviousNonSpaceChar(code, start - 1) == ')')
            return;

        if (end < code.Length)
        {
            string followingOperator = CodeParser.GetFollowingOperator(code, end, out bool isAssignment);

            if (followingOperator.Length > 0)
            {
                if (!IsValueOperator(followingOperator))
                    return;

                // The operand is searched for after the operator, and only its first match after
                // operandStart is replaced.
                int operandStart = StringHelper.IndexOf(code, followingOperator, end) + followingOperator.Length;
                // An assigned value is the whole rest of the expression, so that its operands and
                // conditional branches are converted together; a compared value is one operand.
                string operand = (isAssignment ? GetAssignedValue(code, operandStart) : CodeParser.GetFollowingOperand(code, operandStart - 1, ExpressionBoundary.None)).Trim();
                int operandLength = operand.Length;

                if (operandLength == 0)
                    return;

                int operandIndex = StringHelper.IndexOf(code, operand, operandStart);

                // Java appends a number to a String with +=, Python needs it as text first.
                if (followingOperator == "+=" && BuiltInKind == BuiltInType.String && IsNumericOperand(operand))
                {
                    code = StringHelper.ReplaceAt(code, operandIndex, operandLength, "str(" + operand + ")");
                    return;
                }

                if (TryConvertValue(ref operand, isAssignment))
                    code = StringHelper.ReplaceAt(code, operandIndex, operandLength, operand);

                return;
            }
        }

        if (start > 0)
        {
            // A member access such as x.y is not treated as the right side of a preceding
            // operator.
            if (end < code.Length && CodeText.NextNonSpaceChar(code, end) == '.')
                return;

            string precedingOperator = CodeParser.GetPrecedingOperator(code, start);

            // The operand before an assignment ("code = c") is its target, not a value.
            bool isAssignmentTarget = precedingOperator.EndsWith('=') && precedingOperator != "==" &&
                                      precedingOperator != "!=" && precedingOperator != "<=" && precedingOperator != ">=";

            if (precedingOperator.Length > 0 && !isAssignmentTarget && IsValueOperator(precedingOperator))
            {
                int operatorIndex = StringHelper.LastIndexOfOrdinal(code, precedingOperator, start - 1);
                string operand = CodeParser.GetPrecedingOperand(code, operatorIndex, ExpressionBoundary.None).Trim();
                int operandLength = operand.Length;

                if (operandLength == 0)
                    return;

                int operandIndex = StringHelper.LastIndexOfOrdinal(code, operand, operatorIndex);

                if (TryConvertValue(ref operand, true))
                {
                    code = StringHelper.ReplaceAt(code, operandIndex, operandLength, operand);
                    // Replacing text before the usage shifts it, so start and end move by the
                    // change in length.
                    start = start + (operand.Length - operandLength);
                    end = end + (operand.Length - operandLength);
                }
            }
        }
    }
}
