using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Parses Java expressions and declarations on one line: declared types, the operands and
/// operators around a position, argument lists, conditionals and local declarations.
/// Operand positions are exclusive: the preceding operand ends before index, the following one
/// starts after start (-1 = from 0). Operands are returned untrimmed.
/// </summary>
internal static class CodeParser
{
    private static readonly string[] Operators =
    {
        ">>>=", "<<=", ">>=", ">>>", "==", "!=", "<=", ">=", "&&", "||", "+=", "-=", "*=", "/=", "%=",
        "&=", "|=", "^=", "<<", ">>", "++", "--", "->", "=", "+", "-", "*", "/", "%", "<", ">", "&",
        "|", "^", "?", ":", "!", "~"
    };

    private static readonly HashSet<string> AssignmentOperators = new HashSet<string>
    {
        "=", "+=", "-=", "*=", "/=", "%=", "&=", "|=", "^=", "<<=", ">>=", ">>>="
    };

    private static readonly HashSet<string> PrimitiveTypes = new HashSet<string>
    {
        "boolean", "byte", "char", "short", "int", "long", "float", "double", "void"
    };

    private static readonly HashSet<string> ElementContainers = new HashSet<string>
    {
        "List", "ArrayList", "LinkedList", "Vector", "Stack", "CopyOnWriteArrayList", "Collection",
        "Iterable", "Iterator", "ListIterator", "Set", "HashSet", "LinkedHashSet", "TreeSet",
        "SortedSet", "NavigableSet", "EnumSet", "Queue", "Deque", "ArrayDeque", "PriorityQueue",
        "BlockingQueue", "LinkedBlockingQueue", "ArrayBlockingQueue", "ConcurrentLinkedQueue",
        "Map", "HashMap", "TreeMap", "SortedMap", "NavigableMap", "LinkedHashMap", "Hashtable",
        "ConcurrentHashMap"
    };

    private static bool IsOperatorChar(char c) => "=+-*/%&|^<>!?:~".IndexOf(c) > -1;

    /// <summary>
    /// Splits type text into its name, its type arguments with their angle brackets and its
    /// array brackets: "Map&lt;String, int[]&gt;[]" gives "Map", "&lt;String, int[]&gt;", "[]".
    /// </summary>
    public static void SplitDeclaredType(string typeText, out string typeName, out string typeArguments, out string arrayBrackets)
    {
        Common.SplitDeclaration((typeText ?? "").Trim(), out typeName, out typeArguments, out arrayBrackets, out _);
    }

    /// <summary>Splits "pkg.Base&lt;T&gt;" into its name and its type arguments (with brackets).</summary>
    public static void SplitGenericType(string typeText, out string typeName, out string typeArguments)
    {
        string text = (typeText ?? "").Trim();
        typeArguments = "";
        int open = CodeText.IndexOfOutsideLiterals(text, '<', 0);
        if (open > -1)
        {
            int close = Brackets.FindClosingAngle(text, open);
            if (close > -1)
            {
                typeName = text.Substring(0, open).Trim();
                typeArguments = text.Substring(open, close - open + 1);
                return;
            }
        }
        typeName = text;
    }

    /// <summary>The simple type name: the text after the last '.', without type arguments or array brackets.</summary>
    public static string GetSimpleTypeName(string typeText)
    {
        string text = (typeText ?? "").Trim();
        int open = text.IndexOf('<');
        if (open > -1)
            text = text.Substring(0, open);
        int bracket = text.IndexOf('[');
        if (bracket > -1)
            text = text.Substring(0, bracket);
        text = text.Trim();
        int dot = text.LastIndexOf('.');
        return dot > -1 ? text.Substring(dot + 1) : text;
    }

    /// <summary>
    /// Index of the '(' that opens the argument list of the call whose name is at position,
    /// skipping explicit type arguments, which are given in typeArguments. -1 if there is no '('.
    /// </summary>
    public static int FindArgumentListStart(string line, int position, string name, out string typeArguments)
    {
        typeArguments = "";
        if (line is null || position < 0 || position >= line.Length)
            return -1;
        int i = position + (name?.Length ?? 0);
        while (i < line.Length && char.IsWhiteSpace(line[i]))
            i++;
        if (i < line.Length && line[i] == '<')
        {
            int close = Brackets.FindClosingAngle(line, i);
            if (close == -1)
                return -1;
            typeArguments = line.Substring(i, close - i + 1);
            i = close + 1;
            while (i < line.Length && char.IsWhiteSpace(line[i]))
                i++;
        }
        return i < line.Length && line[i] == '(' ? i : -1;
    }

