using System.Collections.Generic;
using JavaToPythonLogic;
using JavaToPythonLogicCS;
using LorriVik_for_Java_To_Python_Logic;

/// <summary>
/// Decides whether the name found at a position of a line is a reference to a registered field,
/// local or method, and reports its qualifier and extent. The position is always the start of a
/// whole word outside literals.
/// </summary>
internal static class MemberMatcher
{
    /// <summary>
    /// Java keywords, and Python ones an earlier step may already have written, after which a
    /// bare name is an expression and not the name of a declaration.
    /// </summary>
    private static readonly HashSet<string> KeywordsBeforeExpression = new HashSet<string>
    {
        "return", "throw", "case", "else", "new", "yield", "assert", "instanceof", "do", "default", "synchronized", "switch", "match",
        "in", "not", "and", "or", "is", "if", "while", "elif", "lambda", "await", "del", "raise", "with", "as", "except", "global", "nonlocal", "from", "import"
    };

    public static bool IsFieldReference(string line, string name, int position, ReferenceScope scope, bool isStatic, string className, int classLevel, List<string> enclosingClassNames, out string qualifier, out int start, out int end, bool isKnownQualified, string callerName, bool isDeclarationLine, CodeOrigin origin, bool unused)
    {
        end = position + name.Length;
        ReadQualifier(line, position, out qualifier, out start);
        if (IsCallAt(line, end, out _) || IsDeclaredName(line, position) || IsMethodReferenceTarget(line, position))
        {
            return false;
        }
        return IsInScope(name, qualifier, scope, className, isKnownQualified, true);
    }

    public static bool IsLocalReference(string line, string name, int position, bool isDeclarationLine, bool unused)
    {
        int end = position + name.Length;
        ReadQualifier(line, position, out string qualifier, out _);
        return qualifier.Length == 0 && !IsCallAt(line, end, out _) && !IsMethodReferenceTarget(line, position);
    }

    public static bool IsMethodReference(string line, string name, int position, ReferenceScope scope, string className, int classLevel, List<string> enclosingClassNames, out string qualifier, out int start, out int end, out string typeArguments, bool isKnownQualified, string callerName, MemberInfoCS member, bool isDeclarationLine, CodeOrigin origin, IReadOnlyList<VariableDeclarationInfo> parameters, bool isOverloaded, bool unused1, bool unused2, bool unused3)
    {
        end = position + name.Length;
        ReadQualifier(line, position, out qualifier, out start);
        if (!IsCallAt(line, end, out typeArguments) || IsDeclaredName(line, position))
        {
            return false;
        }
        if (!IsInScope(name, qualifier, scope, className, isKnownQualified, false))
        {
            return false;
        }
        return ArgumentsFit(line, end + typeArguments.Length, member, parameters, isOverloaded);
    }

    /// <summary>
    /// True when the call whose argument list opens at or after index passes arguments that the
    /// header accepts: their number, and, for an overloaded header, the kinds of the literal
    /// arguments.
    /// </summary>
    internal static bool ArgumentsFit(string line, int index, MemberInfoCS member, IReadOnlyList<VariableDeclarationInfo> parameters, bool isOverloaded)
    {
        int open = index;
        while (open < line.Length && line[open] == ' ')
        {
            open++;
        }
        if (open >= line.Length || line[open] != '(')
        {
            return false;
        }
        if (Brackets.FindClosingBracket(line, open) == -1)
        {
            // A call continued on a later line cannot be counted; it is taken as it stands.
            return true;
        }
        string argumentText = Brackets.GetContents(line, open).Trim();
        List<string> arguments = argumentText.Length == 0 ? new List<string>() : CodeText.SplitOutsideBrackets(argumentText, ',', false);
        if (member != null && !member.AcceptsArgumentCount(arguments.Count))
        {
            return false;
        }
        if (!isOverloaded || parameters == null)
        {
            return true;
        }
        for (int argumentIndex = 0; argumentIndex < arguments.Count && argumentIndex < parameters.Count; argumentIndex++)
        {
            if (!LiteralFits(arguments[argumentIndex].Trim(), parameters[argumentIndex]))
            {
                return false;
            }
        }
        return true;
    }

