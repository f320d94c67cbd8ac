using System.Collections.Generic;
using System.Text;

/// <summary>
/// Applies MethodConversion rules to the call that follows a typed variable's usage.
/// </summary>
internal static class MethodCallConverter
{
    /// <summary>
    /// If code continues after end with ".name(args)" and one of the rules has that name and
    /// argument count, the variable and the call are replaced by the rule's template. start and
    /// end are moved to the variable's text inside the result, and the applied rule is returned.
    /// Otherwise the code is left as it was and the result is false.
    /// </summary>
    public static bool TryConvert(ref string code, IReadOnlyList<MethodConversion> conversions, string variableText, ref int start, ref int end, out MethodConversion applied)
    {
        applied = null;
        if (conversions == null || conversions.Count == 0 || end < 0 || end >= code.Length)
        {
            return false;
        }

        if (!FindCall(code, end, out string methodName, out int openParenthesis, out int closeParenthesis))
        {
            return false;
        }

        List<string> arguments = SplitArguments(code.Substring(openParenthesis + 1, closeParenthesis - openParenthesis - 1));
        foreach (MethodConversion conversion in conversions)
        {
            if (conversion.Name == methodName && conversion.ArgumentCount == arguments.Count)
            {
                string replacement = Expand(conversion.Template, variableText, arguments, out int variableOffset);
                if (IsOperatorForm(conversion.Template) && NeedsGrouping(code, start, closeParenthesis + 1))
                {
                    // Python's "in", "is" and comparisons bind looser than arithmetic, and chain
                    // with other comparisons, so such a result is grouped next to those operators.
                    replacement = "(" + replacement + ")";
                    variableOffset = variableOffset > -1 ? variableOffset + 1 : -1;
                }

                code = code.Substring(0, start) + replacement + code.Substring(closeParenthesis + 1);
                if (variableOffset > -1)
                {
                    start = start + variableOffset;
                }
                end = start + variableText.Length;
                applied = conversion;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Reads ".name(" at index (spaces allowed around the dot) and finds the matching ")".
    /// </summary>
    internal static bool FindCall(string code, int index, out string methodName, out int openParenthesis, out int closeParenthesis)
    {
        methodName = "";
        openParenthesis = -1;
        closeParenthesis = -1;

        int i = SkipSpaces(code, index);
        if (i >= code.Length || code[i] != '.')
        {
            return false;
        }

        i = SkipSpaces(code, i + 1);
        int nameStart = i;
        while (i < code.Length && (char.IsLetterOrDigit(code[i]) || code[i] == '_' || code[i] == '$'))
        {
            i++;
        }

        if (i == nameStart)
        {
            return false;
        }

        methodName = code.Substring(nameStart, i - nameStart);
        i = SkipSpaces(code, i);
        if (i >= code.Length || code[i] != '(')
        {
            return false;
        }

        openParenthesis = i;
        closeParenthesis = Brackets.FindClosingBracket(code, openParenthesis);
        return closeParenthesis > -1;
    }

    /// <summary>
    /// The trimmed arguments of an argument list, split at top-level commas outside literals; an
    /// empty list for "".
    /// </summary>
    internal static List<string> SplitArguments(string argumentText)
    {
        List<string> arguments = new List<string>();
        if (argumentText.Trim().Length == 0)
        {
            return arguments;
        }

        int depth = 0;
        int partStart = 0;
        char quote = '\0';
        for (int i = 0; i < argumentText.Length; i++)
        {
            char c = argumentText[i];
            if (quote != '\0')
            {
                if (c == '\\')
                {
                    i++;
                }
                else if (c == quote)
                {
                    quote = '\0';
                }
            }
            else if (c == '"' || c == '\'')
            {
                quote = c;
            }
            else if (c == '(' || c == '[' || c == '{' || c == '<')
            {
                depth++;
            }
            else if (c == ')' || c == ']' || c == '}' || c == '>')
            {
                depth--;
            }
            else if (c == ',' && depth == 0)
            {
                arguments.Add(argumentText.Substring(partStart, i - partStart).Trim());
                partStart = i + 1;
            }
        }

        arguments.Add(argumentText.Substring(partStart).Trim());
        return arguments;
    }

    /// <summary>
    /// True for a template whose result is an operator expression ("{1} in {0}", "len({0}) == 0"):
    /// it has a space outside any parentheses.
    /// </summary>
    private static bool IsOperatorForm(string template)
    {
        int depth = 0;
        foreach (char c in template)
        {
            if (c == '(' || c == '[')
            {
                depth++;
            }
            else if (c == ')' || c == ']')
            {
                depth--;
            }
            else if (c == ' ' && depth == 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when an arithmetic or comparison operator stands right before start or right after
    /// end (an assignment "=" before does not count, nor a "!" before).
    /// </summary>
    private static bool NeedsGrouping(string code, int start, int end)
    {
        const string operators = "+-*/%<>=!";
        int before = start - 1;
        while (before >= 0 && char.IsWhiteSpace(code[before]))
        {
            before--;
        }

        char beforeChar = before >= 0 ? code[before] : '\0';
        if (beforeChar == '=')
        {
            // "x = a" is an assignment; "==", "!=", "<=" and ">=" are comparisons.
            beforeChar = before > 0 ? code[before - 1] : '\0';
        }

        int after = SkipSpaces(code, end);
        char afterChar = after < code.Length ? code[after] : '\0';
        return beforeChar != '\0' && beforeChar != '!' && operators.IndexOf(beforeChar) > -1
            || afterChar != '\0' && operators.IndexOf(afterChar) > -1;
    }

    private static int SkipSpaces(string code, int index)
    {
        while (index < code.Length && char.IsWhiteSpace(code[index]))
        {
            index++;
        }
        return index;
    }

    /// <summary>
    /// Fills the template; variableOffset is where the first {0} landed (-1 if none).
    /// </summary>
    private static string Expand(string template, string variableText, List<string> arguments, out int variableOffset)
    {
        variableOffset = -1;
        StringBuilder result = new StringBuilder();
        for (int i = 0; i < template.Length; i++)
        {
            if (template[i] == '{' && i + 2 < template.Length && char.IsDigit(template[i + 1]) && template[i + 2] == '}')
            {
                int number = template[i + 1] - '0';
                if (number == 0)
                {
                    if (variableOffset == -1)
                    {
                        variableOffset = result.Length;
                    }
                    result.Append(variableText);
                }
                else if (number - 1 < arguments.Count)
                {
                    result.Append(arguments[number - 1]);
                }
                i += 2;
            }
            else
            {
                result.Append(template[i]);
            }
        }
        return result.ToString();
    }
}
