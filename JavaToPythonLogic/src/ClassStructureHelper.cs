using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Class-structure steps of the main pass: annotations, initializer blocks, outer-instance
/// arguments and statements that span several lines.
/// </summary>
internal static class ClassStructureHelper
{
    /// <summary>
    /// The early line step: a declaration whose header goes on over the next lines ("extends",
    /// "implements", "throws" or "permits" on a line of its own, or a parameter list still open at
    /// the end of the line) is joined into one line, so the header converters see all of it. The
    /// joined lines are marked "ignore".
    /// </summary>
    public static void JoinDeclarationHeader(ref string line, List<string> lines, int lineIndex)
    {
        if (lines is null || lineIndex < 0 || lineIndex >= lines.Count || line.Trim().Length == 0)
            return;

        bool joined = false;
        int next = CodeParser.FindNextCodeLine(lines, lineIndex + 1);
        while (next > -1)
        {
            string nextText = lines[next].Trim();
            if (nextText is "{" or "}" || nextText.StartsWith("} ", System.StringComparison.Ordinal))
                break;

            bool isClause = Regex.IsMatch(nextText, @"^(extends|implements|throws|permits)\b");
            bool isOpen = OpenBracketCount(line, '(', ')') > 0;
            if (!isClause && !isOpen)
                break;

            CommentHelper.ExtractComment(ref nextText, out _);
            line = line.TrimEnd() + " " + nextText.Trim();
            lines[next] = "ignore";
            joined = true;
            next = CodeParser.FindNextCodeLine(lines, next + 1);
        }

        if (joined)
            lines[lineIndex] = line;
    }

    /// <summary>
    /// The argument that a generated constructor passes to super(...) when the base class is an
    /// inner class that needs an outer instance: the outer instance this class holds.
    /// </summary>
    public static string GetOuterInstanceArgument(string baseType, string outerPrefix)
    {
        return "outerInstance";
    }

    /// <summary>
    /// Strips the leading annotations ("@@Name" or "@@Name(...)", as the layout step marks them)
    /// and those after modifiers or on parameters, and reports them; Override alone is not
    /// reported. An annotation type declaration ("@@interface") is left as it is and reported
    /// through isAnnotationInterface.
    /// </summary>
    public static void StripAnnotations(ref string line, bool isNestedConversion, bool isInEnum, out string annotations, out bool hasOverride, out bool isAnnotationInterface, out bool isFunctionalInterface)
    {
        annotations = "";
        hasOverride = false;
        isAnnotationInterface = false;
        isFunctionalInterface = false;

        if (line.IndexOf("@@", System.StringComparison.Ordinal) == -1)
            return;

        if (CodeText.IndexOfWord(line, "@@interface", 0, true) > -1)
        {
            isAnnotationInterface = true;
            return;
        }

        // ExtractAnnotations needs the closing parenthesis of each annotation on the line (the
        // source-info passes give lines that are not joined); otherwise the loop below strips them.
        if (StringHelper.StartsWithOrdinal(line.TrimStart(), "@@") && OpenBracketCount(line, '(', ')') == 0)
            MethodConversionHelper.ExtractAnnotations(ref line, out annotations, out hasOverride, out isFunctionalInterface);

        // Annotations that follow modifiers or mark parameters ("public @@Deprecated void f()",
        // "f(@@NonNull String s)").
        bool reported = false;
        int index;
        while ((index = CodeText.IndexOfOutsideLiterals(line, "@@", 0, true)) > -1)
        {
            string name = Identifiers.GetQualifiedIdentifier(line, index + 2);
            int end = index + 2 + name.Length;
            if (CodeText.NextNonSpaceChar(line, end) == '(')
            {
                int open = line.IndexOf('(', end);
                int close = Brackets.FindClosingBracket(line, open);
                end = close == -1 ? line.Length : close + 1;
            }

            if (name is "Override" or "java.lang.Override")
                hasOverride = true;
            else if (name is "FunctionalInterface" or "java.lang.FunctionalInterface")
                isFunctionalInterface = true;
            else if (!reported && !isInEnum)
                reported = true;

            annotations += (annotations.Length > 0 ? " " : "") + line[index..end].Trim();
            while (end < line.Length && line[end] == ' ')
                end++;

            line = line.Remove(index, end - index);
        }

        if (reported)
            ConversionMessages.AddMessage(MessageKind.Annotations);

        // A line that held only annotations is left empty, without its indentation.
        if (line.Trim().Length == 0)
            line = "";
    }

