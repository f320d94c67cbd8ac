using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// One switch statement being converted. Its case and default labels become Python 3.10
/// "case A | B:" / "case _:" when the match option is on and every label is a value pattern
/// (CanUseMatch), else an if/elif/else chain on the switch expression. Arrow labels
/// are first rewritten to the colon form, bare constants of an enum switch are qualified with the
/// enum type, empty cases that fall through into the next label are merged into it, and a label
/// without statements gets a "pass" body.
/// </summary>
internal sealed class SwitchConverter
{
    private readonly string _expression;
    private readonly string _enumTypeName;
    private List<string> _pendingLabels = new List<string>();
    private int _branchCount;

    /// <summary>True if the switch can become "match": it has labels, every label value is a
    /// literal or a dotted name (a bare name would be a capture pattern), and "default" (if any)
    /// comes last.</summary>
    public bool CanUseMatch { get; private set; }

    /// <summary>Parses "switch (expr)" at lineIndex and pre-scans the labels of its body.</summary>
    public SwitchConverter(string headerLine, List<string> lines, int lineIndex)
    {
        int open = headerLine.IndexOf('(');
        int close = open > -1 ? Brackets.FindClosingBracket(headerLine, open) : -1;
        _expression = open > -1 && close > open ? headerLine.Substring(open + 1, close - open - 1).Trim() : "";

        _enumTypeName = EnumTypeOf(_expression);
        ConvertArrowLabels(lines, lineIndex);
        List<string> labels = ReadLabels(lines, lineIndex);

        // "match" needs at least one case.
        CanUseMatch = _expression.Length > 0 && labels.Count > 0;
        bool defaultSeen = false;
        foreach (string label in labels)
        {
            if (label.StartsWith("default", StringComparison.Ordinal))
            {
                defaultSeen = true;
                continue;
            }

            // A case after default: Python's "case _" and "else" must come last.
            if (defaultSeen)
                CanUseMatch = false;

            string text = label.Substring("case".Length).Trim();
            if (text.Contains("->") || !text.EndsWith(':'))
            {
                CanUseMatch = false;
                continue;
            }

            foreach (string value in SplitLabels(text.TrimEnd(':')))
            {
                if (!IsValuePattern(Qualify(value)))
                    CanUseMatch = false;
            }
        }
    }

    public SwitchConverter Clone
    {
        get
        {
            SwitchConverter copy = (SwitchConverter)MemberwiseClone();
            copy._pendingLabels = new List<string>(_pendingLabels);
            return copy;
        }
    }

    private bool IsMatch => Options.PythonOptions.ConvertSwitchToMatchCase && CanUseMatch;

    /// <summary>The variable that holds the switch value of an if/elif chain when the expression has side effects.</summary>
    private const string TemporaryName = "switch_value";

    /// <summary>
    /// "case A:" becomes "case A:" (match) or "if x == A:" / "elif x == A:". A case with no
    /// statements of its own falls through into the next label: it writes nothing (handled) and
    /// its values join the next label.
    /// </summary>
    public void ConvertCase(ref string line, List<string> lines, int lineIndex, out bool handled)
    {
        handled = false;
        string text = line.Trim();
        if (!text.StartsWith("case", StringComparison.Ordinal))
            return;

        List<string> values = new List<string>(_pendingLabels);
        foreach (string value in SplitLabels(text.Substring("case".Length).Trim().TrimEnd(':')))
            values.Add(Qualify(value));

        int next = CodeParser.FindNextCodeLine(lines, lineIndex + 1);
        if (next > -1 && IsLabel(lines[next].Trim()))
        {
            _pendingLabels = values;
            handled = true;
            return;
        }

        _pendingLabels = new List<string>();
        string indent = CodeText.GetIndent(line);

        if (IsMatch)
        {
            line = indent + "case " + string.Join(" | ", values) + ":";
        }
        else
        {
            List<string> tests = new List<string>();
            // A String switch compares with equals(); with the literal on the left the later
            // rewrites keep "==" instead of turning a String comparison into "is".
            foreach (string value in values)
            {
                // An expression with side effects (a call, ++, an assignment) is evaluated once,
                // in the first test, and its value kept in a variable for the later ones.
                string subject = _expression;
                if (NeedsTemporary(_expression))
                    subject = _branchCount == 0 && tests.Count == 0 ? "(" + TemporaryName + " := " + _expression + ")" : TemporaryName;

                tests.Add(value.StartsWith('"') ? value + " == " + subject : subject + " == " + value);
            }

            line = indent + (_branchCount == 0 ? "if " : "elif ") + string.Join(" or ", tests) + ":";
        }

        _branchCount++;
        UnwrapCaseBlock(lines, lineIndex);
        InsertPassIfEmpty(lines, lineIndex, indent);
    }