    /// <summary>
    /// Reads the identifier at position. With UnaryOps the reader starts at a '.' or a unary
    /// operator and returns the name after it.
    /// </summary>
    public static string ReadIdentifier(string text, int position, IdentifierOptions options)
    {
        if (text is null || position < 0 || position >= text.Length)
            return "";
        int i = position;
        if ((options & IdentifierOptions.UnaryOps) != 0)
        {
            while (i < text.Length && (text[i] == '.' || text[i] == '!' || text[i] == '-' || text[i] == '+' || text[i] == '~' || char.IsWhiteSpace(text[i])))
                i++;
        }
        int begin = i;
        while (i < text.Length && CodeText.IsWordChar(text[i]))
            i++;
        return text.Substring(begin, i - begin);
    }

    /// <summary>
    /// Index of the first line at or after start that holds code: not blank, not an "ignore"
    /// marker and not a comment-only line. -1 if there is none.
    /// </summary>
    public static int FindNextCodeLine(List<string> lines, int start)
    {
        if (lines is null)
            return -1;
        for (int i = Math.Max(start, 0); i < lines.Count; i++)
        {
            string line = lines[i]?.Trim() ?? "";
            if (line.Length == 0 || line == "ignore" || line.StartsWith(CommentHelper.Marker, StringComparison.Ordinal))
                continue;
            return i;
        }
        return -1;
    }

    /// <summary>True when the value is one literal constant: a number, true, false, null, or one char or string literal.</summary>
    public static bool IsLiteral(string value)
    {
        string v = (value ?? "").Trim();
        if (v.Length == 0)
            return false;
        if (v is "true" or "false" or "null")
            return true;
        if (v[0] == '"' || v[0] == '\'')
            return CodeText.FindStringLiteralEnd(v, 0) == v.Length - 1;
        if (v[0] == '-' || v[0] == '+')
            v = v.Substring(1).TrimStart();
        if (v.Length == 0 || !(char.IsDigit(v[0]) || (v[0] == '.' && v.Length > 1 && char.IsDigit(v[1]))))
            return false;
        foreach (char c in v)
        {
            if (!(char.IsLetterOrDigit(c) || c == '.' || c == '_'))
                return false;
        }
        return true;
    }

    /// <summary>True when the trimmed value is "null".</summary>
    public static bool IsNullLiteral(string value) => (value ?? "").Trim() == "null";

    /// <summary>
    /// True for collection types whose element is given by their type arguments: lists, sets,
    /// queues, and maps (whose element is the value type, as m.get(k) reads it).
    /// </summary>
    public static bool IsElementContainer(string typeName)
    {
        return ElementContainers.Contains(GetSimpleTypeName(typeName));
    }

    /// <summary>
    /// True when the range [start, end) is directly enclosed by a pair of grouping parentheses:
    /// code[start - 1] is '(' (not the argument list of a call) and code[end] is ')'.
    /// </summary>
    public static bool IsEnclosedInParentheses(string code, int start, int end)
    {
        if (code is null || start < 1 || end >= code.Length || end < start)
            return false;
        if (code[start - 1] != '(' || code[end] != ')')
            return false;
        char before = CodeText.PreviousNonSpaceChar(code, start - 2);
        return !(CodeText.IsWordChar(before) || before == ')' || before == ']' || before == '>');
    }

    /// <summary>Removes parentheses that enclose the whole expression, repeatedly.</summary>
    public static string StripOuterParentheses(string expression)
    {
        if (string.IsNullOrEmpty(expression))
            return expression ?? "";
        string text = expression.Trim();
        bool changed = false;
        while (text.Length > 1 && text[0] == '(' && Brackets.FindClosingBracket(text, 0) == text.Length - 1)
        {
            text = text.Substring(1, text.Length - 2).Trim();
            changed = true;
        }
        return changed ? text : expression;
    }

