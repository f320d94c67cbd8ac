using System;
using System.Collections.Generic;
using System.Text;
using JavaToPythonLogic;
using JavaToPythonLogicCS;

/// <summary>
/// Expression rewrites of the final pass (ConvertJava). The main pass has already translated the
/// method logic whose types it knew; what is left here is untyped, so each rewrite touches only
/// Java forms that mean nothing in Python, and text the main pass already converted passes through
/// unchanged. Field initializers are the main thing these rewrites still meet.
/// </summary>
internal static class ExpressionConverter
{
    /// <summary>String-only Java methods whose Python form is a plain rename.</summary>
    static readonly (string Java, string Python)[] StringMethodRenames =
    {
        (".toUpperCase()", ".upper()"),
        (".toLowerCase()", ".lower()"),
        (".trim()", ".strip()"),
        (".startsWith(", ".startswith("),
        (".endsWith(", ".endswith("),
    };

    static readonly string[] WrapperClasses = { "Integer.", "Long.", "Short.", "Byte.", "Double.", "Float.", "Boolean.", "Character." };

    /// <summary>
    /// String.valueOf/format and the wrapper parse and toString calls (shared with the main pass's
    /// translator), then the String-only methods: s.length() -> len(s), s.charAt(i) -> s[i],
    /// s.substring(a, b) -> s[a:b], s.equals("x") -> s == "x", s.equalsIgnoreCase(t) ->
    /// s.lower() == t.lower(), and renames such as toUpperCase() -> upper(). A method name that a
    /// class of the source declares is left alone.
    /// </summary>
    public static void ConvertStringMethods(ref string line)
    {
        if (line.IndexOf('.') == -1)
            return;

        if (line.Contains("String.format(", StringComparison.Ordinal) || line.Contains("String.valueOf(", StringComparison.Ordinal))
            JavaToPythonMethodTranslator.TranslateStringFormat(ref line);

        foreach (string wrapper in WrapperClasses)
        {
            if (CodeText.IndexOfWord(line, wrapper, 0, true) > -1)
            {
                JavaToPythonMethodTranslator.TranslateWrapperClassMethods(ref line);
                break;
            }
        }

        foreach ((string java, string python) in StringMethodRenames)
        {
            if (!IsDeclaredInSource(java.Trim('.', '(', ')')))
                line = CodeText.ReplaceCode(line, java, python, false, true);
        }

        RewriteReceiverCalls(ref line, ".length()", (receiver, args) => "len(" + receiver + ")");
        RewriteReceiverCalls(ref line, ".charAt(", (receiver, args) => args.Count == 1 ? receiver + "[" + args[0] + "]" : null);
        RewriteReceiverCalls(ref line, ".substring(", (receiver, args) => args.Count switch
        {
            1 => receiver + "[" + args[0] + ":]",
            2 => receiver + "[" + args[0] + ":" + args[1] + "]",
            _ => null
        });
        // Only a comparison with a string literal is surely String.equals; a class of the
        // source may define its own equals.
        RewriteReceiverCalls(ref line, ".equals(", (receiver, args) => args.Count == 1 && (IsStringLiteral(receiver) || IsStringLiteral(args[0]))
            ? receiver + " == " + Operand(args[0]) : null);
        RewriteReceiverCalls(ref line, ".equalsIgnoreCase(", (receiver, args) => args.Count == 1 ? receiver + ".lower() == " + Operand(args[0]) + ".lower()" : null);
    }

    /// <summary>
    /// Collection factories that need no type: Arrays.asList(a, b) and List.of(a, b) -> [a, b],
    /// Set.of(a) -> {a} (set() when empty), Map.of(k, v) -> {k: v}. (An array's a.length is the
    /// main pass's, StatementRewriter.ConvertArrayLength.)
    /// </summary>
    public static void ConvertCollectionMethods(ref string line)
    {
        if (line.IndexOf('.') == -1)
            return;

        RewriteCalls(ref line, "Arrays.asList(", args => "[" + string.Join(", ", args) + "]");
        RewriteCalls(ref line, "List.of(", args => "[" + string.Join(", ", args) + "]");
        RewriteCalls(ref line, "Set.of(", args => args.Count == 0 ? "set()" : "{" + string.Join(", ", args) + "}");
        RewriteCalls(ref line, "Map.of(", args => args.Count % 2 == 0 ? "{" + string.Join(", ", Pairs(args)) + "}" : null);
    }

