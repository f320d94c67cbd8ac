using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal sealed class _g1957
{
    private Dictionary<string, string> _importedTypeNames = [];
    private Dictionary<string, string> _importedMemberNames = [];
    private bool _isStaticMethod;
    private _g1893 _enumConverter = new _g1893();
    private Copyright_LorriVik_g2041 _currentMethod;
    private int _doWhileDepth;
    private bool _isInConstructor;
    private bool _isInEnum;
    private bool _hasStaticInitializer;
    private _g602 _staticImports = new _g602();
    public bool _g1968 { get; private set; }
    public Stack<_g1885> _g1969 { get; private set; } = new Stack<_g1885>();
    public Stack<_g638> _g1970 { get; private set; } = new Stack<_g638>();
    public _g612 Copyright_LorriVik_g1971 { get; private set; } = new _g612();
    public HashSet<string> _g1972 { get; private set; } = [];

    public void _g1973(bool value)
    {
        _g1968 = value;
    }

    /// <summary>
    /// Returns a copy of this converter so a line can be converted speculatively. The block stack,
    /// import maps, enum converter, name set and switch stack are copied, so changes to the copy do
    /// not reach these collections in the original. Other fields are copied as they are by
    /// MemberwiseClone.
    /// </summary>
    public _g1957 _g139
    {
        get
        {
            _g1957 clone = (_g1957)MemberwiseClone();

            // The stacks are copied with each element's own _g139, so blocks and switches in the
            // copy can change without changing this instance's.
            clone._g1969 = _g138._g139(_g1969, static (_g1885 c) => c._g139);
            clone._importedTypeNames = _g138._g139(_importedTypeNames);
            clone._importedMemberNames = _g138._g139(_importedMemberNames);
            clone._enumConverter = _enumConverter._g139;
            clone._g1972 = _g138._g139<string>(_g1972, null);
            clone._g1970 = _g138._g139(_g1970, static (_g638 s) => s._g139);
            return clone;
        }
    }

    /// <summary>
    /// Converts the line at lineIndex in place and appends the result to output. lines may be
    /// edited: lines can be inserted, marked "ignore" or restructured, and lineIndex may move back
    /// so a rewritten line is read again. Nested conversions skip the per-line global setup and
    /// only recompute indentation when updateIndentation is set.
    /// </summary>
    public void _g1974(ref string line, List<string> lines, ref int lineIndex, bool isNestedConversion, bool updateIndentation, StringBuilder output, string sourceName)
    {
        // Kept apart from lineIndex because field declarations and FinishMethod advance it through
        // helpers by ref while lineIndex still points at the line being converted.
        int startIndex = lineIndex;

        if (!isNestedConversion)
        {
            Copyright_LorriVik_g966._g980();
            _g5._g7 = line;
            _g5._g8 = line;
        }

        // Indentation is recorded before any rewriting, so later steps can indent inserted Python
        // lines to match the original line.
        if (!isNestedConversion || updateIndentation)
            _g1270._g1284 = _g1270.Copyright_LorriVik_g1281(line);

        string? singleLineComment = "";
        string? allocatedFieldInitialization = "";
        bool isFieldDeclaration = false;
        bool isVariableDeclaration = false;
        bool convertedDoWhile = false;
        _g752 declarationType = _g752.MethodLogic;
        bool isDoWhileConditional = false;
        string convertedDoWhileConditional = "";
        string typeHintWording = "";

        try
        {
            // do { } while (false) lets any step "break" to the shared output code below. A
            // "return" inside it skips all output for this line.
            do
            {
                if (string.IsNullOrWhiteSpace(line))
                    break;

                // Top-level lines that do not pass the _g975 check get a recomputed prefix from
                // _g833._g842 in front of their trimmed text.
                if (!isNestedConversion && !Copyright_LorriVik_g966._g975(line))
                    line = _g833._g842(line, this) + line.TrimStart();

                // A line already reduced to "pass", or one starting with the comment marker, needs
                // no further conversion.
                if (line.TrimStart() == "pass" || _g1270.Copyright_LorriVik_g1286(line, 0, _g140._g142, true, true))
                    break;

                _g133.Copyright_LorriVik_g136();

                // The trailing comment is split off first, so later rewrites cannot touch it. It
                // is appended back after the converted code at the end.
                _g140._g149(ref line, out singleLineComment);
                if (singleLineComment?.Length > 0)
                {
                    // A comment starting with "Dorbevo type hint: " is used as a type annotation,
                    // not a comment, when the option is on. Its text is put after the variable
                    // name further down.
                    if (Options._g655._g664 && _g1237._g1244(singleLineComment, "Dorbevo type hint: "))
                    {
                        typeHintWording = singleLineComment.Substring("Dorbevo type hint: ".Length);
                        singleLineComment = "";
                    }
                }

                // Names imported by import statements are rewritten first, so every later step
                // sees the names as they will appear in the output.
                _g2084.Copyright_LorriVik_g2061._g878(ref line, _importedTypeNames);
                _g2084.Copyright_LorriVik_g2061._g878(ref line, _importedMemberNames);

                if (!isNestedConversion)
                    _g5._g7 = line;

                // Import lines skip these three rewrites so the imported path reaches
                // ConvertImport unchanged.
                if (!_g1270.Copyright_LorriVik_g1286(line, 0, "import ", true, true))
                {
                    Copyright_LorriVik_g191.Copyright_LorriVik_g201(ref line, lines, lineIndex);
                    Copyright_LorriVik_g191._g200(ref line);
                    _g1787._g1795(ref line);
                }

                _g738._g742(ref line, lines, lineIndex);

                if (!_g1968)
                    _g405._g425(ref line, out _);

                _g738.Copyright_LorriVik_g746(ref line, isNestedConversion, _isInEnum, out _, out _, out bool isAnnotationInterface, out _);

                // Annotation interfaces cannot be converted. The header is commented out,
                // _g443._g447 is called on the following lines, and a note is recorded.
                if (isAnnotationInterface)
                {
                    Copyright_LorriVik_g966._g988(_g397.AnnotationInterface);
                    line = _g140.Copyright_LorriVik_g151(line);
                    _g443._g447(lines, lineIndex);
                    break;
                }

                // Generic arguments are simplified before block and declaration detection, so
                // wildcards and bounds do not confuse those checks.
                SimplifyGenericArguments(ref line);

                // Braces, else, try, finally, do, break and continue lines are handled here.
                // skipRestOfLine means nothing is written for this line at all.
                ConvertBlockLine(ref line, out bool isBlockLine, out bool skipRestOfLine, isNestedConversion, output, lines, ref lineIndex, ref startIndex, ref singleLineComment);
                if (skipRestOfLine)
                    return;

                if (isBlockLine)
                    break;

                bool endsWithSemicolon = line.EndsWith(';');

                // A lone ";" is an empty statement. Inside a method it becomes "pass" so the
                // Python body is never empty. Elsewhere it is dropped.
                if (endsWithSemicolon && line.Trim() == ";")
                {
                    if (_g1968)
                        line = _g1270.Copyright_LorriVik_g1281(line) + "pass";
                    else
                        line = "";

                    break;
                }

                // An anonymous class that cannot be restructured is commented out as a whole with
                // a note, and the rest of the conversion is skipped.
                if (_g573._g578(line, lines, lineIndex, out string anonTypeName, out string anonClassBody, out int anonOpenBraceIndex, out int anonCloseBraceIndex, out int anonClassStartIndex)
                    && !_g573.Copyright_LorriVik_g581(ref line, _g1968, _isStaticMethod, anonTypeName, anonClassBody, lines, lineIndex, anonOpenBraceIndex, anonClassStartIndex))
                {
                    _g443.Copyright_LorriVik_g446(ref line, lines, lineIndex);
                    Copyright_LorriVik_g966._g988(_g397.AnonymousInnerClassCouldNotBeConverted);
                    break;
                }

                bool handledAsInterfaceMember = false;

                // While inside an enum body every line goes to the enum converter first. It may
                // consume the line completely or finish it itself.
                if (_isInEnum)
                {
                    _enumConverter._g1899(ref line, this, lines, lineIndex, output, ref singleLineComment, out bool enumLineConsumed, out bool enumLineComplete);
                    if (enumLineConsumed)
                        return;

                    if (enumLineComplete)
                        break;
                }
                else if (_g2060.Copyright_LorriVik_g2061._g1163 == _g160.InterfaceType && !_g1968)
                {
                    ConvertInterfaceMember(ref line, lines, lineIndex, out handledAsInterfaceMember);
                }

                if (!handledAsInterfaceMember)
                {
                    if (_g1969.Count > 0 && (!isNestedConversion || updateIndentation))
                        _ = _g1969.Peek()._g1887;

                    if (string.IsNullOrWhiteSpace(line))
                        break;

                    _g699._g707(line, lines, lineIndex);

                    // _g750 may consume the line and move lineIndex, or report that the statement
                    // ends here.
                    if (_g738._g750(ref line, lines, ref lineIndex, out bool endOfStatement))
                        return;

                    if (endOfStatement)
                        break;

                    ConvertLambdaParameters(ref line);

                    // The semicolon stripped earlier is added back, so _g448 can tell a statement
                    // from a header whose brace follows.
                    bool nextLineBeginsBlock = _g443._g448(line + (endsWithSemicolon ? ";" : ""), lines, lineIndex);

                    // Once inside a method body every line is method logic, so declaration
                    // detection runs only at type level.
                    if (_g1968)
                    {
                        declarationType = _g752.MethodLogic;
                    }
                    else
                    {
                        declarationType = _g755._g770(line, nextLineBeginsBlock, _g2060.Copyright_LorriVik_g2061._g1170());

                        bool lineFinished = false;

                        switch (declarationType)
                        {
                            case _g752.APIDeclaration:
                                // Lines classified as APIDeclaration cannot be converted and are
                                // commented out with a note.
                                Copyright_LorriVik_g966._g988(_g397.NativeInterface);
                                line = _g140.Copyright_LorriVik_g151(line);
                                lineFinished = true;
                                break;

                            case _g752.StandardMethodHeader:
                                if (_g755._g775(line))
                                {
                                    // Methods classified by _g775 have no body. The abstract
                                    // converter writes a stub body instead.
                                    ConvertAbstractMethodHeader(ref line, lines, lineIndex);
                                }
                                else
                                {
                                    ConvertMethodHeader(ref line, lines, lineIndex, output);
                                }
                                break;

                            case _g752.ConstructorMethodHeader:
                                ConvertConstructorHeader(ref line, lines, lineIndex);
                                break;

                            case _g752.ClassHeader:
                                ConvertClassHeader(ref line, lines, lineIndex, ref allocatedFieldInitialization);
                                break;

                            case _g752.InterfaceHeader:
                                ConvertInterfaceHeader(ref line, lines, lineIndex, ref allocatedFieldInitialization);
                                lineFinished = true;
                                break;

                            case _g752.RecordHeader:
                                // Records are not converted. The whole record is commented out
                                // with a note.
                                Copyright_LorriVik_g966._g988(_g397.RecordsNotConverted);
                                _g443.Copyright_LorriVik_g446(ref line, lines, lineIndex);
                                lineFinished = true;
                                break;

                            case _g752.EnumHeader:
                                // The enum converter may finish the header itself, as for a
                                // one-line enum. Otherwise the following lines are enum members
                                // until the closing brace.
                                _enumConverter._g1898(ref line, this, ref declarationType, lines, lineIndex, out bool enumHeaderFinished);
                                if (enumHeaderFinished)
                                {
                                    lineFinished = true;
                                    break;
                                }

                                _isInEnum = true;
                                Copyright_LorriVik_g1971._g629();
                                break;

                            case _g752.FieldDeclaration:
                                // A field declaration may take up several lines. When the helper
                                // consumes them, nothing else is written here.
                                _g2142._g2145(ref line, _g2060.Copyright_LorriVik_g2061._g1170(), _g0.None, false, lines, ref startIndex, this, out _, out bool fieldLineConsumed, out typeHintWording);
                                if (fieldLineConsumed)
                                    return;

                                if (Options._g655._g664)
                                    Copyright_LorriVik_g1971._g625();

                                isFieldDeclaration = true;
                                _g573._g579(lines, ref startIndex);

                                break;

                            case _g752.ImportStatement:
                                // Skipped imports produce no output. If the import sat between two
                                // blank lines, the following blank line is marked "ignore", so two
                                // blank lines do not collapse into a double gap.
                                ConvertImport(ref line, out bool shouldIgnoreImport);
                                if (shouldIgnoreImport)
                                {
                                    if (lineIndex > 0 && string.IsNullOrWhiteSpace(lines[lineIndex - 1])
                                        && lineIndex + 1 < lines.Count && string.IsNullOrWhiteSpace(lines[lineIndex + 1]))
                                    {
                                        lines[lineIndex + 1] = "ignore";
                                    }
                                    return;
                                }
                                break;

                            case _g752.PackageStatement:
                                if (_g5._g14)
                                    Copyright_LorriVik_g586._g134();

                                // The package name only sets the namespace context. Nothing is
                                // written for it.
                                string packageName = _g755.Copyright_LorriVik_g791(line);
                                _g2060.Copyright_LorriVik_g2061._g1167(packageName);
                                return;
                        }

                        if (lineFinished)
                            break;
                    }

                    // Reaching method logic marks the converter as inside a method body. This
                    // changes how all later lines are classified.
                    if (declarationType == _g752.MethodLogic)
                    {
                        _g1968 = true;

                        // Local classes declared inside a method body cannot be converted. The
                        // whole class is commented out.
                        if (_g1270.Copyright_LorriVik_g1286(line, 0, _g459.Copyright_LorriVik_g466, true, true))
                        {
                            Copyright_LorriVik_g966._g988(_g397.LocalClass);
                            _g443.Copyright_LorriVik_g446(ref line, lines, lineIndex);
                            break;
                        }

                        // A Java assert with a message ("assert cond : msg") becomes Python
                        // "assert cond, msg".
                        if (_g1270.Copyright_LorriVik_g1286(line, 0, "assert", true, true))
                        {
                            ConvertAssert(ref line);
                        }
                        else if (_g405._g420(line))
                        {
                            // The loop and if handlers call _g443._g458 before the header is
                            // rewritten, while the original brace layout can still be inspected.
                            _g443._g458(lines, lineIndex);

                            _g833.Copyright_LorriVik_g861(ref line);
                            line += ":";
                            _g833._g863(lines, lineIndex);
                            _g1969.Push(new _g1885(_g1884.IfBlock));
                        }
                        else if (_g405.Copyright_LorriVik_g421(line))
                        {
                            // "else if" becomes "elif". The stack keeps ElseIfBlock so its closing
                            // brace is matched.
                            line = _g1270._g1303(line, "else if", "elif", false, true);
                            _g833.Copyright_LorriVik_g861(ref line);
                            line += ":";
                            _g833._g863(lines, lineIndex);
                            _g1969.Push(new _g1885(_g1884.ElseIfBlock));
                        }
                        else if (_g405._g422(line))
                        {
                            _g443._g458(lines, lineIndex);

                            // A C-style for loop becomes range() or enumerate() when possible.
                            // Otherwise it becomes a while loop, and its step expression is stored
                            // on the block.
                            ConvertForLoop(ref line, lines, lineIndex, out bool isWhileConversion);
                            if (isWhileConversion)
                            {
                                _g1885 forBlock = new _g1885(_g1884.WhileBlock);

                                // For a while conversion the step expression is held by the block,
                                // so a later continue can emit it before jumping, as the Continue
                                // branch of ConvertBlockLine does.
                                _g833._g869(ref line, output, _g1969.Count, out string forLoopStepExpression);

                                forBlock._g1889(forLoopStepExpression);

                                // _g863 is only called here when the for loop has no step
                                // expression.
                                if (forLoopStepExpression.Length == 0)
                                    _g833._g863(lines, lineIndex);

                                _g1969.Push(forBlock);
                            }
                            else
                            {
                                _g833._g863(lines, lineIndex);
                                _g1969.Push(new _g1885(_g1884.ForBlock));
                            }
                        }
                        else if (_g405._g423(line, out bool isWhileStart, out isDoWhileConditional))
                        {
                            if (isWhileStart)
                            {
                                // "while (cond);" has an empty body. A body line built from
                                // _g1808._g1823 and ";" is inserted after it, so the loop still
                                // gets a Python body.
                                if (line.EndsWith(';'))
                                {
                                    lines.Insert(lineIndex + 1, _g1270.Copyright_LorriVik_g1281(line) + _g1808._g1823 + ";");
                                    line = line.TrimEnd(';');
                                }

                                _g443._g458(lines, lineIndex);
                                _g1969.Push(new _g1885(_g1884.WhileBlock));

                                _g833.Copyright_LorriVik_g861(ref line);
                                line += ":";
                                _g833._g863(lines, lineIndex);
                            }
                            else if (isDoWhileConditional && _g1969.Count > 0 && _g1969.Peek().Copyright_LorriVik_g1886 == _g1884.DoWhileBlock)
                            {
                                convertedDoWhile = true;

                                int conditionStart = line.IndexOf('(');
                                if (conditionStart > -1)
                                {
                                    string condition = _g107._g109(line, conditionStart);

                                    if (condition.Length > 0)
                                    {
                                        // "do { } while (true)" is already an endless loop, since
                                        // its flag was set to True, so the closing condition line
                                        // is dropped.
                                        if (condition == "true")
                                        {
                                            _doWhileDepth--;
                                            line = "ignore";
                                            break;
                                        }
                                        else if (_doWhileDepth > 1)
                                            line = _g1270.Copyright_LorriVik_g1281(line) + "loop_condition" + _doWhileDepth + " = " + condition;
                                        else
                                            line = _g1270.Copyright_LorriVik_g1281(line) + "loop_condition = " + condition;
                                    }
                                }

                                // Depth is lowered once the condition is handled. The early-break
                                // path above lowers it itself.
                                _doWhileDepth--;
                            }
                        }
                        else if (_g1270.Copyright_LorriVik_g1286(line, 0, _g459._g500, true, true))
                        {
                            if (_currentMethod is not null)
                            {
                                int continueIndex = _g1237._g1248(line, _g459._g500);
                                if (continueIndex > -1)
                                {
                                    // Takes the text after the keyword, without spaces or the
                                    // semicolon, as the label. Example: "continue outer;" gives
                                    // "outer".
                                    string label = line[(continueIndex + _g459._g500.Length)..].TrimStart().TrimEnd([';', ' ']);

                                    // The line is only rebuilt when the current method reports
                                    // that the label was handled.
                                    if (_currentMethod._g2048(ref label, false))
                                        line = _g1270.Copyright_LorriVik_g1281(line) + _g459._g500 + " " + label + ";";
                                }
                            }
                        }
                        else if (_g1270.Copyright_LorriVik_g1286(line, 0, _g459._g465, true, true))
                        {
                            ConvertCatch(ref line, lines, lineIndex);
                        }
                        else if (!_g1270.Copyright_LorriVik_g1286(line, 0, _g459._g507, true, true))
                        {
                            // A switch header only starts a switch block when its body brace
                            // follows. When _g1968 is not set, nothing is written for the header.
                            // _g1968 here is the same flag that marks being inside a method body.
                            if (nextLineBeginsBlock && _g1270.Copyright_LorriVik_g1286(line, 0, _g459._g505, true, true))
                            {
                                _g1885 switchBlock = new _g1885(_g1884.SwitchBlock);
                                _g1969.Push(switchBlock);

                                _g638 switchStatement = new _g638(line, lines, lineIndex);
                                _g1970.Push(switchStatement);

                                if (Options._g655._g662 && switchStatement.Copyright_LorriVik_g646)
                                    _g833.Copyright_LorriVik_g841(ref line);
                                else
                                    return;
                            }
                            else if (_g1270.Copyright_LorriVik_g1286(line, 0, _g459._g464, true, true))
                            {
                                CheckCasePattern(ref line);

                                // Only "case ...:" lines are handed to the open switch statement.
                                // "case ... ->" forms are left to the other rewrites.
                                if (line.EndsWith(':') && _g1970.Count > 0)
                                {
                                    _g1970.Peek()._g649(ref line, lines, lineIndex, out bool caseHandled);
                                    if (caseHandled)
                                        return;
                                }
                            }
                            else
                            {
                                // "default:" outside any switch is left as it is.
                                if (_g1237.Copyright_LorriVik_g1241(line) == _g459._g469 + ":")
                                {
                                    if (_g1970.Count <= 0)
                                        break;

                                    _g1970.Peek()._g650(ref line, lines, ref lineIndex, output, out bool defaultHandled);
                                    if (!defaultHandled)
                                        break;

                                    return;
                                }

                                // A bare identifier followed by ":" is a label. Labels and the two
                                // keywords checked below cannot be expressed in Python, so they
                                // are commented out.
                                if (line.EndsWith(':') && _g687._g692(line.TrimEnd(':').Trim()))
                                {
                                    Copyright_LorriVik_g966._g988(_g397.LabelsOrGotos);
                                    line = _g140.Copyright_LorriVik_g151(line);
                                    break;
                                }

                                if (_g1270.Copyright_LorriVik_g1286(line, 0, _g459._g463, true, true))
                                {
                                    Copyright_LorriVik_g966._g988(_g397.LabelsOrGotos);
                                    line = _g140.Copyright_LorriVik_g151(line);
                                    break;
                                }

                                if (_g1270.Copyright_LorriVik_g1286(line, 0, _g459._g468, true, true))
                                {
                                    Copyright_LorriVik_g966._g988(_g397.LabelsOrGotos);
                                    line = _g140.Copyright_LorriVik_g151(line);
                                    break;
                                }

                                // synchronized has no Python equivalent. The block is kept as a
                                // plain block with a note.
                                if (_g1270.Copyright_LorriVik_g1286(line, 0, "synchronized", true, true))
                                {
                                    Copyright_LorriVik_g966._g988(_g397.SynchronizedBlock);
                                    _g833._g863(lines, lineIndex);
                                    _g1969.Push(new _g1885(_g1884.SynchronizedBlock));
                                }
                                else
                                {
                                    // try-with-resources becomes a "with" statement. When it has
                                    // to be restructured, the new lines are read again from an
                                    // earlier index, so nothing is written now.
                                    if (nextLineBeginsBlock && _g1270.Copyright_LorriVik_g1286(line, 0, _g459._g510, true, true))
                                    {
                                        ConvertTryWithResources(ref line, lines, ref lineIndex, out bool tryRestructured);

                                        if (!tryRestructured)
                                            break;

                                        return;
                                    }

                                    // Any other line that looks like a variable declaration is
                                    // converted as one. The flag changes how later rewrites treat
                                    // its initializer.
                                    if (_g1435._g1507(line))
                                    {
                                        _g2142._g2144(ref line, lines, ref startIndex, this, out typeHintWording);
                                        isVariableDeclaration = true;
                                    }
                                }
                            }
                        }

                        _g833._g848(ref line);

                        _g833.Copyright_LorriVik_g866(ref line, lines, lineIndex, output, isDoWhileConditional, out convertedDoWhileConditional, this, "");

                        // When the context has a condition variable name, it is substituted into
                        // the line.
                        string conditionVariable = _g2060.Copyright_LorriVik_g2061._g1195;

                        if (conditionVariable.Length > 0)
                            Copyright_LorriVik_g556._g557(ref line, conditionVariable);

                        ConvertStaticAccessThroughInstance(ref line);
                        ConvertCastArguments(ref line);
                    }

                    // Type and member name rewrites apply only to code, fields and method or
                    // constructor headers. Class and interface headers are handled by their own
                    // converters.
                    if (declarationType is _g752.MethodLogic or _g752.FieldDeclaration
                        or _g752.StandardMethodHeader or _g752.ConstructorMethodHeader)
                    {
                        Copyright_LorriVik_g586._g554(ref line, isVariableDeclaration || isFieldDeclaration);
                    }

                    if (declarationType == _g752.MethodLogic || declarationType == _g752.FieldDeclaration)
                    {
                        CheckUnsignedRightShift(ref line);

                        ConvertInstanceOf(ref line, output, lines, lineIndex);

                        // The Java ".class.getName()" becomes ".__name__".
                        line = _g1270._g1303(line, ".class.getName()", ".__name__", true, true);
                        _g833._g845(ref line, isFieldDeclaration || isVariableDeclaration);

                        _g2084.Copyright_LorriVik_g2061.Copyright_LorriVik_g881(ref line, false);
                        _g2084.Copyright_LorriVik_g2061._g880(ref line, false);
                        _g738._g749(ref line);

                        string localMethodName = _g2060.Copyright_LorriVik_g2061._g1170();

                        _g2084.Copyright_LorriVik_g2061._g2092(ref line, localMethodName, isVariableDeclaration || isFieldDeclaration, this);
                        _g2084.Copyright_LorriVik_g2061._g2094(ref line, localMethodName, isVariableDeclaration || isFieldDeclaration, this);
                        _g2084.Copyright_LorriVik_g2061.Copyright_LorriVik_g2096(ref line, localMethodName, isVariableDeclaration || isFieldDeclaration, this);

                        // _g2095 only runs for method logic, never for field initializers.
                        if (declarationType == _g752.MethodLogic)
                            _g2084.Copyright_LorriVik_g2061._g2095(ref line, localMethodName, isVariableDeclaration, this);

                        _g2084.Copyright_LorriVik_g2061._g2097(ref line, localMethodName, isVariableDeclaration || isFieldDeclaration, this);
                        _g2084.Copyright_LorriVik_g2061._g2098(ref line, localMethodName, isVariableDeclaration || isFieldDeclaration, this);
                        _g2084.Copyright_LorriVik_g2061._g2099(ref line, isVariableDeclaration || isFieldDeclaration, this);
                        _g2084.Copyright_LorriVik_g2061._g2100(ref line, localMethodName, isVariableDeclaration || isFieldDeclaration, this);

                        Copyright_LorriVik_g1921._g1925(ref line);

                        _g833._g862(ref line);
                    }
                }

                if (declarationType == _g752.MethodLogic)
                {
                    if (!isNestedConversion)
                        _g2084.Copyright_LorriVik_g2061.Copyright_LorriVik_g2091();

                    _g833._g852(ref line);
                    _g833._g854(ref line);
                    _g720._g729(ref line, isVariableDeclaration);
                    Copyright_LorriVik_g1921._g1949(ref line);
                    Copyright_LorriVik_g1921.Copyright_LorriVik_g1931(ref line);

                    Copyright_LorriVik_g1921._g1924(ref line);
                    Copyright_LorriVik_g1921._g1933(ref line, Copyright_LorriVik_g1971);
                    ConvertEnumValueCalls(ref line);
                    Copyright_LorriVik_g1921._g1928(ref line, _staticImports, Copyright_LorriVik_g1971);

                    // Any "math." use other than math.pow is recorded once in _g1971 by _g632.
                    // math.pow alone does not trigger it.
                    int mathIndex = -1;
                    while ((mathIndex = _g1270._g1312(line, "math.", mathIndex + 1, true)) > -1)
                    {
                        if (!_g1270.Copyright_LorriVik_g1286(line, mathIndex, "math.pow(", false, true))
                        {
                            Copyright_LorriVik_g1971._g632();
                            break;
                        }
                    }

                    RemoveUnboxingCalls(ref line);
                    Copyright_LorriVik_g1921._g1929(ref line, _staticImports);
                    Copyright_LorriVik_g1921.Copyright_LorriVik_g1926(ref line, _staticImports);
                    Copyright_LorriVik_g1921._g1953(ref line);
                    Copyright_LorriVik_g1921._g1930(ref line);
                    Copyright_LorriVik_g1921._g1934(ref line, Copyright_LorriVik_g1971);
                }

                _g207._g264(ref line);

                if (declarationType is _g752.MethodLogic or _g752.FieldDeclaration)
                {
                    _g833._g847(ref line);

                    ConvertNewExpressions(ref line);

                    _g833._g843(ref line);
                }
            }
            while (false);

            // The type hint goes straight after the declared name, before the "=". Example: "x =
            // 5" with hint ": int" gives "x: int = 5". With no "=", the hint is added at the end.
            if (typeHintWording?.Length > 0)
            {
                int equalsIndex = line.IndexOf('=');
                if (equalsIndex > -1)
                    line = line[..equalsIndex].TrimEnd() + typeHintWording + " = " + line[(equalsIndex + 1)..].TrimStart();
                else
                    line = line + typeHintWording;
            }

            if (!isNestedConversion)
                Copyright_LorriVik_g966.Copyright_LorriVik_g981(output);

            // Field initializers gathered from a class header are joined to the header before its
            // trailing ":", and the ":" is put back afterwards.
            if (allocatedFieldInitialization?.Length > 0)
            {
                _g207._g264(ref allocatedFieldInitialization);
                line = line.TrimEnd(':') + allocatedFieldInitialization + ":";

                allocatedFieldInitialization = "";
            }

            // Output lines are separated with CRLF. The first line gets no separator. Trailing
            // semicolons are always removed.
            if (output.Length == 0)
                _ = output.Append(line.TrimEnd(';'));
            else
                _ = output.Append("\r\n" + line.TrimEnd(';'));

            if (singleLineComment?.Length > 0)
                _ = output.Append(" " + _g140._g142 + singleLineComment);

            // The converted do-while condition is written as an extra line at the same
            // indentation, after the converted line.
            if (isDoWhileConditional && convertedDoWhileConditional?.Length > 0)
            {
                string nextLine = _g1270.Copyright_LorriVik_g1281(line) + _g1954.Copyright_LorriVik_g1956(convertedDoWhileConditional, true, null, false).TrimStart();
                _ = output.Append("\r\n" + nextLine);
            }

            // The do-while block is popped after its condition line has been written.
            if (convertedDoWhile && _g1969.Count > 0)
            {
                PopBlock(false, out _, out _, out _, out _);

                _g2084.Copyright_LorriVik_g2061._g444(_g1969.Count + 1);
            }

            // A method ends here, without a closing brace, when no non-empty line follows it in
            // the file.
            if (_g1968 && !isNestedConversion && _g5._g14 && _g1435._g1490(lines, lineIndex + 1) == -1)
                FinishMethod(line, lines, ref startIndex, output);
        }
        catch (Exception ex)
        {
            Copyright_LorriVik_g966._g997(output, isNestedConversion, ex);
        }
    }

    /// <summary>
    /// Clears the per-method state. If the method just finished was "_static_initializer", a call
    /// to it is written at one indentation level less.
    /// </summary>
    private void FinishMethod(string line, List<string> lines, ref int lineIndex, StringBuilder output)
    {
        _g2060.Copyright_LorriVik_g2061._g1147();
        _g1968 = false;
        _isInConstructor = false;
        _isStaticMethod = false;
        _currentMethod = null;

        if (_hasStaticInitializer)
        {
            // The call is written at class level. Its indentation is the method's indentation with
            // the length of _g1808._g1823 removed.
            _ = output.Append("\r\n\r\n" + _g1270._g1337(_g1270.Copyright_LorriVik_g1281(line), _g1808._g1823.Length) + "_static_initializer()");
            _hasStaticInitializer = false;
        }

        _g133._g137();
        _g573._g579(lines, ref lineIndex);
    }

    private void ConvertMethodHeader(ref string line, List<string> lines, int lineIndex, StringBuilder output)
    {
        _g1968 = true;
        // A method is static when its header contains the static keyword from _g459._g379.
        _isStaticMethod = _g1270._g1312(line, _g459._g379, 0, true) > -1;

        _isInConstructor = false;
        _g2060.Copyright_LorriVik_g2061._g1183(_g1270._g1297(lines, lineIndex));
        _g833._g838(_g1972);

        Copyright_LorriVik_g2001._g2002(ref line, _g2060.Copyright_LorriVik_g2061._g1170(), false, out _, out string methodName, out _g388 methodInfo, true, this, out int namedArguments, false);

        // Overloads are flagged, because Python keeps only the last definition with a given name.
        if (methodName.Length > 0 && _g2084.Copyright_LorriVik_g2061._g1397(methodName) > 1)
            Copyright_LorriVik_g966._g988(_g397.MethodOverloads);

        if (methodName == "_static_initializer")
            _hasStaticInitializer = true;

        if (methodInfo is not null)
            _currentMethod = new Copyright_LorriVik_g2041(methodInfo._g367, methodInfo._g368, methodInfo._g389);
        else
            _currentMethod = null;

        line = _g1270._g1305(line, _g459._g477 + " ", "", false, true);

        bool mainMethodDetected = false;
        // "static main" with a single parameter is treated as the program entry point. Such a
        // method is never renamed.
        if (_isStaticMethod && methodName == "main" && _g1270.Copyright_LorriVik_g1286(line, 0, "static main(", true, true))
        {
            int index = line.IndexOf('(');
            if (_g107._g112(line, index) > -1)
            {
                string arg = _g107._g109(line, index);
                if (arg.Length > 0 && _g1270.Copyright_LorriVik_g1306(arg, ',', false).Count == 1)
                {
                    mainMethodDetected = true;
                    if (Options._g2052._g2054)
                        _g1902._g1920();
                }
            }
        }

        if (!mainMethodDetected && _g2084.Copyright_LorriVik_g2061._g1394(out string converted, out _g2083 adjustNamedArgsType))
        {
            if (adjustNamedArgsType != _g2083.None)
                _g2084.Copyright_LorriVik_g2061.Copyright_LorriVik_g2101(methodName, adjustNamedArgsType);

            line = _g1270._g1305(line, methodName, converted, false, true);
            methodName = converted;
        }

        // Static methods get an "@staticmethod" line written ahead of them. Instance methods get
        // "self" added as the first parameter.
        if (_isStaticMethod)
        {
            output.Append("\r\n" + _g1270.Copyright_LorriVik_g1281(line) + "@staticmethod");
            line = _g1270._g1305(line, "static ", "", false, true);
        }
        else
        {
            _g1787._g1802(ref line, ref methodName, namedArguments, !_isStaticMethod);

            int startingParenthesisIndex = line.IndexOf('(');
            // "self" is added on its own when the parameter list is empty. Otherwise it is added
            // as "self, ".
            if (startingParenthesisIndex > -1)
                line = line.Insert(startingParenthesisIndex + 1, _g1270._g1325(line, startingParenthesisIndex + 1) == ')' ? "self" : "self, ");
        }

        line = _g1270.Copyright_LorriVik_g1281(line) + "def " + line.TrimStart() + ":";

        _g833._g863(lines, lineIndex);
        _g1969.Push(new _g1885(_g1884.MethodBlock));
    }

    /// <summary>
    /// Converts a constructor header to "def __init__". It may insert lines after the opening
    /// brace: an outer instance parameter and field, a base constructor call, and calls that set up
    /// fields.
    /// </summary>
    private void ConvertConstructorHeader(ref string line, List<string> lines, int lineIndex)
    {
        _g1968 = true;
        _isStaticMethod = _g1270._g1312(line, _g459._g379, 0, true) > -1;

        _isInConstructor = true;
        _currentMethod = null;
        _g2060.Copyright_LorriVik_g2061._g1183(_g1270._g1297(lines, lineIndex));
        _g833._g838(_g1972);

        Copyright_LorriVik_g2001._g2002(ref line, _g2060.Copyright_LorriVik_g2061._g1170(), false, out _, out string methodName, out _g388 _, true, this, out _, true);

        // The following constructor lines are only rewritten when the next non-empty line is the
        // opening brace.
        int openBraceLine = _g1435._g1490(lines, lineIndex + 1);

        if (openBraceLine > -1 && _g1270.Copyright_LorriVik_g1286(lines[openBraceLine], 0, '{', true))
        {
            // Non-static constructors, outside an enum, get an outer instance parameter when the
            // context's _g2073 flag is set.
            bool innerClassScope = !_isStaticMethod && !_isInEnum && _g2060.Copyright_LorriVik_g2061._g2073;

            int firstBodyLine = _g1435._g1490(lines, openBraceLine + 1);

            int endBraceIndex = _g443._g449(lines, openBraceLine);
            if (endBraceIndex > -1)
            {
                // A this( or super( call after the first body line is flagged, because it cannot
                // be converted as written.
                for (int i = firstBodyLine + 1; i < endBraceIndex; i++)
                {
                    if (_g1270.Copyright_LorriVik_g1286(lines[i], 0, "this(", true, true)
                        || _g1270.Copyright_LorriVik_g1286(lines[i], 0, "super(", true, true))
                    {
                        Copyright_LorriVik_g966._g990(lines, i, _g397.FlexibleConstructorBody);
                        break;
                    }
                }
            }

            string bodyFirstLine = lines[firstBodyLine];

            string startOfLine = _g1270.Copyright_LorriVik_g1281(line);
            // When _g1166 is above zero, inserted lines are indented one level less.
            if (_g2060.Copyright_LorriVik_g2061.Copyright_LorriVik_g1166 > 0 && startOfLine.Length > _g1808._g1823.Length)
                startOfLine = startOfLine[_g1808._g1823.Length..];

            bool chainedThisCall = _g1270.Copyright_LorriVik_g1286(bodyFirstLine, 0, "this(", true, true);
            bool chainedSuperCall = !chainedThisCall && _g1270.Copyright_LorriVik_g1286(bodyFirstLine, 0, "super(", true, true);

            int insertIndex = openBraceLine;

            if (chainedThisCall || chainedSuperCall)
            {
                insertIndex = firstBodyLine;

                if (innerClassScope)
                {
                    if (chainedThisCall)
                    {
                        int paramListStart = bodyFirstLine.IndexOf('(');
                        string args = _g107._g108(bodyFirstLine, paramListStart);
                        // Chained this(...) calls pass the outer instance on as the first
                        // argument.
                        bodyFirstLine = bodyFirstLine.Insert(paramListStart + 1, args.Length == 0 ? "outerInstance" : "outerInstance, ");
                        lines[firstBodyLine] = bodyFirstLine;
                    }
                    else if (chainedSuperCall)
                    {
                        _g390 outerType = _g2084.Copyright_LorriVik_g2061._g1373(_g2060.Copyright_LorriVik_g2061._g1179, _g2060.Copyright_LorriVik_g2061.Copyright_LorriVik_g1161);
                        if (outerType is not null)
                        {
                            int paramListStart = bodyFirstLine.IndexOf('(');
                            string args = bodyFirstLine[paramListStart..];
                            if (!_g1270.Copyright_LorriVik_g1286(args, 1, "outerInstance", true, true))
                            {
                                // A dummy "new" expression is built so the reference rewriter can
                                // infer the outer type's constructor arguments. Only the text from
                                // its "(" on is kept.
                                string forInference = "x = new " + outerType._g393 + outerType._g394 + args;
                                _g2084.Copyright_LorriVik_g2061.Copyright_LorriVik_g881(ref forInference, false);
                                int index = forInference.IndexOf('(');
                                if (index > -1)
                                {
                                    bodyFirstLine = _g1270.Copyright_LorriVik_g1281(bodyFirstLine) + _g459._g504 + forInference[index..];
                                    lines[firstBodyLine] = bodyFirstLine;
                                }
                            }
                        }
                    }
                }
            }
            else if (innerClassScope)
            {
                _g390 outerType = _g2084.Copyright_LorriVik_g2061._g1373(_g2060.Copyright_LorriVik_g2061._g1179, _g2060.Copyright_LorriVik_g2061.Copyright_LorriVik_g1161);
                if (outerType is not null)
                {
                    _g2118 outerTypeState = _g2084.Copyright_LorriVik_g2061.Copyright_LorriVik_g1361(outerType._g393);
                    if (outerTypeState is not null && outerTypeState._g1215)
                    {
                        string typeArgs = _g738._g743(outerType.Copyright_LorriVik_g391, _g2060.Copyright_LorriVik_g2061._g1173);
                        insertIndex = firstBodyLine;
                        // A constructor with no explicit chain still calls the outer type's base
                        // constructor, when that state's _g1215 flag is set.
                        lines.Insert(insertIndex, _g459._g504 + "(" + typeArgs + ");");
                    }
                }
            }

            _g2118 methodState = _g2084.Copyright_LorriVik_g2061._g1358;

            if (innerClassScope)
            {
                int parenthesisLocation = line.IndexOf('(');
                string parameters = _g107._g109(line, parenthesisLocation);
                if (_g1237._g1248(parameters, "outerInstance") == -1)
                {
                    string owningClass = _g2060.Copyright_LorriVik_g2061._g1199;
                    if (parameters.Length == 0)
                        line = line.Insert(parenthesisLocation + 1, "outerInstance");
                    else
                        line = line.Insert(parenthesisLocation + 1, "outerInstance, ");

                    // The outer instance assignment goes after any chained call, so it runs once
                    // the base part has been built.
                    insertIndex++;
                    lines.Insert(insertIndex, startOfLine + _g1808._g1823 + "this.outerInstance = outerInstance;");
                    _g2084.Copyright_LorriVik_g2061.Copyright_LorriVik_g2086("outerInstance", 0, false, owningClass, "", _g2060.Copyright_LorriVik_g2061._g1173);

                    if (methodState is not null && methodState._g2130)
                    {
                        insertIndex++;
                        lines.Insert(insertIndex, "");
                    }
                }
            }

            if (!_isStaticMethod && methodState is not null && methodState._g2130)
            {
                // With one field setup from _g2130, the setup is written inline. With several, a
                // call to the shared setup method is inserted, unless the body starts with this(,
                // whose target already runs the setup.
                if (methodState._g2122 == 1)
                {
                    methodState.Copyright_LorriVik_g2126(lines, ref openBraceLine, startOfLine);
                }
                else if (methodState._g2122 > 1)
                {
                    int nextNonEmptyLine = _g1435._g1490(lines, openBraceLine + 1);
                    if (nextNonEmptyLine > -1 && !_g1237._g1244(lines[nextNonEmptyLine].TrimStart(), "this("))
                    {
                        openBraceLine++;
                        lines.Insert(openBraceLine, startOfLine + "this." + _g1808._g1828 + "();");
                        openBraceLine++;
                        lines.Insert(openBraceLine, "");
                    }
                }
            }
        }

        if (_isStaticMethod)
        {
            line = _g1270._g1305(line, "static ", "", false, true);
        }
        else
        {
            string localClassName = _g2060.Copyright_LorriVik_g2061._g1170();

            if (localClassName.Length > 0)
            {
                _g2118 constructorState = _g2084.Copyright_LorriVik_g2061._g1358;
                // Several constructors for one class are flagged, because Python allows only one
                // __init__.
                if (constructorState is not null && constructorState._g2122 > 1)
                    Copyright_LorriVik_g966._g988(_g397.MultipleConstructors);

                line = _g1270._g1305(line, localClassName, "__init__", false, true);
            }
            else
            {
                line = _g1270._g1305(line, methodName, "__init__", false, true);
            }

            int selfInsertLocation = line.IndexOf('(');
            if (selfInsertLocation > -1)
            {
                line = line.Insert(selfInsertLocation + 1, _g1270._g1325(line, selfInsertLocation + 1) == ')' ? "self" : "self, ");
            }
        }

        line = _g1270.Copyright_LorriVik_g1281(line) + "def " + line.TrimStart() + ":";

        _g833._g863(lines, lineIndex);
        _g1969.Push(new _g1885(_g1884.ConstructorBlock));
    }

    /// <summary>
    /// Converts a for header. Counted loops become "for v in range(from, to[, step])". Loops from 0
    /// to a collection's size() with step +1 become enumerate(). Loops that cannot be counted are
    /// reported through isWhileConversion.
    /// </summary>
    private void ConvertForLoop(ref string line, List<string> lines, int lineIndex, out bool isWhileConversion)
    {
        isWhileConversion = false;
        int index = line.IndexOf('(');

        // A ";" inside the parentheses means a classic three-part for. Otherwise the header is an
        // enhanced for.
        if (_g1270._g1309(_g107._g108(line, index), ';', 0) > -1)
        {
            _g405._g415(line, out string prefix, out string middle, out string suffix);

            _g833._g855(prefix, middle, suffix, lines, lineIndex, out isWhileConversion, out string rangeTo, out string step, out string loopVariable, out string rangeFrom, out string declaration, out string collection);

            if (isWhileConversion)
                return;

            if (declaration.Length > 0)
            {
                _g1435._g1479(declaration, out string typeName, out string firstVar, out string secondVar);
                _g2084.Copyright_LorriVik_g2061.Copyright_LorriVik_g2086(loopVariable, _g1969.Count + 1, false, firstVar, secondVar, typeName);
            }

            // Example: "for (int i = 0; i < list.size(); i++)" gives "for i, _ in
            // enumerate(list):".
            if (collection.Length > 0 && step == "+1" && rangeFrom == "0" && _g1237.Copyright_LorriVik_g1246(rangeTo, ".size()"))
            {
                line = _g1270.Copyright_LorriVik_g1281(line) + "for " + loopVariable + ", _ in enumerate(" + collection + "):";
                return;
            }

            line = _g1270.Copyright_LorriVik_g1281(line) + "for " + loopVariable + " in range(" + rangeFrom + ", " + rangeTo;

            // A step of +1 is left out, since it is range's default. Example: step "+2" gives
            // "range(0, n, 2)".
            if (step != "+1")
                line = line + ", " + step;

            line = line + "):";

            return;
        }

        // enhanced for statement
        int indexOfFirstColon = _g1270._g1312(line, ":", 0, true);
        int declarationStart = index + 1;
        string which = line.Substring(declarationStart, indexOfFirstColon - declarationStart).Trim();
        string iterated = line[(indexOfFirstColon + 1)..].TrimStart();
        // Removes the header's final character, which is expected to be the closing parenthesis.
        iterated = iterated.Remove(iterated.Length - 1, 1).TrimEnd();

        // A record pattern in an enhanced for, which ends in ")", cannot be converted. It is
        // written as it is, with a note.
        if (which.EndsWith(')'))
        {
            Copyright_LorriVik_g966._g988(_g397.ForLoopPatternVariable);
            line = _g1270.Copyright_LorriVik_g1281(line) + "for " + which + " in " + iterated + ":";
            return;
        }

        if (!_g2142._g2143(which, false, out _, out string secondTypeArg, out List<string> variableNames, out _, out _, out string firstTypeArg, out _, out _, out _, out string? elementTypeName, out bool inferFromCollection))
            return;

        string variableName = variableNames[0];

        // For "var" loops the element type is worked out from the collection. keySet gives type
        // argument 0 and values() gives argument 1. entrySet gives Map.Entry with the map's
        // arguments. Otherwise Iterable's argument is used, or else the type of element [0].
        if (inferFromCollection)
        {
            string collectionExpression = line[(indexOfFirstColon + 1)..].Trim();
            // The last character of the collection expression, expected to be the closing
            // parenthesis, is removed.
            string collectionSource = collectionExpression[..^1];

            if (_g1237.Copyright_LorriVik_g1246(collectionSource, ".keySet()"))
            {
                if (_g1669._g1377(collectionSource[..^".keySet()".Length], out _, out string keyMapTypeArgs, out _, false, false))
                    elementTypeName = _g669._g675(keyMapTypeArgs, 0);
            }
            else if (_g1237.Copyright_LorriVik_g1246(collectionSource, ".values()"))
            {
                if (_g1669._g1377(collectionSource[..^".values()".Length], out _, out string valueMapTypeArgs, out _, false, false))
                    elementTypeName = _g669._g675(valueMapTypeArgs, 1);
            }
            else if (_g1237.Copyright_LorriVik_g1246(collectionSource, ".entrySet()"))
            {
                if (_g1669._g1377(collectionSource[..^".entrySet()".Length], out _, out string entryMapTypeArgs, out _, false, false))
                {
                    elementTypeName = "java.util.Map.Entry";
                    firstTypeArg = entryMapTypeArgs;
                }
            }
            else if (_g1669._g1377(collectionSource, out string assumedCollectionType, out string explicitTypeArgs, out _, false, false))
            {
                if (explicitTypeArgs.Length > 0 && (assumedCollectionType == "Iterable" || assumedCollectionType == "java.lang.Iterable"))
                {
                    _g1435._g1479(_g669._g684(explicitTypeArgs), out string innerType, out string firstParam, out string secondParam);
                    elementTypeName = innerType;
                    firstTypeArg = firstParam;
                    secondTypeArg = secondParam;
                }
                else if (_g1669._g1377(collectionSource + "[0]", out string innerType2, out string firstParam2, out string secondParam2, false, false))
                {
                    elementTypeName = innerType2;
                    firstTypeArg = firstParam2;
                    secondTypeArg = secondParam2;
                }
            }
        }

        // The loop variable is registered one block deeper than the current depth, because the
        // loop block itself has not been pushed yet.
        _g2084.Copyright_LorriVik_g2061.Copyright_LorriVik_g2086(variableName, _g1969.Count + 1, false, firstTypeArg, secondTypeArg, elementTypeName);

        line = _g1270.Copyright_LorriVik_g1281(line) + "for " + variableName + " in " + iterated + ":";
    }

    /// <summary>
    /// Converts an import to a Python import. shouldIgnore asks the caller to drop the line. Static
    /// imports that cannot be mapped are commented out with a note.
    /// </summary>
    private void ConvertImport(ref string line, out bool shouldIgnore)
    {
        shouldIgnore = false;

        // static imports
        if (_g1270._g1312(line, _g459._g379, 0, true) > -1)
        {
            if (_staticImports.Copyright_LorriVik_g611(line))
            {
                shouldIgnore = true;
                return;
            }

            if (Options._g807._g829(line))
            {
                shouldIgnore = true;
                return;
            }

            if (Copyright_LorriVik_g586._g595(_g687._g694(line.TrimEnd(';', '.', '*'), -1), out string? namespaceInImport) && namespaceInImport.Length > 0
                && !Copyright_LorriVik_g586._g599(namespaceInImport))
            {
                Copyright_LorriVik_g586.Copyright_LorriVik_g596(namespaceInImport);
            }

            Copyright_LorriVik_g966._g988(_g397.JavaImportStaticCouldNotBeConverted);
            line = _g140.Copyright_LorriVik_g151(line);

            return;
        }

        // Wildcard imports become "from pkg import *". Packages for which _g599 returns true are
        // dropped.
        if (line.Contains(".*"))
        {
            line = _g1270._g1303(line, ".*", "", false, true);
            string namespaceOfImport = _g687._g694(line.TrimEnd(';'), -1);

            if (Copyright_LorriVik_g586._g599(namespaceOfImport))
            {
                shouldIgnore = true;
                return;
            }

            Copyright_LorriVik_g586.Copyright_LorriVik_g596(namespaceOfImport, out _);
            line = "from " + namespaceOfImport + " import *";
        }
        else if (line.IndexOf('.') > -1)
        {
            _g755._g798(line, _importedTypeNames, _importedMemberNames, out bool ignoreImport);
            if (ignoreImport)
            {
                shouldIgnore = true;
                return;
            }

            string importTarget = _g687._g694(line.TrimEnd(';', ' '), -1);
            int index2 = importTarget.LastIndexOf('.');

            if (_g2084.Copyright_LorriVik_g2061._g884(importTarget) && index2 > -1)
            {
                string namespaceName = importTarget[..index2];

                line = _g1270.Copyright_LorriVik_g1281(line) + "import " + namespaceName + ";";
            }
            else if (_g1669._g1772(_g687._g693(line.TrimEnd(';', ' '), -1), importTarget))
            {
                shouldIgnore = true;
                return;
            }
            else
            {
                string[] importParts = importTarget.Split('.');
                string newIdentifier = ""; // namespace parts pulled from front
                string classElement = ""; // the part of the import that is not part of a namespace
                // Leading parts that start lowercase are treated as the package, and the rest as
                // the imported element. Example: "java.util.Map.Entry" gives "from java.util
                // import Map.Entry".
                for (int j = 0; j < importParts.Length; j++)
                {
                    string importPart = importParts[j].Trim();

                    if (importPart.Length > 0)
                    {
                        if (j < importParts.Length - 1)
                        {
                            if (char.IsLower(importPart[0]) || (importPart[0] == '@' && importPart.Length > 1 && char.IsLower(importPart[1])))
                            {
                                if (newIdentifier.Length > 0)
                                    newIdentifier += ".";

                                newIdentifier += importPart;
                                continue;
                            }
                        }

                        classElement = importTarget[newIdentifier.Length..].TrimStart('.');

                        break;
                    }
                    else
                    {
                        line = _g140.Copyright_LorriVik_g151(line);
                        return;
                    }
                }

                if (newIdentifier.Length > 0)
                    line = "from " + newIdentifier + " import " + classElement;
            }
        }

        // The final check of _g807._g829 runs on the converted text, so some imports may only be
        // dropped after rewriting.
        if (Options._g807._g829(line))
            shouldIgnore = true;
    }

    /// <summary>
    /// Handles lines that are only structure: braces, else, try, finally, do, break, continue.
    /// isBlockLine stops the main conversion. skipRestOfLine also stops output.
    /// </summary>
    private void ConvertBlockLine(ref string line, out bool isBlockLine, out bool skipRestOfLine, bool isNestedConversion, StringBuilder output, List<string> lines, ref int lineIndex, ref int startIndex, ref string? singleLineComment)
    {
        skipRestOfLine = false;

        _g754 lineContents = _g755.Copyright_LorriVik_g761(line, _isInEnum);

        if (lineContents == _g754.Other)
        {
            isBlockLine = false;
            return;
        }

        isBlockLine = true;

        if (lineContents == _g754.OpeningBrace)
        {
            _g1885? currentBlock;
            if (_g1969.Count > 0)
                currentBlock = _g1969.Peek();
            else
                currentBlock = new _g1885(_g1884.UnknownBlock);

            // A brace that no header is waiting for either gets merged away by _g738, which then
            // rereads the line before it, or opens an unnamed block. Both kinds must be popped by
            // a matching closing brace.
            if (_g1969.Count == 0 || currentBlock._g1887 != _g404.WaitingForOpeningBrace)
            {
                if (_g755._g780(lines, lineIndex, _g1968 || _g2060.Copyright_LorriVik_g2061._g1163 == _g160.InterfaceType || _isInEnum))
                {
                    if (_g2060.Copyright_LorriVik_g2061._g2072)
                        _g738._g748(lines, lineIndex);
                    else
                    {
                        List<string> removedLines = new List<string>();
                        _g738._g747(lines, lineIndex, removedLines);
                    }

                    // The previous line is reread, because lines have been rearranged around this
                    // brace.
                    lineIndex--;
                }
                else
                {
                    _g1969.Push(new _g1885(_g1884.UnknownBlock, _g404.WaitingForClosingBrace));
                }
            }
            else if (currentBlock._g1887 == _g404.WaitingForOpeningBrace)
            {
                currentBlock._g1890();
            }

            skipRestOfLine = true;
            return;
        }

        if (lineContents == _g754.ClosingBrace)
        {
            if (_g1969.Count > 0)
            {
                // The switch stack is popped together with its block, so both stacks stay in step.
                if (_g1969.Peek().Copyright_LorriVik_g1886 == _g1884.SwitchBlock && _g1970.Count > 0)
                    _g1970.Pop();

                _g1885? blockEnded = PopBlock(true, out bool classEnded, out bool methodEnded, out bool interfaceEnded, out bool enumEnded);

                if (methodEnded)
                    FinishMethod(line, lines, ref startIndex, output);

                if (classEnded)
                {
                    _g133._g135();

                    if (_g1237._g1248(_g2060.Copyright_LorriVik_g2061._g1170(), "AnonymousInnerClass") == -1)
                        _g573._g577();
                }

                if (classEnded || interfaceEnded)
                    _g2060.Copyright_LorriVik_g2061._g1165();

                if (!isNestedConversion)
                    Copyright_LorriVik_g966.Copyright_LorriVik_g981(output);

                if (blockEnded is not null)
                    blockEnded._g1892(line, output, ref singleLineComment, _g1968);

                // Variables declared deeper than the remaining block depth go out of scope here.
                _g2084.Copyright_LorriVik_g2061._g444(_g1969.Count + 1);

                if (enumEnded)
                {
                    _isInEnum = false;
                    _enumConverter._g1897();
                }

                skipRestOfLine = true;
                return;
            }
            else
            {
                _g2084.Copyright_LorriVik_g2061._g444(_g1969.Count + 1);
                return;
            }
        }

        if (_g1969.Count > 0)
            _ = _g1969.Peek()._g1887;

        if (lineContents == _g754.Else)
        {
            line += ":";
            _g833._g863(lines, lineIndex);
            _g1969.Push(new _g1885(_g1884.ElseBlock));
            return;
        }

        if (lineContents == _g754.Break)
        {
            _g1885[] blocks = _g1969.ToArray();

            // A break that ends a switch case, or one inside a block nested in a case, is dropped,
            // because Python match cases do not fall through.
            if ((blocks.Length >= 1 && blocks[0].Copyright_LorriVik_g1886 == _g1884.SwitchBlock)
                  || (blocks.Length >= 2 && blocks[1].Copyright_LorriVik_g1886 == _g1884.SwitchBlock && blocks[0].Copyright_LorriVik_g1886 == _g1884.UnknownBlock))
            {
                skipRestOfLine = true;
                return;
            }
        }
        else if (lineContents == _g754.Continue)
        {
            _g1885? loopBlock = FindEnclosingLoop();
            // In a while loop made from a for loop, continue must run the step expression first,
            // or the loop would never advance.
            if (loopBlock is not null && loopBlock._g1888.Length > 0)
            {
                _ = output.Append("\r\n" + _g1270.Copyright_LorriVik_g1281(line) + loopBlock._g1888.TrimStart());
                return;
            }
        }
        else if (lineContents == _g754.Try)
        {
            _g1968 = true;
            line = line + ":";
            _g833._g863(lines, lineIndex);
            _g1969.Push(new _g1885(_g1884.TryBlock));
        }
        else if (lineContents == _g754.Finally)
        {
            line = line + ":";
            _g833._g863(lines, lineIndex);
            _g1969.Push(new _g1885(_g1884.FinallyBlock));
        }
        else if (lineContents == _g754.Do)
        {
            // do { } becomes "loop_condition = True" followed by "while loop_condition:". The
            // closing condition line then updates the flag.
            _g1968 = true;
            _g443._g458(lines, lineIndex);
            _doWhileDepth++;
            string? tabs = _g1270.Copyright_LorriVik_g1281(line);
            if (_doWhileDepth > 1)
            {
                _ = output.Append("\r\n" + tabs + "loop_condition" + _doWhileDepth + " = True");
                line = tabs + "while loop_condition" + _doWhileDepth + ":";
            }
            else
            {
                _ = output.Append("\r\n" + tabs + "loop_condition = True");
                line = tabs + "while loop_condition:";
            }
            _g833._g863(lines, lineIndex, true);
            _g1969.Push(new _g1885(_g1884.DoWhileBlock));
        }
    }

    /// <summary>
    /// Converts typed lambda parameter lists before "-&gt;". Example: "(int a, int b) -&gt; a"
    /// keeps only what the parameter converter returns.
    /// </summary>
    private void ConvertLambdaParameters(ref string line)
    {
        int index = -1;
        // The search starts at index 1, since an arrow at position 0 has nothing before it.
        while ((index = _g1270._g1309(line, "->", index + 1, true)) > 0)
        {
            if (AppCore._g43)
                return;

            if (_g1270._g1327(line, index - 1) == ')')
            {
                int endParenthIndex = line.LastIndexOf(')', index - 1);

                int startParenthIndex = _g107._g113(line, endParenthIndex);
                if (startParenthIndex > -1)
                {
                    string inner = _g107._g109(line, startParenthIndex, endParenthIndex);

                    if (inner.Length > 0 && !_g1237.Copyright_LorriVik_g1246(line, "->"))
                    {
                        string convertedInner = Copyright_LorriVik_g2001._g2003(inner, true, true, -1, this);

                        line = _g1237._g1242(line, startParenthIndex + 1, endParenthIndex - startParenthIndex - 1, convertedInner);
                    }
                }
            }
        }
    }

    private void ConvertCatch(ref string line, List<string> lines, int lineIndex)
    {
        int index = line.IndexOf('(');

        if (index > -1)
        {
            string exception = _g107._g109(line, index);

            // A multi-catch "A | B e" becomes "except (A, B as e):". The variable is attached to
            // the item that named it.
            if (exception.IndexOf('|') > -1)
            {
                List<string> exceptions = _g1270.Copyright_LorriVik_g1306(exception, '|', false);
                line = _g1270.Copyright_LorriVik_g1281(line) + "except (";

                for (int i = 0; i < exceptions.Count; i++)
                {
                    if (i > 0)
                        line = line + ", ";

                    string exceptionName = exceptions[i].Trim();

                    int nameIndex = exceptionName.IndexOf(' ');
                    if (nameIndex == -1)
                    {
                        line = line + exceptionName;
                    }
                    else
                    {
                        string exceptionType = exceptionName[..nameIndex];
                        string exceptionVarName = exceptionName[nameIndex..].Trim();
                        line = line + exceptionType + " as " + exceptionVarName;
                    }
                }

                line = line + "):";
            }
            else
            {
                // A "final" catch parameter has its modifier removed and is flagged.
                if (_g1237._g1244(exception, _g459._g477 + " "))
                {
                    exception = exception[(_g459._g478.Length + 1)..];
                    line = _g1270._g1303(line, "(final ", "(", false, true);
                    Copyright_LorriVik_g966._g988(_g397.FinalCatchParameter);
                }

                if (exception.Contains(' '))
                {
                    string variable = _g687._g693(exception, -1);
                    string exceptionWithType = exception[..exception.LastIndexOf(' ')].TrimEnd();

                    _g1435._g1479(exceptionWithType, out string typeName, out string firstVar, out string secondVar);

                    // The exception variable is only registered when it is used later in the file.
                    if (_g443._g450(lines, variable, lineIndex + 1, false, false, out _))
                        _g2084.Copyright_LorriVik_g2061.Copyright_LorriVik_g2086(variable, _g1969.Count, false, firstVar, secondVar, typeName);

                    line = _g1270.Copyright_LorriVik_g1281(line) + "except " + typeName + " as " + variable + ":";
                }
                else
                {
                    line = _g1270.Copyright_LorriVik_g1281(line) + "except " + exception + ":";
                }
            }
        }
        else
        {
            line = _g1270.Copyright_LorriVik_g1281(line) + "except:";
        }

        _g833._g863(lines, lineIndex);
        _g1969.Push(new _g1885(_g1884.CatchBlock));
    }

    /// <summary>
    /// A method without a body becomes "def name(self, ...):". A brace-wrapped "pass" body is
    /// inserted after it, so the usual block handling closes it.
    /// </summary>
    private void ConvertAbstractMethodHeader(ref string line, List<string> lines, int lineIndex)
    {
        _g2060.Copyright_LorriVik_g2061._g1183(_g1270._g1297(lines, lineIndex));
        _g833._g838(_g1972);

        line = _g1270._g1305(line, "abstract ", "", false, true);
        Copyright_LorriVik_g2001._g2002(ref line, _g2060.Copyright_LorriVik_g2061._g1170(), false, out _, out string newMethodName, out _g388 _, false, this, out _, false);
        line = _g1270._g1305(line, _g459._g477 + " ", "", false, true);

        _g1968 = true;

        line = _g1270.Copyright_LorriVik_g1281(line) + "def " + line.TrimStart().TrimEnd(';');

        // The lines are inserted in reverse at one index, which puts them in the order "{",
        // "pass", "}".
        lines.Insert(lineIndex + 1, _g1270.Copyright_LorriVik_g1281(line) + "}");
        lines.Insert(lineIndex + 1, _g1270.Copyright_LorriVik_g1281(line) + _g1808._g1823 + "pass");
        lines.Insert(lineIndex + 1, _g1270.Copyright_LorriVik_g1281(line) + "{");

        _g2060.Copyright_LorriVik_g2061._g1147();

        int parenthIndex = line.IndexOf('(');
        if (parenthIndex > -1)
            line = line.Insert(parenthIndex + 1, _g1270._g1325(line, parenthIndex + 1) == ')' ? "self" : "self, ");

        line = line + ":";

        if (_g2084.Copyright_LorriVik_g2061._g1394(out string methodNameInReferences))
            line = _g1270._g1305(line, newMethodName + "(", methodNameInReferences + "(", false, true);

        _g1969.Push(new _g1885(_g1884.MethodBlock));
    }

    private void ConvertClassHeader(ref string line, List<string> lines, int lineIndex, ref string? allocatedFieldInitialization)
    {
        // The class header is not written to output at once. Inheritance, generics and outer
        // instance state are set up first.
        _g133._g135();

        int index = _g1270._g1312(line, "non-sealed ", 0, true);
        if (index > -1)
        {
            Copyright_LorriVik_g966._g988(_g397.NonSealedClass);
            line = line.Remove(index, "non-sealed ".Length);
        }

        _g755._g805(lines[lineIndex], out var typesUsedInInheritance, out var typeParametersDictionary);

        _g833._g839(_g1972, typesUsedInInheritance);

        string className = _g755.Copyright_LorriVik_g781(line);

        if (_g207._g247(className, out string translated))
            line = _g1270._g1305(line, className, translated, false, true);

        List<string> classesExtendedAndInherited = new List<string>();

        _g2138._g2139(className, ref line, classesExtendedAndInherited, this, out string conversion, out _, out bool isStaticType, out bool isStandalone, ref allocatedFieldInitialization, typesUsedInInheritance);

        _g1969.Push(new _g1885(_g1884.ClassBlock));

        HashSet<_g390> requirements = new HashSet<_g390>();
        // Generated anonymous classes take their requirements from the types they extend. Named
        // classes look them up by their qualified name.
        if (className.Contains("AnonymousInnerClass"))
        {
            if (classesExtendedAndInherited.Count > 0)
            {
                foreach (string item in classesExtendedAndInherited)
                {
                    _g1435._g1478(item, out string itemTypeName, out string itemTypeArgs);
                    requirements.Add(new _g390(_g1435.Copyright_LorriVik_g1486(itemTypeName), itemTypeName, itemTypeName, itemTypeArgs));
                }
            }
        }
        else
        {
            string assumedNamespace = _g2060.Copyright_LorriVik_g2061._g1179;
            string assumedOuterClass = assumedNamespace.Length == 0 ? className : assumedNamespace + "." + className;

            int assumedGenericArity = typesUsedInInheritance?.Count ?? 0;

            _g2084.Copyright_LorriVik_g2061._g1368(assumedOuterClass, assumedGenericArity, requirements);
        }

        _g1435._g1478(conversion, out string baseTypeName, out string baseTypeArgs);

        _g2060.Copyright_LorriVik_g2061._g2070(className, typesUsedInInheritance, typeParametersDictionary, _g160.ClassType, isStaticType, isStandalone, className.Contains("AnonymousInnerClass"), requirements);
        _g2060.Copyright_LorriVik_g2061._g1192(baseTypeName, baseTypeArgs);
        _g2060.Copyright_LorriVik_g2061._g1202(baseTypeName, _g669._g678(baseTypeArgs));
        _g2060.Copyright_LorriVik_g2061._g1200(classesExtendedAndInherited);

        _g1787._g1799(className, _g669._g670(typesUsedInInheritance));

        if (conversion.Length > 0)
            _g1787._g1799(baseTypeName, baseTypeArgs);

        if (classesExtendedAndInherited is not null)
            _g1787.Copyright_LorriVik_g1801(classesExtendedAndInherited);

        bool hasOuterInstance;
        // Classes that are neither top-level (depth 1) nor standalone get an outer instance field
        // and constructor inserted.
        if (_g2060.Copyright_LorriVik_g2061._g1162 != 1 && !isStandalone)
        {
            InsertOuterInstanceMembers(line, className, lines, lineIndex, conversion);
            hasOuterInstance = true;
        }
        else
        {
            hasOuterInstance = false;
        }

        _g2118 directState = _g2084.Copyright_LorriVik_g2061._g1358;

        if (directState is not null && directState._g2130)
        {
            int nextLine = _g1435._g1490(lines, lineIndex + 1);
            if (nextLine > -1 && _g1270.Copyright_LorriVik_g1286(lines[nextLine], 0, '{', true))
            {
                string startOfLine = _g1270.Copyright_LorriVik_g1281(line) + _g1808._g1823;
                if (_g2060.Copyright_LorriVik_g2061.Copyright_LorriVik_g1166 > 0 && startOfLine.Length > _g1808._g1823.Length)
                    startOfLine = startOfLine[_g1808._g1823.Length..];

                // If the class has no constructor of its own, a default constructor is generated
                // that contains the field setup. If it has several, a shared setup method is
                // generated for the constructors to call.
                if (!hasOuterInstance && !directState._g1219)
                {
                    nextLine++;
                    lines.Insert(nextLine, "");

                    nextLine++;
                    lines.Insert(nextLine, startOfLine + "public " + _g2060.Copyright_LorriVik_g2061._g1170() + "()");

                    nextLine++;
                    lines.Insert(nextLine, startOfLine + "{");

                    directState.Copyright_LorriVik_g2126(lines, ref nextLine, startOfLine);

                    nextLine++;
                    lines.Insert(nextLine, startOfLine + "}");

                }
                else if (directState._g2122 > 1)
                {
                    nextLine++;
                    lines.Insert(nextLine, "");

                    nextLine++;
                    lines.Insert(nextLine, startOfLine + "public void " + _g1808._g1828 + "()");

                    nextLine++;
                    lines.Insert(nextLine, startOfLine + "{");

                    directState.Copyright_LorriVik_g2126(lines, ref nextLine, startOfLine);

                    nextLine++;
                    lines.Insert(nextLine, startOfLine + "}");
                }
            }
        }

        _g833._g863(lines, lineIndex);
    }

    private void ConvertInterfaceHeader(ref string line, List<string> lines, int lineIndex, ref string? allocatedFieldInitialization)
    {
        // "sealed" and its "permits" list cannot be expressed in Python, so both are removed with
        // a note.
        int index = _g1270._g1312(line, "sealed interface", 0, true);
        if (index > -1)
        {
            Copyright_LorriVik_g966._g988(_g397.SealedInterface);
            line = line.Remove(index, "sealed ".Length);

            int permitsIndex = _g1270._g1312(line, "permits", 0, true);
            if (permitsIndex > -1)
                line = line[..permitsIndex].TrimEnd();
        }

        _g755._g805(lines[lineIndex], out var typesUsedInInheritance, out var typeParametersDictionary);

        _g833._g839(_g1972, typesUsedInInheritance);

        string interfaceName = _g755._g783(line);

        if (_g207._g247(interfaceName, out string newInterfaceName))
            line = _g1270._g1305(line, interfaceName, newInterfaceName, false, true);

        _g2138._g2140(ref line, typesUsedInInheritance, this, ref allocatedFieldInitialization);

        _g2060.Copyright_LorriVik_g2061._g2070(interfaceName, typesUsedInInheritance, typeParametersDictionary, _g160.InterfaceType, true, false, false, new HashSet<_g390>());

        _g1969.Push(new _g1885(_g1884.InterfaceBlock));

        _g833._g863(lines, lineIndex);
    }

    /// <summary>
    /// Applies Java interface defaults to one member. Fields become static without final. Body-less
    /// methods get a "pass" body. handled is true only for method logic that was turned into such a
    /// stub.
    /// </summary>
    private void ConvertInterfaceMember(ref string line, List<string> lines, int lineIndex, out bool handled)
    {
        handled = false;

        _g752 type = _g755._g770(line, _g443._g448(line, lines, lineIndex), "");

        if (_g755._g800(type))
            return;

        if (type == _g752.StandardMethodHeader)
        {
            // A member with no access modifier gets the one from _g459._g497 added.
            if (_g755._g785(line).Length == 0)
                line = _g1270.Copyright_LorriVik_g1281(line) + _g459._g497 + " " + line.TrimStart();

            // A member with a default body loses its "default" keyword and is converted like a
            // normal method.
            if (_g755._g767(line, lines, lineIndex))
            {
                line = _g1270._g1305(line, _g459._g469 + " ", "", false, true);
                return;
            }
        }
        else if (type == _g752.FieldDeclaration)
        {
            line = _g1270._g1305(line, "final ", "", false, true);

            if (_g1270._g1312(line, "static", 0, true) == -1)
            {
                string modifier = _g755._g785(line);
                if (modifier.Length > 0)
                {
                    int index = _g1270._g1312(line, modifier, 0, true);
                    line = _g1237._g1242(line, index, modifier.Length, modifier + " static");
                    return;
                }

                line = _g1270.Copyright_LorriVik_g1281(line) + "static " + line.TrimStart();
                return;
            }
        }
        else if (type == _g752.MethodLogic)
        {
            handled = true;

            if (line.Contains(_g459._g497))
                line = _g1270._g1305(line, _g459._g497 + " ", "", false, true);

            if (line.Contains(_g459._g460))
                line = _g1270._g1305(line, _g459._g460 + " ", "", false, true);

            _g2060.Copyright_LorriVik_g2061._g1183(_g1270._g1297(lines, lineIndex));
            _g833._g838(_g1972);

            Copyright_LorriVik_g2001._g2002(ref line, "", true, out _, out string methodName, out _g388 _, false, this, out _, false);

            _g1968 = true;

            line = _g1270.Copyright_LorriVik_g1281(line) + "def " + line.TrimStart().TrimEnd(';');

            lines.Insert(lineIndex + 1, _g1270.Copyright_LorriVik_g1281(line) + "}");
            lines.Insert(lineIndex + 1, _g1270.Copyright_LorriVik_g1281(line) + _g1808._g1823 + "pass");
            lines.Insert(lineIndex + 1, _g1270.Copyright_LorriVik_g1281(line) + "{");

            _g2060.Copyright_LorriVik_g2061._g1147();

            int parenthIndex = line.IndexOf('(');

            if (parenthIndex > -1)
                line = line.Insert(parenthIndex + 1, _g1270._g1325(line, parenthIndex + 1) == ')' ? "self" : "self, ");

            line = line + ":";

            if (_g2084.Copyright_LorriVik_g2061._g1394(out string methodNameInReferences))
                line = _g1270._g1305(line, methodName + "(", methodNameInReferences + "(", false, true);

            _g1969.Push(new _g1885(_g1884.MethodBlock));
        }
    }

    /// <summary>
    /// Converts try-with-resources to "with a as b, c:". When catch or finally clauses, or code
    /// after the block, are present, the statement is wrapped in an outer try block instead, and
    /// lineIndex is moved back so the new lines are read again.
    /// </summary>
    private void ConvertTryWithResources(ref string line, List<string> lines, ref int lineIndex, out bool restructured)
    {
        restructured = false;
        _g833._g863(lines, lineIndex);

        if (_g443._g448(line, lines, lineIndex, out _))
        {
            _g755._g795(lines, lineIndex, out _, out int finallyFoundLine, out _, out bool hasOtherLinesInBetween, out bool hasCodeAfterBlock);
            restructured = hasOtherLinesInBetween || hasCodeAfterBlock;

            if (restructured)
            {
                // Everything up to the finally line is indented one level, so it sits inside the
                // new outer try block.
                for (int i = lineIndex; i <= finallyFoundLine; i++)
                {
                    if (lines[i].Length > 0)
                        lines[i] = _g1808._g1823 + lines[i];
                }

                string startOfLine = _g1270.Copyright_LorriVik_g1281(line);

                lines.Insert(finallyFoundLine + 1, startOfLine + "}");
                lines.Insert(lineIndex, startOfLine + "{");
                lines.Insert(lineIndex, startOfLine + "try");

                lineIndex = lineIndex - 1;
                return;
            }

            _g1969.Push(new _g1885(_g1884.TryWithResourceManagementBlock));

            int index = line.IndexOf('(');
            List<string> resources = _g1270.Copyright_LorriVik_g1306(_g107._g109(line, index), ';', false);

            string resourcesAsList = "";

            for (int i = 0; i < resources.Count; i++)
            {
                if (i > 0)
                    resourcesAsList += ", ";

                string resource = resources[i].Trim();
                string firstToken = _g687._g697(resource, 0);

                if (resource == firstToken)
                {
                    resourcesAsList += resource;
                }
                else
                {
                    int eqSign = resource.IndexOf('=');

                    // An "=" inside parentheses is not a resource assignment. Example: "Res r =
                    // open(x)" gives "open(x) as r".
                    if (eqSign > -1 && !_g107._g119(resource, eqSign, _g105.Round))
                    {
                        string resourceName = _g687._g694(resource, eqSign - 1);
                        string value = resource[(eqSign + 1)..].TrimStart();
                        resourcesAsList = resourcesAsList + value + " as " + resourceName;
                    }
                    else
                    {
                        resourcesAsList += resource;
                    }
                }
            }

            line = _g1270.Copyright_LorriVik_g1281(line) + "with " + resourcesAsList + ":";

            ConvertNewExpressions(ref line);
        }
    }

    private void ConvertAssert(ref string line)
    {
        int index = _g1270._g1309(line, ':', 0);

        if (index == -1)
            return;

        int startParamsIndex = _g1237._g1248(line, "assert") + "assert".Length;

        string condition = line[startParamsIndex..index].Trim();
        string explanation = line[(index + 1)..].Trim().TrimEnd(';');

        line = _g1270.Copyright_LorriVik_g1281(line) + "assert " + condition + ", " + explanation;
    }

    /// <summary>
    /// Only flags case patterns that cannot be converted: record patterns, "when" guards, and type
    /// patterns with a variable. The line is never changed.
    /// </summary>
    private void CheckCasePattern(ref string line)
    {
        int index = _g1237._g1248(line, _g459._g464, 0);

        string rest = line[(index + _g459._g464.Length)..].TrimStart().TrimEnd([':', ' ']);

        if (rest.IndexOf(' ') > -1)
        {
            string possibleDeclaration = _g1435.Copyright_LorriVik_g1501(rest, -1, _g1433.None).Trim();

            if (possibleDeclaration.EndsWith(')'))
            {
                Copyright_LorriVik_g966._g988(_g397.CasePatternVariable);
                return;
            }
            else if (_g1270._g1312(line, "when", 0, true) > -1)
            {
                Copyright_LorriVik_g966._g988(_g397.CasePatternVariable);
                return;
            }
            else if (_g1435._g1507(rest + ";") && possibleDeclaration.Length > 0 && rest[possibleDeclaration.Length..].TrimStart().Length > 0)
            {
                Copyright_LorriVik_g966._g988(_g397.CasePatternVariable);
            }
        }
    }

    /// <summary>
    /// Flags "&gt;&gt;&gt;" when _g131 at the third "&gt;" returns -1 or less.
    /// </summary>
    private void CheckUnsignedRightShift(ref string line)
    {
        int index = -1;
        while ((index = _g1270._g1309(line, ">>>", index + 1, true)) > -1)
        {
            if (AppCore._g43)
                return;

            if (_g107.Copyright_LorriVik_g131(line, index + 2) <= -1)
            {
                Copyright_LorriVik_g966._g988(_g397.UnsignedRightShift);
                break;
            }
        }
    }

    /// <summary>
    /// Removes unboxing calls such as ".intValue()" when the receiver's type already matches. A
    /// receiver in parentheses that is left around a bare value has its brackets removed.
    /// </summary>
    private void RemoveUnboxingCalls(ref string line)
    {
        foreach (string key in _g755.Copyright_LorriVik_g756.Keys)
        {
            int index = -1;
            while ((index = _g1270._g1309(line, "." + key, index + 1, true)) > -1)
            {
                if (AppCore._g43)
                    return;

                string value = _g934._g944(line, index + 1);

                if (value.Length > 0 && _g1669._g1377(value, out string? typeName, out _, out _, false, false))
                {
                    _g159 cilType = _g755.Copyright_LorriVik_g756[key];

                    if (_g1669._g1732(typeName) == cilType ||
                        ((typeName == "BigInteger" || typeName == "java.math.BigInteger") && (cilType == _g159.Int || cilType == _g159.Long)))
                    {
                        line = line.Remove(index, ("." + key).Length);

                        if (value.StartsWith('(') && _g107._g112(value, 0) == value.Length - 1)
                        {
                            int startIndex = _g1237._g1253(line, value, index);
                            line = _g1237._g1242(line, startIndex, value.Length, value[1..^1]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rewrites "x instanceof T" as "isinstance(x, T)". Works from the end of the line backwards,
    /// so earlier indexes stay valid after each change.
    /// </summary>
    private void ConvertInstanceOf(ref string line, StringBuilder output, List<string> lines, int lineIndex)
    {
        int index = line.Length;
        while (index > 0 && (index = _g1270._g1314(line, "instanceof", index - 1, true)) > -1)
        {
            if (AppCore._g43)
                return;

            int token1Index = index + "instanceof".Length;
            string next = _g1435.Copyright_LorriVik_g1501(line, token1Index, _g1433.None);

            if (next.Length == 0)
                continue;

            int token2Index = _g1237._g1248(line, next, token1Index);
            string instance = _g1435._g1500(line, index, _g1433.None);

            bool patternVariable = false;
            int endIndex = token2Index + next.Length;

            if (endIndex < line.Length)
            {
                if (next.EndsWith(')'))
                {
                    Copyright_LorriVik_g966._g988(_g397.InstanceOfOperatorPatternVariable);
                }
                else
                {
                    string patternVar = _g687._g697(line, endIndex);

                    if (patternVar.Length > 0 && !_g890._g920(patternVar))
                    {
                        // A pattern variable ("x instanceof T t") is split into a boolean backup
                        // variable and a conditional assignment of t, both inserted before the
                        // line.
                        if (lines is not null && lineIndex > -1)
                        {
                            string expression = _g1435._g1500(line, index, _g1433.None).Trim();

                            if (expression.Length > 0 && !_g1270.Copyright_LorriVik_g1286(line, 0, _g459.Copyright_LorriVik_g516, true, true))
                            {
                                _g1434 ifLoc = _g1435._g1519(line);
                                string backupVarname = _g1808.Copyright_LorriVik_g1836;

                                string extraConversion_backup = _g1954.Copyright_LorriVik_g1956("boolean " + backupVarname + " = " + instance.Trim() + " instanceof " + next + ";", true, null, false);
                                _g1435._g1520(ref line, ifLoc, output, extraConversion_backup, lines, lineIndex, out bool insertedLine, this, "", "");

                                // Once the first insertion has made an if block, the second one
                                // goes into that block as well.
                                if (insertedLine)
                                    ifLoc = _g1434.IfBlock;

                                string extraConversion_patternVar = next + " " + patternVar + " = " + backupVarname + " ? (" + next.Trim() + ")" + expression + " : null;";
                                extraConversion_patternVar = _g1954.Copyright_LorriVik_g1956(extraConversion_patternVar, true, null, false);
                                _g1435._g1520(ref line, ifLoc, output, extraConversion_patternVar, lines, lineIndex, out insertedLine, this, "", "");

                                int objExprIndex = _g1237._g1253(line, instance.Trim(), index);
                                int splitIndex = _g1237._g1248(line, patternVar, endIndex) + patternVar.Length;

                                line = _g1237._g1242(line, objExprIndex, splitIndex - objExprIndex, backupVarname);

                                _g1435._g1479(next, out string patternTypeName, out string typeNameInstanceId, out string typeArgs);
                                _g2084.Copyright_LorriVik_g2061.Copyright_LorriVik_g2086(patternVar, _g1969.Count, false, typeNameInstanceId, typeArgs, patternTypeName);

                                patternVariable = true;
                            }
                        }

                        if (!patternVariable)
                            Copyright_LorriVik_g966._g988(_g397.InstanceOfOperatorPatternVariable);
                    }
                }
            }

            if (!patternVariable)
            {
                int instanceIndex = _g1237._g1253(line, instance, index);
                line = _g1237._g1242(line, instanceIndex, endIndex - instanceIndex, "isinstance(" + instance.Trim() + ", " + next + ")");
            }
        }
    }

    /// <summary>
    /// Rewrites enum valueOf(s) as indexing, E[s], and values() as a list of member names.
    /// values().length becomes len(...).
    /// </summary>
    private void ConvertEnumValueCalls(ref string line)
    {
        int index = -1;

        while ((index = _g1270._g1309(line, ".valueOf(", index + 1, true)) > -1)
        {
            if (AppCore._g43)
                return;

            string value = _g934._g944(line, index + 1);

            if (value.Length > 0 && _g2084.Copyright_LorriVik_g2061._g1374(value))
            {
                int indexOfOpenParenthesis = line.IndexOf('(', index);
                int indexOfClosingParenth = _g107._g112(line, indexOfOpenParenthesis);

                if (indexOfClosingParenth > -1)
                {
                    string innerOfParentheses = _g107._g109(line, indexOfOpenParenthesis, indexOfClosingParenth);
                    line = _g1237._g1242(line, index, 1 + indexOfClosingParenth - index, "[" + innerOfParentheses + "]");
                }
            }
        }

        int index2 = -1;
        while ((index2 = _g1270._g1309(line, ".values()", index2 + 1, true)) > -1)
        {
            if (AppCore._g43)
                return;

            string value = _g934._g944(line, index2 + 1);

            if (value.Length > 0 && _g2084.Copyright_LorriVik_g2061._g1374(value))
            {
                int startOfTypeNameIndex = _g1237._g1253(line, value, index2);
                int startOfLenCallIndex = index2 + ".values()".Length;
                int newCallIndex;

                if (startOfLenCallIndex < line.Length && _g1270.Copyright_LorriVik_g1286(line, startOfLenCallIndex, ".length", false, true))
                {
                    int fullLenIndex = startOfLenCallIndex + ".length".Length;
                    string collection = line[startOfTypeNameIndex..startOfLenCallIndex];

                    line = _g1237._g1242(line, startOfTypeNameIndex, fullLenIndex - startOfTypeNameIndex, "len(" + collection + ")");

                    // Both indexes are moved right by the length of "len(", so they still point at
                    // the same text after the insertion.
                    index2 += "len(".Length;
                    startOfTypeNameIndex += "len(".Length;
                }

                newCallIndex = line.IndexOf(')', index2);

                line = _g1237._g1242(line, startOfTypeNameIndex, 1 + newCallIndex - startOfTypeNameIndex, "[e.name for e in " + value + "]");
            }
        }
    }

    /// <summary>
    /// Converts "new" expressions. Generic arguments are dropped. Arrays with initializers become
    /// list literals. Empty collections become [] or {}. String becomes str. Otherwise "new " is
    /// simply removed.
    /// </summary>
    private void ConvertNewExpressions(ref string line)
    {
        int index = -1;
        while ((index = _g1270._g1312(line, "new ", index + 1, true)) > -1)
        {
            if (AppCore._g43)
                return;

            string initialization = line[(index + "new ".Length)..];
            string firstTokenAfterNew = _g687._g697(initialization, 0);

            if (initialization.StartsWith(firstTokenAfterNew + "<") || initialization.StartsWith(firstTokenAfterNew + " <"))
            {
                int startOfGenArgs = _g1270._g1309(line, '<', index);
                int endOfGenArgs = _g107._g130(line, startOfGenArgs);

                if (endOfGenArgs > -1)
                {
                    line = line[..startOfGenArgs].TrimEnd() + line[(endOfGenArgs + 1)..].TrimStart();
                    initialization = line[(index + "new ".Length)..];
                }
            }

            if (initialization.StartsWith(firstTokenAfterNew + "[") || initialization.StartsWith(firstTokenAfterNew + " ["))
            {
                int firstOpenBracketIndex = line.IndexOf('[', index);
                int firstCloseBracketIndex = _g107._g128(line, firstOpenBracketIndex);

                // An array with an initializer drops its dimensions. Nested braces become nested
                // brackets. Example: "new int[]{1, 2}" gives "[1, 2]".
                if (_g1270._g1325(line, firstCloseBracketIndex + 1) == '{')
                {
                    int openBraceIndex = _g1270._g1309(line, '{', firstCloseBracketIndex + 1);
                    int closeBraceIndex = _g107._g112(line, openBraceIndex);

                    if (closeBraceIndex > -1)
                    {
                        string collectionInterior = _g107._g109(line, openBraceIndex, closeBraceIndex);

                        if (!string.IsNullOrWhiteSpace(collectionInterior))
                        {
                            collectionInterior = _g1270._g1303(collectionInterior, "{", "[", true, true);
                            collectionInterior = _g1270._g1303(collectionInterior, "}", "]", true, true);
                            line = _g1237._g1242(line, openBraceIndex, 1 + closeBraceIndex - openBraceIndex, "[" + collectionInterior.Trim() + "]");
                        }
                        else
                        {
                            line = _g1237._g1242(line, openBraceIndex, 1 + closeBraceIndex - openBraceIndex, "[]");
                        }
                    }

                    line = line.Remove(index, openBraceIndex - index);
                    _g1270._g1313(ref line);

                    line = _g1270._g1303(line, "=[", "= [", true, true);
                    line = _g1270._g1303(line, "( [", "([", true, true);
                }
                else
                {
                    // Arrays sized without initializer values get their dimensions from _g864.
                    // Empty brackets give "[]".
                    string collectionDimensions = _g107._g109(line, firstOpenBracketIndex).Trim().Length > 0 ? _g833._g864(line.Substring(firstOpenBracketIndex, 1 + firstCloseBracketIndex - firstOpenBracketIndex), _g1879._g1880(firstTokenAfterNew)) : "[]";

                    line = _g1237._g1242(line, index, 1 + firstCloseBracketIndex - index, collectionDimensions);
                }
            }
            else
            {
                int objectOrCollectionIndex = index + "new".Length;
                string objOrCollObj;

                string singleStr = _g1435.Copyright_LorriVik_g1501(line, objectOrCollectionIndex, _g1433.None);
                bool fullyConverted = false;

                if (singleStr.EndsWith(')'))
                {
                    int startOfCollectionPostfix = _g107._g113(singleStr, singleStr.Length - 1);
                    if (startOfCollectionPostfix > -1)
                    {
                        objOrCollObj = singleStr[..startOfCollectionPostfix].TrimEnd();
                        int firstParenthIndex = _g107._g112(singleStr, startOfCollectionPostfix);
                        if (firstParenthIndex > -1)
                        {
                            int newTypeIndex = _g1237._g1248(line, singleStr, objectOrCollectionIndex);
                            int endIndex = newTypeIndex + singleStr.Length;

                            // For types matched by _g720._g734, only the constructor argument is
                            // kept, and scanning goes on.
                            if (_g720._g734(objOrCollObj))
                            {
                                string parenthInterior = _g107._g109(singleStr, startOfCollectionPostfix, firstParenthIndex);
                                int posOfOpen = line.IndexOf('(', index);

                                int posOfClose = _g107._g112(line, posOfOpen);
                                if (posOfClose > -1)
                                {
                                    line = _g1237._g1242(line, index, 1 + posOfClose - index, parenthInterior);
                                    continue;
                                }
                            }
                            else if (objOrCollObj == "String")
                            {
                                line = _g1237._g1242(line, newTypeIndex, objOrCollObj.Length, "str");
                            }
                            else if (_g755._g804(objOrCollObj))
                            {
                                if (singleStr == objOrCollObj + "()")
                                {
                                    fullyConverted = true;
                                    line = _g1237._g1242(line, index, endIndex - index, "[]");
                                }
                                else
                                {
                                    line = _g1237._g1242(line, newTypeIndex, objOrCollObj.Length, "list");
                                }
                            }
                            else if (_g1879._g1882(objOrCollObj))
                            {
                                if (singleStr == objOrCollObj + "()")
                                {
                                    fullyConverted = true;
                                    line = _g1237._g1242(line, index, endIndex - index, "{}");
                                }
                                else
                                {
                                    line = _g1237._g1242(line, newTypeIndex, objOrCollObj.Length, "dict");
                                }
                            }
                        }
                    }
                    else
                    {
                        objOrCollObj = singleStr;
                    }
                }
                else
                {
                    objOrCollObj = singleStr;
                }

                if (!fullyConverted)
                {
                    if (objOrCollObj.EndsWith('>'))
                    {
                        int possibleGenericIndex = line.IndexOf('<', objectOrCollectionIndex);
                        if (possibleGenericIndex > -1)
                        {
                            int endOfGenericIndex = _g107._g130(line, possibleGenericIndex);
                            if (endOfGenericIndex > -1)
                                line = line.Remove(possibleGenericIndex, 1 + endOfGenericIndex - possibleGenericIndex);
                        }
                    }

                    line = line.Remove(index, "new ".Length);
                }
            }
        }
    }

    /// <summary>
    /// Rewrites static calls made through an instance or a type argument (after the marker
    /// _g890._g927) into a direct call on the type.
    /// </summary>
    private void ConvertStaticAccessThroughInstance(ref string line)
    {
        if (line.IndexOf('.') == -1)
            return;

        int index6 = -1;
        while ((index6 = _g1270._g1312(line, _g890._g927, index6 + 1, true)) > -1)
        {
            if (AppCore._g43)
                return;

            int endOfCalledStatic = index6 + _g890._g927.Length;

            if (endOfCalledStatic == line.Length)
                continue;

            char c = _g1270._g1325(line, endOfCalledStatic);

            // A marker followed by "(" or "=" is a call or an assignment, not static access
            // through an instance.
            if (c is '(' or '=')
                continue;

            string callObject = _g687._g697(line, endOfCalledStatic + 1);

            if (callObject.Length == 0)
                continue;

            int indexOfFirstParenth = line.IndexOf('(', index6);

            if (indexOfFirstParenth == -1)
                continue;

            string generics;
            int startIndex;

            int possibleGenericStartIndex = _g1237._g1248(line, callObject, endOfCalledStatic + 1) + callObject.Length;
            char delimiter = _g1270._g1325(line, possibleGenericStartIndex);

            if (delimiter == '<')
            {
                int startOfGenerics = line.IndexOf('<', possibleGenericStartIndex);
                int endGenIndex = _g107._g130(line, startOfGenerics);

                if (_g1270._g1325(line, endGenIndex + 1) != '(')
                    continue;

                startIndex = line.IndexOf('(', endGenIndex + 1);
                generics = line.Substring(startOfGenerics, 1 + endGenIndex - startOfGenerics);
            }
            else if (delimiter == '(')
            {
                startIndex = indexOfFirstParenth;
                generics = "";
            }
            else
                continue;

            if (_g1435._g1495(ref line, ref index6, ref startIndex, out int closeParenthIndex, out int endParenthIndex))
            {
                _g2012 conversion = new _g2012(callObject, generics, "");
                int endIndexOfCall = endParenthIndex + 1;

                _g2012._g2040(conversion, ref line, ref closeParenthIndex, ref endIndexOfCall);
            }
        }
    }

    /// <summary>
    /// Rewrites casts that are given directly as arguments, "((T)x)", into the conversion form for
    /// T.
    /// </summary>
    private void ConvertCastArguments(ref string line)
    {
        if (line.IndexOf('(') == -1)
            return;

        int index7 = -1;
        while ((index7 = _g1270._g1309(line, "((", index7 + 1, true)) > -1)
        {
            if (AppCore._g43)
                return;

            int endIndex = _g107._g112(line, index7);

            if (endIndex == -1)
                break;

            if (_g405._g432(ref line, index7 + 1, out _, out string arg, out _))
            {
                int endIndexOfCall = endIndex + 1;

                _g1435._g1479(arg, out string typeName, out string firstVar, out string secondVar);
                if (typeName.Length > 0 && _g687._g692(typeName))
                {
                    _g2012 cast = new _g2012(typeName, firstVar, secondVar);
                    _g2012._g2040(cast, ref line, ref index7, ref endIndexOfCall);
                }
            }
        }
    }

    /// <summary>
    /// Inserts, after the class's opening brace, an outer instance field and, if there is no
    /// explicit constructor, a default constructor that calls the base class with the outer
    /// instance arguments.
    /// </summary>
    private void InsertOuterInstanceMembers(string line, string className, List<string> lines, int lineIndex, string baseType)
    {
        if (_g443._g450(lines, "{", lineIndex, true, false, out int openBraceLine))
        {
            string startOfLine = _g1270.Copyright_LorriVik_g1281(line);

            if (_g2060.Copyright_LorriVik_g2061.Copyright_LorriVik_g1166 > 0 && startOfLine.Length > _g1808._g1823.Length)
                startOfLine = startOfLine[_g1808._g1823.Length..];

            string outerNative = _g2060.Copyright_LorriVik_g2061._g1173;
            string owningClass = _g2060.Copyright_LorriVik_g2061._g1199;

            int position = openBraceLine + 1;

            lines.Insert(position, startOfLine + _g1808._g1823 + "private final " + outerNative + owningClass + " outerInstance;");

            position++;
            lines.Insert(position, "");

            _g2118 directState = _g2084.Copyright_LorriVik_g2061._g1358;

            if (directState is null || !directState._g1219)
            {
                if (directState is not null)
                    directState._g2124();

                position++;
                lines.Insert(position, startOfLine + _g1808._g1823 + "public " + className + "()");

                position++;
                lines.Insert(position, startOfLine + _g1808._g1823 + "{");

                if (baseType.Length > 0)
                {
                    _g2118 parentState = _g2084.Copyright_LorriVik_g2061._g1360(baseType);
                    if (parentState is not null && parentState._g1215)
                    {
                        string argsType = _g738._g743(baseType, outerNative);
                        position++;
                        lines.Insert(position, startOfLine + _g1808._g1823 + _g1808._g1823 + "super(" + argsType + ");");
                    }
                }

                position++;
                lines.Insert(position, startOfLine + _g1808._g1823 + "}");

                position++;
                lines.Insert(position, "");
            }
        }
    }

    /// <summary>
    /// Removes wildcards and bounds from generic argument lists. Example: "Map&lt;? extends K,
    /// ?&gt;" gives "Map&lt;K&gt;". A list with an argument that cannot be simplified is left
    /// unchanged.
    /// </summary>
    private void SimplifyGenericArguments(ref string line)
    {
        int index = -1;
        while ((index = _g1270._g1309(line, '<', index + 1)) > -1)
        {
            if (AppCore._g43)
                return;

            // "<<" is a shift, not a generic list, so both characters are skipped.
            if (index + 1 < line.Length && line[index + 1] == '<')
            {
                index++;
                continue;
            }

            int endIndex;
            if ((endIndex = _g107._g130(line, index)) > -1)
            {
                string arguments = _g107._g108(line, index);

                string simplifiedArguments = "";
                if (!string.IsNullOrWhiteSpace(arguments))
                {
                    bool notSimplifiable = false;

                    endIndex = _g107._g130(line, index);
                    List<string> genericsArgList = _g1270.Copyright_LorriVik_g1306(arguments, ',', false);

                    for (int i = 0; i < genericsArgList.Count; i++)
                    {
                        if (genericsArgList[i].Trim() == "?")
                            continue;

                        if (_g1237._g1244(genericsArgList[i].TrimStart(), "? extends "))
                            genericsArgList[i] = genericsArgList[i].TrimStart()["? extends ".Length..];

                        if (simplifiedArguments.Length > 0)
                            simplifiedArguments += ", ";

                        string firstGenericsArgToken = _g687._g697(genericsArgList[i], 0);

                        // A "super" bound is dropped with a note. Only the argument's first token
                        // is kept.
                        if (_g1237._g1248(genericsArgList[i], " " + _g459._g504) > -1)
                        {
                            Copyright_LorriVik_g966._g988(_g397.GenericSuperConstraint);
                            genericsArgList[i] = firstGenericsArgToken;
                        }

                        if (firstGenericsArgToken != genericsArgList[i].Trim())
                        {
                            if (_g1237._g1244(_g1237.Copyright_LorriVik_g1241(genericsArgList[i]), firstGenericsArgToken + "["))
                            {
                                int postf = genericsArgList[i].IndexOf('[');
                                if (_g107._g128(genericsArgList[i], postf) != genericsArgList[i].TrimEnd().Length - 1)
                                {
                                    notSimplifiable = true;
                                    break;
                                }
                            }
                            else if (_g1270.Copyright_LorriVik_g1286(genericsArgList[i], 0, firstGenericsArgToken + " " + _g459._g474, true, true))
                            {
                                int extendsIndex = _g1270._g1312(genericsArgList[i], _g459._g474, 0, true);
                                genericsArgList[i] = genericsArgList[i][..extendsIndex].Trim();
                            }
                            else if (!_g1237._g1244(_g1237.Copyright_LorriVik_g1241(genericsArgList[i]), firstGenericsArgToken + "<"))
                            {
                                notSimplifiable = true;
                                break;
                            }
                        }

                        simplifiedArguments += genericsArgList[i].Trim();
                    }

                    if (notSimplifiable)
                        continue;
                }

                if (simplifiedArguments.Length > 0)
                    line = _g1237._g1242(line, index, 1 + endIndex - index, "<" + simplifiedArguments + ">");
            }
        }
    }

    /// <summary>
    /// Pops the top block and reports which kind of scope it ended. With requireOpenedBlock, a
    /// block whose body brace was never seen is still popped, but null is returned.
    /// </summary>
    private _g1885? PopBlock(bool requireOpenedBlock, out bool classEnded, out bool methodEnded, out bool interfaceEnded, out bool enumEnded)
    {
        classEnded = false;
        methodEnded = false;
        interfaceEnded = false;
        enumEnded = false;

        if (_g1969.Count == 0)
            return null;

        _g1885 popped = _g1969.Pop();

        if (requireOpenedBlock && popped._g1887 != _g404.WaitingForClosingBrace)
            return null;

        switch (popped.Copyright_LorriVik_g1886)
        {
            case _g1884.MethodBlock:
            case _g1884.ConstructorBlock:
                methodEnded = true;
                break;

            case _g1884.EnumBlock:
                enumEnded = true;
                break;

            case _g1884.InterfaceBlock:
                interfaceEnded = true;
                break;

            case _g1884.ClassBlock:
                classEnded = true;
                break;
        }

        return popped;
    }

    /// <summary>
    /// Returns the innermost for, while or do-while block. Stack.ToArray lists elements from top to
    /// bottom, so the first match is the nearest loop.
    /// </summary>
    private _g1885? FindEnclosingLoop()
    {
        if (_g1969 is not null && _g1969.Count > 0)
        {
            _g1885[] array = _g1969.ToArray();

            for (int i = 0; i < array.Length; ++i)
                if (array[i].Copyright_LorriVik_g1886 is _g1884.ForBlock or _g1884.WhileBlock or _g1884.DoWhileBlock)
                    return array[i];
        }

        return null;
    }
}