    /// <summary>
    /// Splits "c ? a : b" at its top-level '?' and ':'. The outs give each branch's trimmed text
    /// and the index of its first char in value. False when the value is not a conditional.
    /// </summary>
    public static bool TrySplitConditional(string value, out int trueStart, out string trueValue, out int falseStart, out string falseValue)
    {
        trueStart = -1;
        falseStart = -1;
        trueValue = "";
        falseValue = "";
        if (string.IsNullOrEmpty(value))
            return false;
        bool[] mask = CodeText.LiteralMask(value);
        int question = -1;
        int colon = -1;
        int depth = 0;
        int pending = 0;
        for (int i = 0; i < value.Length; i++)
        {
            if (mask[i])
                continue;
            char c = value[i];
            if (c == '(' || c == '[' || c == '{')
                depth++;
            else if (c == ')' || c == ']' || c == '}')
                depth--;
            else if (c == '<')
            {
                int close = Brackets.FindGenericClose(value, i, mask);
                if (close > -1)
                    i = close;
            }
            else if (depth == 0 && c == '?')
            {
                if (question == -1)
                    question = i;
                else
                    pending++;
            }
            else if (depth == 0 && c == ':' && question > -1)
            {
                if ((i + 1 < value.Length && value[i + 1] == ':') || (i > 0 && value[i - 1] == ':'))
                    continue;
                if (pending > 0)
                {
                    pending--;
                    continue;
                }
                colon = i;
                break;
            }
        }
        if (question == -1 || colon == -1)
            return false;
        string t = value.Substring(question + 1, colon - question - 1);
        string f = value.Substring(colon + 1);
        trueValue = t.Trim();
        falseValue = f.Trim();
        if (trueValue.Length == 0 || falseValue.Length == 0)
            return false;
        trueStart = question + 1 + (t.Length - t.TrimStart().Length);
        falseStart = colon + 1 + (f.Length - f.TrimStart().Length);
        return true;
    }

    /// <summary>
    /// The binary or assignment operator that follows end (whitespace skipped), or "". isAssignment
    /// is true for "=" and the compound assignments.
    /// </summary>
    public static string GetFollowingOperator(string code, int end, out bool isAssignment)
    {
        isAssignment = false;
        if (code is null || end < 0)
            return "";
        int i = end;
        while (i < code.Length && char.IsWhiteSpace(code[i]))
            i++;
        if (i >= code.Length)
            return "";
        foreach (string op in Operators)
        {
            if (string.CompareOrdinal(code, i, op, 0, op.Length) == 0)
            {
                if (op is "++" or "--" or "->" or "?" or ":" or "!" or "~")
                    return "";
                isAssignment = AssignmentOperators.Contains(op);
                return op;
            }
        }
        return "";
    }

    /// <summary>The binary or assignment operator just before start (whitespace skipped), or "".</summary>
    public static string GetPrecedingOperator(string code, int start)
    {
        if (code is null || start <= 0)
            return "";
        int i = Math.Min(start, code.Length) - 1;
        while (i >= 0 && char.IsWhiteSpace(code[i]))
            i--;
        if (i < 0 || !IsOperatorChar(code[i]))
            return "";
        int end = i;
        while (i >= 0 && IsOperatorChar(code[i]) && end - i < 4)
            i--;
        string run = code.Substring(i + 1, end - i);
        // The longest known operator that ends the run.
        for (int k = 0; k < run.Length; k++)
        {
            string candidate = run.Substring(k);
            if (Array.IndexOf(Operators, candidate) > -1)
            {
                if (candidate is "++" or "--" or "!" or "~" or "?" or ":" or "->")
                    return "";
                if (candidate is "-" or "+")
                {
                    // A sign after another operator, '(' or ',' is unary.
                    char before = CodeText.PreviousNonSpaceChar(code, end - candidate.Length);
                    if (before == '\0' || before == '(' || before == ',' || before == '[' || (IsOperatorChar(before) && k == 0))
                        return "";
                }
                return candidate;
            }
        }
        return "";
    }

    /// <summary>The operand that ends just before index.</summary>
    public static string GetPrecedingOperand(string text, int index, ExpressionBoundary boundary)
    {
        if (string.IsNullOrEmpty(text) || index <= 0)
            return "";
        if (index > text.Length)
            index = text.Length;
        bool[] mask = CodeText.LiteralMask(text);
        int start = ReadOperandBackward(text, index - 1, mask);
        if (start == -1)
            return "";
        while (boundary == ExpressionBoundary.Multiplicative)
        {
            int i = start - 1;
            while (i >= 0 && char.IsWhiteSpace(text[i]))
                i--;
            if (i <= 0 || !(text[i] == '*' || text[i] == '/' || text[i] == '%') || IsOperatorChar(text[i - 1]))
                break;
            int previous = ReadOperandBackward(text, i - 1, mask);
            if (previous == -1)
                break;
            start = previous;
        }
        return text.Substring(start, index - start);
    }