    private static bool LiteralFits(string argument, VariableDeclarationInfo parameter)
    {
        string typeName = (parameter.TypeName ?? "").Trim();
        if (typeName.Length == 0 || (parameter.ArrayBrackets ?? "").Length > 0 || typeName == "Object" || typeName.Length == 1)
        {
            return true;
        }
        bool isNumericType = typeName is "int" or "long" or "short" or "byte" or "double" or "float" or "Integer" or "Long" or "Short" or "Byte" or "Double" or "Float" or "Number";
        if (argument.StartsWith('"'))
        {
            return typeName is "String" or "CharSequence" or "java.lang.String";
        }
        if (argument.StartsWith('\''))
        {
            return typeName is "char" or "Character" or "int" or "long";
        }
        if (argument is "true" or "false")
        {
            return typeName is "boolean" or "Boolean";
        }
        if (argument.Length > 0 && (char.IsDigit(argument[0]) || (argument[0] == '-' && argument.Length > 1 && char.IsDigit(argument[1]))))
        {
            bool isFloating = argument.IndexOf('.') > -1 || argument.EndsWith('f') || argument.EndsWith('F') || argument.EndsWith('d') || argument.EndsWith('D');
            if (isFloating)
            {
                return typeName is "double" or "float" or "Double" or "Float" or "Number";
            }
            return isNumericType;
        }
        return true;
    }

    /// <summary>
    /// Reads the qualifier written before the name ("" if the name is not preceded by a '.');
    /// start is where the qualifier begins, or the position itself.
    /// </summary>
    internal static void ReadQualifier(string line, int position, out string qualifier, out int start)
    {
        qualifier = "";
        start = position;
        int dot = position - 1;
        while (dot >= 0 && line[dot] == ' ')
        {
            dot--;
        }
        if (dot < 0 || line[dot] != '.')
        {
            return;
        }
        string operand = CodeParser.GetPrecedingOperand(line, dot, ExpressionBoundary.None);
        if (operand.Length == 0)
        {
            return;
        }
        int operandEnd = dot;
        while (operandEnd > 0 && line[operandEnd - 1] == ' ')
        {
            operandEnd--;
        }
        int operandStart = line.LastIndexOf(operand, operandEnd, System.StringComparison.Ordinal);
        qualifier = operand.Trim();
        start = operandStart > -1 ? operandStart + (operand.Length - operand.TrimStart().Length) : position;
    }

    /// <summary>
    /// True when a call's argument list (possibly after explicit type arguments) follows index.
    /// </summary>
    private static bool IsCallAt(string line, int index, out string typeArguments)
    {
        typeArguments = "";
        int next = index;
        if (next < line.Length && line[next] == '<')
        {
            int close = Brackets.FindClosingAngle(line, next);
            if (close > next)
            {
                typeArguments = line.Substring(next, close - next + 1);
                next = close + 1;
            }
        }
        while (next < line.Length && line[next] == ' ')
        {
            next++;
        }
        if (next < line.Length && line[next] == '(')
        {
            return true;
        }
        typeArguments = "";
        return false;
    }

