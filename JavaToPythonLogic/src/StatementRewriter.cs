using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Statement rewrites of the main pass (ConversionContext): indentation, block headers, loops, arrays and the
/// per-line expression rewrites in the order ConversionContext calls them.
/// </summary>
internal static class StatementRewriter
{
    /// <summary>
    /// At a method or constructor header: adds the method's own type parameters ("&lt;T, U extends
    /// X&gt;" in front of the return type) to the set of names that need TypeVar lines.
    /// </summary>
    public static void AddMethodTypeParameters(HashSet<string> typeVariables)
    {
        string header = JavaToPythonLogic.JavaClassTracker.Instance.CurrentMethodHeader ?? "";
        int open = header.IndexOf('<');
        int paren = header.IndexOf('(');
        if (open == -1 || (paren > -1 && open > paren))
            return;

        // Only a list that follows modifiers alone is a type-parameter list; "List<T> f()" is a
        // return type.
        if (!TypeNames.HasOnlyModifiers(header[..open]))
            return;

        int close = Brackets.FindClosingAngle(header, open);
        if (close == -1)
            return;

        AddTypeParameterNames(typeVariables, header.Substring(open + 1, close - open - 1));
    }

    /// <summary>
    /// Adds the type parameters of a class or interface header ("T", "U" of "class A&lt;T, U extends
    /// B&gt;") to the set of TypeVar names.
    /// </summary>
    public static void AddClassTypeParameters(HashSet<string> typeVariables, List<string> typeParameters)
    {
        if (typeParameters is null)
            return;

        foreach (string parameter in typeParameters)
            AddTypeParameterNames(typeVariables, parameter);
    }

    /// <summary>
    /// At the end of a top-level run: writes "T = TypeVar('T')" for every collected type parameter
    /// at the start of the output (the imports are inserted in front of it afterwards) when type
    /// hints are on, and asks for the typing import.
    /// </summary>
    public static void InsertTypeVarDeclarations(ConversionContext context, StringBuilder output)
    {
        if (context is null || context.TypeVariables.Count == 0 || !Options.PythonOptions.IncludeTypeHints)
            return;

        List<string> names = new List<string>(context.TypeVariables);
        names.Sort(System.StringComparer.Ordinal);

        StringBuilder typeVars = new StringBuilder();
        foreach (string name in names)
            typeVars.Append(name + " = TypeVar('" + name + "')\r\n");

        typeVars.Append("\r\n");
        output.Insert(0, typeVars.ToString());
        context.Imports.AddGeneric();
    }

    /// <summary>
    /// "switch (x)" becomes "match x:".
    /// </summary>
    public static void ConvertSwitchToMatch(ref string line)
    {
        int open = line.IndexOf('(');
        if (open == -1)
            return;

        string subject = Brackets.GetContents(line, open).Trim();
        if (subject.Length == 0)
            return;

        line = CodeText.GetIndent(line) + "match " + subject + ":";
    }

    /// <summary>
    /// The indentation of a line from the block depth: one Indentation.Unit per open block. Inside
    /// a switch converted to "match", the statements of a case sit one level deeper than the case
    /// label; a switch converted to an if/elif chain writes no header, so its case labels sit one
    /// level higher.
    /// </summary>
    public static string GetIndentation(string line, ConversionContext context)
    {
        // A block without a header (a bare "{ }" in a body, or the braces around a case) has no
        // Python line of its own, so it adds no level.
        int depth = 0;
        foreach (ConvState block in context.BlockStack)
        {
            if (block.Type != BlockType.UnknownBlock)
                depth++;
        }

        if (context.SwitchStack.Count > 0)
        {
            string trimmed = line.Trim();
            bool isCaseLabel = CodeText.MatchesAt(trimmed, 0, Keywords.Case + " ", false, true)
                || StringHelper.StartsWithOrdinal(StringHelper.RemoveWhitespace(trimmed), Keywords.Default + ":");

            ConvState[] blocks = context.BlockStack.ToArray();
            SwitchConverter[] switches = context.SwitchStack.ToArray();
            int switchIndex = 0;

            for (int i = 0; i < blocks.Length; i++)
            {
                if (blocks[i].Type != BlockType.SwitchBlock)
                    continue;

                bool isMatch = switchIndex < switches.Length && Options.PythonOptions.ConvertSwitchToMatchCase && switches[switchIndex].CanUseMatch;
                switchIndex++;

                // Only the switch on top of the stack owns a case label of this line.
                bool labelOfThisSwitch = i == 0 && isCaseLabel;

                if (isMatch && !labelOfThisSwitch)
                    depth++;
                else if (!isMatch && labelOfThisSwitch)
                    depth--;
            }
        }

        if (depth <= 0)
            return "";

        StringBuilder indent = new StringBuilder();
        for (int i = 0; i < depth; i++)
            indent.Append(Indentation.Unit);

        return indent.ToString();
    }