    /// <summary>Start index of the operand chain that ends at or before i (whitespace skipped), or -1.</summary>
    private static int ReadOperandBackward(string text, int i, bool[] mask)
    {
        while (i >= 0 && char.IsWhiteSpace(text[i]))
            i--;
        if (i < 0)
            return -1;
        // Postfix increments belong to the operand.
        while (i > 0 && (text[i] == '+' || text[i] == '-') && text[i - 1] == text[i] && !mask[i])
            i -= 2;
        int start = -1;
        while (i >= 0)
        {
            char c = text[i];
            int primaryStart;
            if (mask[i] && (c == '"' || c == '\''))
            {
                // The closing quote of a literal: go to its opening quote.
                int k = i - 1;
                while (k >= 0 && mask[k])
                    k--;
                primaryStart = k;
            }
            else if (c == ')' || c == ']')
                primaryStart = Brackets.FindOpeningBracket(text, i);
            else if (c == '>' && !(i > 0 && text[i - 1] == '-'))
            {
                int open = Brackets.FindOpeningAngle(text, i);
                primaryStart = open > -1 && Brackets.FindGenericClose(text, open, mask) == i ? open : -1;
            }
            else if (CodeText.IsWordChar(c))
            {
                int k = i;
                while (k >= 0 && CodeText.IsWordChar(text[k]))
                    k--;
                primaryStart = k + 1;
            }
            else
                break;
            if (primaryStart < 0)
                break;
            start = primaryStart;
            int j = primaryStart - 1;
            while (j >= 0 && char.IsWhiteSpace(text[j]))
                j--;
            if (j < 0)
                break;
            char before = text[j];
            if (before == '.' && !(j > 0 && text[j - 1] == '.'))
            {
                i = j - 1;
                while (i >= 0 && char.IsWhiteSpace(text[i]))
                    i--;
                continue;
            }
            bool isGroup = c == ')' || c == ']' || c == '>';
            if (isGroup && (CodeText.IsWordChar(before) || before == ')' || before == ']' || before == '>') && j == primaryStart - 1)
            {
                // A call, an indexer or type arguments: the name (or group) before belongs to it.
                i = j;
                continue;
            }
            if (CodeText.IsWordChar(before))
            {
                int k = j;
                while (k >= 0 && CodeText.IsWordChar(text[k]))
                    k--;
                if (text.Substring(k + 1, j - k) == "new")
                    start = k + 1;
            }
            break;
        }
        if (start == -1)
            return -1;
        // A prefix '!' (not "!=") belongs to the operand.
        int p = start - 1;
        while (p >= 0 && char.IsWhiteSpace(text[p]))
            p--;
        if (p >= 0 && text[p] == '!' && (p + 1 >= text.Length || text[p + 1] != '='))
            start = p;
        return start;
    }

    /// <summary>The operand that starts just after start (-1 = from 0).</summary>
    public static string GetFollowingOperand(string text, int start, ExpressionBoundary boundary)
    {
        if (string.IsNullOrEmpty(text))
            return "";
        int begin = Math.Max(start + 1, 0);
        if (begin >= text.Length)
            return "";
        bool[] mask = CodeText.LiteralMask(text);
        int end = ReadOperandForward(text, begin, mask);
        if (end == -1)
            return "";
        while (boundary == ExpressionBoundary.Multiplicative)
        {
            int i = end;
            while (i < text.Length && char.IsWhiteSpace(text[i]))
                i++;
            if (i + 1 >= text.Length || !(text[i] == '*' || text[i] == '/' || text[i] == '%') || text[i + 1] == '=' || text[i + 1] == '/' || text[i + 1] == '*')
                break;
            int next = ReadOperandForward(text, i + 1, mask);
            if (next == -1)
                break;
            end = next;
        }
        return text.Substring(begin, end - begin);
    }