    /// <summary>
    /// True when the word at position is the name a declaration introduces ("int x", "Foo x",
    /// "List<T> x", "int[] x", "void run(").
    /// </summary>
    internal static bool IsDeclaredName(string line, int position)
    {
        int before = position - 1;
        while (before >= 0 && line[before] == ' ')
        {
            before--;
        }
        if (before < 0 || before == position - 1)
        {
            return false;
        }
        char previous = line[before];
        if (previous == '>' || previous == ']')
        {
            // A declared type ends in "[]" or in type arguments after a name; a comparison
            // "a > b" has no matching '<' right after a name.
            if (previous == ']')
            {
                return before > 0 && line[before - 1] == '[';
            }
            int open = Brackets.FindOpeningAngle(line, before);
            return open > 0 && char.IsLetterOrDigit(line[open - 1]);
        }
        if (!Identifiers.IsIdentifierCharacter(previous))
        {
            return false;
        }
        string previousWord = Identifiers.GetLastWord(line, before);
        if (previousWord.Length == 0 || KeywordsBeforeExpression.Contains(previousWord))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// True for the name of a method reference (`this::run`), which is no call.
    /// </summary>
    private static bool IsMethodReferenceTarget(string line, int position)
    {
        return position >= 2 && line[position - 1] == ':' && line[position - 2] == ':';
    }

    /// <summary>
    /// True when a reference with this qualifier is one the scope converts: qualified access to
    /// the class from anywhere (Global), or access from inside the class (ClassLevel). Inside the
    /// declaring class that is a bare name or one written after this, super, the class name or
    /// another object of the class;
    /// for a member of an enclosing class it is a bare name (not hidden by a local or a member
    /// of the current class), one written after the outer instance, or after the class name.
    /// </summary>
    private static bool IsInScope(string name, string qualifier, ReferenceScope scope, string className, bool isKnownQualified, bool isField)
    {
        switch (scope)
        {
            case ReferenceScope.Global:
                if (qualifier.Length == 0)
                {
                    return false;
                }
                return isKnownQualified || QualifierIsClass(qualifier, className);
            case ReferenceScope.ClassLevel:
                if (QualifierIsClass(qualifier, className))
                {
                    return true;
                }
                string currentClass = JavaClassTracker.Instance.ClassName;
                bool isEnclosingMember = className != null && className.Length > 0 && className != currentClass && currentClass.StartsWith(className + ".");
                if (isEnclosingMember)
                {
                    if (qualifier.Length == 0)
                    {
                        return isField ? !MemberRegistry.Instance.IsIgnoredField(name) : !MemberRegistry.Instance.IsIgnoredMethod(name) && !IsCallableLocal(name);
                    }
                    return qualifier == "outerInstance";
                }
                if (qualifier.Length == 0)
                {
                    return isField ? !IsLocalName(name) : !IsCallableLocal(name);
                }
                if (qualifier == "this" || qualifier == "super" || qualifier == "self")
                {
                    return true;
                }
                // Another object of the class ("other.x" where other is a Point in Point).
                ParsedType qualifierType = Qualifiers.ResolveQualifierType(qualifier, out bool isStaticReference);
                return qualifierType != null && !isStaticReference && qualifierType.TypeName == className;
            default:
                return qualifier.Length == 0;
        }
    }

    private static bool IsLocalName(string name)
    {
        foreach (MemberDataCS local in MemberRegistry.Instance.LocalVariables)
        {
            if (local.Name == name)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True for a local of a functional interface type: a call of its name ("add(1, 2)", written
    /// from "add.apply(1, 2)") calls the local, not a method of that name.
    /// </summary>
    private static bool IsCallableLocal(string name)
    {
        foreach (MemberDataCS local in MemberRegistry.Instance.LocalVariables)
        {
            if (local.Name == name && local.FileNode != null && FunctionalInterfaces.IsFunctionalInterface(local.FileNode.TypeName ?? ""))
            {
                return true;
            }
        }
        return false;
    }

    private static bool QualifierIsClass(string qualifier, string className)
    {
        if (className == null || className.Length == 0)
        {
            return false;
        }
        if (qualifier == className || className.EndsWith("." + qualifier) || qualifier.EndsWith("." + className))
        {
            return true;
        }
        if (qualifier.EndsWith(".this"))
        {
            string outer = qualifier.Substring(0, qualifier.Length - ".this".Length);
            return outer == className || className.EndsWith("." + outer);
        }
        return false;
    }
}