    /// <summary>
    /// "default:" becomes "case _:" (match) or "else:" ("if True:" when it is the only label).
    /// A default that is followed by further cases is moved, with its statements, to the end of
    /// the switch body first; then nothing is written for this line (handled) and lineIndex moves
    /// back so the line now in its place is read next.
    /// </summary>
    public void ConvertDefault(ref string line, List<string> lines, ref int lineIndex, StringBuilder output, out bool handled)
    {
        handled = false;
        string indent = CodeText.GetIndent(line);

        if (!IsMatch && MoveDefaultToEnd(lines, lineIndex))
        {
            lineIndex--;
            handled = true;
            return;
        }

        // Empty cases that fell through into default are covered by it.
        _pendingLabels = new List<string>();

        if (IsMatch)
            line = indent + "case _:";
        else
            line = indent + (_branchCount == 0 ? "if True:" : "else:");

        _branchCount++;
        UnwrapCaseBlock(lines, lineIndex);
        InsertPassIfEmpty(lines, lineIndex, indent);
    }

    // ---- private helpers ----

    /// <summary>
    /// Rewrites the arrow labels of the switch body ("case A, B -> stmt;", "default -> {" … "}")
    /// into the colon form with an explicit "break;" after the statement or block, since an arrow
    /// label never falls through. The body lines have not been converted yet.
    /// </summary>
    private static void ConvertArrowLabels(List<string> lines, int headerIndex)
    {
        if (lines is null)
            return;

        int depth = 0;
        bool opened = false;
        for (int i = headerIndex; i < lines.Count; i++)
        {
            string text = lines[i].Trim();
            if (text == "ignore" || text.StartsWith(CommentHelper.Marker, StringComparison.Ordinal))
                continue;

            if (opened && depth == 1 && IsLabel(text))
            {
                int arrow = StripLiterals(text).IndexOf("->", StringComparison.Ordinal);
                if (arrow > -1)
                {
                    string indent = CodeText.GetIndent(lines[i]);
                    string bodyIndent = indent + Indentation.Unit;
                    string label = text.Substring(0, arrow).TrimEnd();
                    string rest = text.Substring(arrow + 2).Trim();
                    lines[i] = indent + label + ":";

                    if (rest.Length > 0)
                    {
                        lines.Insert(i + 1, bodyIndent + rest);
                        lines.Insert(i + 2, bodyIndent + "break;");
                        i += 2;
                        continue;
                    }

                    // The arm is a block on the following lines.
                    int blockEnd = Unconverted.FindBlockEnd(lines, i + 1);
                    if (blockEnd > -1)
                        lines.Insert(blockEnd + 1, bodyIndent + "break;");
                    continue;
                }
            }

            if (CountBraces(text, ref depth, ref opened))
                break;
        }
    }

    /// <summary>
    /// The enum type of the switch expression when it is a variable of an enum type ("" else): a
    /// user enum, or a library type that is no primitive, box or String (Java switches on nothing
    /// else). Java labels name the constants bare, Python needs them qualified.
    /// </summary>
    private static string EnumTypeOf(string expression)
    {
        if (expression.Length == 0 || !IsSimpleName(expression))
            return "";

        string typeName = JavaToPythonLogic.MemberRegistry.Instance.FindVariable(expression)?.FileNode?.TypeName ?? "";
        if (typeName.Length == 0)
            return "";

        JavaToPythonLogicCS.ClassConversionCS type = JavaToPythonLogic.MemberRegistry.Instance.FindClass(typeName);
        if (type is not null)
            return type.Kind == ClassKind.EnumType ? typeName : "";

        // A library type: Java switches only on primitives, their boxes, String and enums.
        bool isSwitchableValue = typeName is "int" or "short" or "byte" or "char" or "Integer" or "Short" or "Byte" or "Character"
            or "String" or "java.lang.String" or "var" or "long" or "Long" or "Object";
        return isSwitchableValue ? "" : typeName;
    }

    private static bool NeedsTemporary(string expression) =>
        expression.Contains('(') || expression.Contains("++") || expression.Contains("--") || expression.Replace("==", "").Contains('=');

    /// <summary>A bare constant of the switch's enum type gets the type in front of it.</summary>
    private string Qualify(string value) => _enumTypeName.Length > 0 && IsSimpleName(value) ? _enumTypeName + "." + value : value;

    private static bool IsSimpleName(string text)
    {
        if (text.Length == 0 || !(char.IsLetter(text[0]) || text[0] == '_' || text[0] == '$'))
            return false;

        foreach (char c in text)
        {
            if (!(char.IsLetterOrDigit(c) || c is '_' or '$'))
                return false;
        }

        return text is not ("true" or "false" or "null");
    }