    /// <summary>End index (exclusive) of the operand chain that starts at or after i (whitespace skipped), or -1.</summary>
    private static int ReadOperandForward(string text, int i, bool[] mask)
    {
        while (i < text.Length && char.IsWhiteSpace(text[i]))
            i++;
        if (i >= text.Length)
            return -1;
        // Prefix operators belong to the operand.
        while (i < text.Length && (text[i] == '!' || text[i] == '~' || text[i] == '-' || text[i] == '+'))
        {
            i++;
            while (i < text.Length && char.IsWhiteSpace(text[i]))
                i++;
        }
        if (i >= text.Length)
            return -1;
        int end = -1;
        bool expectPrimary = true;
        while (i < text.Length)
        {
            char c = text[i];
            if (expectPrimary)
            {
                if (c == '"' || c == '\'')
                {
                    int close = CodeText.FindStringLiteralEnd(text, i);
                    if (close == -1)
                        return text.Length;
                    end = close + 1;
                }
                else if (c == '(' || c == '[' || c == '{')
                {
                    int close = Brackets.FindClosingBracket(text, i);
                    if (close == -1)
                        return end == -1 ? text.Length : end;
                    end = close + 1;
                    // A cast: "(T) x" reads on into the value cast.
                    if (c == '(')
                    {
                        string inner = text.Substring(i + 1, close - i - 1).Trim();
                        int k = end;
                        while (k < text.Length && char.IsWhiteSpace(text[k]))
                            k++;
                        if (k < text.Length && (CodeText.IsWordChar(text[k]) || text[k] == '(') && IsTypeText(inner))
                        {
                            i = k;
                            continue;
                        }
                    }
                }
                else if (CodeText.IsWordChar(c))
                {
                    int k = i;
                    while (k < text.Length && (CodeText.IsWordChar(text[k]) || (text[k] == '.' && k > i && char.IsDigit(text[i]) && k + 1 < text.Length && char.IsDigit(text[k + 1]))))
                        k++;
                    string word = text.Substring(i, k - i);
                    end = k;
                    if (word == "new")
                    {
                        int n = k;
                        while (n < text.Length && char.IsWhiteSpace(text[n]))
                            n++;
                        if (n > k && n < text.Length && CodeText.IsWordChar(text[n]))
                        {
                            i = n;
                            continue;
                        }
                    }
                }
                else
                    break;
                expectPrimary = false;
                i = end;
                continue;
            }
            // Postfix parts: calls, indexers, type arguments and member access.
            int j = i;
            while (j < text.Length && char.IsWhiteSpace(text[j]))
                j++;
            if (j >= text.Length)
                break;
            char d = text[j];
            if (d == '(' || d == '[')
            {
                int close = Brackets.FindClosingBracket(text, j);
                if (close == -1)
                    break;
                end = close + 1;
                i = end;
            }
            else if (d == '<' && j == i)
            {
                int close = Brackets.FindGenericClose(text, j, mask);
                if (close == -1)
                    break;
                end = close + 1;
                i = end;
            }
            else if (d == '.' && j + 1 < text.Length && text[j + 1] != '.')
            {
                int k = j + 1;
                while (k < text.Length && char.IsWhiteSpace(text[k]))
                    k++;
                if (k >= text.Length || !(CodeText.IsWordChar(text[k]) || text[k] == '<'))
                    break;
                if (text[k] == '<')
                {
                    int close = Brackets.FindGenericClose(text, k, mask);
                    if (close == -1)
                        break;
                    k = close + 1;
                }
                i = k;
                expectPrimary = true;
            }
            else if ((d == '+' || d == '-') && j + 1 < text.Length && text[j + 1] == d && j == i)
            {
                end = j + 2;
                i = end;
            }
            else
                break;
        }
        return end;
    }

    /// <summary>True when the text can be a type in a cast: a dotted name with optional type arguments and array brackets.</summary>
    private static bool IsTypeText(string text)
    {
        if (text.Length == 0)
            return false;
        Common.SplitDeclaration(text, out string name, out _, out _, out string rest);
        return name.Length > 0 && rest.Trim().Length == 0 && !PythonKeywords.IsReservedWord(name) || PrimitiveTypes.Contains(text);
    }