    /// <summary>
    /// Java operators that Python spells otherwise: &amp;&amp; -> and, || -> or, !x -> not x (!= stays),
    /// &gt;&gt;&gt; -> &gt;&gt;, the integer division of two integer literals, and numeric literals: the
    /// suffixes of 10L, 1.5f and 2d are dropped, and an octal 017 becomes 0o17.
    /// </summary>
    public static void ConvertOperators(ref string line)
    {
        ReplaceOperator(ref line, "&&", "and");
        ReplaceOperator(ref line, "||", "or");

        int index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(line, '!', index + 1)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            if (index + 1 < line.Length && line[index + 1] == '=')
                continue;

            int end = index + 1;
            while (end < line.Length && line[end] == ' ')
                end++;

            // "a=!b" needs no space before "not", but "return!b" would run together.
            string prefix = index > 0 && (CodeText.IsWordChar(line[index - 1]) || line[index - 1] == ')') ? " " : "";
            line = StringHelper.ReplaceAt(line, index, end - index, prefix + "not ");
        }

        line = CodeText.ReplaceCode(line, ">>>=", ">>=", false, true);
        line = CodeText.ReplaceCode(line, ">>>", ">>", false, true);

        ConvertIntegerLiteralDivisions(ref line);
        ConvertNumericLiterals(ref line);
    }

    /// <summary>
    /// A division of two integer literals (or int(...) and len(...) results) is an integer
    /// division in Java: "7 / 2" gives "int(7 / 2)" (3, truncated toward zero like Java; "//"
    /// would floor "-7 / 2"). Other divisions need the operands' types, which only the main pass
    /// has.
    /// </summary>
    static void ConvertIntegerLiteralDivisions(ref string line)
    {
        int index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(line, '/', index + 1)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            if (index + 1 < line.Length && line[index + 1] is '/' or '=' || index > 0 && line[index - 1] == '/')
                continue;

            string left = CodeParser.GetPrecedingOperand(line, index, ExpressionBoundary.None);
            string right = CodeParser.GetFollowingOperand(line, index, ExpressionBoundary.None);
            if (!IsIntegral(left.Trim()) || !IsIntegral(right.Trim()))
                continue;

            int start = index - left.Length;
            while (line[start] == ' ')
                start++;
            int end = index + 1 + right.Length;

            // The main pass may have written it already.
            if (start >= 4 && line[(start - 4)..start] == "int(" && end < line.Length && line[end] == ')')
                continue;

            string division = line[start..end];
            line = StringHelper.ReplaceAt(line, start, end - start, "int(" + division + ")");
            index = start + "int(".Length + division.Length;
        }
    }

    /// <summary>An integer literal, or an int(...) or len(...) call: a Java int either way.</summary>
    static bool IsIntegral(string text)
    {
        if ((text.StartsWith("int(", StringComparison.Ordinal) || text.StartsWith("len(", StringComparison.Ordinal))
            && Brackets.FindClosingBracket(text, 3) == text.Length - 1)
            return true;

        return IsIntegerLiteral(text);
    }

    static bool IsIntegerLiteral(string text)
    {
        if (text.EndsWith('L') || text.EndsWith('l'))
            text = text[..^1];

        if (text.Length == 0)
            return false;

        foreach (char c in text)
        {
            if (!char.IsDigit(c) && c != '_')
                return false;
        }

        return true;
    }

    /// <summary>
    /// The wrapper constants (Integer.MAX_VALUE -> 2147483647), then Math calls and
    /// constants (Math.abs -> abs, Math.sqrt -> math.sqrt, Math.PI -> math.pi, Math.random() ->
    /// random.random(), ...) by the main pass's own rules. The final pass has no
    /// static-import state and no import list: the imports these need are added by
    /// PostProcessing.Finish, which sees the whole output.
    /// </summary>
    public static void ConvertMathMethods(ref string line)
    {
        if (line.IndexOf('.') == -1)
            return;

        // The wrapper constants by the main pass's own table (it gives Java's true and false,
        // which the final pass has already turned into Python's before this point).
        WrapperConversions.ReplaceWrapperConstants(ref line, false);
        line = CodeText.ReplaceCode(line, "true", "True", true, true);
        line = CodeText.ReplaceCode(line, "false", "False", true, true);

        if (CodeText.IndexOfWord(line, "Math.", 0, true) == -1)
            return;

        JavaToPythonMethodTranslator.TranslateMathMethods(ref line, new TranslationContext(), new ImportTracker());
    }

    /// <summary>
    /// Marks which characters are code: false inside string and char literals, quotes included
    /// (CodeText.LiteralMask leaves the opening quote unmarked). Shared by the final-pass scanners
    /// (ternaries, casts, increments).
    /// </summary>
    internal static bool[] CodeMask(string text)
    {
        bool[] literal = CodeText.LiteralMask(text);
        bool[] code = new bool[text.Length];
        for (int i = 0; i < text.Length; i++)
            code[i] = !literal[i] && !(text[i] is '"' or '\'' && i + 1 < text.Length && literal[i + 1]);

        return code;
    }

    /// <summary>The expression as one operand: parenthesised unless it is a postfix chain.</summary>
    internal static string Operand(string expression)
    {
        expression = expression.Trim();
        return ReceiverStart(expression, expression.Length) == 0 ? expression : "(" + expression + ")";
    }

    /// <summary>
    /// Start of the receiver that ends just before <paramref name="end"/>: the operand there (a
    /// dotted chain of names, calls, indexers, parenthesised groups and literals, "a.b(c)[0]",
    /// "\"text\"") without a prefix '!'. Returns <paramref name="end"/> when there is none.
    /// </summary>
    internal static int ReceiverStart(string line, int end)
    {
        int start = end - CodeParser.GetPrecedingOperand(line, end, ExpressionBoundary.None).Length;
        while (start < end && (line[start] == ' ' || line[start] == '!'))
            start++;
        return start;
    }

    /// <summary>
    /// Rewrites every "receiver.method(args)" whose method text (with its '(' or "()") is
    /// <paramref name="find"/>. The builder gets the receiver and the trimmed arguments and
    /// returns the replacement, or null to leave the call as it is.
    /// </summary>
    static void RewriteReceiverCalls(ref string line, string find, Func<string, List<string>, string> build)
    {
        if (IsDeclaredInSource(find.Trim('.', '(', ')')))
            return;

        int index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(line, find, index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            int start = ReceiverStart(line, index);
            string receiver = line[start..index];
            if (receiver.Length == 0 || receiver == "self" || receiver == "super()")
                continue;

            if (!TryReadArguments(line, index + find.IndexOf('('), out int close, out List<string> args))
                continue;

            string replacement = build(receiver, args);
            if (replacement is null)
                continue;

            line = StringHelper.ReplaceAt(line, start, close + 1 - start, replacement);
            index = start;
        }
    }

    /// <summary>Rewrites every call "name(args)" of a static method, such as "List.of(".</summary>
    static void RewriteCalls(ref string line, string find, Func<List<string>, string> build)
    {
        int index = -1;
        while ((index = CodeText.IndexOfWord(line, find, index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            // "java.util.List.of(" keeps its qualifier in the match.
            int start = index;
            while (start > 0 && (CodeText.IsWordChar(line[start - 1]) || line[start - 1] == '.'))
                start--;
            if (start < index && !line[start..index].StartsWith("java.util.", StringComparison.Ordinal))
                continue;

            if (!TryReadArguments(line, index + find.Length - 1, out int close, out List<string> args))
                continue;

            string replacement = build(args);
            if (replacement is null)
                continue;

            line = StringHelper.ReplaceAt(line, start, close + 1 - start, replacement);
            index = start;
        }
    }

    /// <summary>
    /// True when a class of the source declares a method of this name. The main pass knew the
    /// receivers' types, so a call of that name it left may be the user's own: the untyped
    /// rewrites leave it alone.
    /// </summary>
    static bool IsDeclaredInSource(string methodName)
    {
        foreach (List<CustomMemberDataCS> methods in MemberRegistry.Instance.MethodsByClass.Values)
        {
            if (methods.Exists(method => method.Member.Name == methodName))
                return true;
        }

        return false;
    }

    static IEnumerable<string> Pairs(List<string> args)
    {
        for (int i = 0; i + 1 < args.Count; i += 2)
            yield return args[i] + ": " + args[i + 1];
    }

    static bool IsStringLiteral(string text) => text.Length >= 2 && text[0] == '"' && text[^1] == '"';

    /// <summary>Reads the arguments of the call whose '(' is at <paramref name="open"/>.</summary>
    static bool TryReadArguments(string line, int open, out int close, out List<string> args)
    {
        args = new List<string>();
        close = -1;
        if (open < 0 || open >= line.Length || line[open] != '(')
            return false;

        close = Brackets.FindClosingBracket(line, open);
        if (close == -1)
            return false;

        string inner = Brackets.GetContents(line, open, close);
        if (inner.Trim().Length > 0)
        {
            foreach (string arg in CodeText.SplitOutsideBrackets(inner, ',', false))
                args.Add(arg.Trim());
        }

        return true;
    }

    /// <summary>Replaces a binary operator with a Python word, one space on each side.</summary>
    static void ReplaceOperator(ref string line, string op, string word)
    {
        int index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(line, op, index + 1, true)) > -1)
        {
            int start = index;
            while (start > 0 && line[start - 1] == ' ')
                start--;
            int end = index + op.Length;
            while (end < line.Length && line[end] == ' ')
                end++;

            // An operator that starts a continuation line keeps the line's indentation.
            string replacement = line[..start].Trim().Length == 0 ? line[..start] + word + " " : " " + word + " ";
            line = StringHelper.ReplaceAt(line, start, end - start, replacement);
            index = start;
        }
    }

    /// <summary>
    /// Drops the L, F and D suffixes of numeric literals (not the hex digits of 0xFF) and writes
    /// a Java octal literal 017 as 0o17, since both are syntax errors in Python 3.
    /// </summary>
    static void ConvertNumericLiterals(ref string line)
    {
        bool[] code = CodeMask(line);
        StringBuilder result = null;
        int copied = 0;
        for (int i = 0; i < line.Length; i++)
        {
            if (!code[i] || !char.IsDigit(line[i]) || (i > 0 && (CodeText.IsWordChar(line[i - 1]) || line[i - 1] == '.')))
                continue;

            int end = i;
            while (end < line.Length && (CodeText.IsWordChar(line[end]) || line[end] == '.'
                || (line[end] is '+' or '-' && (line[end - 1] is 'e' or 'E') && !line[i..end].StartsWith("0x", StringComparison.OrdinalIgnoreCase))))
                end++;

            string literal = line[i..end];
            string converted = literal;
            bool isHex = literal.StartsWith("0x", StringComparison.OrdinalIgnoreCase);
            bool isBinary = literal.StartsWith("0b", StringComparison.OrdinalIgnoreCase);
            if (literal.Length > 1 && "lL".Contains(literal[^1]))
                converted = literal[..^1];
            else if (!isHex && !isBinary && literal.Length > 1 && "fFdD".Contains(literal[^1]))
                converted = literal[..^1];

            if (!isHex && !isBinary && converted.Length > 1 && converted[0] == '0' && IsAllOctalDigits(converted[1..]))
                converted = "0o" + converted[1..];

            if (converted != literal)
            {
                result ??= new StringBuilder(line.Length);
                result.Append(line, copied, i - copied).Append(converted);
                copied = end;
            }

            i = end - 1;
        }

        if (result is not null)
            line = result.Append(line, copied, line.Length - copied).ToString();
    }

    static bool IsAllOctalDigits(string text)
    {
        foreach (char c in text)
        {
            if (c is < '0' or > '7' && c != '_')
                return false;
        }

        return text.Length > 0;
    }
}