    /// <summary>
    /// A block without a header at type level (TypeNames.OpensInitializerBlock only reports those): an instance
    /// initializer. The source-info pass has already given its statements to the constructors
    /// (ClassConversionCS.AddInitializerBlock), so the whole block is removed here; its lines go to
    /// removedLines and are marked "ignore".
    /// </summary>
    public static void RemoveInitializerBlock(List<string> lines, int braceLine, List<string> removedLines)
    {
        int closeLine = FindClosingBraceLine(lines, braceLine);
        if (closeLine == -1)
            return;

        for (int i = braceLine; i <= closeLine; i++)
        {
            removedLines?.Add(lines[i]);
            lines[i] = "ignore";
        }
    }

    /// <summary>
    /// The same for the current anonymous class: its header-less block is a double-brace
    /// initializer ("new ArrayList&lt;&gt;() {{ add(1); }}"), so it becomes the generated class's
    /// constructor. A constructor header is inserted before the brace.
    /// </summary>
    public static void InsertDoubleBraceConstructor(List<string> lines, int braceLine)
    {
        string className = JavaToPythonLogic.JavaClassTracker.Instance.GetSimpleClassName();
        lines.Insert(braceLine, CodeText.GetIndent(lines[braceLine]) + "public " + className + "()");
    }