    /// <summary>
    /// After the "new" conversion: collections created with only a capacity ("list(10)",
    /// "dict(16)") become empty literals, the Java set classes become Python sets and the queue
    /// classes Python lists ("ArrayDeque()" gives "[]").
    /// </summary>
    public static void ConvertCollectionConstructors(ref string line)
    {
        // The queue classes are used as Python lists (offer gives append, poll gives pop(0)).
        foreach (string queueType in new[] { "ArrayDeque", "ConcurrentLinkedQueue", "ConcurrentLinkedDeque", "LinkedBlockingQueue", "LinkedBlockingDeque" })
        {
            foreach (string name in new[] { "java.util.concurrent." + queueType, "java.util." + queueType, queueType })
            {
                int index = -1;
                while ((index = CodeText.IndexOfWord(line, name + "(", index + 1, true)) > -1)
                {
                    if (index > 0 && line[index - 1] == '.')
                        continue;

                    int close = Brackets.FindClosingBracket(line, index + name.Length);
                    if (close == -1)
                        continue;

                    string argument = line.Substring(index + name.Length + 1, close - index - name.Length - 1).Trim();
                    string replacement = argument.Length == 0 || IsIntegerLiteral(argument) ? "[]" : "list(" + argument + ")";
                    line = StringHelper.ReplaceAt(line, index, close + 1 - index, replacement);
                }
            }
        }

        foreach (string setType in new[] { "HashSet", "LinkedHashSet", "TreeSet", "java.util.HashSet", "java.util.LinkedHashSet", "java.util.TreeSet" })
        {
            int index = -1;
            while ((index = CodeText.IndexOfWord(line, setType + "(", index + 1, true)) > -1)
            {
                if (index > 0 && line[index - 1] == '.')
                    continue;

                line = StringHelper.ReplaceAt(line, index, setType.Length, "set");
            }
        }

        foreach (string factory in new[] { "list", "dict", "set" })
        {
            int index = -1;
            while ((index = CodeText.IndexOfWord(line, factory + "(", index + 1, true)) > -1)
            {
                if (index > 0 && line[index - 1] == '.')
                    continue;

                int open = index + factory.Length;
                int close = Brackets.FindClosingBracket(line, open);
                if (close == -1)
                    continue;

                string argument = line.Substring(open + 1, close - open - 1).Trim();
                if (IsIntegerLiteral(argument))
                    line = StringHelper.ReplaceAt(line, index, close + 1 - index, factory == "list" ? "[]" : factory == "dict" ? "{}" : "set()");
            }
        }
    }

    /// <summary>
    /// The class-object forms that remain after ".class.getName()": "X.class.getSimpleName()" gives
    /// "X.__name__", "o.getClass().getName()" gives "type(o).__name__", "o.getClass()" gives
    /// "type(o)" and "X.class" gives "X".
    /// </summary>
    public static void ConvertClassObjects(ref string line, bool isDeclaration)
    {
        line = CodeText.ReplaceCode(line, ".class.getSimpleName()", ".__name__", false, true);
        line = CodeText.ReplaceCode(line, ".class.getCanonicalName()", ".__name__", false, true);

        int index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(line, "getClass()", index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            if (index > 0 && (char.IsLetterOrDigit(line[index - 1]) || line[index - 1] == '_'))
                continue;

            int start = index;
            string receiver = "this";
            if (index > 0 && line[index - 1] == '.')
            {
                receiver = Qualifiers.GetQualifier(line, index);
                if (receiver.Length == 0)
                    continue;

                start = StringHelper.LastIndexOfOrdinal(line, receiver, index - 1);
                if (start == -1)
                    continue;
            }

            int end = index + "getClass()".Length;
            string replacement = "type(" + receiver + ")";
            foreach (string nameCall in new[] { ".getName()", ".getSimpleName()", ".getCanonicalName()" })
            {
                if (CodeText.MatchesAt(line, end, nameCall, false, true))
                {
                    end += nameCall.Length;
                    replacement += ".__name__";
                    break;
                }
            }

            line = StringHelper.ReplaceAt(line, start, end - start, replacement);
            index = start + replacement.Length - 1;
        }

        int classIndex = -1;
        while ((classIndex = CodeText.IndexOfWord(line, ".class", classIndex + 1, true)) > -1)
        {
            int after = classIndex + ".class".Length;
            if (after < line.Length && (char.IsLetterOrDigit(line[after]) || line[after] == '_'))
                continue;

            line = line.Remove(classIndex, ".class".Length);
            classIndex--;
        }
    }

