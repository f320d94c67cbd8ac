using System.Collections.Generic;

/// <summary>
/// Rewrites single Java calls in a line of code in place: static calls become Python functions or
/// methods of their argument, and member calls after a known name are renamed or become indexers.
/// Only code is searched; string and char literals are left alone.
/// </summary>
internal static class CallTranslator
{
    /// <summary>
    /// Rewrites every whole-word one-argument call <c>javaName(arg)</c> as <c>arg.pyMethod()</c>,
    /// e.g. <c>Character.isLetter(c)</c> becomes <c>c.isalpha()</c>. A bare name (from a static
    /// import) is not matched after a '.', so <c>x.isDigit(c)</c> stays as it is. An argument that
    /// is not a single operand is put in parentheses.
    /// </summary>
    public static void ReplaceWithMethodCall(ref string source, string javaName, string pyMethod)
    {
        int index = -1;
        while ((index = FindCall(source, javaName, index + 1)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            int open_index = source.IndexOf('(', index + javaName.Length);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index == -1)
                return;

            string argument = Brackets.GetContents(source, open_index, close_index).Trim();
            if (argument.Length == 0 || CodeText.SplitOutsideBrackets(argument, ',', false).Count != 1)
                continue;

            if (!IsSingleOperand(argument))
                argument = "(" + argument + ")";

            source = StringHelper.ReplaceAt(source, index, close_index + 1 - index, argument + "." + pyMethod + "()");
        }
    }

    /// <summary>
    /// Rewrites each whole-word call <c>javaName(...)</c> that has exactly argumentCount top-level
    /// arguments as <c>pyFunction(...)</c>, keeping the arguments; e.g. <c>Integer.parseInt(s)</c>
    /// becomes <c>int(s)</c>. Calls with another number of arguments are left alone.
    /// </summary>
    public static void ReplaceWithFunctionCall(ref string source, string javaName, string pyFunction, int argumentCount)
    {
        int index = -1;
        while ((index = FindCall(source, javaName, index + 1)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            int open_index = source.IndexOf('(', index + javaName.Length);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index == -1)
                return;

            if (CountArguments(Brackets.GetContents(source, open_index, close_index)) != argumentCount)
                continue;

            source = StringHelper.ReplaceAt(source, index, open_index - index, pyFunction);
        }
    }

    /// <summary>
    /// Drops each whole-word call <c>javaName(arg)</c> that has argumentCount arguments and keeps
    /// its argument, e.g. <c>Character.toString(c)</c> becomes <c>c</c> (a Python char is already a
    /// string). With keepParentheses, an argument that is not a single operand stays in its
    /// parentheses.
    /// </summary>
    public static void RemoveCallWrapper(ref string source, string javaName, int argumentCount, bool keepParentheses)
    {
        int index = -1;
        while ((index = FindCall(source, javaName, index + 1)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            int open_index = source.IndexOf('(', index + javaName.Length);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index == -1)
                return;

            string arguments = Brackets.GetContents(source, open_index, close_index);
            if (CountArguments(arguments) != argumentCount)
                continue;

            string kept = arguments.Trim();
            if (keepParentheses && !IsSingleOperand(kept))
                kept = "(" + kept + ")";

            source = StringHelper.ReplaceAt(source, index, close_index + 1 - index, kept);
        }
    }

    /// <summary>
    /// When the text at nameEndIndex is <c>.javaMethod(</c> with exactly argumentCount arguments
    /// (0 means "()"), renames the method to pyMethod and returns true (also when both names are
    /// the same, so callers can use it as a test). Returns false otherwise.
    /// </summary>
    public static bool RenameMethod(ref string source, int nameEndIndex, string javaMethod, string pyMethod, int argumentCount)
    {
        if (nameEndIndex < 0 || nameEndIndex >= source.Length)
            return false;

        string member = "." + javaMethod;
        if (string.CompareOrdinal(source, nameEndIndex, member, 0, member.Length) != 0)
            return false;

        int open_index = nameEndIndex + member.Length;
        while (open_index < source.Length && source[open_index] == ' ')
            open_index++;
        if (open_index >= source.Length || source[open_index] != '(')
            return false;

        int close_index = Brackets.FindClosingBracket(source, open_index);
        if (close_index == -1)
            return false;

        if (CountArguments(Brackets.GetContents(source, open_index, close_index)) != argumentCount)
            return false;

        if (pyMethod != javaMethod)
            source = StringHelper.ReplaceAt(source, nameEndIndex, member.Length, "." + pyMethod);
        return true;
    }

    /// <summary>
    /// When the text at nameEndIndex is '.' + oldMember (not followed by more of an identifier),
    /// replaces it with '.' + newMember and returns true; e.g. <c>d.getYear()</c> with "getYear()"
    /// and "year" gives <c>d.year</c>.
    /// </summary>
    public static bool ReplaceGetter(ref string source, int nameEndIndex, string oldMember, string newMember)
    {
        if (nameEndIndex < 0 || nameEndIndex >= source.Length)
            return false;

        string member = "." + oldMember;
        if (string.CompareOrdinal(source, nameEndIndex, member, 0, member.Length) != 0)
            return false;

        int after = nameEndIndex + member.Length;
        if (after < source.Length && Identifiers.IsIdentifierCharacter(source[after]) &&
            Identifiers.IsIdentifierCharacter(member[^1]))
            return false;

        source = StringHelper.ReplaceAt(source, nameEndIndex, member.Length, "." + newMember);
        return true;
    }