    /// <summary>
    /// Moves the default section that starts at lineIndex behind the last case of the switch
    /// when a case follows it and the section ends with a jump (so it does not fall through).
    /// </summary>
    private static bool MoveDefaultToEnd(List<string> lines, int lineIndex)
    {
        int sectionEnd = SectionEnd(lines, lineIndex, out int switchEnd);
        if (switchEnd == -1 || sectionEnd + 1 >= switchEnd)
            return false;

        int nextLabel = CodeParser.FindNextCodeLine(lines, sectionEnd + 1);
        if (nextLabel == -1 || nextLabel >= switchEnd)
            return false;

        int last = PreviousCodeLine(lines, sectionEnd, lineIndex);
        string lastText = last > lineIndex ? lines[last].Trim() : "";
        if (!(lastText.StartsWith("break", StringComparison.Ordinal) || lastText.StartsWith("return", StringComparison.Ordinal)
            || lastText.StartsWith("throw", StringComparison.Ordinal) || lastText.StartsWith("continue", StringComparison.Ordinal)))
            return false;

        // The last section must end with a jump too, or it would now fall into default.
        int lastOfSwitch = PreviousCodeLine(lines, switchEnd - 1, sectionEnd);
        string lastOfSwitchText = lastOfSwitch > -1 ? lines[lastOfSwitch].Trim() : "";
        if (!(lastOfSwitchText.StartsWith("break", StringComparison.Ordinal) || lastOfSwitchText.StartsWith("return", StringComparison.Ordinal)
            || lastOfSwitchText.StartsWith("throw", StringComparison.Ordinal) || lastOfSwitchText.StartsWith("continue", StringComparison.Ordinal)))
            return false;

        List<string> section = lines.GetRange(lineIndex, sectionEnd - lineIndex + 1);
        lines.InsertRange(switchEnd, section);
        lines.RemoveRange(lineIndex, section.Count);
        return true;
    }

    /// <summary>
    /// The last line of the label section that starts at lineIndex (the line before the next
    /// label of this switch or before its closing brace); switchEnd is the closing brace line.
    /// </summary>
    private static int SectionEnd(List<string> lines, int lineIndex, out int switchEnd)
    {
        switchEnd = -1;
        int depth = 0;
        for (int i = lineIndex + 1; i < lines.Count; i++)
        {
            string text = lines[i].Trim();
            if (text == "ignore" || text.StartsWith(CommentHelper.Marker, StringComparison.Ordinal))
                continue;

            if (depth == 0 && IsLabel(text))
            {
                switchEnd = ClosingOfSwitch(lines, i);
                return i - 1;
            }

            foreach (char c in text)
            {
                if (c == '{')
                    depth++;
                else if (c == '}')
                {
                    depth--;
                    if (depth < 0)
                    {
                        switchEnd = i;
                        return i - 1;
                    }
                }
            }
        }

        return lines.Count - 1;
    }

