using System.Collections.Generic;
using JavaToPythonLogic;
using JavaToPythonLogicCS;
using LorriVik_for_Java_To_Python_Logic;

/// <summary>
/// Reads the qualifier in front of a member access and resolves it to the user type it names, and
/// matches constructor calls (this(...), super(...), new X(...)) against a registered header.
/// </summary>
internal static class Qualifiers
{
    /// <summary>
    /// The expression written before the '.' that precedes index (the start of a member name),
    /// e.g. "Integer" for index at "valueOf" in "Integer.valueOf(s)"; "" if there is none.
    /// </summary>
    public static string GetQualifier(string line, int index)
    {
        if (line == null || index <= 0 || index > line.Length)
        {
            return "";
        }
        MemberMatcher.ReadQualifier(line, index, out string qualifier, out _);
        return qualifier;
    }

    /// <summary>
    /// Matches the call of name at position against a constructor header: the name must open an
    /// argument list whose arguments the header accepts. The qualifier is always "" (constructor
    /// calls are never qualified in the converted line).
    /// </summary>
    public static bool MatchesConstructorCall(string line, string name, int position, out string qualifier, out int start, out int end, bool isDeclarationLine, MemberInfoCS header, IReadOnlyList<VariableDeclarationInfo> parameters, bool isOverloaded, bool unused)
    {
        qualifier = "";
        start = position;
        end = position + name.Length;
        if (position < 0 || position >= line.Length || !CodeText.MatchesAt(line, position, name, false, true))
        {
            return false;
        }
        int index = end;
        if (index < line.Length && line[index] == '<')
        {
            int close = Brackets.FindClosingAngle(line, index);
            if (close > index)
            {
                index = close + 1;
            }
        }
        return MemberMatcher.ArgumentsFit(line, index, header, parameters, isOverloaded);
    }

    /// <summary>
    /// The user type a qualifier expression refers to, by registry key: a class name (then
    /// isStaticReference is true), this, Outer.this, outerInstance, or a local or field whose
    /// declared type is a user class. Null when it is none of these.
    /// </summary>
    public static ParsedType ResolveQualifierType(string qualifier, out bool isStaticReference)
    {
        isStaticReference = false;
        string text = (qualifier ?? "").Trim();
        if (text.Length == 0)
        {
            return null;
        }
        if (text == "this")
        {
            return MakeType(JavaClassTracker.Instance.ClassName);
        }
        if (text.EndsWith(".this"))
        {
            ClassConversionCS outer = MemberRegistry.Instance.FindClass(text.Substring(0, text.Length - ".this".Length));
            return outer == null ? null : MakeType(outer.FullName);
        }
        if (text == "outerInstance")
        {
            return MakeType(JavaClassTracker.Instance.OuterClassKey);
        }
        if (Identifiers.IsIdentifier(text) || IsDottedName(text))
        {
            MemberDataCS variable = IsDottedName(text) ? null : MemberRegistry.Instance.FindVariable(text);
            if (variable != null)
            {
                if (variable.FileNode == null || (variable.FileNode.ArrayBrackets ?? "").Length > 0)
                {
                    return null;
                }
                ClassConversionCS variableType = MemberRegistry.Instance.FindClass(variable.FileNode.TypeName ?? "");
                return variableType == null ? null : new ParsedType(variableType.FullName, variable.FileNode.GenericParameters ?? "", "");
            }
            ClassConversionCS classInfo = MemberRegistry.Instance.FindClass(text);
            if (classInfo != null)
            {
                isStaticReference = true;
                return MakeType(classInfo.FullName);
            }
        }
        return null;
    }

    private static ParsedType MakeType(string classKey)
    {
        return string.IsNullOrEmpty(classKey) ? null : new ParsedType(classKey, "", "");
    }

    private static bool IsDottedName(string text)
    {
        if (text.IndexOf('.') == -1)
        {
            return false;
        }
        foreach (string part in text.Split('.'))
        {
            if (!Identifiers.IsIdentifier(part))
            {
                return false;
            }
        }
        return true;
    }
}