    /// <summary>
    /// Turns the one-argument call <c>name.javaMethod(x)</c>, where name starts at nameIndex, into
    /// <c>name[x]</c> (Map.get, List.get, String.charAt) and returns true.
    /// </summary>
    public static bool GetToIndexer(ref string source, string name, int nameIndex, string javaMethod)
    {
        int nameEndIndex = nameIndex + name.Length;
        if (nameIndex < 0 || nameEndIndex >= source.Length)
            return false;

        string member = "." + javaMethod;
        if (string.CompareOrdinal(source, nameEndIndex, member, 0, member.Length) != 0)
            return false;

        int open_index = nameEndIndex + member.Length;
        if (open_index >= source.Length || source[open_index] != '(')
            return false;

        int close_index = Brackets.FindClosingBracket(source, open_index);
        if (close_index == -1)
            return false;

        string argument = Brackets.GetContents(source, open_index, close_index).Trim();
        if (argument.Length == 0 || CountArguments(argument) != 1)
            return false;

        source = StringHelper.ReplaceAt(source, nameEndIndex, close_index + 1 - nameEndIndex, "[" + argument + "]");
        return true;
    }

    /// <summary>
    /// Turns the statement <c>name.javaMethod(i, v)</c> (List.set, Map.put) into
    /// <c>name[i] = v</c> and returns true. Only a call that makes up the whole statement is
    /// rewritten, because the Java call's value (the old element) has no Python counterpart. The
    /// name keeps its start index.
    /// </summary>
    public static bool SetToIndexer(ref string source, string name, string javaMethod)
    {
        string call = name + "." + javaMethod + "(";
        string trimmed = source.TrimStart();
        if (!trimmed.StartsWith(call, System.StringComparison.Ordinal))
            return false;

        int nameIndex = source.Length - trimmed.Length;
        int open_index = nameIndex + call.Length - 1;
        int close_index = Brackets.FindClosingBracket(source, open_index);
        if (close_index == -1)
            return false;

        string rest = source.Substring(close_index + 1).Trim();
        if (rest.Length > 0 && rest != ";")
            return false;

        List<string> arguments = CodeText.SplitOutsideBrackets(Brackets.GetContents(source, open_index, close_index), ',', false);
        if (arguments.Count != 2 || arguments[0].Trim().Length == 0 || arguments[1].Trim().Length == 0)
            return false;

        source = StringHelper.ReplaceAt(source, nameIndex + name.Length, close_index + 1 - nameIndex - name.Length,
            "[" + arguments[0].Trim() + "] = " + arguments[1].Trim());
        return true;
    }

    /// <summary>
    /// The index of the next whole-word <c>javaName(</c> in code from startIndex on, or -1. A name
    /// after a '.' is a member of something else and is skipped, except a class name written with
    /// its "java.lang." package, whose index is then the start of the package.
    /// </summary>
    private static int FindCall(string source, string javaName, int startIndex)
    {
        const string javaLang = "java.lang.";
        int index = startIndex - 1;
        while ((index = CodeText.IndexOfWord(source, javaName, index + 1, true)) > -1)
        {
            if (index > 0 && CodeText.PreviousNonSpaceChar(source, index - 1) == '.')
            {
                int packageIndex = index - javaLang.Length;
                if (javaName.IndexOf('.') == -1 || packageIndex < 0 ||
                    string.CompareOrdinal(source, packageIndex, javaLang, 0, javaLang.Length) != 0 ||
                    (packageIndex > 0 && (Identifiers.IsIdentifierCharacter(source[packageIndex - 1]) || source[packageIndex - 1] == '.')))
                    continue;
                if (CodeText.NextNonSpaceChar(source, index + javaName.Length) == '(')
                    return packageIndex;
                continue;
            }
            if (CodeText.NextNonSpaceChar(source, index + javaName.Length) == '(')
                return index;
        }
        return -1;
    }

    /// <summary>
    /// The number of top-level arguments in an argument list (0 for an empty one).
    /// </summary>
    private static int CountArguments(string arguments)
    {
        if (arguments.Trim().Length == 0)
            return 0;
        return CodeText.SplitOutsideBrackets(arguments, ',', false).Count;
    }

    /// <summary>
    /// True when text is one primary or postfix operand (a name, a literal, a dotted chain with
    /// calls and indexers, or a parenthesized group), so a member call can follow it directly.
    /// </summary>
    private static bool IsSingleOperand(string text)
    {
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '"' || c == '\'')
            {
                int end = text.IndexOf(c, i + 1);
                while (end > -1 && text[end - 1] == '\\')
                    end = text.IndexOf(c, end + 1);
                if (end == -1)
                    return false;
                i = end;
            }
            else if (c == '(' || c == '[')
            {
                int close = Brackets.FindClosingBracket(text, i);
                if (close == -1)
                    return false;
                i = close;
            }
            else if (!Identifiers.IsIdentifierCharacter(c) && c != '.')
                return false;
        }
        return text.Length > 0;
    }
}