    /// <summary>
    /// Before the "new" conversion: explicit type arguments of a generic method call are dropped,
    /// "Collections.&lt;String&gt;emptyList()" gives "Collections.emptyList()".
    /// </summary>
    public static void RemoveExplicitTypeArguments(ref string line)
    {
        int index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(line, ".<", index + 1, true)) > -1)
        {
            int close = Brackets.FindClosingAngle(line, index + 1);
            if (close == -1)
                continue;

            string after = Identifiers.GetQualifiedIdentifier(line, close + 1);
            if (after.Length == 0)
                continue;

            line = line.Remove(index + 1, close - index);
        }
    }

    /// <summary>
    /// A constructor chained with "this(...)" calls the same class's initializer:
    /// "this(a, b);" gives "this.__init__(a, b);" ("this" becomes "self" in the final pass).
    /// </summary>
    public static void ConvertThisConstructorCall(ref string line)
    {
        if (CodeText.MatchesAt(line, 0, "this(", true, true))
        {
            int index = line.IndexOf("this(", System.StringComparison.Ordinal);
            line = line.Insert(index + "this".Length, ".__init__");
        }
    }

    private static readonly Dictionary<string, string> MethodReferenceFunctions = new Dictionary<string, string>
    {
        { "System.out::println", "print" },
        { "System.out::print", "print" },
        { "String::valueOf", "str" },
        { "Object::toString", "str" },
        { "String::toString", "str" },
        { "Integer::toString", "str" },
        { "Integer::parseInt", "int" },
        { "Integer::valueOf", "int" },
        { "Integer::intValue", "int" },
        { "Long::parseLong", "int" },
        { "Double::parseDouble", "float" },
        { "Double::valueOf", "float" },
        { "Float::parseFloat", "float" },
        { "Boolean::parseBoolean", "bool" },
        { "String::length", "len" },
        { "String::toUpperCase", "str.upper" },
        { "String::toLowerCase", "str.lower" },
        { "String::trim", "str.strip" },
        { "String::isEmpty", "not" },
        { "Math::abs", "abs" },
        { "Math::max", "max" },
        { "Math::min", "min" },
        { "Integer::max", "max" },
        { "Integer::min", "min" },
    };

    /// <summary>
    /// Method references: the well-known ones become the Python built-in ("String::valueOf" gives
    /// "str", "System.out::println" gives "print"), "T::new" gives the class itself (the Python
    /// type for the collections, "ArrayList::new" gives "list") and any other
    /// "x::m" gives the attribute "x.m" (bound for an instance, plain for a type).
    /// </summary>
    public static void ConvertMethodReferences(ref string line)
    {
        int index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(line, "::", index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            string target = Identifiers.GetIdentifierBefore(line, index - 1);
            string member = Identifiers.GetQualifiedIdentifier(line, index + 2);
            if (member.Length == 0)
                continue;

            if (target.Length == 0)
            {
                // "(expr)::m" and "a[0]::m" keep their receiver text.
                line = StringHelper.ReplaceAt(line, index, 2, ".");
                continue;
            }

            int start = StringHelper.LastIndexOfOrdinal(line, target, index - 1);
            int memberStart = StringHelper.IndexOf(line, member, index + 2);
            int end = memberStart + member.Length;
            if (start == -1 || memberStart == -1)
                continue;

            string key = target + "::" + member;
            string replacement;
            if (MethodReferenceFunctions.TryGetValue(key, out string? function) && function != "not")
                replacement = function;
            else if (member == Keywords.New)
                replacement = TypeNames.IsListType(target) ? "list" : Common.IsMapType(target) ? "dict" : target is "HashSet" or "TreeSet" or "LinkedHashSet" ? "set" : target == "String" ? "str" : target;
            else
                replacement = target + "." + member;

            line = StringHelper.ReplaceAt(line, start, end - start, replacement);
            index = start + replacement.Length - 1;
        }
    }

    /// <summary>
    /// One of the first method-logic rewrites (after ConvertMethodReferences); it leaves the line as
    /// it is.
    /// </summary>
    public static void RewriteAfterMethodReferences(ref string line)
    {
    }

    /// <summary>
    /// Decides whether a classic for loop counts a single variable by a constant step to a bound
    /// that the body leaves alone. Then it can become "for v in range(from, to[, step])": rangeTo
    /// is exclusive (a "&lt;=" bound gets "+ 1"), step is "+1" or the signed step, and collection
    /// names c for a bound "c.size()". Otherwise isWhileConversion asks for a while loop.
    /// </summary>
    public static void AnalyzeForLoop(string initializer, string condition, string update, List<string> lines, int lineIndex, out bool isWhileConversion, out string rangeTo, out string step, out string loopVariable, out string rangeFrom, out string declaredType, out string collection)
    {
        isWhileConversion = true;
        rangeTo = "";
        step = "";
        loopVariable = "";
        rangeFrom = "";
        declaredType = "";
        collection = "";

        initializer = (initializer ?? "").Trim();
        condition = (condition ?? "").Trim();
        update = (update ?? "").Trim();

        if (initializer.Length == 0 || condition.Length == 0 || update.Length == 0)
            return;

        // One variable only: "int i = 0, j = 1" and "i++, j--" are not counted loops.
        if (CodeText.SplitOutsideBrackets(initializer, ',', false).Count != 1 || CodeText.SplitOutsideBrackets(update, ',', false).Count != 1)
            return;

        int equals = FindAssignment(initializer);
        if (equals == -1)
            return;

        string target = initializer[..equals].Trim();
        string startValue = initializer[(equals + 1)..].Trim();
        string variable = Identifiers.GetLastWord(target, -1);
        if (variable.Length == 0 || startValue.Length == 0)
            return;

        string typeText = target[..^variable.Length].Trim();
        if (typeText == "var")
            typeText = "int";

        if (typeText.Length > 0 && !IsIntegralTypeName(typeText))
            return;

        // The condition must compare the variable with a bound, with nothing else at top level.
        if (ContainsTopLevel(condition, "&&") || ContainsTopLevel(condition, "||") || ContainsTopLevel(condition, "?"))
            return;

        Match comparison = Regex.Match(condition, @"^\s*" + Regex.Escape(variable) + @"\s*(<=|>=|<|>)(?!=)\s*(.+?)\s*$");
        if (!comparison.Success)
            return;

        string comparisonOperator = comparison.Groups[1].Value;
        string bound = comparison.Groups[2].Value;

        if (!TryReadStep(update, variable, out int stepValue))
            return;

        bool increasing = comparisonOperator[0] == '<';
        if (stepValue == 0 || (increasing && stepValue < 0) || (!increasing && stepValue > 0))
            return;

        // The body must neither change the variable nor the bound.
        if (FindBody(lines, lineIndex, out int bodyStart, out int bodyEnd))
        {
            if (IsAssignedIn(variable, lines, bodyStart, bodyEnd))
                return;

            foreach (Match identifier in Regex.Matches(bound, @"(?<![\w.])[A-Za-z_$][\w$]*"))
            {
                string name = identifier.Value;
                if (IsAssignedIn(name, lines, bodyStart, bodyEnd) || IsCollectionChangedIn(name, bound, lines, bodyStart, bodyEnd))
                    return;
            }

            // A variable declared before the loop keeps Java's final value (the bound) only in
            // a while loop, so it must not be read after the loop.
            if (typeText.Length == 0 && IsReadAfter(variable, lines, bodyEnd + 1))
                return;
        }
        else
        {
            return;
        }

        if (comparisonOperator == "<=")
            bound = AddToBound(bound, 1);
        else if (comparisonOperator == ">=")
            bound = AddToBound(bound, -1);

        isWhileConversion = false;
        loopVariable = variable;
        rangeFrom = startValue;
        rangeTo = bound;
        declaredType = typeText;
        step = stepValue == 1 ? "+1" : stepValue.ToString(System.Globalization.CultureInfo.InvariantCulture);

        if (StringHelper.EndsWithOrdinal(bound, ".size()"))
            collection = bound[..^".size()".Length];
    }

    /// <summary>
    /// Drops the parentheses around the condition of an if, elif or while header:
    /// "if (a &amp;&amp; b)" gives "if a &amp;&amp; b".
    /// </summary>
    public static void RemoveConditionParentheses(ref string line)
    {
        int open = line.IndexOf('(');
        if (open == -1)
            return;

        string keyword = line[..open].Trim();
        if (keyword != "if" && keyword != "elif" && keyword != "while" && keyword != "else if")
            return;

        int close = Brackets.FindClosingBracket(line, open);
        if (close == -1)
            return;

        string condition = line.Substring(open + 1, close - open - 1).Trim();
        string rest = line[(close + 1)..].Trim();

        // A statement on the header line ("if (x) return;") is the whole body: it is kept for
        // EnsureBlockBody, which the caller runs next and which writes it as a block of its own.
        _pendingBody = rest.Length > 0 && rest != "{" ? rest : "";

        line = CodeText.GetIndent(line) + keyword + " " + condition;
    }

    /// <summary>
    /// The statement that stood on the last header line after its condition, until EnsureBlockBody writes
    /// it as the header's body.
    /// </summary>
    private static string _pendingBody = "";

    /// <summary>
    /// Array lengths: "a.length" (the field, not a call) gives "len(a)". A receiver whose type is
    /// known and not an array, "this", and an assigned "x.length = ..." keep their field.
    /// </summary>
    public static void ConvertArrayLength(ref string line)
    {
        int index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(line, ".length", index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            int after = index + ".length".Length;
            if (after < line.Length && (char.IsLetterOrDigit(line[after]) || line[after] == '_'))
                continue;

            if (CodeText.NextNonSpaceChar(line, after) == '(')
                continue;

            string receiver = Qualifiers.GetQualifier(line, index + 1);
            if (receiver.Length == 0 || receiver is "this" or "self" || IsAssignmentAt(line, after))
                continue;

            // A field named length of a class of the source is not an array length.
            if (TypeAnalyzer.SplitTypeName(receiver, out string receiverType, out _, out string brackets, false, false)
                && receiverType.Length > 0 && brackets.Length == 0)
                continue;

            int start = StringHelper.LastIndexOfOrdinal(line, receiver, index);
            if (start == -1)
                continue;

            string replacement = "len(" + receiver + ")";
            line = StringHelper.ReplaceAt(line, start, after - start, replacement);
            index = start + replacement.Length - 1;
        }
    }

    /// <summary>
    /// After a block header: when the block has no statement (only blank or comment lines up to
    /// its closing brace), a "pass" line is inserted, because a Python block cannot be empty.
    /// isDo: the block is a do body, closed by "} while (...)".
    /// </summary>
    public static void EnsureBlockBody(List<string> lines, int headerIndex, bool isDo = false)
    {
        if (lines is null)
            return;

        if (_pendingBody.Length > 0)
        {
            string indent = CodeText.GetIndent(lines[headerIndex]);
            lines.Insert(headerIndex + 1, indent + "}");
            lines.Insert(headerIndex + 1, indent + Indentation.Unit + _pendingBody);
            lines.Insert(headerIndex + 1, indent + "{");
            _pendingBody = "";
            return;
        }

        int open = NextCodeLine(lines, headerIndex + 1);
        if (open == -1 || lines[open].Trim() != "{")
            return;

        int next = NextCodeLine(lines, open + 1);
        if (next == -1)
            return;

        string nextLine = lines[next].Trim();
        if (nextLine.StartsWith('}'))
            lines.Insert(open + 1, CodeText.GetIndent(lines[open]) + Indentation.Unit + "pass");
    }

    /// <summary>
    /// An array created with sizes: "[3][4]" with default "0" gives "[[0] * 4 for _ in range(3)]",
    /// "[n]" gives "[0] * n". Dimensions left empty ("[3][]") hold None.
    /// </summary>
    public static string BuildSizedArray(string dimensions, string defaultValue)
    {
        List<string> sizes = new List<string>();
        int index = 0;
        while (index < dimensions.Length)
        {
            int open = dimensions.IndexOf('[', index);
            if (open == -1)
                break;

            int close = Brackets.FindClosingBracket(dimensions, open);
            if (close == -1)
                break;

            sizes.Add(dimensions.Substring(open + 1, close - open - 1).Trim());
            index = close + 1;
        }

        int given = sizes.FindIndex(s => s.Length == 0);
        string element = defaultValue;
        if (given > -1)
        {
            element = "None";
            sizes = sizes.GetRange(0, given);
        }

        if (sizes.Count == 0)
            return "[]";

        string last = sizes[^1];
        string result = "[" + element + "] * " + (IsSimpleOperand(last) ? last : "(" + last + ")");

        for (int i = sizes.Count - 2; i >= 0; i--)
            result = "[" + result + " for _ in range(" + sizes[i] + ")]";

        return result;
    }

    /// <summary>
    /// Moves side effects out of a statement, since Python has no "++" or "--" inside an
    /// expression: "a[i++] = x;" gives "a[i] = x;" followed by "i++;", and "x = ++i;" gives "i++"
    /// written before "x = i;". An assignment inside a condition becomes an assignment expression,
    /// "while ((s = r.readLine()) != null)" gives "while (s := r.readLine()) != null". For a
    /// do-while condition the following increments are returned in convertedDoWhileCondition.
    /// </summary>
    public static void SeparateSideEffects(ref string line, List<string> lines, int lineIndex, StringBuilder output, bool isDoWhileCondition, out string convertedDoWhileCondition, ConversionContext context, string indentation)
    {
        convertedDoWhileCondition = "";

        WritePendingLambdas(line, output, context);

        if (line.Trim().Length == 0 || CodeText.IndexOfOutsideLiterals(line, "->", 0, true) > -1)
            return;

        ConvertEmbeddedAssignments(ref line);

        string trimmed = line.Trim().TrimEnd(';').Trim();
        string indent = CodeText.GetIndent(line);

        // A statement that is only an increment stays one; the final pass writes "i += 1".
        if (Regex.IsMatch(trimmed, @"^(\+\+|--)?\s*[\w.$\[\]]+\s*(\+\+|--)?$"))
            return;

        // Increments that come after the value is used need a place after the statement: none
        // exists in a header, a return or a throw. Those that come before it can go in front of
        // a return, a throw or an if header (evaluated once), but not of a loop or elif header.
        bool isHeader = trimmed.EndsWith(':');
        bool isExit = StringHelper.StartsWithOrdinal(trimmed, "return ") || StringHelper.StartsWithOrdinal(trimmed, "throw ");
        bool allowAfter = isDoWhileCondition || (!isHeader && !isExit);
        bool allowBefore = isDoWhileCondition || !isHeader || StringHelper.StartsWithOrdinal(trimmed, "if ");
        if (!allowBefore || StringHelper.StartsWithOrdinal(trimmed, "case ") || StringHelper.StartsWithOrdinal(trimmed, "assert "))
            return;

        List<string> before = new List<string>();
        List<string> after = new List<string>();

        // Each "++" or "--" is postfix when it follows an operand (not a keyword such as
        // "return"), and prefix otherwise.
        Regex operandBefore = new Regex(@"(?<operand>[A-Za-z_$][\w$]*(?:\.[A-Za-z_$][\w$]*)*(?:\[[^\[\]]*\])?)\s*$");
        Regex operandAfter = new Regex(@"^\s*(?<operand>[A-Za-z_$][\w$]*(?:\.[A-Za-z_$][\w$]*)*(?:\[[^\[\]]*\])?)");
        string code = line;
        int position = 0;
        while ((position = NextIncrement(code, position)) > -1)
        {
            string op = code.Substring(position, 2);
            Match previous = operandBefore.Match(code[..position]);
            bool isPostfix = previous.Success && !IsKeyword(previous.Groups["operand"].Value);

            if (isPostfix && !allowAfter)
            {
                // No place after the statement: the increment goes before it, and the operand
                // reads the old value back ("return n++;" gives "n++" then "return (n - 1)").
                string variable = previous.Groups["operand"].Value;
                before.Add(variable + op);
                string oldValue = "(" + variable + (op == "++" ? " - 1" : " + 1") + ")";
                int operandStart = previous.Groups["operand"].Index;
                code = code.Remove(operandStart, position + 2 - operandStart).Insert(operandStart, oldValue);
                position = operandStart + oldValue.Length;
            }
            else if (isPostfix)
            {
                string variable = previous.Groups["operand"].Value;
                after.Add(variable + op);
                code = code.Remove(position, 2);
            }
            else
            {
                Match next = operandAfter.Match(code[(position + 2)..]);
                if (!next.Success)
                {
                    position += 2;
                    continue;
                }

                string variable = next.Groups["operand"].Value;
                before.Add(variable + op);
                code = code.Remove(position, 2);
            }
        }

        if (before.Count == 0 && after.Count == 0)
            return;

        line = code;

        // Written straight to the output, so each goes through its own nested conversion (with
        // this converter's scope) to get the member rewrites the line itself gets later.
        foreach (string statement in before)
            AppendLine(output, indent + ConvertStatement(statement + ";", context));

        if (after.Count == 0)
            return;

        if (isDoWhileCondition)
        {
            StringBuilder following = new StringBuilder();
            foreach (string statement in after)
            {
                if (following.Length > 0)
                    following.Append("\r\n");

                following.Append(indent + statement + ";");
            }

            convertedDoWhileCondition = following.ToString();
        }
        else if (lines is not null)
        {
            for (int i = after.Count - 1; i >= 0; i--)
                lines.Insert(lineIndex + 1, indent + after[i] + ";");
        }
    }

    /// <summary>
    /// Rewrites a for header that cannot be counted as a while loop: the initializer statements are
    /// converted and written to output before the header, the header becomes "while cond:"
    /// ("while True:" without a condition), and step returns the update statements, each on a new
    /// line at body indentation, to be written at the end of the body and before a continue.
    /// </summary>
    public static void ConvertForToWhile(ref string forHeader, StringBuilder output, int depth, out string step)
    {
        step = "";

        StatementRecognizer.SplitForHeader(forHeader, out string initializer, out string condition, out string update);

        string indent = CodeText.GetIndent(forHeader);
        if (indent.Length == 0 && depth > 0)
        {
            for (int i = 0; i < depth; i++)
                indent += Indentation.Unit;
        }

        initializer = (initializer ?? "").Trim();
        if (initializer.Length > 0)
        {
            List<string> parts = CodeText.SplitOutsideBrackets(initializer, ',', false);
            string typePrefix = "";
            for (int i = 0; i < parts.Count; i++)
            {
                string part = parts[i].Trim();
                if (part.Length == 0)
                    continue;

                if (i == 0)
                {
                    int equals = FindAssignment(part);
                    string target = equals > -1 ? part[..equals].Trim() : part;
                    string name = Identifiers.GetLastWord(target, -1);
                    if (name.Length > 0 && target.Length > name.Length)
                        typePrefix = target[..^name.Length].Trim() + " ";
                }
                else
                {
                    part = typePrefix + part;
                }

                AppendLine(output, indent + ConvertStatement(part + ";"));
            }
        }

        condition = (condition ?? "").Trim();
        forHeader = indent + "while " + (condition.Length > 0 ? condition : "true") + ":";

        update = (update ?? "").Trim();
        if (update.Length > 0)
        {
            // Several updates go on one line ("i += 1; j -= 1"), because a continue writes the
            // step at its own indentation and only the first line would get it.
            List<string> steps = new List<string>();
            foreach (string part in CodeText.SplitOutsideBrackets(update, ',', false))
            {
                if (part.Trim().Length > 0)
                    steps.Add(ConvertStatement(part.Trim() + ";"));
            }

            if (steps.Count > 1)
            {
                for (int i = 0; i < steps.Count; i++)
                {
                    Match increment = Regex.Match(steps[i], @"^(?:(\+\+|--)\s*([\w.$\[\]]+)|([\w.$\[\]]+)\s*(\+\+|--))$");
                    if (increment.Success)
                    {
                        string variable = increment.Groups[2].Success ? increment.Groups[2].Value : increment.Groups[3].Value;
                        string op = increment.Groups[1].Success ? increment.Groups[1].Value : increment.Groups[4].Value;
                        steps[i] = variable + (op == "++" ? " += 1" : " -= 1");
                    }
                }
            }

            if (steps.Count > 0)
                step = "\r\n" + indent + Indentation.Unit + string.Join("; ", steps);
        }
    }

    /// <summary>
    /// Converts one Java statement through a nested main pass; the statement itself is kept when
    /// the nested conversion gives nothing.
    /// </summary>
    private static string ConvertStatement(string statement, ConversionContext? context = null)
    {
        string converted = "";
        try
        {
            converted = MainPass.ExecuteNested(statement, true, context, false).Trim();
        }
        catch (System.Exception)
        {
            converted = "";
        }

        return converted.Length > 0 ? converted.TrimEnd(';') : statement.TrimEnd(';');
    }

    /// <summary>
    /// Writes the lambdas that ClassStructureHelper.JoinMultiLineStatement took out of this statement as local functions before
    /// it: "def lambda_N(params):" and the body, converted by a nested main pass and indented one
    /// level below the def.
    /// </summary>
    private static void WritePendingLambdas(string line, StringBuilder output, ConversionContext context)
    {
        for (int p = 0; p < ClassStructureHelper.PendingLambdas.Count; p++)
        {
            (string name, string parameters, List<string> body) = ClassStructureHelper.PendingLambdas[p];
            if (CodeText.IndexOfWord(line, name, 0, true) == -1)
                continue;

            ClassStructureHelper.PendingLambdas.RemoveAt(p);
            p--;

            string indent = CodeText.GetIndent(line);
            string converted;
            try
            {
                converted = MainPass.ExecuteNested(string.Join("\r\n", body), true, context, false);
            }
            catch (System.Exception)
            {
                converted = string.Join("\r\n", body);
            }

            List<string> bodyLines = new List<string>();
            int common = int.MaxValue;
            foreach (string bodyLine in converted.Replace("\r\n", "\n").Split('\n'))
            {
                if (bodyLine.Trim().Length == 0)
                    continue;

                bodyLines.Add(bodyLine);
                common = System.Math.Min(common, bodyLine.Length - bodyLine.TrimStart().Length);
            }

            AppendLine(output, indent + "def " + name + "(" + parameters + "):");
            if (bodyLines.Count == 0)
                AppendLine(output, indent + Indentation.Unit + "pass");

            foreach (string bodyLine in bodyLines)
                AppendLine(output, indent + Indentation.Unit + bodyLine[common..]);
        }
    }

    /// <summary>
    /// Output lines are separated by CRLF; the first line gets none.
    /// </summary>
    private static void AppendLine(StringBuilder output, string text)
    {
        if (output.Length > 0)
            output.Append("\r\n");

        output.Append(text);
    }

    private static void AddTypeParameterNames(HashSet<string> typeVariables, string parameterList)
    {
        foreach (string parameter in CodeText.SplitOutsideBrackets(parameterList, ',', false))
        {
            string name = Identifiers.GetQualifiedIdentifier(parameter.Trim(), 0);
            if (name.Length > 0 && Identifiers.IsIdentifier(name))
                typeVariables.Add(name);
        }
    }

    private static void ConvertEmbeddedAssignments(ref string line)
    {
        int index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(line, "(", index + 1, true)) > -1)
        {
            int close = Brackets.FindClosingBracket(line, index);
            if (close == -1)
                continue;

            string inner = line.Substring(index + 1, close - index - 1);
            int equals = FindAssignment(inner);
            if (equals == -1)
                continue;

            string target = inner[..equals].Trim();
            if (!Identifiers.IsIdentifier(target) || ContainsTopLevel(inner, ","))
                continue;

            // Only a parenthesised assignment that is itself an operand (not a call's argument
            // list, a cast or a header's own parentheses) is an embedded assignment.
            string before = line[..index].TrimEnd();
            bool isOperand = before.EndsWith('(') || before.EndsWith("&&") || before.EndsWith("||") || before.EndsWith('!') || before.EndsWith('=') || before.EndsWith(',')
                || (close + 1 < line.Length && Regex.IsMatch(line[(close + 1)..], @"^\s*(==|!=|<|>|<=|>=|&&|\|\||\.|\))"));
            string keyword = before.Trim();
            if (!isOperand && keyword is not ("if" or "elif" or "while"))
                continue;

            int absolute = index + 1 + equals;
            line = line.Remove(absolute, 1).Insert(absolute, ":=");
        }
    }

    /// <summary>
    /// The index of the next "++" or "--" outside string and char literals from start, or -1.
    /// </summary>
    private static int NextIncrement(string code, int start)
    {
        for (int i = start; i + 1 < code.Length; i++)
        {
            if ((code[i] == '+' || code[i] == '-') && code[i + 1] == code[i] && !IsInsideLiteral(code, i))
                return i;
        }

        return -1;
    }

    private static bool IsKeyword(string word)
    {
        return word is "return" or "throw" or "case" or "yield" or "else" or "new" or "assert" or "if" or "elif" or "while" or "in" or "not" or "and" or "or" or "is";
    }

    private static bool IsInsideLiteral(string code, int position)
    {
        bool inString = false;
        bool inChar = false;
        for (int i = 0; i < position && i < code.Length; i++)
        {
            char c = code[i];
            if (c == '\\' && (inString || inChar))
            {
                i++;
                continue;
            }

            if (c == '"' && !inChar)
                inString = !inString;
            else if (c == '\'' && !inString)
                inChar = !inChar;
        }

        return inString || inChar;
    }

    /// <summary>
    /// Index of the plain "=" of an assignment at top level (not "==", "&lt;=", "&gt;=", "!=", and
    /// not a compound operator), or -1.
    /// </summary>
    private static int FindAssignment(string text)
    {
        int depth = 0;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '"' || c == '\'')
            {
                int end = i + 1;
                while (end < text.Length && text[end] != c)
                {
                    if (text[end] == '\\')
                        end++;
                    end++;
                }

                i = end;
                continue;
            }

            if (c is '(' or '[' or '{')
                depth++;
            else if (c is ')' or ']' or '}')
                depth--;
            else if (c == '=' && depth == 0)
            {
                char previous = i > 0 ? text[i - 1] : ' ';
                char next = i + 1 < text.Length ? text[i + 1] : ' ';
                if (next == '=' || previous is '=' or '!' or '<' or '>' or '+' or '-' or '*' or '/' or '%' or '&' or '|' or '^')
                {
                    if (next == '=')
                        i++;
                    continue;
                }

                return i;
            }
        }

        return -1;
    }

    private static bool ContainsTopLevel(string text, string find)
    {
        int depth = 0;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c is '(' or '[' or '{')
                depth++;
            else if (c is ')' or ']' or '}')
                depth--;
            else if (depth == 0 && string.CompareOrdinal(text, i, find, 0, find.Length) == 0)
                return true;
        }

        return false;
    }

    private static bool TryReadStep(string update, string variable, out int step)
    {
        step = 0;
        string v = Regex.Escape(variable);
        update = update.Trim();

        if (Regex.IsMatch(update, @"^(" + v + @"\s*\+\+|\+\+\s*" + v + ")$"))
            step = 1;
        else if (Regex.IsMatch(update, @"^(" + v + @"\s*--|--\s*" + v + ")$"))
            step = -1;
        else
        {
            Match m = Regex.Match(update, @"^" + v + @"\s*(\+=|-=)\s*(\d+)$");
            if (!m.Success)
                m = Regex.Match(update, @"^" + v + @"\s*=\s*" + v + @"\s*(\+|-)\s*(\d+)$");

            if (!m.Success || !int.TryParse(m.Groups[2].Value, out int amount))
                return false;

            step = m.Groups[1].Value[0] == '+' ? amount : -amount;
        }

        return true;
    }

    private static bool IsIntegralTypeName(string typeName)
    {
        return typeName is "int" or "long" or "short" or "byte" or "Integer" or "Long" or "Short" or "Byte";
    }

    private static bool IsAssignmentAt(string line, int index)
    {
        return Regex.IsMatch(line[index..], @"^\s*(=(?!=)|\+=|-=|\*=|/=)");
    }

    private static bool IsIntegerLiteral(string text)
    {
        return Regex.IsMatch(text, @"^\d+[lL]?$");
    }

    private static bool IsSimpleOperand(string text)
    {
        return Regex.IsMatch(text, @"^[\w.$]+(\(\))?$");
    }

    private static string AddToBound(string bound, int amount)
    {
        if (int.TryParse(bound, out int value))
            return (value + amount).ToString(System.Globalization.CultureInfo.InvariantCulture);

        return bound + (amount > 0 ? " + " + amount : " - " + (-amount));
    }

    /// <summary>
    /// The first line from start that is neither blank, a comment, nor marked "ignore"; -1 if
    /// none.
    /// </summary>
    private static int NextCodeLine(List<string> lines, int start)
    {
        for (int i = start; i < lines.Count; i++)
        {
            string trimmed = lines[i].Trim();
            if (trimmed.Length == 0 || trimmed == "ignore" || trimmed.StartsWith(CommentHelper.Marker, System.StringComparison.Ordinal))
                continue;

            return i;
        }

        return -1;
    }

    /// <summary>
    /// The lines of the body of the block whose header is at headerIndex: from its "{" to the
    /// matching "}", or the one statement line of a body without braces.
    /// </summary>
    private static bool FindBody(List<string> lines, int headerIndex, out int start, out int end)
    {
        start = -1;
        end = -1;
        if (lines is null)
            return false;

        int first = NextCodeLine(lines, headerIndex + 1);
        if (first == -1)
            return false;

        start = first;
        if (lines[first].Trim() != "{")
        {
            end = first;
            return true;
        }

        int depth = 0;
        for (int i = first; i < lines.Count; i++)
        {
            depth += CountBraces(lines[i]);
            if (depth <= 0)
            {
                end = i;
                return true;
            }
        }

        return false;
    }

    private static int CountBraces(string line)
    {
        int count = 0;
        bool inString = false;
        bool inChar = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if ((inString || inChar) && c == '\\')
            {
                i++;
                continue;
            }

            if (!inChar && c == '"')
                inString = !inString;
            else if (!inString && c == '\'')
                inChar = !inChar;
            else if (!inString && !inChar)
            {
                if (c == '/' && i + 1 < line.Length && line[i + 1] == '/')
                    break;
                if (c == '{')
                    count++;
                else if (c == '}')
                    count--;
            }
        }

        return count;
    }

    private static bool IsAssignedIn(string name, List<string> lines, int start, int end)
    {
        Regex assignment = new Regex(@"(?<![\w$.])" + Regex.Escape(name) + @"\s*(=(?!=)|\+=|-=|\*=|/=|%=|<<=|>>=|&=|\|=|\^=|\+\+|--)|(\+\+|--)\s*" + Regex.Escape(name) + @"(?![\w$])");
        for (int i = start; i <= end && i < lines.Count; i++)
        {
            if (assignment.IsMatch(lines[i]))
                return true;
        }

        return false;
    }

    /// <summary>
    /// True when the bound reads the size of a collection (or the length of a string builder) that
    /// the body adds to or removes from.
    /// </summary>
    private static bool IsCollectionChangedIn(string name, string bound, List<string> lines, int start, int end)
    {
        if (!bound.Contains(name + ".size()") && !bound.Contains(name + ".length()"))
            return false;

        Regex change = new Regex(@"(?<![\w$])" + Regex.Escape(name) + @"\s*\.\s*(add|addAll|remove|removeAll|removeIf|clear|push|pop|poll|offer|append|insert|delete|deleteCharAt|setLength|put|putAll)\s*\(");
        for (int i = start; i <= end && i < lines.Count; i++)
        {
            if (change.IsMatch(lines[i]))
                return true;
        }

        return false;
    }

    /// <summary>
    /// True when the variable is read after the loop, up to the end of the enclosing block.
    /// </summary>
    private static bool IsReadAfter(string name, List<string> lines, int start)
    {
        Regex use = new Regex(@"(?<![\w$.])" + Regex.Escape(name) + @"(?![\w$])");
        int depth = 0;
        for (int i = start; i < lines.Count; i++)
        {
            depth += CountBraces(lines[i]);
            if (depth < 0)
                return false;

            string code = lines[i];
            int comment = code.IndexOf(CommentHelper.Marker, System.StringComparison.Ordinal);
            if (comment > -1)
                code = code[..comment];

            if (use.IsMatch(code))
            {
                // A plain new assignment before any read ends the old value's life.
                if (Regex.IsMatch(code.Trim(), @"^" + Regex.Escape(name) + @"\s*=(?!=)"))
                    return false;

                return true;
            }
        }

        return false;
    }
}