    /// <summary>
    /// True when the statement is a local variable declaration: optional modifiers, a type, a
    /// name, then "=", ";", ",", ":" or the end.
    /// </summary>
    public static bool IsDeclaration(string statement)
    {
        string s = (statement ?? "").Trim();
        while (true)
        {
            if (s.StartsWith("final ", StringComparison.Ordinal))
                s = s.Substring("final ".Length).TrimStart();
            else if (s.StartsWith('@'))
            {
                string annotation = Identifiers.GetQualifiedIdentifier(s, 1);
                int after = 1 + annotation.Length;
                if (annotation.Length == 0)
                    return false;
                if (after < s.Length && s[after] == '(')
                {
                    int close = Brackets.FindClosingBracket(s, after);
                    if (close == -1)
                        return false;
                    after = close + 1;
                }
                s = s.Substring(after).TrimStart();
            }
            else
                break;
        }
        string type = Identifiers.GetQualifiedIdentifier(s, 0);
        if (type.Length == 0 || (PythonKeywords.IsReservedWord(type) && !PrimitiveTypes.Contains(type)) || type == "void")
            return false;
        int i = type.Length;
        bool separated = false;
        if (i < s.Length && s[i] == '<')
        {
            int close = Brackets.FindGenericClose(s, i);
            if (close == -1)
                return false;
            i = close + 1;
            separated = true;
        }
        while (true)
        {
            int k = i;
            while (k < s.Length && char.IsWhiteSpace(s[k]))
                k++;
            if (k + 1 < s.Length && s[k] == '[' && s[k + 1] == ']')
            {
                i = k + 2;
                separated = true;
                continue;
            }
            if (k + 2 < s.Length && s[k] == '.' && s[k + 1] == '.' && s[k + 2] == '.')
            {
                i = k + 3;
                separated = true;
                continue;
            }
            break;
        }
        int nameStart = i;
        while (nameStart < s.Length && char.IsWhiteSpace(s[nameStart]))
            nameStart++;
        if (nameStart == i && !separated)
            return false;
        string name = Identifiers.GetIdentifier(s, nameStart);
        if (!Identifiers.IsIdentifier(name) || PythonKeywords.IsReservedWord(name) || name == "instanceof")
            return false;
        int rest = nameStart + name.Length;
        while (rest < s.Length && char.IsWhiteSpace(s[rest]))
            rest++;
        if (rest >= s.Length)
            return true;
        char next = s[rest];
        if (next == '=')
            return rest + 1 >= s.Length || s[rest + 1] != '=';
        return next is ';' or ',' or ':' or '[' or ')';
    }

    /// <summary>
    /// Finds the argument list of the "new T(...)" whose '(' is at openParenIndex in a static access
    /// through a new instance. newStart is the index of the "new" expression, closeParenIndex the
    /// index of its ')'. True when a member access follows the expression.
    /// </summary>
    public static bool TryFindAccessedNewExpression(ref string line, ref int newIndex, ref int openParenIndex, out int newStart, out int closeParenIndex)
    {
        newStart = -1;
        closeParenIndex = -1;
        if (line is null || openParenIndex < 0 || openParenIndex >= line.Length || line[openParenIndex] != '(')
            return false;
        int close = Brackets.FindClosingBracket(line, openParenIndex);
        if (close == -1)
            return false;
        newStart = Math.Max(newIndex, 0);
        closeParenIndex = close;
        return CodeText.NextNonSpaceChar(line, close + 1) == '.';
    }

    /// <summary>Where a statement that must run before this line goes: before an if header, into an else-if, or before the line.</summary>
    public static InsertionPoint GetInsertionPoint(string line)
    {
        string s = (line ?? "").TrimStart();
        if (s.StartsWith("elif ", StringComparison.Ordinal) || s.StartsWith("elif(", StringComparison.Ordinal)
            || (s.StartsWith("else", StringComparison.Ordinal) && s.Substring("else".Length).TrimStart().StartsWith("if", StringComparison.Ordinal)))
            return InsertionPoint.ElseIfHeader;
        if (CodeText.MatchesAt(s, 0, "if", false, true))
            return InsertionPoint.IfHeader;
        return InsertionPoint.BeforeLine;
    }

    /// <summary>
    /// Writes an extra converted statement to the output before the current line, at the line's
    /// indentation, so it runs before the line's condition. Python cannot run a statement between
    /// an if block and its elif, so for an else-if header the statement is written commented out
    /// and the line gets the pattern-variable message.
    /// </summary>
    public static void InsertStatementBefore(ref string line, InsertionPoint location, StringBuilder output, string statement, List<string> lines, int lineIndex, out bool insertedLine, ConversionContext context, string prefix, string suffix)
    {
        insertedLine = false;
        if (output is null || string.IsNullOrWhiteSpace(statement))
            return;
        string indent = CodeText.GetIndent(line);
        if (location == InsertionPoint.ElseIfHeader)
        {
            ConversionMessages.AddMessage(MessageKind.InstanceOfOperatorPatternVariable);
            indent += CommentHelper.Marker;
        }
        foreach (string part in CodeText.SplitLines(statement.TrimEnd('\r', '\n')))
        {
            if (part.Trim().Length == 0)
                continue;
            // Output lines are joined with a leading CRLF, as the main pass writes its lines.
            output.Append((output.Length == 0 ? "" : "\r\n") + indent + (prefix ?? "") + part.Trim() + (suffix ?? ""));
        }
    }
}