    /// <summary>
    /// A qualified "this": "Outer.this" means the current object when Outer is the current class,
    /// and the outer instance the inner class keeps otherwise ("Outer.this.x" gives
    /// "this.outerInstance.x").
    /// </summary>
    public static void ConvertQualifiedThis(ref string line)
    {
        int index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(line, ".this", index + 1, true)) > -1)
        {
            int after = index + ".this".Length;
            if (after < line.Length && (char.IsLetterOrDigit(line[after]) || line[after] == '_'))
                continue;

            string qualifier = Identifiers.GetIdentifierBefore(line, index - 1);
            string simpleName = qualifier[(qualifier.LastIndexOf('.') + 1)..];
            if (simpleName.Length == 0 || !char.IsUpper(simpleName[0]))
                continue;

            int start = StringHelper.LastIndexOfOrdinal(line, qualifier, index);
            if (start == -1)
                continue;

            string replacement = simpleName == JavaToPythonLogic.JavaClassTracker.Instance.GetSimpleClassName() ? "this" : "this.outerInstance";
            line = StringHelper.ReplaceAt(line, start, after - start, replacement);
            index = start + replacement.Length - 1;
        }
    }

    /// <summary>
    /// The multi-line statement step. A statement that goes on over the next lines (brackets or
    /// an array initializer still open, a line ending in an operator, or a next line starting with
    /// one, such as ".map(...)" or "+ x") is joined into this line; the joined lines are marked
    /// "ignore". A lambda whose block body holds one statement gets that statement as its
    /// expression ("x -&gt; { return x * 2; }" gives "x -&gt; x * 2"). Returns true when the line
    /// was rewritten and must be read again (lineIndex is moved back).
    /// </summary>
    public static bool JoinMultiLineStatement(ref string line, List<string> lines, ref int lineIndex, out bool endOfStatement)
    {
        endOfStatement = false;

        if (lines is null || lineIndex < 0 || lineIndex >= lines.Count)
            return false;

        string code = line.TrimEnd();
        if (code.Length == 0)
            return false;

        // A switch expression was reported by SwitchExpressions.CommentOutArms, which also commented out its arms; its
        // first line is commented out here and written as it is.
        if (SwitchExpressions.IsSwitchExpression(code))
        {
            line = CommentHelper.CommentOut(line);
            endOfStatement = true;
            return false;
        }

        bool joined = false;
        int next = CodeParser.FindNextCodeLine(lines, lineIndex + 1);
        while (next > -1)
        {
            string nextText = lines[next].Trim();
            CommentHelper.ExtractComment(ref nextText, out _);
            nextText = nextText.Trim();

            int openRound = OpenBracketCount(code, '(', ')');
            int openSquare = OpenBracketCount(code, '[', ']');
            int openCurly = OpenBracketCount(code, '{', '}');

            bool bracketsOpen = openRound > 0 || openSquare > 0 || openCurly > 0;
            bool isComplete = code.EndsWith(';') && !bracketsOpen;
            bool continues = bracketsOpen
                || Regex.IsMatch(nextText, @"^[;)\]]")
                || (!isComplete && EndsWithOperator(code))
                || (!isComplete && Regex.IsMatch(nextText, @"^(\.(?!\.)|\+(?!\+)|-(?!-)|\*|/(?!/)|%|&&|\|\||\?|:(?!:)|==|!=|<|>|\^)"));

            if (!continues || nextText.Length == 0)
                break;

            // A block brace on its own line ends the statement, except after an open lambda
            // ("x -> {"), whose block body is joined up to its closing brace.
            if (nextText == "{" && code.EndsWith("->", System.StringComparison.Ordinal))
            {
                int close = FindClosingBraceLine(lines, next);
                if (close == -1)
                    break;

                // The layout step leaves the statements of a body inside parentheses on one line,
                // so they are counted at their semicolons.
                List<string> body = new List<string>();
                bool hasNestedBlock = false;
                for (int i = next + 1; i < close; i++)
                {
                    string bodyLine = lines[i].Trim();
                    CommentHelper.ExtractComment(ref bodyLine, out _);
                    if (bodyLine.Trim().Length == 0 || bodyLine == "ignore")
                        continue;

                    hasNestedBlock |= bodyLine.Trim() is "{" or "}";
                    foreach (string piece in CodeText.SplitOutsideBrackets(bodyLine, ';', false))
                    {
                        if (piece.Trim().Length > 0)
                            body.Add(piece.Trim() + ";");
                    }
                }

                if (body.Count != 1 || hasNestedBlock)
                {
                    if (TryWriteForEachLoop(code, lines, lineIndex, next, close))
                    {
                        lineIndex--;
                        return true;
                    }

                    if (!TryHoistLambda(ref code, lines, lineIndex, next, close))
                        break;

                    joined = true;
                    next = CodeParser.FindNextCodeLine(lines, close + 1);
                    continue;
                }

                string statement = body[0].TrimEnd(';').Trim();
                if (StringHelper.StartsWithOrdinal(statement, "return "))
                    statement = statement["return ".Length..].Trim();

                code = code + " " + statement;
                for (int i = next; i < close; i++)
                    lines[i] = "ignore";

                // The closing brace line may carry the rest of the statement ("});").
                string rest = lines[close].Trim()[1..].Trim();
                lines[close] = "ignore";
                if (rest.Length > 0)
                    code = code + rest;

                joined = true;
                next = CodeParser.FindNextCodeLine(lines, close + 1);
                continue;
            }

            if (nextText is "{" or "}")
                break;

            string separator = code.EndsWith('(') || code.EndsWith('[') || code.EndsWith('{') || nextText.StartsWith('.') || nextText.StartsWith(')') || nextText.StartsWith(']') || nextText.StartsWith('}') ? "" : " ";
            code = code + separator + nextText;
            lines[next] = "ignore";
            joined = true;
            next = CodeParser.FindNextCodeLine(lines, next + 1);
        }

        if (!joined)
            return false;

        // The joined statement is read again from the start of the line step, so every earlier
        // rewrite sees all of it.
        lines[lineIndex] = CodeText.GetIndent(line) + code.TrimStart();
        lineIndex--;
        return true;
    }

    /// <summary>
    /// "items.forEach(v -&gt;" with a block body of several statements, ended by ");", becomes the
    /// enhanced for loop "for (var v : items)" over the same block, whose statements are put on
    /// lines of their own. The loop is then converted like any other.
    /// </summary>
    private static bool TryWriteForEachLoop(string code, List<string> lines, int lineIndex, int openLine, int closeLine)
    {
        Match forEach = Regex.Match(code.Trim(), @"^(?<target>.+)\.forEach\(\s*\(?\s*(?<name>[A-Za-z_$][\w$]*)\s*\)?\s*->$");
        if (!forEach.Success)
            return false;

        // What follows the body must only close the call.
        string rest = lines[closeLine].Trim()[1..].Trim();
        int restLine = closeLine;
        if (rest.Length == 0)
        {
            restLine = CodeParser.FindNextCodeLine(lines, closeLine + 1);
            rest = restLine == -1 ? "" : lines[restLine].Trim();
        }

        if (rest.Replace(" ", "") != ");")
            return false;

        string indent = CodeText.GetIndent(lines[lineIndex]);
        if (restLine != closeLine)
            lines[restLine] = "ignore";

        lines[closeLine] = CodeText.GetIndent(lines[openLine]) + "}";

        for (int i = closeLine - 1; i > openLine; i--)
        {
            string bodyLine = lines[i];
            if (bodyLine == "ignore" || bodyLine.Trim().Length == 0)
                continue;

            string text = bodyLine;
            CommentHelper.ExtractComment(ref text, out _);
            List<string> statements = CodeText.SplitOutsideBrackets(text, ';', false);
            if (statements.Count <= 2)
                continue;

            string bodyIndent = CodeText.GetIndent(bodyLine);
            lines.RemoveAt(i);
            for (int s = statements.Count - 1; s >= 0; s--)
            {
                if (statements[s].Trim().Length > 0)
                    lines.Insert(i, bodyIndent + statements[s].Trim() + ";");
            }
        }

        lines[lineIndex] = indent + "for (var " + forEach.Groups["name"].Value + " : " + forEach.Groups["target"].Value.Trim() + ")";
        return true;
    }

    /// <summary>
    /// Lambdas with a block body of several statements, taken out of their statement by JoinMultiLineStatement:
    /// the function name that now stands in the statement, its parameter names and the body
    /// lines (Java). StatementRewriter.SeparateSideEffects writes each as a local "def" before the
    /// statement that uses it.
    /// </summary>
    internal static readonly List<(string Name, string Parameters, List<string> Body)> PendingLambdas = new List<(string, string, List<string>)>();

    /// <summary>
    /// "x -&gt;" followed by a block of several statements: the lambda is replaced by the name
    /// "lambda_N" (N: the line number, so names differ within a method) and its body is kept in
    /// PendingLambdas; the body lines are marked "ignore".
    /// </summary>
    private static bool TryHoistLambda(ref string code, List<string> lines, int lineIndex, int openLine, int closeLine)
    {
        Match lambda = Regex.Match(code, @"(?<parameters>\([^()]*\)|[A-Za-z_$][\w$]*)\s*->$");
        if (!lambda.Success)
            return false;

        List<string> names = new List<string>();
        string parameters = lambda.Groups["parameters"].Value.Trim().TrimStart('(').TrimEnd(')').Trim();
        if (parameters.Length > 0)
        {
            foreach (string parameter in CodeText.SplitOutsideBrackets(parameters, ',', false))
                names.Add(Identifiers.GetLastWord(parameter.Trim(), -1));
        }

        List<string> body = new List<string>();
        for (int i = openLine + 1; i < closeLine; i++)
        {
            if (lines[i] == "ignore" || lines[i].Trim().Length == 0)
                continue;

            string text = lines[i];
            CommentHelper.ExtractComment(ref text, out _);
            List<string> statements = CodeText.SplitOutsideBrackets(text, ';', false);
            if (statements.Count <= 2)
            {
                body.Add(lines[i]);
                continue;
            }

            foreach (string statement in statements)
            {
                if (statement.Trim().Length > 0)
                    body.Add(CodeText.GetIndent(text) + statement.Trim() + ";");
            }
        }

        // An entry of that name left by an earlier conversion (never written) is replaced.
        string name = "lambda_" + (lineIndex + 1);
        PendingLambdas.RemoveAll(pending => pending.Name == name);
        PendingLambdas.Add((name, string.Join(", ", names), body));
        code = code[..lambda.Index] + name;

        for (int i = openLine; i < closeLine; i++)
            lines[i] = "ignore";

        // The closing brace line may carry the rest of the statement ("});").
        string rest = lines[closeLine].Trim()[1..].Trim();
        lines[closeLine] = "ignore";
        code += rest;
        return true;
    }

    private static bool EndsWithOperator(string code)
    {
        if (code.EndsWith("++", System.StringComparison.Ordinal) || code.EndsWith("--", System.StringComparison.Ordinal))
            return false;

        // Enum constants ("RED,", "GREEN(2),") end in a comma but are lines of their own.
        if (Regex.IsMatch(code.Trim(), @"^[A-Z_$][A-Z0-9_$]*\s*(\(.*\))?\s*,$"))
            return false;

        return Regex.IsMatch(code, @"(\+|-|\*|/|%|&&|\|\||=|\?|:|,|\.|&|\||\^|->)$") && !code.EndsWith(CommentHelper.Marker, System.StringComparison.Ordinal)
            && !Regex.IsMatch(code.Trim(), @"^(case\b.*|default\s*|[A-Za-z_$][\w$]*\s*):$");
    }

    /// <summary>
    /// How many of the open brackets are still unclosed at the end of the text (string and char
    /// literals are skipped).
    /// </summary>
    private static int OpenBracketCount(string text, char open, char close)
    {
        int count = 0;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '"' || c == '\'')
            {
                int end = i + 1;
                while (end < text.Length && text[end] != c)
                    end += text[end] == '\\' ? 2 : 1;
                i = end;
                continue;
            }

            if (c == open)
                count++;
            else if (c == close)
                count--;
        }

        return count;
    }

    /// <summary>
    /// The line of the brace that closes the block opened by the lone "{" at openLine, or -1.
    /// </summary>
    private static int FindClosingBraceLine(List<string> lines, int openLine)
    {
        int depth = 0;
        for (int i = openLine; i < lines.Count; i++)
        {
            if (lines[i] == "ignore")
                continue;

            depth += OpenBracketCount(StripComment(lines[i]), '{', '}');
            if (depth <= 0)
                return i;
        }

        return -1;
    }

    private static string StripComment(string line)
    {
        string code = line;
        CommentHelper.ExtractComment(ref code, out _);
        return code;
    }
}