    /// <summary>The closing brace line of the switch body, searched from a line at label depth.</summary>
    private static int ClosingOfSwitch(List<string> lines, int start)
    {
        int depth = 0;
        for (int i = start; i < lines.Count; i++)
        {
            string text = lines[i].Trim();
            if (text == "ignore" || text.StartsWith(CommentHelper.Marker, StringComparison.Ordinal))
                continue;

            foreach (char c in text)
            {
                if (c == '{')
                    depth++;
                else if (c == '}' && --depth < 0)
                    return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// A section written as one braced block ("case A:" "{" … "}") loses its braces (the lines
    /// become "ignore"): the label already opens the Python block, and the extra block would
    /// indent the statements one level more.
    /// </summary>
    private static void UnwrapCaseBlock(List<string> lines, int lineIndex)
    {
        int open = CodeParser.FindNextCodeLine(lines, lineIndex + 1);
        if (open == -1 || lines[open].Trim() != "{")
            return;

        int close = Unconverted.FindBlockEnd(lines, open);
        if (close == -1 || lines[close].Trim() != "}")
            return;

        int after = CodeParser.FindNextCodeLine(lines, close + 1);
        if (after > -1 && lines[after].Trim() is "break;" or "break")
            after = CodeParser.FindNextCodeLine(lines, after + 1);

        if (after > -1 && !IsLabel(lines[after].Trim()) && !lines[after].Trim().StartsWith('}'))
            return;

        lines[open] = "ignore";
        lines[close] = "ignore";
    }

    /// <summary>Inserts a "pass" line after the label when its section holds no statement that will be written.</summary>
    private static void InsertPassIfEmpty(List<string> lines, int lineIndex, string indent)
    {
        int depth = 0;
        for (int i = lineIndex + 1; i < lines.Count; i++)
        {
            string text = lines[i].Trim();
            if (text.Length == 0 || text == "ignore" || text.StartsWith(CommentHelper.Marker, StringComparison.Ordinal))
                continue;

            if (text == "{")
            {
                depth++;
                continue;
            }

            if (text.StartsWith('}'))
            {
                if (depth == 0)
                    break;
                depth--;
                continue;
            }

            if (depth == 0 && IsLabel(text))
                break;

            // A plain "break" of the switch is dropped by the converter; anything else is a statement.
            if (text is "break;" or "break")
                continue;

            return;
        }

        lines.Insert(lineIndex + 1, indent + Indentation.Unit + "pass");
    }

    /// <summary>The label lines of the switch body at label depth.</summary>
    private static List<string> ReadLabels(List<string> lines, int headerIndex)
    {
        List<string> labels = new List<string>();
        if (lines is null)
            return labels;

        int depth = 0;
        bool opened = false;
        for (int i = headerIndex; i < lines.Count; i++)
        {
            string text = lines[i].Trim();
            if (text == "ignore" || text.StartsWith(CommentHelper.Marker, StringComparison.Ordinal))
                continue;

            if (opened && depth == 1 && IsLabel(text))
                labels.Add(text);

            if (CountBraces(text, ref depth, ref opened))
                break;
        }

        return labels;
    }

    private static bool IsLabel(string text)
    {
        if (text.StartsWith("case", StringComparison.Ordinal) && text.Length > 4 && (char.IsWhiteSpace(text[4]) || text[4] == '(' || text[4] == '"' || text[4] == '\''))
            return true;

        return text.Replace(" ", "").StartsWith("default:", StringComparison.Ordinal) || text.Replace(" ", "").StartsWith("default->", StringComparison.Ordinal);
    }

    /// <summary>Splits "A, B" (and "A: case B") into the single values.</summary>
    private static List<string> SplitLabels(string text)
    {
        List<string> values = new List<string>();
        int depth = 0;
        int start = 0;
        string normalised = text.Replace(": case ", ", ");
        for (int i = 0; i < normalised.Length; i++)
        {
            char c = normalised[i];
            if (c == '"' || c == '\'')
            {
                i = CodeText.FindStringLiteralEndOrLast(normalised, i);
                continue;
            }

            if (c is '(' or '[' or '{')
                depth++;
            else if (c is ')' or ']' or '}')
                depth--;
            else if (c == ',' && depth == 0)
            {
                values.Add(normalised.Substring(start, i - start).Trim());
                start = i + 1;
            }
        }

        values.Add(normalised.Substring(start).Trim());
        values.RemoveAll(v => v.Length == 0);
        return values;
    }

    /// <summary>A literal (number, string, char, true/false) or a dotted name: a Python value pattern.</summary>
    private static bool IsValuePattern(string value)
    {
        if (value.Length == 0)
            return false;

        char first = value[0];
        if (first == '"' || first == '\'')
            return true;

        if (char.IsDigit(first) || (first == '-' && value.Length > 1 && char.IsDigit(value[1])))
            return true;

        if (value is "true" or "false")
            return true;

        if (!value.Contains('.'))
            return false;

        foreach (char c in value)
        {
            if (!(char.IsLetterOrDigit(c) || c is '_' or '$' or '.'))
                return false;
        }

        return true;
    }

    private static int PreviousCodeLine(List<string> lines, int start, int stop)
    {
        for (int i = start; i > stop; i--)
        {
            string text = lines[i].Trim();
            if (text.Length > 0 && text != "ignore" && !text.StartsWith(CommentHelper.Marker, StringComparison.Ordinal) && text != "}" && text != "{")
                return i;
        }

        return -1;
    }

    /// <summary>Adds the braces of the line to depth; true once the block opened has closed again.</summary>
    private static bool CountBraces(string text, ref int depth, ref bool opened)
    {
        foreach (char c in StripLiterals(text))
        {
            if (c == '{')
            {
                depth++;
                opened = true;
            }
            else if (c == '}')
                depth--;
        }

        return opened && depth <= 0;
    }

    private static string StripLiterals(string text)
    {
        StringBuilder code = new StringBuilder();
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '"' || c == '\'')
            {
                i = CodeText.FindStringLiteralEndOrLast(text, i);
                continue;
            }

            if (c == '/' && i + 1 < text.Length && text[i + 1] == '/')
                break;

            code.Append(c);
        }

        return code.ToString();
    }
}
