using System;
using System.Collections.Generic;
using LorriVik_for_Java_To_Python_Logic;

/// <summary>
/// Java casts in the final pass (ConvertJava). A numeric cast becomes a conversion call: (int) x
/// gives int(x), (double) x gives float(x), (char) n gives chr(n), and (int) 'a' gives ord('a').
/// A cast to a class, interface, array or boxed type has no Python counterpart and is dropped:
/// (Dog) animal gives animal.
/// </summary>
internal static class Casts
{
    static readonly HashSet<string> PrimitiveTypes = new(StringComparer.Ordinal)
    {
        "int", "long", "short", "byte", "char", "float", "double", "boolean"
    };

    /// <summary>Words after which a '(' opens an expression, not the arguments of a call.</summary>
    static readonly HashSet<string> ExpressionKeywords = new(StringComparer.Ordinal)
    {
        "return", "raise", "yield", "in", "not", "and", "or", "else", "if", "elif", "while", "assert", "lambda", "is", "await"
    };

    /// <summary>Python words that can follow a parenthesised expression: "(a) if c else b".</summary>
    static readonly HashSet<string> FollowingKeywords = new(StringComparer.Ordinal)
    {
        "if", "else", "and", "or", "not", "in", "is", "for", "lambda", "as", "from"
    };

    public static void ConvertCasts(ref string line)
    {
        if (line.IndexOf('(') == -1)
            return;

        bool[] code = ExpressionConverter.CodeMask(line);

        // Right to left, so "(int) (double) x" converts the inner cast first.
        for (int open = line.Length - 1; open >= 0; open--)
        {
            if (AppCore.IsAborted)
                return;

            if (line[open] != '(' || !code[open])
                continue;

            int close = Brackets.FindClosingBracket(line, open);
            if (close == -1)
                continue;

            string type = line[(open + 1)..close].Trim();
            bool isPrimitive = PrimitiveTypes.Contains(type);
            if (!isPrimitive && !IsReferenceType(type))
                continue;

            if (!OpensExpression(line, open, isPrimitive))
                continue;

            // The unary operand: a literal, name or parenthesised group with its .member, calls
            // and indexers. Only a numeric cast takes a sign: "(A) - b" is a subtraction.
            string operandText = CodeParser.GetFollowingOperand(line, close, ExpressionBoundary.None);
            string operand = operandText.Trim();
            if (operand.Length == 0 || (operand[0] is '-' or '+' or '~' or '!' && !isPrimitive)
                || (CodeText.IsWordChar(operand[0]) && FollowingKeywords.Contains(Identifiers.GetIdentifier(operand, 0))))
                continue;

            int operandEnd = close + 1 + operandText.Length;
            line = StringHelper.ReplaceAt(line, open, operandEnd - open, Convert(type, operand));
            code = ExpressionConverter.CodeMask(line);
        }
    }

    static string Convert(string type, string operand)
    {
        bool enclosed = operand.StartsWith('(') && Brackets.FindClosingBracket(operand, 0) == operand.Length - 1;
        string argument = enclosed ? operand[1..^1].Trim() : operand;
        bool isCharLiteral = operand.Length >= 3 && operand[0] == '\'' && operand[^1] == '\'';

        // Char arithmetic computes on the codes: (char) ('a' + 2) gives chr(ord('a') + 2).
        if (enclosed && PrimitiveTypes.Contains(type) && type != "boolean" && argument.Contains('\''))
            VariableTypeConverter.ConvertNumericOperands(ref argument, BuiltInType.Int);

        switch (type)
        {
            case "int":
            case "long":
            case "short":
            case "byte":
                return (isCharLiteral ? "ord(" : "int(") + argument + ")";
            case "char":
                return isCharLiteral ? operand : "chr(" + argument + ")";
            case "float":
            case "double":
                return "float(" + argument + ")";
            default:
                // boolean and every reference type: the value itself.
                return operand;
        }
    }

    /// <summary>
    /// True for a class, interface, type parameter or array type: a (qualified) name whose last
    /// part starts with a capital letter, with optional type arguments and "[]". An all-capital
    /// name longer than one letter is a constant, not a type.
    /// </summary>
    static bool IsReferenceType(string type)
    {
        int angle = type.IndexOf('<');
        string name = angle > -1 ? type[..angle].TrimEnd() : type;
        while (name.EndsWith("[]", StringComparison.Ordinal))
            name = name[..^2].TrimEnd();

        if (angle > -1)
        {
            int closeAngle = Brackets.FindClosingAngle(type, angle);
            if (closeAngle == -1 || type[(closeAngle + 1)..].Replace("[]", "").Trim().Length > 0)
                return false;
        }

        if (name.Length == 0 || name is "None" or "True" or "False")
            return false;

        foreach (string part in name.Split('.'))
        {
            if (!Identifiers.IsIdentifier(part))
                return false;
        }

        string last = name[(name.LastIndexOf('.') + 1)..];
        if (PrimitiveTypes.Contains(last))
            return true;

        return char.IsUpper(last[0]) && (last.Length == 1 || !IsAllUpper(last));
    }

    static bool IsAllUpper(string text)
    {
        foreach (char c in text)
        {
            if (char.IsLower(c))
                return false;
        }

        return true;
    }

    /// <summary>
    /// True when the '(' at <paramref name="open"/> starts an expression: it is not the argument
    /// list of a call or of an indexer result.
    /// </summary>
    static bool OpensExpression(string line, int open, bool isPrimitive)
    {
        char before = CodeText.PreviousNonSpaceChar(line, open - 1);
        if (before == ')')
        {
            // Only a cast before a cast, "(int) (double) x": the argument list of a call's
            // result otherwise.
            int close = line.LastIndexOf(')', open - 1);
            int opening = Brackets.FindOpeningBracket(line, close);
            string inner = opening > -1 ? line[(opening + 1)..close].Trim() : "";
            return PrimitiveTypes.Contains(inner) || IsReferenceType(inner);
        }

        if (before is ']' or '.')
            return false;

        if (CodeText.IsWordChar(before))
        {
            string word = Identifiers.GetLastWord(line, open - 1);
            if (!ExpressionKeywords.Contains(word))
                return false;

            // "if (DEBUG) run()" style headers are not casts to a class.
            if (!isPrimitive && word is "if" or "elif" or "while")
                return false;
        }

        return true;
    }
}
