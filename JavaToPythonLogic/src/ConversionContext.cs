/*
 * Holds the state for translating Java source into Python one line at a time, and does the
 * per-line work. ConvertLine is the entry point. It cleans up a line, lets ConvertBlockLine handle
 * braces and control keywords, classifies the rest as a type-level declaration or as method logic,
 * and passes it through a fixed chain of rewriters before appending it to the output. Header
 * converters push a ConvState onto BlockStack, and a closing brace pops it. When a method or
 * constructor block closes, FinishMethod clears the per-method fields. Many helpers insert Java
 * lines into the shared lines list after the current index, and later ConvertLine calls convert
 * those lines too, so calls must follow source order.
 */
using JavaToPythonLogicCS;
using System;
using System.Collections.Generic;
using LorriVik_for_Java_To_Python_Logic;
using System.Text;
using JavaToPythonLogic;

/// <summary>
/// One instance carries the open-block stack, the switch stack, the import maps and the method and
/// enum flags across calls. A line is only converted correctly when every earlier line went through
/// the same instance.
/// </summary>
internal sealed class ConversionContext
{
    /// <summary>
    /// Filled by TypeNames.RecordImport while import lines are converted. ConvertLine applies it
    /// through MemberRegistry.ReplaceImportedNames to every later line, before any other rewriting.
    /// </summary>
    private Dictionary<string, string> _importedTypeNames = [];
    /// <summary>
    /// Filled by the same RecordImport calls as the type map, and applied right after it on each
    /// line.
    /// </summary>
    private Dictionary<string, string> _importedMemberNames = [];
    /// <summary>
    /// Set from the "static" keyword by the method and constructor header converters, and cleared
    /// by FinishMethod. It is passed on when an anonymous class is replaced by a generated class.
    /// </summary>
    internal bool _isStaticMethod;
    /// <summary>
    /// Converts the enum header and, while _isInEnum is set, each member line. It is reset when the
    /// enum's closing brace is seen.
    /// </summary>
    private ConvertEnum _enumConverter = new ConvertEnum();
    /// <summary>
    /// Return-type converter for the method being converted, built from the parsed return type in
    /// ConvertMethodHeader. It is null in constructors, after FinishMethod, and when no type was
    /// parsed, so return lines are only rewritten inside ordinary methods.
    /// </summary>
    private VariableTypeConverter _currentMethod;
    /// <summary>
    /// Number of do-while loops currently open. "do" increments it and the matching "while (...)"
    /// tail decrements it. A depth above 1 numbers the flag variable: depth 2 gives
    /// "loop_condition2", so an inner loop does not overwrite the outer loop's flag.
    /// </summary>
    private int _doWhileDepth;
    /// <summary>
    /// True while a constructor header has been entered. Method headers and FinishMethod set it
    /// back to false.
    /// </summary>
    private bool _isInConstructor;
    /// <summary>
    /// True from an enum header until the enum's closing brace. It sends lines to _enumConverter
    /// and is passed to control-line classification, annotation stripping and the initializer-block
    /// check.
    /// </summary>
    private bool _isInEnum;
    /// <summary>
    /// Set when a method named "_static_initializer" is converted. FinishMethod then writes a
    /// class-level call to it once and clears the flag.
    /// </summary>
    private bool _hasStaticInitializer;
    /// <summary>
    /// Keeps static imports recognized by TryRecordStaticImport. The Math, Character and System
    /// translators receive it, so bare uses of statically imported members can still be translated.
    /// </summary>
    private TranslationContext _staticImports = new TranslationContext();
    /// <summary>
    /// Decides whether a lone ";" becomes "pass", whether static initializers and declaration kinds
    /// are checked, and whether an opening brace can start an initializer block.
    /// </summary>
    public bool IsInMethodBody { get; private set; }
    /// <summary>
    /// Open Java blocks, innermost on top. Its Count also serves as the scope depth for local
    /// variables: a loop or catch variable is registered at Count + 1, the depth of the body about
    /// to open, and a closing brace trims every local deeper than the remaining Count + 1.
    /// </summary>
    public Stack<ConvState> BlockStack { get; private set; } = new Stack<ConvState>();
    /// <summary>
    /// One SwitchConverter for each open switch header. An entry is popped when the closing brace
    /// of a SwitchBlock that is on top of BlockStack is handled, so the two stacks stay paired.
    /// </summary>
    public Stack<SwitchConverter> SwitchStack { get; private set; } = new Stack<SwitchConverter>();
    /// <summary>
    /// Python imports needed by the output. Translators add to it, for example the enum, math and
    /// ClassVar imports.
    /// </summary>
    public ImportTracker Imports { get; private set; } = new ImportTracker();
    /// <summary>
    /// Type parameter names of the current class and method, added by AddClassTypeParameters and
    /// AddMethodTypeParameters when headers are converted.
    /// </summary>
    public HashSet<string> TypeVariables { get; private set; } = [];

    public void SetInMethodBody(bool value)
    {
        IsInMethodBody = value;
    }

    /// <summary>
    /// Each read returns a new instance. MemberwiseClone copies fields shallowly, so
    /// _currentMethod, _staticImports and Imports remain shared with this instance. Only the
    /// collections and the enum converter replaced below get their own copies, and a caller that
    /// needs an independent import list cannot rely on Clone for it.
    /// </summary>
    public ConversionContext Clone
    {
        get
        {
            ConversionContext clone = (ConversionContext)MemberwiseClone();

            // The stacks are copied with each element's own Clone, so blocks and switches in the
            // copy can change without changing this instance's.
            clone.BlockStack = CloneObjs.Clone(BlockStack, static (ConvState c) => c.Clone);
            clone._importedTypeNames = CloneObjs.Clone(_importedTypeNames);
            clone._importedMemberNames = CloneObjs.Clone(_importedMemberNames);
            clone._enumConverter = _enumConverter.Clone;
            clone.TypeVariables = CloneObjs.Clone<string>(TypeVariables, null);
            clone.SwitchStack = CloneObjs.Clone(SwitchStack, static (SwitchConverter s) => s.Clone);
            return clone;
        }
    }

    /// <summary>
    /// Converts the Java text in line to Python and appends the result to output. The lines list
    /// and lineIndex let helpers look ahead, join continued lines and insert generated Java lines
    /// that later calls will convert. A nested call keeps the line's message state and, unless
    /// updateIndentation is set, the current indentation, and it does not flush messages into
    /// output.
    /// </summary>
    public void ConvertLine(ref string line, List<string> lines, ref int lineIndex, bool isNestedConversion, bool updateIndentation, StringBuilder output, string sourceName)
    {
        // Working copy of the index. Field declarations, queued anonymous classes and FinishMethod
        // may move it by ref without moving the caller's lineIndex.
        int startIndex = lineIndex;

        // Only top-level lines reset the per-line messages and record the text that later messages
        // and error reports refer to. A nested conversion inside the same line keeps them.
        if (!isNestedConversion)
        {
            ConversionMessages.ResetLine();
            ConversionState.CurrentStatement = line;
            ConversionState.CurrentLine = line;
        }

        if (!isNestedConversion || updateIndentation)
            CodeText.CurrentIndent = CodeText.GetIndent(line);

        // These values are set inside the block below and read after it, when the finished line is
        // assembled: the comment is appended again, the type hint is placed before "=", and the
        // class-header text is placed before the trailing colon.
        string? singleLineComment = "";
        string? allocatedFieldInitialization = "";
        bool isFieldDeclaration = false;
        bool isVariableDeclaration = false;
        bool convertedDoWhile = false;
        DeclarationType declarationType = DeclarationType.MethodLogic;
        bool isDoWhileConditional = false;
        string convertedDoWhileConditional = "";
        string typeHintWording = "";

        try
        {
            // The block runs once. "break" jumps to the shared finishing code (type hint,
            // messages, append to output), while "return" leaves the method so that nothing more
            // is appended for this line.
            do
            {
                // A blank line skips every rewrite and is appended to output as it is, so blank
                // lines in the source stay in the result.
                if (string.IsNullOrWhiteSpace(line))
                    break;

                // Top-level lines that do not pass the IsMessageLine check get a recomputed prefix from
                // StatementRewriter.GetIndentation in front of their trimmed text.
                if (!isNestedConversion && !ConversionMessages.IsMessageLine(line))
                    line = StatementRewriter.GetIndentation(line, this) + line.TrimStart();

                // A line that is already "pass", or that starts with the comment marker, is
                // appended unchanged.
                if (line.TrimStart() == "pass" || CodeText.MatchesAt(line, 0, CommentHelper.Marker, true, true))
                    break;

                ScopeResets.ResetLine();

                // The comment is split off so the rewriters only see code. If it was not used as a
                // type hint, it is appended again after the converted line, preceded by
                // CommentHelper.Marker.
                CommentHelper.ExtractComment(ref line, out singleLineComment);
                if (singleLineComment?.Length > 0)
                {
                    // A comment starting with "Dorbevo type hint: " is used as a type annotation,
                    // not a comment, when the option is on. Its text is put after the variable
                    // name further down.
                    if (Options.PythonOptions.IncludeTypeHints && StringHelper.StartsWithOrdinal(singleLineComment, "Dorbevo type hint: "))
                    {
                        typeHintWording = singleLineComment.Substring("Dorbevo type hint: ".Length);
                        singleLineComment = "";
                    }
                }

                // The imported-name maps are applied first, so every later step sees the names as
                // the maps give them. Type names are replaced before member names.
                MemberRegistry.Instance.ReplaceImportedNames(ref line, _importedTypeNames);
                MemberRegistry.Instance.ReplaceImportedNames(ref line, _importedMemberNames);

                // CurrentStatement is updated to the text without its comment and with imported
                // names replaced, so later messages refer to this cleaned form.
                if (!isNestedConversion)
                    ConversionState.CurrentStatement = line;

                // Import lines skip these three steps, so ConvertImport receives the import path
                // exactly as written.
                if (!CodeText.MatchesAt(line, 0, "import ", true, true))
                {
                    LineNormalizer.ConvertTextBlock(ref line, lines, lineIndex);
                    LineNormalizer.RemoveJavaLangPrefix(ref line);
                    FunctionalInterfaces.ConvertFunctionalCalls(ref line);
                }

                ClassStructureHelper.JoinDeclarationHeader(ref line, lines, lineIndex);

                // Only type-level lines can be static initializer headers. Inside a method body
                // the check is skipped.
                if (!IsInMethodBody)
                    StatementRecognizer.TryConvertStaticInitializer(ref line, out _);

                // Of the flags StripAnnotations reports, only the annotation-interface flag is
                // used here.
                ClassStructureHelper.StripAnnotations(ref line, isNestedConversion, _isInEnum, out _, out _, out bool isAnnotationInterface, out _);

                // Annotation interfaces cannot be converted. The header is commented out,
                // Unconverted.CommentOutFollowingLines is called on the following lines, and a note is recorded.
                if (isAnnotationInterface)
                {
                    ConversionMessages.AddMessage(MessageKind.AnnotationInterface);
                    line = CommentHelper.CommentOut(line);
                    Unconverted.CommentOutFollowingLines(lines, lineIndex);
                    break;
                }

                // Runs before classification and block handling, so every later step sees "List<?
                // extends T>" already reduced to "List<T>".
                SimplifyGenericArguments(ref line);

                // Braces, "else", "try", "finally", "do" and unlabeled "break"/"continue" are
                // handled here. skipRestOfLine means the block code already wrote whatever output
                // the line needs, or that nothing is written. isBlockLine means the line, possibly
                // rewritten, only still has to be appended.
                ConvertBlockLine(ref line, out bool isBlockLine, out bool skipRestOfLine, isNestedConversion, output, lines, ref lineIndex, ref startIndex, ref singleLineComment);
                if (skipRestOfLine)
                    return;

                if (isBlockLine)
                    break;

                // Recorded now for later use when the next-line block check rebuilds the statement
                // text.
                bool endsWithSemicolon = line.EndsWith(';');

                // An empty statement. Inside a method it becomes "pass" at the same indentation,
                // because Python needs a statement there; at type level it is dropped, leaving an
                // empty line.
                if (endsWithSemicolon && line.Trim() == ";")
                {
                    if (IsInMethodBody)
                        line = CodeText.GetIndent(line) + "pass";
                    else
                        line = "";

                    break;
                }

                // When an anonymous class starts here and cannot be replaced by a generated class,
                // its whole block is commented out with a message, and no further rewriting is
                // done.
                if (AnonymousClasses.StartsAnonymousClass(line, lines, lineIndex, out string anonTypeName, out string anonClassBody, out int anonOpenBraceIndex, out int anonCloseBraceIndex, out int anonClassStartIndex)
                    && !AnonymousClasses.ReplaceWithGeneratedClass(ref line, IsInMethodBody, _isStaticMethod, anonTypeName, anonClassBody, lines, lineIndex, anonOpenBraceIndex, anonClassStartIndex))
                {
                    Unconverted.CommentOutBlock(ref line, lines, lineIndex);
                    ConversionMessages.AddMessage(MessageKind.AnonymousInnerClassCouldNotBeConverted);
                    break;
                }

                // Set to true only when ConvertInterfaceMember turns a body-less interface method
                // into a stub. declarationType then keeps its initial MethodLogic value, so the
                // library-call translations and the final rewrites further down still run on that
                // def line.
                bool handledAsInterfaceMember = false;

                // Inside an enum, the enum converter sees the line first. "Consumed" ends the call
                // without appending anything here; "complete" jumps straight to appending.
                if (_isInEnum)
                {
                    _enumConverter.ConvertMembers(ref line, this, lines, lineIndex, output, ref singleLineComment, out bool enumLineConsumed, out bool enumLineComplete);
                    if (enumLineConsumed)
                        return;

                    if (enumLineComplete)
                        break;
                }
                else if (JavaClassTracker.Instance.CurrentClassKind == ClassKind.InterfaceType && !IsInMethodBody)
                {
                    // Interface members are only adjusted at interface level. Lines inside
                    // default-method bodies are handled as ordinary method logic.
                    ConvertInterfaceMember(ref line, lines, lineIndex, out handledAsInterfaceMember);
                }

                if (!handledAsInterfaceMember)
                {
                    if (string.IsNullOrWhiteSpace(line))
                        break;

                    SwitchExpressions.CommentOutArms(line, lines, lineIndex);

                    // JoinMultiLineStatement may consume the line and move lineIndex, or report that the statement
                    // ends here.
                    if (ClassStructureHelper.JoinMultiLineStatement(ref line, lines, ref lineIndex, out bool endOfStatement))
                        return;

                    if (endOfStatement)
                        break;

                    // Lambda parameter lists are converted before classification, so typed lambda
                    // parameters are not taken for a declaration.
                    ConvertLambdaParameters(ref line);

                    // The semicolon stripped earlier is added back, so IsFollowedByBlock can tell a statement
                    // from a header whose brace follows.
                    bool nextLineBeginsBlock = Unconverted.IsFollowedByBlock(line + (endsWithSemicolon ? ";" : ""), lines, lineIndex);

                    // Inside a method body every line counts as method logic. Declaration kinds
                    // are only worked out at type level.
                    if (IsInMethodBody)
                    {
                        declarationType = DeclarationType.MethodLogic;
                    }
                    else
                    {
                        // The simple class name lets GetDeclarationType tell a constructor header
                        // from a method header. nextLineBeginsBlock lets it tell a header from a
                        // declaration.
                        declarationType = TypeNames.GetDeclarationType(line, nextLineBeginsBlock, JavaClassTracker.Instance.GetSimpleClassName());

                        // Set by the cases that fully converted the line. It skips the
                        // method-logic stage and jumps to appending. The class-header case leaves
                        // it false, so a class header still passes through
                        // ReservedWords.RenameReplacedTypes, while interface headers skip that
                        // step.
                        bool lineFinished = false;

                        switch (declarationType)
                        {
                            // Lines classified as APIDeclaration cannot be converted, so they are
                            // commented out with a message.
                            case DeclarationType.APIDeclaration:
                                ConversionMessages.AddMessage(MessageKind.NativeInterface);
                                line = CommentHelper.CommentOut(line);
                                lineFinished = true;
                                break;

                            case DeclarationType.StandardMethodHeader:
                                if (TypeNames.HasNoBody(line))
                                {
                                    // Methods classified by HasNoBody have no body. The abstract
                                    // converter writes a stub body instead.
                                    ConvertAbstractMethodHeader(ref line, lines, lineIndex);
                                }
                                else
                                {
                                    ConvertMethodHeader(ref line, lines, lineIndex, output);
                                }
                                break;

                            case DeclarationType.ConstructorMethodHeader:
                                // Besides rewriting the header, the constructor converter may
                                // insert Java lines into the body, which later calls convert.
                                ConvertConstructorHeader(ref line, lines, lineIndex);
                                break;

                            case DeclarationType.ClassHeader:
                                // The class converter may fill allocatedFieldInitialization. That
                                // text is inserted before the header's final colon once the line
                                // is finished.
                                ConvertClassHeader(ref line, lines, lineIndex, ref allocatedFieldInitialization);
                                break;

                            case DeclarationType.InterfaceHeader:
                                ConvertInterfaceHeader(ref line, lines, lineIndex, ref allocatedFieldInitialization);
                                lineFinished = true;
                                break;

                            case DeclarationType.RecordHeader:
                                ConversionMessages.AddMessage(MessageKind.RecordsNotConverted);
                                Unconverted.CommentOutBlock(ref line, lines, lineIndex);
                                lineFinished = true;
                                break;

                            case DeclarationType.EnumHeader:
                                // An enum header that the converter finishes by itself goes
                                // straight to output. Otherwise enum mode starts, later lines go
                                // to _enumConverter, and the enum import is requested.
                                _enumConverter.ConvertHeader(ref line, this, ref declarationType, lines, lineIndex, out bool enumHeaderFinished);
                                if (enumHeaderFinished)
                                {
                                    lineFinished = true;
                                    break;
                                }

                                _isInEnum = true;
                                Imports.AddEnumImport();
                                break;

                            case DeclarationType.FieldDeclaration:
                                // An instance field is written with the field initializers, so
                                // nothing else is written here for it.
                                DeclarationConverter.ConvertFieldDeclaration(ref line, JavaClassTracker.Instance.GetSimpleClassName(), ScanPass.None, false, lines, ref startIndex, this, out _, out bool isInstanceField, out typeHintWording);
                                // Only static fields reach this point. With type hints on, they
                                // need the ClassVar import, since they are class-level attributes
                                // in Python.
                                if (isInstanceField)
                                    return;

                                if (Options.PythonOptions.IncludeTypeHints)
                                    Imports.AddClassVar();

                                isFieldDeclaration = true;
                                // Anonymous classes generated while converting the field's
                                // initializer are inserted at startIndex, which the field
                                // converter may have moved.
                                AnonymousClasses.InsertQueuedClasses(lines, ref startIndex);

                                break;

                            case DeclarationType.ImportStatement:
                                // An ignored import writes nothing. When it stood between two
                                // blank lines, the line after it is replaced by the text "ignore";
                                // a blank line with code on only one side is left as it is.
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

                            // A package line writes no output. It records the package name in the
                            // class tracker, and in snippet mode it first resets the known
                            // packages.
                            case DeclarationType.PackageStatement:
                                if (ConversionState.IsSnippet)
                                    KnownPackages.Reset();

                                string packageName = TypeNames.GetPackageName(line);
                                JavaClassTracker.Instance.SetPackageName(packageName);
                                return;
                        }

                        if (lineFinished)
                            break;
                    }

                    // Reaching method logic sets IsInMethodBody even when no method header was
                    // seen, so statements outside any method (as in snippets) are treated as body
                    // code from then on.
                    if (declarationType == DeclarationType.MethodLogic)
                    {
                        IsInMethodBody = true;

                        // A local class declared inside a method body is commented out with a
                        // message.
                        if (CodeText.MatchesAt(line, 0, Keywords.Class, true, true))
                        {
                            ConversionMessages.AddMessage(MessageKind.LocalClass);
                            Unconverted.CommentOutBlock(ref line, lines, lineIndex);
                            break;
                        }

                        if (CodeText.MatchesAt(line, 0, "assert", true, true))
                        {
                            ConvertAssert(ref line);
                        }
                        else if (StatementRecognizer.IsIfHeader(line))
                        {
                            // The loop and if handlers call Unconverted.AddMissingBraces before the header is
                            // rewritten, while the original brace layout can still be inspected.
                            Unconverted.AddMissingBraces(lines, lineIndex);

                            // The condition's parentheses are removed and a colon added. "if (a >
                            // b)" becomes "if a > b:", and the IfBlock pushed here waits for its
                            // brace.
                            StatementRewriter.RemoveConditionParentheses(ref line);
                            line += ":";
                            StatementRewriter.EnsureBlockBody(lines, lineIndex);
                            BlockStack.Push(new ConvState(BlockType.IfBlock));
                        }
                        else if (StatementRecognizer.IsElseIfHeader(line))
                        {
                            // "else if" is renamed first, so the same parenthesis removal applies:
                            // "else if (x)" becomes "elif x:".
                            line = CodeText.ReplaceCode(line, "else if", "elif", false, true);
                            StatementRewriter.RemoveConditionParentheses(ref line);
                            line += ":";
                            StatementRewriter.EnsureBlockBody(lines, lineIndex);
                            BlockStack.Push(new ConvState(BlockType.ElseIfBlock));
                        }
                        else if (StatementRecognizer.IsForHeader(line))
                        {
                            Unconverted.AddMissingBraces(lines, lineIndex);

                            // ConvertForLoop turns the header into a range, enumerate or iteration
                            // loop. When AnalyzeForLoop finds it cannot, isWhileConversion is set
                            // and the header is rebuilt as a while loop below.
                            ConvertForLoop(ref line, lines, lineIndex, out bool isWhileConversion);
                            if (isWhileConversion)
                            {
                                ConvState forBlock = new ConvState(BlockType.WhileBlock);

                                StatementRewriter.ConvertForToWhile(ref line, output, BlockStack.Count, out string forLoopStepExpression);

                                // The step expression is kept as the block's exit text. A
                                // "continue" inside the loop then writes it first, so the step
                                // still runs before the next pass. See the Continue case in
                                // ConvertBlockLine.
                                forBlock.SetExitText(forLoopStepExpression);

                                // EnsureBlockBody is only called here when the for loop has no step
                                // expression.
                                if (forLoopStepExpression.Length == 0)
                                    StatementRewriter.EnsureBlockBody(lines, lineIndex);

                                BlockStack.Push(forBlock);
                            }
                            else
                            {
                                StatementRewriter.EnsureBlockBody(lines, lineIndex);
                                BlockStack.Push(new ConvState(BlockType.ForBlock));
                            }
                        }
                        else if (StatementRecognizer.IsWhileLine(line, out bool isWhileStart, out isDoWhileConditional))
                        {
                            if (isWhileStart)
                            {
                                // "while (cond);" has an empty body. A body line built from
                                // Indentation.Unit and ";" is inserted after it, so the loop still
                                // gets a Python body.
                                if (line.EndsWith(';'))
                                {
                                    lines.Insert(lineIndex + 1, CodeText.GetIndent(line) + Indentation.Unit + ";");
                                    line = line.TrimEnd(';');
                                }

                                Unconverted.AddMissingBraces(lines, lineIndex);
                                BlockStack.Push(new ConvState(BlockType.WhileBlock));

                                StatementRewriter.RemoveConditionParentheses(ref line);
                                line += ":";
                                StatementRewriter.EnsureBlockBody(lines, lineIndex);
                            }
                            else if (isDoWhileConditional && BlockStack.Count > 0 && BlockStack.Peek().Type == BlockType.DoWhileBlock)
                            {
                                convertedDoWhile = true;

                                // The condition is assigned to the loop's flag variable. At depth
                                // 1, "} while (i < 3);" becomes "loop_condition = i < 3", and the
                                // "while loop_condition:" header written for "do" then tests it.
                                int conditionStart = line.IndexOf('(');
                                if (conditionStart > -1)
                                {
                                    string condition = Brackets.GetContents(line, conditionStart);

                                    if (condition.Length > 0)
                                    {
                                        // With a constant true condition the flag never changes,
                                        // so the line becomes "ignore" and only the depth is
                                        // decremented. The break skips the second decrement below,
                                        // so each loop is counted down exactly once.
                                        if (condition == "true")
                                        {
                                            _doWhileDepth--;
                                            line = "ignore";
                                            break;
                                        }
                                        else if (_doWhileDepth > 1)
                                            line = CodeText.GetIndent(line) + "loop_condition" + _doWhileDepth + " = " + condition;
                                        else
                                            line = CodeText.GetIndent(line) + "loop_condition = " + condition;
                                    }
                                }

                                _doWhileDepth--;
                            }
                        }
                        else if (CodeText.MatchesAt(line, 0, Keywords.Return, true, true))
                        {
                            // Returns are only adjusted when a return-type converter exists, which
                            // is not the case in constructors or outside methods.
                            if (_currentMethod is not null)
                            {
                                int returnIndex = StringHelper.IndexOf(line, Keywords.Return);
                                if (returnIndex > -1)
                                {
                                    // Takes the text after "return", without spaces or the
                                    // semicolon, as the returned value. Example: "return x;"
                                    // gives "x".
                                    string returnValue = line[(returnIndex + Keywords.Return.Length)..].TrimStart().TrimEnd([';', ' ']);

                                    // The line is only rebuilt when the method's return-type
                                    // converter changed the value.
                                    if (_currentMethod.TryConvertValue(ref returnValue, false))
                                        line = CodeText.GetIndent(line) + Keywords.Return + " " + returnValue + ";";
                                }
                            }
                        }
                        else if (CodeText.MatchesAt(line, 0, Keywords.Catch, true, true))
                        {
                            // ConvertCatch writes the except header, may register the exception
                            // variable, and pushes a CatchBlock.
                            ConvertCatch(ref line, lines, lineIndex);
                        }
                        else if (!CodeText.MatchesAt(line, 0, Keywords.Throw, true, true))
                        {
                            // A switch header only starts a switch block when its body brace
                            // follows. When the switch is not converted to match (option
                            // ConvertSwitchToMatchCase off, or the switch cannot become one),
                            // nothing is written for the header.
                            if (nextLineBeginsBlock && CodeText.MatchesAt(line, 0, Keywords.Switch, true, true))
                            {
                                ConvState switchBlock = new ConvState(BlockType.SwitchBlock);
                                BlockStack.Push(switchBlock);

                                SwitchConverter switchStatement = new SwitchConverter(line, lines, lineIndex);
                                SwitchStack.Push(switchStatement);

                                if (Options.PythonOptions.ConvertSwitchToMatchCase && switchStatement.CanUseMatch)
                                    StatementRewriter.ConvertSwitchToMatch(ref line);
                                else
                                    return;
                            }
                            else if (CodeText.MatchesAt(line, 0, Keywords.Case, true, true))
                            {
                                // CheckCasePattern only records messages. When a converter for the
                                // innermost switch handles the case label, nothing is appended.
                                CheckCasePattern(ref line);

                                if (line.EndsWith(':') && SwitchStack.Count > 0)
                                {
                                    SwitchStack.Peek().ConvertCase(ref line, lines, lineIndex, out bool caseHandled);
                                    if (caseHandled)
                                        return;
                                }
                            }
                            else
                            {
                                // Whitespace is removed first, so "default :" also matches.
                                // Outside a switch, or when the converter declines it, the label
                                // is appended as it stands.
                                if (StringHelper.RemoveWhitespace(line) == Keywords.Default + ":")
                                {
                                    if (SwitchStack.Count <= 0)
                                        break;

                                    SwitchStack.Peek().ConvertDefault(ref line, lines, ref lineIndex, output, out bool defaultHandled);
                                    if (!defaultHandled)
                                        break;

                                    return;
                                }

                                // A line of the form "name:" is a statement label, which Python
                                // does not have, so it is commented out.
                                if (line.EndsWith(':') && Identifiers.IsIdentifier(line.TrimEnd(':').Trim()))
                                {
                                    ConversionMessages.AddMessage(MessageKind.LabelsOrGotos);
                                    line = CommentHelper.CommentOut(line);
                                    break;
                                }

                                // Break and continue lines that ConvertBlockLine did not classify
                                // as control lines reach this point and are commented out under
                                // the labels-and-gotos message.
                                if (CodeText.MatchesAt(line, 0, Keywords.Break, true, true))
                                {
                                    ConversionMessages.AddMessage(MessageKind.LabelsOrGotos);
                                    line = CommentHelper.CommentOut(line);
                                    break;
                                }

                                if (CodeText.MatchesAt(line, 0, Keywords.Continue, true, true))
                                {
                                    ConversionMessages.AddMessage(MessageKind.LabelsOrGotos);
                                    line = CommentHelper.CommentOut(line);
                                    break;
                                }

                                // The synchronized body is kept as an ordinary block. The header
                                // is still written, with a message, and the SynchronizedBlock is
                                // pushed so that its closing brace pops it.
                                if (CodeText.MatchesAt(line, 0, "synchronized", true, true))
                                {
                                    ConversionMessages.AddMessage(MessageKind.SynchronizedBlock);
                                    StatementRewriter.EnsureBlockBody(lines, lineIndex);
                                    BlockStack.Push(new ConvState(BlockType.SynchronizedBlock));
                                }
                                else
                                {
                                    if (nextLineBeginsBlock && CodeText.MatchesAt(line, 0, Keywords.Try, true, true))
                                    {
                                        // A restructured try has moved lineIndex and inserted
                                        // lines, so this call writes nothing. Otherwise the line
                                        // is now a "with ...:" header and is appended.
                                        ConvertTryWithResources(ref line, lines, ref lineIndex, out bool tryRestructured);

                                        if (!tryRestructured)
                                            break;

                                        return;
                                    }

                                    // Any other declaration is a local variable. Its type
                                    // information is registered, and a type hint may come back.
                                    if (CodeParser.IsDeclaration(line))
                                    {
                                        DeclarationConverter.ConvertLocalDeclaration(ref line, lines, ref startIndex, this, out typeHintWording);
                                        isVariableDeclaration = true;
                                    }
                                }
                            }
                        }

                        // These rewrites apply to every method-logic line, whatever branch it took
                        // above.
                        StatementRewriter.ConvertThisConstructorCall(ref line);

                        // Splits side effects such as increments out of the statement. For a
                        // do-while tail it also returns the converted condition, which is written
                        // on the next line once the line itself is finished.
                        StatementRewriter.SeparateSideEffects(ref line, lines, lineIndex, output, isDoWhileConditional, out convertedDoWhileConditional, this, "");

                        // References to members inherited from the base class (given by its
                        // registry key) or to constants of implemented interfaces are made explicit.
                        InheritedMembers.QualifyReferences(ref line, JavaClassTracker.Instance.BaseClassKey);

                        ConvertStaticAccessThroughInstance(ref line);
                        ConvertCastArguments(ref line);
                    }

                    if (declarationType is DeclarationType.MethodLogic or DeclarationType.FieldDeclaration
                        or DeclarationType.StandardMethodHeader or DeclarationType.ConstructorMethodHeader)
                    {
                        // The flag tells RemovePackagePrefixes whether the line declares a
                        // variable or a field.
                        KnownPackages.RemovePackagePrefixes(ref line, isVariableDeclaration || isFieldDeclaration);
                    }

                    // Expression-level rewriting, shared by method bodies and field initializers.
                    // The order matters, because each pass works on the text left by the one
                    // before.
                    if (declarationType == DeclarationType.MethodLogic || declarationType == DeclarationType.FieldDeclaration)
                    {
                        CheckUnsignedRightShift(ref line);

                        ConvertInstanceOf(ref line, output, lines, lineIndex, this);

                        line = CodeText.ReplaceCode(line, ".class.getName()", ".__name__", true, true);
                        StatementRewriter.ConvertClassObjects(ref line, isFieldDeclaration || isVariableDeclaration);

                        MemberRegistry.Instance.AddOuterInstanceArguments(ref line, false);
                        MemberRegistry.Instance.RewriteNestedClassReferences(ref line, false);
                        ClassStructureHelper.ConvertQualifiedThis(ref line);

                        string className = JavaClassTracker.Instance.GetSimpleClassName();

                        // These registry passes resolve field, local and method references against
                        // the current class. The flag tells each pass whether the line is itself a
                        // declaration.
                        MemberRegistry.Instance.ConvertFieldReferences(ref line, className, isVariableDeclaration || isFieldDeclaration, this);
                        MemberRegistry.Instance.ConvertOuterClassFieldReferences(ref line, className, isVariableDeclaration || isFieldDeclaration, this);
                        MemberRegistry.Instance.ConvertQualifiedFieldReferences(ref line, className, isVariableDeclaration || isFieldDeclaration, this);

                        // ConvertLocalVariableReferences only runs for method logic, never for field initializers.
                        if (declarationType == DeclarationType.MethodLogic)
                            MemberRegistry.Instance.ConvertLocalVariableReferences(ref line, className, isVariableDeclaration, this);

                        MemberRegistry.Instance.ConvertMethodCalls(ref line, className, isVariableDeclaration || isFieldDeclaration, this);
                        MemberRegistry.Instance.ConvertOuterClassMethodCalls(ref line, className, isVariableDeclaration || isFieldDeclaration, this);
                        MemberRegistry.Instance.ConvertConstructorCalls(ref line, isVariableDeclaration || isFieldDeclaration, this);
                        MemberRegistry.Instance.ConvertQualifiedMethodCalls(ref line, className, isVariableDeclaration || isFieldDeclaration, this);

                        JavaToPythonMethodTranslator.TranslateArraysMethods(ref line);

                        StatementRewriter.ConvertArrayLength(ref line);
                    }
                }

                // Library calls are translated only in method logic. Field initializers and
                // headers skip this stage.
                if (declarationType == DeclarationType.MethodLogic)
                {
                    // Lambda parameters registered while converting a top-level line are removed
                    // here. A nested conversion keeps them, since it runs while an enclosing line
                    // is still being converted.
                    if (!isNestedConversion)
                        MemberRegistry.Instance.RemoveLambdaParameters();

                    StatementRewriter.ConvertMethodReferences(ref line);
                    StatementRewriter.RewriteAfterMethodReferences(ref line);
                    WrapperConversions.ReplaceWrapperConstants(ref line, isVariableDeclaration);
                    JavaToPythonMethodTranslator.TranslateStringFormat(ref line);
                    JavaToPythonMethodTranslator.TranslateWrapperClassMethods(ref line);

                    JavaToPythonMethodTranslator.TranslateObjectsMethods(ref line);
                    JavaToPythonMethodTranslator.TranslateObjectMethods(ref line, Imports);
                    ConvertEnumValueCalls(ref line);
                    JavaToPythonMethodTranslator.TranslateMathMethods(ref line, _staticImports, Imports);

                    // Any "math." use other than math.pow is recorded once in Imports by AddMathImport.
                    // math.pow alone does not trigger it.
                    int mathIndex = -1;
                    // Scans each whole-word "math." from left to right and stops at the first one
                    // that is not "math.pow(". Example: "math.pow(a, 2) + math.sqrt(b)" requests
                    // the import at the second match.
                    while ((mathIndex = CodeText.IndexOfWord(line, "math.", mathIndex + 1, true)) > -1)
                    {
                        if (!CodeText.MatchesAt(line, mathIndex, "math.pow(", false, true))
                        {
                            Imports.AddMathImport();
                            break;
                        }
                    }

                    RemoveUnboxingCalls(ref line);
                    JavaToPythonMethodTranslator.TranslateCharacterMethods(ref line, _staticImports);
                    JavaToPythonMethodTranslator.TranslateSystemMethods(ref line, _staticImports);
                    JavaToPythonMethodTranslator.TranslateStringLiteralMethods(ref line);
                    JavaToPythonMethodTranslator.TranslateBigInteger(ref line);
                    JavaToPythonMethodTranslator.TranslateDateTime(ref line, Imports);
                }

                // Runs for every line kind, including class headers, so renamed reserved type
                // names are replaced everywhere.
                ReservedWords.RenameReplacedTypes(ref line);

                if (declarationType is DeclarationType.MethodLogic or DeclarationType.FieldDeclaration)
                {
                    StatementRewriter.RemoveExplicitTypeArguments(ref line);

                    // Turns "new" expressions into Python constructor calls, list literals or dict
                    // literals. ConvertCollectionConstructors then works on that result.
                    ConvertNewExpressions(ref line);

                    StatementRewriter.ConvertCollectionConstructors(ref line);
                }
            }
            while (false);

            // The hint text goes right after the declared name. With the hint text ": int", "x =
            // 5" becomes "x: int = 5", and a line without "=" just gets the text appended: "x"
            // becomes "x: int".
            if (typeHintWording?.Length > 0)
            {
                int equalsIndex = line.IndexOf('=');
                if (equalsIndex > -1)
                    line = line[..equalsIndex].TrimEnd() + typeHintWording + " = " + line[(equalsIndex + 1)..].TrimStart();
                else
                    line = line + typeHintWording;
            }

            // Messages collected for this line are written into output before the line itself.
            if (!isNestedConversion)
                ConversionMessages.InsertMessages(output);

            // Text produced for the class header goes in front of its final colon. The header's
            // own colon is trimmed first and added back after the inserted text.
            if (allocatedFieldInitialization?.Length > 0)
            {
                ReservedWords.RenameReplacedTypes(ref allocatedFieldInitialization);
                line = line.TrimEnd(':') + allocatedFieldInitialization + ":";

                allocatedFieldInitialization = "";
            }

            // Lines are joined with CRLF, with no separator before the first one. A trailing Java
            // semicolon is dropped here, which is why earlier steps may leave ";" on the line.
            if (output.Length == 0)
                output.Append(line.TrimEnd(';'));
            else
                output.Append("\r\n" + line.TrimEnd(';'));

            if (singleLineComment?.Length > 0)
                output.Append(" " + CommentHelper.Marker + singleLineComment);

            if (isDoWhileConditional && convertedDoWhileConditional?.Length > 0)
            {
                // The condition's side effects, split out earlier, are converted separately by a
                // nested run and written on the next line at the same indentation.
                string nextLine = CodeText.GetIndent(line) + MainPass.ExecuteNested(convertedDoWhileConditional, true, null, false).TrimStart();
                output.Append("\r\n" + nextLine);
            }

            // The do-while's block ends at its "while" tail, not at a brace. It is popped here,
            // and locals registered deeper than the remaining blocks are discarded.
            if (convertedDoWhile && BlockStack.Count > 0)
            {
                PopBlock(false, out _, out _, out _, out _);

                MemberRegistry.Instance.TrimLocals(BlockStack.Count + 1);
            }

            // In a snippet without a closing brace, the last code line of a method body also ends
            // the method, so the per-method state is reset and queued classes are inserted.
            if (IsInMethodBody && !isNestedConversion && ConversionState.IsSnippet && CodeParser.FindNextCodeLine(lines, lineIndex + 1) == -1)
                FinishMethod(line, lines, ref startIndex, output);
        }
        catch (Exception ex)
        {
            // An exception in any step is recorded as a conversion error instead of stopping the
            // run. Whatever had already been appended to output stays there.
            ConversionMessages.AddConversionError(output, isNestedConversion, ex);
        }
    }

    /// <summary>
    /// Ends the current method: leaves it in the class tracker, clears the body, constructor and
    /// static flags and the return converter, writes any pending static-initializer call, resets
    /// method scope, and inserts queued anonymous classes at lineIndex.
    /// </summary>
    private void FinishMethod(string line, List<string> lines, ref int lineIndex, StringBuilder output)
    {
        JavaClassTracker.Instance.ExitMethod();
        IsInMethodBody = false;
        _isInConstructor = false;
        _isStaticMethod = false;
        _currentMethod = null;

        if (_hasStaticInitializer)
        {
            // The call is written at class level. Its indentation is the method's indentation with
            // the length of Indentation.Unit removed.
            output.Append("\r\n\r\n" + CodeText.ReduceIndent(CodeText.GetIndent(line), Indentation.Unit.Length) + "_static_initializer()");
            _hasStaticInitializer = false;
        }

        ScopeResets.ResetMethod();
        AnonymousClasses.InsertQueuedClasses(lines, ref lineIndex);
    }

    private void ConvertMethodHeader(ref string line, List<string> lines, int lineIndex, StringBuilder output)
    {
        IsInMethodBody = true;
        // A method is static when its header contains the keyword "static".
        _isStaticMethod = CodeText.IndexOfWord(line, Keywords.Static, 0, true) > -1;

        _isInConstructor = false;
        JavaClassTracker.Instance.EnterMethod(CodeText.GetMethodHeader(lines, lineIndex));
        StatementRewriter.AddMethodTypeParameters(TypeVariables);

        // Converts parameters and modifiers. It returns the method name, the parsed return type
        // and the count of named arguments, which are used below.
        MethodDeclarationConverter.ConvertMethodDeclaration(ref line, JavaClassTracker.Instance.GetSimpleClassName(), false, out _, out string methodName, out ParsedType methodInfo, true, this, out int namedArguments, false);

        // More than one registered method with this name means overloads, which Python cannot keep
        // apart, since a later def with the same name replaces the earlier one.
        if (methodName.Length > 0 && MemberRegistry.Instance.CountMethods(methodName) > 1)
            ConversionMessages.AddMessage(MessageKind.MethodOverloads);

        if (methodName == "_static_initializer")
            _hasStaticInitializer = true;

        // Built from the parsed return type, so return statements in this body can be converted to
        // that type.
        if (methodInfo is not null)
            _currentMethod = new VariableTypeConverter(methodInfo.TypeName, methodInfo.TypeArguments, methodInfo.ArrayBrackets);
        else
            _currentMethod = null;

        line = CodeText.ReplaceFirstCode(line, Keywords.Final + " ", "", false, true);

        bool mainMethodDetected = false;
        // Counts as the entry method only if it is static, named "main", its converted header
        // starts with "static main(", and it has exactly one parameter.
        if (_isStaticMethod && methodName == "main" && CodeText.MatchesAt(line, 0, "static main(", true, true))
        {
            int index = line.IndexOf('(');
            if (Brackets.FindClosingBracket(line, index) > -1)
            {
                string arg = Brackets.GetContents(line, index);
                if (arg.Length > 0 && CodeText.SplitOutsideBrackets(arg, ',', false).Count == 1)
                {
                    mainMethodDetected = true;
                    if (Options.MainFunctionOptions.GeneratePythonMainFunction)
                        HelperClassesHandling.BuildMainFunction();
                }
            }
        }

        // Entry methods keep their name. Other methods take the converted name from the registry
        // when one exists, and the local methodName follows it so later renames use the new name.
        if (!mainMethodDetected && MemberRegistry.Instance.TryGetConvertedMethodName(out string converted, out ClassInfoCS adjustNamedArgsType))
        {
            if (adjustNamedArgsType != ClassInfoCS.None)
                MemberRegistry.Instance.HandleSpecialKind(methodName, adjustNamedArgsType);

            line = CodeText.ReplaceFirstCode(line, methodName, converted, false, true);
            methodName = converted;
        }

        if (_isStaticMethod)
        {
            // The decorator is written to output now, ahead of the def line, which is only
            // appended once ConvertLine finishes.
            output.Append("\r\n" + CodeText.GetIndent(line) + "@staticmethod");
            line = CodeText.ReplaceFirstCode(line, "static ", "", false, true);
        }
        else
        {
            FunctionalInterfaces.RenameImplementingMethod(ref line, ref methodName, namedArguments, !_isStaticMethod);

            int startingParenthesisIndex = line.IndexOf('(');
            // "self" goes first in the parameter list: "foo()" becomes "foo(self)" and "foo(a)"
            // becomes "foo(self, a)".
            if (startingParenthesisIndex > -1)
                line = line.Insert(startingParenthesisIndex + 1, CodeText.NextNonSpaceChar(line, startingParenthesisIndex + 1) == ')' ? "self" : "self, ");
        }

        // "def" goes after the indentation and a colon at the end, so "  foo(self)" becomes "  def
        // foo(self):".
        line = CodeText.GetIndent(line) + "def " + line.TrimStart() + ":";

        StatementRewriter.EnsureBlockBody(lines, lineIndex);
        BlockStack.Push(new ConvState(BlockType.MethodBlock));
    }

    /// <summary>
    /// Converts a constructor header into "def __init__(self, ...):". It first edits the Java body
    /// lines: chained this/super calls, an implicit super() call, the outer-instance parameter and
    /// assignment, and the field-initializer lines. The lines it inserts are converted by later
    /// ConvertLine calls as ordinary statements.
    /// </summary>
    private void ConvertConstructorHeader(ref string line, List<string> lines, int lineIndex)
    {
        IsInMethodBody = true;
        _isStaticMethod = CodeText.IndexOfWord(line, Keywords.Static, 0, true) > -1;

        _isInConstructor = true;
        _currentMethod = null;
        JavaClassTracker.Instance.EnterMethod(CodeText.GetMethodHeader(lines, lineIndex));
        StatementRewriter.AddMethodTypeParameters(TypeVariables);

        MethodDeclarationConverter.ConvertMethodDeclaration(ref line, JavaClassTracker.Instance.GetSimpleClassName(), false, out _, out string methodName, out ParsedType _, true, this, out _, true);

        // Body edits are only made when the next code line is an opening brace on its own. A brace
        // on the header line leaves the body untouched.
        int openBraceLine = CodeParser.FindNextCodeLine(lines, lineIndex + 1);

        if (openBraceLine > -1 && CodeText.MatchesAt(lines[openBraceLine], 0, '{', true))
        {
            // Non-static constructors, outside an enum, get an outer instance parameter when
            // JavaClassTracker.IsInnerInstanceClass is set.
            bool innerClassScope = !_isStaticMethod && !_isInEnum && JavaClassTracker.Instance.IsInnerInstanceClass;

            int firstBodyLine = CodeParser.FindNextCodeLine(lines, openBraceLine + 1);

            int endBraceIndex = Unconverted.FindBlockEnd(lines, openBraceLine);
            if (endBraceIndex > -1)
            {
                // Starts one line after the first body statement, since a this( or super( call in
                // first place is the usual form. Any later such call gets the
                // FlexibleConstructorBody message attached to its own line.
                for (int i = firstBodyLine + 1; i < endBraceIndex; i++)
                {
                    if (CodeText.MatchesAt(lines[i], 0, "this(", true, true)
                        || CodeText.MatchesAt(lines[i], 0, "super(", true, true))
                    {
                        ConversionMessages.AttachMessage(lines, i, MessageKind.FlexibleConstructorBody);
                        break;
                    }
                }
            }

            string bodyFirstLine = lines[firstBodyLine];

            string startOfLine = CodeText.GetIndent(line);
            // When IndentReduction is above zero, inserted lines are indented one level less.
            if (JavaClassTracker.Instance.IndentReduction > 0 && startOfLine.Length > Indentation.Unit.Length)
                startOfLine = startOfLine[Indentation.Unit.Length..];

            // At most one of these two is true, and only for a chained call that is the first body
            // statement.
            bool chainedThisCall = CodeText.MatchesAt(bodyFirstLine, 0, "this(", true, true);
            bool chainedSuperCall = !chainedThisCall && CodeText.MatchesAt(bodyFirstLine, 0, "super(", true, true);

            int insertIndex = openBraceLine;

            // Lines inserted from here on go in relative to the chain call, so the outer-instance
            // assignment comes after it.
            if (chainedThisCall || chainedSuperCall)
            {
                insertIndex = firstBodyLine;

                if (innerClassScope)
                {
                    if (chainedThisCall)
                    {
                        int paramListStart = bodyFirstLine.IndexOf('(');
                        string args = Brackets.GetInnerText(bodyFirstLine, paramListStart);
                        // The chained constructor also takes the outer instance: "this(a);"
                        // becomes "this(outerInstance, a);" and "this();" becomes
                        // "this(outerInstance);".
                        bodyFirstLine = bodyFirstLine.Insert(paramListStart + 1, args.Length == 0 ? "outerInstance" : "outerInstance, ");
                        lines[firstBodyLine] = bodyFirstLine;
                    }
                    else if (chainedSuperCall)
                    {
                        TypeReference outerType = MemberRegistry.Instance.GetBaseType(JavaClassTracker.Instance.ClassName, JavaClassTracker.Instance.CurrentTypeParameterCount);
                        if (outerType is not null)
                        {
                            int paramListStart = bodyFirstLine.IndexOf('(');
                            string args = bodyFirstLine[paramListStart..];
                            if (!CodeText.MatchesAt(args, 1, "outerInstance", true, true))
                            {
                                // A throwaway "x = new Base(args)" statement is built so that
                                // AddOuterInstanceArguments adds the outer-instance argument just
                                // as it would for a new expression. The argument list from "("
                                // onwards is then put back after "super".
                                string forInference = "x = new " + outerType.Name + outerType.TypeArguments + args;
                                MemberRegistry.Instance.AddOuterInstanceArguments(ref forInference, false);
                                int index = forInference.IndexOf('(');
                                if (index > -1)
                                {
                                    bodyFirstLine = CodeText.GetIndent(bodyFirstLine) + Keywords.Super + forInference[index..];
                                    lines[firstBodyLine] = bodyFirstLine;
                                }
                            }
                        }
                    }
                }
            }
            else if (innerClassScope)
            {
                // An inner class with no chained call gets an explicit "super(...)" line with the
                // outer-instance argument, when the base class found in the registry takes an
                // outer instance.
                TypeReference outerType = MemberRegistry.Instance.GetBaseType(JavaClassTracker.Instance.ClassName, JavaClassTracker.Instance.CurrentTypeParameterCount);
                if (outerType is not null)
                {
                    ClassConversionCS outerTypeState = MemberRegistry.Instance.GetClassByKey(outerType.Name);
                    if (outerTypeState is not null && outerTypeState.TakesOuterInstance)
                    {
                        string typeArgs = ClassStructureHelper.GetOuterInstanceArgument(outerType.SimpleName, JavaClassTracker.Instance.OuterClassName);
                        insertIndex = firstBodyLine;
                        // A constructor with no explicit chain still calls the outer type's base
                        // constructor, when that state's TakesOuterInstance is set.
                        lines.Insert(insertIndex, Keywords.Super + "(" + typeArgs + ");");
                    }
                }
            }
            else if (JavaClassTracker.Instance.BaseClassKey.Length > 0
                && MemberRegistry.Instance.GetClassByKey(JavaClassTracker.Instance.BaseClassKey) is not null)
            {
                // Java calls a user base class's no-argument constructor implicitly; Python only
                // runs it when the call is written.
                insertIndex = firstBodyLine;
                lines.Insert(insertIndex, Keywords.Super + "();");
            }

            ClassConversionCS methodState = MemberRegistry.Instance.CurrentClassInfo;

            // An outerInstance parameter is added unless one is already present.
            // "this.outerInstance = outerInstance;" is inserted after the chain or super line, and
            // outerInstance is registered as a local at depth 0, with the outer class as its type.
            if (innerClassScope)
            {
                int parenthesisLocation = line.IndexOf('(');
                string parameters = Brackets.GetContents(line, parenthesisLocation);
                if (StringHelper.IndexOf(parameters, "outerInstance") == -1)
                {
                    string owningClass = JavaClassTracker.Instance.OuterClassTypeParameters;
                    if (parameters.Length == 0)
                        line = line.Insert(parenthesisLocation + 1, "outerInstance");
                    else
                        line = line.Insert(parenthesisLocation + 1, "outerInstance, ");

                    insertIndex++;
                    lines.Insert(insertIndex, startOfLine + Indentation.Unit + "this.outerInstance = outerInstance;");
                    MemberRegistry.Instance.AddLocalVariable("outerInstance", 0, false, owningClass, "", JavaClassTracker.Instance.OuterClassName);

                    // A blank line separates the assignment from the field-initializer lines
                    // inserted next.
                    if (methodState is not null && methodState.HasFieldInitializers)
                    {
                        insertIndex++;
                        lines.Insert(insertIndex, "");
                    }
                }
            }

            if (!_isStaticMethod && methodState is not null && methodState.HasFieldInitializers)
            {
                // With one constructor, the field initializers are written inline. With several, a
                // call to the shared setup method is inserted, unless the body starts with this(,
                // whose target already runs the setup.
                if (methodState.ConstructorCount == 1)
                {
                    methodState.InsertFieldInitializers(lines, ref openBraceLine, startOfLine);
                }
                else if (methodState.ConstructorCount > 1)
                {
                    int nextNonEmptyLine = CodeParser.FindNextCodeLine(lines, openBraceLine + 1);
                    if (nextNonEmptyLine > -1 && !StringHelper.StartsWithOrdinal(lines[nextNonEmptyLine].TrimStart(), "this("))
                    {
                        openBraceLine++;
                        lines.Insert(openBraceLine, startOfLine + "this." + Indentation.InstanceInitializerName + "();");
                        openBraceLine++;
                        lines.Insert(openBraceLine, "");
                    }
                }
            }
        }

        // A static constructor only loses "static" and gets no "self".
        if (_isStaticMethod)
        {
            line = CodeText.ReplaceFirstCode(line, "static ", "", false, true);
        }
        else
        {
            // An instance constructor is renamed to "__init__" by replacing the class name.
            // Several constructors trigger a message, since Python allows only one __init__.
            string localClassName = JavaClassTracker.Instance.GetSimpleClassName();

            if (localClassName.Length > 0)
            {
                ClassConversionCS constructorState = MemberRegistry.Instance.CurrentClassInfo;
                if (constructorState is not null && constructorState.ConstructorCount > 1)
                    ConversionMessages.AddMessage(MessageKind.MultipleConstructors);

                line = CodeText.ReplaceFirstCode(line, localClassName, "__init__", false, true);
            }
            else
            {
                line = CodeText.ReplaceFirstCode(line, methodName, "__init__", false, true);
            }

            // "self" goes first, as for methods: "__init__()" becomes "__init__(self)".
            int selfInsertLocation = line.IndexOf('(');
            if (selfInsertLocation > -1)
            {
                line = line.Insert(selfInsertLocation + 1, CodeText.NextNonSpaceChar(line, selfInsertLocation + 1) == ')' ? "self" : "self, ");
            }
        }

        line = CodeText.GetIndent(line) + "def " + line.TrimStart() + ":";

        StatementRewriter.EnsureBlockBody(lines, lineIndex);
        BlockStack.Push(new ConvState(BlockType.ConstructorBlock));
    }

    /// <summary>
    /// Converts a for header. A classic three-part loop becomes a range or enumerate loop, or is
    /// left to the caller for a while rewrite. An enhanced for becomes "for name in iterable:",
    /// with the loop variable registered for the body's scope.
    /// </summary>
    private void ConvertForLoop(ref string line, List<string> lines, int lineIndex, out bool isWhileConversion)
    {
        isWhileConversion = false;
        int index = line.IndexOf('(');

        // A semicolon inside the header's parentheses, outside literals, marks the classic
        // three-part form.
        if (CodeText.IndexOfOutsideLiterals(Brackets.GetInnerText(line, index), ';', 0) > -1)
        {
            StatementRecognizer.SplitForHeader(line, out string prefix, out string middle, out string suffix);

            StatementRewriter.AnalyzeForLoop(prefix, middle, suffix, lines, lineIndex, out isWhileConversion, out string rangeTo, out string step, out string loopVariable, out string rangeFrom, out string declaration, out string collection);

            if (isWhileConversion)
                return;

            // A declared loop variable is registered at BlockStack.Count + 1, the depth of the
            // loop body about to be pushed.
            if (declaration.Length > 0)
            {
                CodeParser.SplitDeclaredType(declaration, out string typeName, out string firstVar, out string secondVar);
                MemberRegistry.Instance.AddLocalVariable(loopVariable, BlockStack.Count + 1, false, firstVar, secondVar, typeName);
            }

            // A zero-based count up to "coll.size()" in steps of one becomes enumerate. When
            // AnalyzeForLoop reports the collection "list", loop variable "i", range from "0" to
            // "list.size()" and step "+1", the header becomes "for i, _ in enumerate(list):".
            if (collection.Length > 0 && step == "+1" && rangeFrom == "0" && StringHelper.EndsWithOrdinal(rangeTo, ".size()"))
            {
                line = CodeText.GetIndent(line) + "for " + loopVariable + ", _ in enumerate(" + collection + "):";
                return;
            }

            // Otherwise a range loop. From "0" to "n" with step "+1" gives "for i in range(0,
            // n):"; any other step text is passed as the third argument.
            line = CodeText.GetIndent(line) + "for " + loopVariable + " in range(" + rangeFrom + ", " + rangeTo;

            if (step != "+1")
                line = line + ", " + step;

            line = line + "):";

            return;
        }

        // enhanced for statement
        int indexOfFirstColon = CodeText.IndexOfWord(line, ":", 0, true);
        int declarationStart = index + 1;
        // The declaration sits between "(" and the colon; the iterated expression follows the
        // colon, with its final character, the closing parenthesis, removed. "for (String s :
        // names)" gives "String s" and "names".
        string which = line.Substring(declarationStart, indexOfFirstColon - declarationStart).Trim();
        string iterated = line[(indexOfFirstColon + 1)..].TrimStart();
        iterated = iterated.Remove(iterated.Length - 1, 1).TrimEnd();

        // A declaration that ends with ")" is a record pattern. The line is still rewritten as a
        // plain for, with a message.
        if (which.EndsWith(')'))
        {
            ConversionMessages.AddMessage(MessageKind.ForLoopPatternVariable);
            line = CodeText.GetIndent(line) + "for " + which + " in " + iterated + ":";
            return;
        }

        // If the declaration cannot be parsed, the header is left unchanged.
        if (!DeclarationConverter.ParseDeclaration(which, false, out _, out string secondTypeArg, out List<string> variableNames, out _, out _, out string firstTypeArg, out _, out _, out _, out string? elementTypeName, out bool inferFromCollection))
            return;

        string variableName = variableNames[0];

        // The element type is inferred from the collection expression: keySet() takes the map's
        // first type argument, values() the second, entrySet() gives Map.Entry with the map's type
        // arguments, an explicit Iterable<T> gives T, and otherwise the type of the expression's
        // element "[0]".
        if (inferFromCollection)
        {
            string collectionExpression = line[(indexOfFirstColon + 1)..].Trim();
            string collectionSource = collectionExpression[..^1];

            if (StringHelper.EndsWithOrdinal(collectionSource, ".keySet()"))
            {
                if (TypeAnalyzer.SplitTypeName(collectionSource[..^".keySet()".Length], out _, out string keyMapTypeArgs, out _, false, false))
                    elementTypeName = GenericParameterFunctions.GetParameterAt(keyMapTypeArgs, 0);
            }
            else if (StringHelper.EndsWithOrdinal(collectionSource, ".values()"))
            {
                if (TypeAnalyzer.SplitTypeName(collectionSource[..^".values()".Length], out _, out string valueMapTypeArgs, out _, false, false))
                    elementTypeName = GenericParameterFunctions.GetParameterAt(valueMapTypeArgs, 1);
            }
            else if (StringHelper.EndsWithOrdinal(collectionSource, ".entrySet()"))
            {
                if (TypeAnalyzer.SplitTypeName(collectionSource[..^".entrySet()".Length], out _, out string entryMapTypeArgs, out _, false, false))
                {
                    elementTypeName = "java.util.Map.Entry";
                    firstTypeArg = entryMapTypeArgs;
                }
            }
            else if (TypeAnalyzer.SplitTypeName(collectionSource, out string assumedCollectionType, out string explicitTypeArgs, out _, false, false))
            {
                if (explicitTypeArgs.Length > 0 && (assumedCollectionType == "Iterable" || assumedCollectionType == "java.lang.Iterable"))
                {
                    CodeParser.SplitDeclaredType(GenericParameterFunctions.GetElementParameter(explicitTypeArgs), out string innerType, out string firstParam, out string secondParam);
                    elementTypeName = innerType;
                    firstTypeArg = firstParam;
                    secondTypeArg = secondParam;
                }
                else if (TypeAnalyzer.SplitTypeName(collectionSource + "[0]", out string innerType2, out string firstParam2, out string secondParam2, false, false))
                {
                    elementTypeName = innerType2;
                    firstTypeArg = firstParam2;
                    secondTypeArg = secondParam2;
                }
            }
        }

        // Registered at the depth of the loop body, as for classic loops.
        MemberRegistry.Instance.AddLocalVariable(variableName, BlockStack.Count + 1, false, firstTypeArg, secondTypeArg, elementTypeName);

        line = CodeText.GetIndent(line) + "for " + variableName + " in " + iterated + ":";
    }

    /// <summary>
    /// Converts an import line and sets shouldIgnore when the line should produce no output. Static
    /// imports are recorded and either dropped or commented out. Wildcard imports become "from pkg
    /// import *". Single-type imports are recorded and rewritten according to whether the class is
    /// defined in the converted code.
    /// </summary>
    private void ConvertImport(ref string line, out bool shouldIgnore)
    {
        shouldIgnore = false;

        // static imports
        if (CodeText.IndexOfWord(line, Keywords.Static, 0, true) > -1)
        {
            // A single static member is mapped to "Class.member", so bare uses are qualified.
            TypeNames.RecordImport(line, _importedTypeNames, _importedMemberNames, out _);

            // Static imports that TryRecordStaticImport recognizes are handled by the translators
            // through _staticImports, so the line itself is dropped.
            if (_staticImports.TryRecordStaticImport(line))
            {
                shouldIgnore = true;
                return;
            }

            if (Options.ImportOptions.IsIgnoredImport(line))
            {
                shouldIgnore = true;
                return;
            }

            // The package is taken from the identifier at the end of the line, after ";", "." and
            // "*" are trimmed. It is added to the imported packages when it is known and needs an
            // import.
            if (KnownPackages.TryGetKnownPackage(Identifiers.GetIdentifierBefore(line.TrimEnd(';', '.', '*'), -1), out string? namespaceInImport) && namespaceInImport.Length > 0
                && !KnownPackages.NeedsNoImport(namespaceInImport))
            {
                KnownPackages.AddImportedPackage(namespaceInImport);
            }

            ConversionMessages.AddMessage(MessageKind.JavaImportStaticCouldNotBeConverted);
            line = CommentHelper.CommentOut(line);

            return;
        }

        // Wildcard imports become "from pkg import *". Packages for which NeedsNoImport returns true are
        // dropped.
        if (line.Contains(".*"))
        {
            line = CodeText.ReplaceCode(line, ".*", "", false, true);
            string namespaceOfImport = Identifiers.GetIdentifierBefore(line.TrimEnd(';'), -1);

            if (KnownPackages.NeedsNoImport(namespaceOfImport))
            {
                shouldIgnore = true;
                return;
            }

            KnownPackages.AddImportedPackage(namespaceOfImport, out _);
            line = "from " + namespaceOfImport + " import *";
        }
        else if (line.IndexOf('.') > -1)
        {
            // The simple name is mapped to its full name for later lines. RecordImport may also
            // mark the import as one to drop.
            TypeNames.RecordImport(line, _importedTypeNames, _importedMemberNames, out bool ignoreImport);
            if (ignoreImport)
            {
                shouldIgnore = true;
                return;
            }

            string importTarget = Identifiers.GetIdentifierBefore(line.TrimEnd(';', ' '), -1);
            int lastDot = importTarget.LastIndexOf('.');

            // A class defined in the converted code is imported through its package: "import
            // a.b.C;" becomes "import a.b;", and the semicolon is trimmed when the line is
            // written.
            if (MemberRegistry.Instance.IsDefinedClass(importTarget) && lastDot > -1)
            {
                string namespaceName = importTarget[..lastDot];

                line = CodeText.GetIndent(line) + "import " + namespaceName + ";";
            }
            else if (TypeAnalyzer.IsSameType(Identifiers.GetLastWord(line.TrimEnd(';', ' '), -1), importTarget))
            {
                shouldIgnore = true;
                return;
            }
            else
            {
                // Leading lowercase parts, or parts such as "@x", form the module path. The first
                // other part starts the imported name. For example "java.util.Map.Entry" becomes
                // "from java.util import Map.Entry".
                string[] importParts = importTarget.Split('.');
                string newIdentifier = ""; // namespace parts pulled from front
                string classElement = ""; // the part of the import that is not part of a namespace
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
                        line = CommentHelper.CommentOut(line);
                        return;
                    }
                }

                // When no part starts lowercase there is no module path, and the line is left as
                // it was.
                if (newIdentifier.Length > 0)
                    line = "from " + newIdentifier + " import " + classElement;
            }
        }

        // The final check of ImportOptions.IsIgnoredImport runs on the converted text, so some imports may only be
        // dropped after rewriting.
        if (Options.ImportOptions.IsIgnoredImport(line))
            shouldIgnore = true;
    }

    /// <summary>
    /// Classifies the line with GetControlLineType. Braces are matched against BlockStack: a
    /// closing brace pops a block and may end a method, class, interface or enum. "else", "try",
    /// "finally" and "do" become Python headers and push their blocks. Break and continue get their
    /// switch and loop handling.
    /// </summary>
    private void ConvertBlockLine(ref string line, out bool isBlockLine, out bool skipRestOfLine, bool isNestedConversion, StringBuilder output, List<string> lines, ref int lineIndex, ref int startIndex, ref string? singleLineComment)
    {
        skipRestOfLine = false;

        TypesOfControlLine lineContents = TypeNames.GetControlLineType(line, _isInEnum);

        if (lineContents == TypesOfControlLine.None)
        {
            isBlockLine = false;
            return;
        }

        isBlockLine = true;

        if (lineContents == TypesOfControlLine.OpeningBrace)
        {
            ConvState? currentBlock;
            if (BlockStack.Count > 0)
                currentBlock = BlockStack.Peek();
            else
                currentBlock = new ConvState(BlockType.UnknownBlock);

            // A brace that no header is waiting for either gets merged away by ClassStructureHelper, which then
            // rereads the line before it, or opens an unnamed block. Both kinds must be popped by
            // a matching closing brace.
            if (BlockStack.Count == 0 || currentBlock.State != BlockState.WaitingForOpeningBrace)
            {
                // Inside a method, interface or enum, the flag passed here lets
                // OpensInitializerBlock tell a stray block from an instance initializer. For an
                // anonymous class, the initializer becomes a constructor; otherwise its lines are
                // taken out of the list.
                if (TypeNames.OpensInitializerBlock(lines, lineIndex, IsInMethodBody || JavaClassTracker.Instance.CurrentClassKind == ClassKind.InterfaceType || _isInEnum))
                {
                    if (JavaClassTracker.Instance.IsCurrentClassAnonymous)
                        ClassStructureHelper.InsertDoubleBraceConstructor(lines, lineIndex);
                    else
                    {
                        List<string> removedLines = new List<string>();
                        ClassStructureHelper.RemoveInitializerBlock(lines, lineIndex, removedLines);
                    }

                    // The list was edited around the brace. Moving the index back one makes the
                    // caller's next line the one now at this position.
                    lineIndex--;
                }
                else
                {
                    BlockStack.Push(new ConvState(BlockType.UnknownBlock, BlockState.WaitingForClosingBrace));
                }
            }
            else if (currentBlock.State == BlockState.WaitingForOpeningBrace)
            {
                // The brace a header was waiting for. Nothing is written for it; the block now
                // waits for its closing brace.
                currentBlock.WaitForClosingBrace();
            }

            skipRestOfLine = true;
            return;
        }

        if (lineContents == TypesOfControlLine.ClosingBrace)
        {
            if (BlockStack.Count > 0)
            {
                // A closing brace ending a switch also drops its SwitchConverter, so the case
                // labels that follow match the enclosing switch.
                if (BlockStack.Peek().Type == BlockType.SwitchBlock && SwitchStack.Count > 0)
                    SwitchStack.Pop();

                // The top block is removed even when PopBlock returns null because its opening
                // brace was never seen. In that case no closing text is written.
                ConvState? blockEnded = PopBlock(true, out bool classEnded, out bool methodEnded, out bool interfaceEnded, out bool enumEnded);

                // The method is finished before any class pop, so FinishMethod's output and
                // inserted lines still belong to the class that contains the method.
                if (methodEnded)
                    FinishMethod(line, lines, ref startIndex, output);

                if (classEnded)
                {
                    ScopeResets.ResetType();

                    // Queued anonymous classes are discarded when a class ends, unless the ending
                    // class's own name contains "AnonymousInnerClass".
                    if (StringHelper.IndexOf(JavaClassTracker.Instance.GetSimpleClassName(), "AnonymousInnerClass") == -1)
                        AnonymousClasses.DropQueuedClasses();
                }

                if (classEnded || interfaceEnded)
                    JavaClassTracker.Instance.PopClass();

                if (!isNestedConversion)
                    ConversionMessages.InsertMessages(output);

                // Messages are flushed first, so they come before whatever closing text the ended
                // block writes.
                if (blockEnded is not null)
                    blockEnded.AppendClosingLine(line, output, ref singleLineComment, IsInMethodBody);

                // Locals registered deeper than the remaining blocks go out of scope.
                MemberRegistry.Instance.TrimLocals(BlockStack.Count + 1);

                if (enumEnded)
                {
                    _isInEnum = false;
                    _enumConverter.Reset();
                }

                skipRestOfLine = true;
                return;
            }
            else
            {
                // A closing brace with no open block only trims locals. ConvertLine then appends
                // the brace text as it is.
                MemberRegistry.Instance.TrimLocals(BlockStack.Count + 1);
                return;
            }
        }

        if (lineContents == TypesOfControlLine.Else)
        {
            line += ":";
            StatementRewriter.EnsureBlockBody(lines, lineIndex);
            BlockStack.Push(new ConvState(BlockType.ElseBlock));
            return;
        }

        if (lineContents == TypesOfControlLine.Break)
        {
            // ToArray lists the top of the stack first. A break is dropped when the innermost
            // block is a switch, or an unnamed block directly inside one, since Python's match
            // cases do not fall through. Any other break is appended unchanged.
            ConvState[] blocks = BlockStack.ToArray();

            if ((blocks.Length >= 1 && blocks[0].Type == BlockType.SwitchBlock)
                  || (blocks.Length >= 2 && blocks[1].Type == BlockType.SwitchBlock && blocks[0].Type == BlockType.UnknownBlock))
            {
                skipRestOfLine = true;
                return;
            }
        }
        else if (lineContents == TypesOfControlLine.Continue)
        {
            // In a while loop rewritten from a for, the step expression is written before
            // "continue", so it still runs.
            ConvState? loopBlock = FindEnclosingLoop();
            if (loopBlock is not null && loopBlock.ExitText.Length > 0)
            {
                output.Append("\r\n" + CodeText.GetIndent(line) + loopBlock.ExitText.TrimStart());
                return;
            }
        }
        else if (lineContents == TypesOfControlLine.Try)
        {
            // "try" also marks the code as method body, so a try block in a snippet is treated as
            // statements.
            IsInMethodBody = true;
            line = line + ":";
            StatementRewriter.EnsureBlockBody(lines, lineIndex);
            BlockStack.Push(new ConvState(BlockType.TryBlock));
        }
        else if (lineContents == TypesOfControlLine.Finally)
        {
            line = line + ":";
            StatementRewriter.EnsureBlockBody(lines, lineIndex);
            BlockStack.Push(new ConvState(BlockType.FinallyBlock));
        }
        else if (lineContents == TypesOfControlLine.Do)
        {
            // A do-while becomes a flag-driven while loop. At depth 1 it writes "loop_condition =
            // True" then "while loop_condition:". The tail "while (...)" later assigns the
            // condition to that flag at the end of the body.
            IsInMethodBody = true;
            Unconverted.AddMissingBraces(lines, lineIndex);
            _doWhileDepth++;
            string indent = CodeText.GetIndent(line);
            if (_doWhileDepth > 1)
            {
                output.Append("\r\n" + indent + "loop_condition" + _doWhileDepth + " = True");
                line = indent + "while loop_condition" + _doWhileDepth + ":";
            }
            else
            {
                output.Append("\r\n" + indent + "loop_condition = True");
                line = indent + "while loop_condition:";
            }
            StatementRewriter.EnsureBlockBody(lines, lineIndex, true);
            BlockStack.Push(new ConvState(BlockType.DoWhileBlock));
        }
    }

    /// <summary>
    /// Finds each "-&gt;" outside literals that follows ")" and converts the parameter list inside
    /// those parentheses. Lines ending in "-&gt;" keep their parameters, as do lambdas with an
    /// empty list.
    /// </summary>
    private void ConvertLambdaParameters(ref string line)
    {
        int index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(line, "->", index + 1, true)) > 0)
        {
            if (AppCore.IsAborted)
                return;

            if (CodeText.PreviousNonSpaceChar(line, index - 1) == ')')
            {
                int endParenthIndex = line.LastIndexOf(')', index - 1);

                int startParenthIndex = Brackets.FindOpeningBracket(line, endParenthIndex);
                if (startParenthIndex > -1)
                {
                    string inner = Brackets.GetContents(line, startParenthIndex, endParenthIndex);

                    if (inner.Length > 0 && !StringHelper.EndsWithOrdinal(line, "->"))
                    {
                        string convertedInner = MethodDeclarationConverter.ConvertParameters(inner, true, true, -1, this);

                        line = StringHelper.ReplaceAt(line, startParenthIndex + 1, endParenthIndex - startParenthIndex - 1, convertedInner);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Converts a catch header into an except clause and pushes a CatchBlock. "catch (IOException
    /// e)" becomes "except &lt;Python name&gt; as e:" using ToPythonExceptionName, and a header
    /// without parentheses becomes a bare "except:".
    /// </summary>
    private void ConvertCatch(ref string line, List<string> lines, int lineIndex)
    {
        int index = line.IndexOf('(');

        if (index > -1)
        {
            string exception = Brackets.GetContents(line, index);

            // A multi-catch "A | B e" becomes "except (A, B) as e:". The variable named by the
            // last item belongs to the whole tuple.
            if (exception.IndexOf('|') > -1)
            {
                List<string> exceptions = CodeText.SplitOutsideBrackets(exception, '|', false);
                line = CodeText.GetIndent(line) + "except (";
                string tupleVariable = "";

                for (int i = 0; i < exceptions.Count; i++)
                {
                    if (i > 0)
                        line = line + ", ";

                    string exceptionName = exceptions[i].Trim();

                    int nameIndex = exceptionName.IndexOf(' ');
                    if (nameIndex == -1)
                    {
                        line = line + JavaTypes.ToPythonExceptionName(exceptionName);
                    }
                    else
                    {
                        string exceptionType = exceptionName[..nameIndex];
                        string exceptionVarName = exceptionName[nameIndex..].Trim();
                        line = line + JavaTypes.ToPythonExceptionName(exceptionType);
                        tupleVariable = exceptionVarName;
                    }
                }

                line = line + ")" + (tupleVariable.Length > 0 ? " as " + tupleVariable : "") + ":";
            }
            else
            {
                // A "final" parameter modifier is removed from both the parsed text and the line,
                // with a message.
                if (StringHelper.StartsWithOrdinal(exception, Keywords.Final + " "))
                {
                    exception = exception[(Keywords.Final.Length + 1)..];
                    line = CodeText.ReplaceCode(line, "(final ", "(", false, true);
                    ConversionMessages.AddMessage(MessageKind.FinalCatchParameter);
                }

                if (exception.Contains(' '))
                {
                    string variable = Identifiers.GetLastWord(exception, -1);
                    string exceptionWithType = exception[..exception.LastIndexOf(' ')].TrimEnd();

                    CodeParser.SplitDeclaredType(exceptionWithType, out string typeName, out string firstVar, out string secondVar);

                    // The exception variable is only registered when a later line mentions it. It
                    // is registered at the current BlockStack.Count, since the catch block is
                    // pushed only after this.
                    if (Unconverted.TryFindCodeLine(lines, variable, lineIndex + 1, false, false, out _))
                        MemberRegistry.Instance.AddLocalVariable(variable, BlockStack.Count, false, firstVar, secondVar, typeName);

                    line = CodeText.GetIndent(line) + "except " + JavaTypes.ToPythonExceptionName(typeName) + " as " + variable + ":";
                }
                else
                {
                    line = CodeText.GetIndent(line) + "except " + JavaTypes.ToPythonExceptionName(exception) + ":";
                }
            }
        }
        else
        {
            line = CodeText.GetIndent(line) + "except:";
        }

        StatementRewriter.EnsureBlockBody(lines, lineIndex);
        BlockStack.Push(new ConvState(BlockType.CatchBlock));
    }

    /// <summary>
    /// Converts a body-less (abstract) method header. It inserts a Java stub body "{", "pass", "}"
    /// right after the header, which later calls convert and match against the MethodBlock pushed
    /// here. Each insert uses the same index, so the three lines are inserted in reverse order to
    /// end up in the right order.
    /// </summary>
    private void ConvertAbstractMethodHeader(ref string line, List<string> lines, int lineIndex)
    {
        JavaClassTracker.Instance.EnterMethod(CodeText.GetMethodHeader(lines, lineIndex));
        StatementRewriter.AddMethodTypeParameters(TypeVariables);

        line = CodeText.ReplaceFirstCode(line, "abstract ", "", false, true);
        // The ";" goes first: the declaration converter appends the return type hint.
        line = line.TrimEnd().TrimEnd(';');
        MethodDeclarationConverter.ConvertMethodDeclaration(ref line, JavaClassTracker.Instance.GetSimpleClassName(), false, out _, out string newMethodName, out ParsedType _, false, this, out _, false);
        line = CodeText.ReplaceFirstCode(line, Keywords.Final + " ", "", false, true);

        IsInMethodBody = true;

        line = CodeText.GetIndent(line) + "def " + line.TrimStart().TrimEnd(';');

        lines.Insert(lineIndex + 1, CodeText.GetIndent(line) + "}");
        lines.Insert(lineIndex + 1, CodeText.GetIndent(line) + Indentation.Unit + "pass");
        lines.Insert(lineIndex + 1, CodeText.GetIndent(line) + "{");

        // The method is left at once in the class tracker, since its only body is the inserted
        // stub.
        JavaClassTracker.Instance.ExitMethod();

        int parenthIndex = line.IndexOf('(');
        if (parenthIndex > -1)
            line = line.Insert(parenthIndex + 1, CodeText.NextNonSpaceChar(line, parenthIndex + 1) == ')' ? "self" : "self, ");

        line = line + ":";

        // When the registry has a converted name for the method, it replaces the name before "(".
        if (MemberRegistry.Instance.TryGetConvertedMethodName(out string methodNameInReferences))
            line = CodeText.ReplaceFirstCode(line, newMethodName + "(", methodNameInReferences + "(", false, true);

        BlockStack.Push(new ConvState(BlockType.MethodBlock));
    }

    /// <summary>
    /// Converts a class header and sets up the type-level state. It strips "non-sealed", registers
    /// type parameters, converts the header and base types, pushes a ClassBlock, enters the class
    /// in the tracker with its base and implemented types, and may insert Java members
    /// (outer-instance field and constructor, constructor or setup method for field initializers).
    /// Those members are converted by later calls.
    /// </summary>
    private void ConvertClassHeader(ref string line, List<string> lines, int lineIndex, ref string? allocatedFieldInitialization)
    {
        ScopeResets.ResetType();

        int index = CodeText.IndexOfWord(line, "non-sealed ", 0, true);
        if (index > -1)
        {
            ConversionMessages.AddMessage(MessageKind.NonSealedClass);
            line = line.Remove(index, "non-sealed ".Length);
        }

        // Type parameters are read from the unconverted source line in the list, not from the
        // edited line.
        TypeNames.GetTypeParameters(lines[lineIndex], out var typesUsedInInheritance, out var typeParametersDictionary);

        StatementRewriter.AddClassTypeParameters(TypeVariables, typesUsedInInheritance);

        string className = TypeNames.GetClassName(line);

        if (ReservedWords.TryGetReplacement(className, out string translated))
            line = CodeText.ReplaceFirstCode(line, className, translated, false, true);

        List<string> classesExtendedAndInherited = new List<string>();

        TypeHeaderConverter.ConvertClassHeader(className, ref line, classesExtendedAndInherited, this, out string conversion, out _, out bool isStaticType, out bool isStandalone, ref allocatedFieldInitialization, typesUsedInInheritance);

        BlockStack.Push(new ConvState(BlockType.ClassBlock));

        HashSet<TypeReference> requirements = new HashSet<TypeReference>();
        // An anonymous class's required types are the types it extends or implements. Any other
        // class collects all its interfaces from the registry under its qualified name.
        if (className.Contains("AnonymousInnerClass"))
        {
            if (classesExtendedAndInherited.Count > 0)
            {
                foreach (string item in classesExtendedAndInherited)
                {
                    CodeParser.SplitGenericType(item, out string itemTypeName, out string itemTypeArgs);
                    requirements.Add(new TypeReference(CodeParser.GetSimpleTypeName(itemTypeName), itemTypeName, itemTypeName, itemTypeArgs));
                }
            }
        }
        else
        {
            string assumedNamespace = JavaClassTracker.Instance.ClassName;
            // Qualified by the enclosing class: inside "Outer", class "Inner" is looked up as
            // "Outer.Inner"; a top-level class uses its own name.
            string assumedOuterClass = assumedNamespace.Length == 0 ? className : assumedNamespace + "." + className;

            int assumedGenericArity = typesUsedInInheritance?.Count ?? 0;

            MemberRegistry.Instance.CollectAllInterfaces(assumedOuterClass, assumedGenericArity, requirements);
        }

        CodeParser.SplitGenericType(conversion, out string baseTypeName, out string baseTypeArgs);

        JavaClassTracker.Instance.EnterClass(className, typesUsedInInheritance, typeParametersDictionary, ClassKind.ClassType, isStaticType, isStandalone, className.Contains("AnonymousInnerClass"), requirements);
        JavaClassTracker.Instance.SetBaseClass(baseTypeName, baseTypeArgs);
        JavaClassTracker.Instance.ResolveBaseClass(baseTypeName, GenericParameterFunctions.CountParameters(baseTypeArgs));
        JavaClassTracker.Instance.SetImplementedTypes(classesExtendedAndInherited);

        FunctionalInterfaces.RegisterType(className, GenericParameterFunctions.FormatParameters(typesUsedInInheritance));

        if (conversion.Length > 0)
            FunctionalInterfaces.RegisterType(baseTypeName, baseTypeArgs);

        if (classesExtendedAndInherited is not null)
            FunctionalInterfaces.RegisterImplementedTypes(classesExtendedAndInherited);

        bool hasOuterInstance;
        // A nested class that is not standalone needs a reference to its outer instance, so the
        // field and, if needed, a constructor are inserted.
        if (JavaClassTracker.Instance.ClassLevel != 1 && !isStandalone)
        {
            InsertOuterInstanceMembers(line, className, lines, lineIndex, conversion);
            hasOuterInstance = true;
        }
        else
        {
            hasOuterInstance = false;
        }

        ClassConversionCS directState = MemberRegistry.Instance.CurrentClassInfo;

        if (directState is not null && directState.HasFieldInitializers)
        {
            int nextLine = CodeParser.FindNextCodeLine(lines, lineIndex + 1);
            if (nextLine > -1 && CodeText.MatchesAt(lines[nextLine], 0, '{', true))
            {
                string startOfLine = CodeText.GetIndent(line) + Indentation.Unit;
                if (JavaClassTracker.Instance.IndentReduction > 0 && startOfLine.Length > Indentation.Unit.Length)
                    startOfLine = startOfLine[Indentation.Unit.Length..];

                // With no outer instance and no constructor, a public no-argument Java constructor
                // holding the field initializers is synthesized, since in Python instance fields
                // are only set when __init__ runs.
                if (!hasOuterInstance && !directState.HasConstructor)
                {
                    nextLine++;
                    lines.Insert(nextLine, "");

                    nextLine++;
                    lines.Insert(nextLine, startOfLine + "public " + JavaClassTracker.Instance.GetSimpleClassName() + "()");

                    nextLine++;
                    lines.Insert(nextLine, startOfLine + "{");

                    directState.InsertFieldInitializers(lines, ref nextLine, startOfLine);

                    nextLine++;
                    lines.Insert(nextLine, startOfLine + "}");

                }
                else if (directState.ConstructorCount > 1)
                {
                    nextLine++;
                    lines.Insert(nextLine, "");

                    nextLine++;
                    lines.Insert(nextLine, startOfLine + "public void " + Indentation.InstanceInitializerName + "()");

                    nextLine++;
                    lines.Insert(nextLine, startOfLine + "{");

                    directState.InsertFieldInitializers(lines, ref nextLine, startOfLine);

                    nextLine++;
                    lines.Insert(nextLine, startOfLine + "}");
                }
            }
        }

        StatementRewriter.EnsureBlockBody(lines, lineIndex);
    }

    /// <summary>
    /// Converts an interface header. "sealed" and any "permits" clause are removed with a message,
    /// so "sealed interface Shape permits A, B" becomes "interface Shape". The interface is then
    /// entered in the tracker and an InterfaceBlock is pushed.
    /// </summary>
    private void ConvertInterfaceHeader(ref string line, List<string> lines, int lineIndex, ref string? allocatedFieldInitialization)
    {
        int index = CodeText.IndexOfWord(line, "sealed interface", 0, true);
        if (index > -1)
        {
            ConversionMessages.AddMessage(MessageKind.SealedInterface);
            line = line.Remove(index, "sealed ".Length);

            int permitsIndex = CodeText.IndexOfWord(line, "permits", 0, true);
            if (permitsIndex > -1)
                line = line[..permitsIndex].TrimEnd();
        }

        TypeNames.GetTypeParameters(lines[lineIndex], out var typesUsedInInheritance, out var typeParametersDictionary);

        StatementRewriter.AddClassTypeParameters(TypeVariables, typesUsedInInheritance);

        string interfaceName = TypeNames.GetInterfaceName(line);

        if (ReservedWords.TryGetReplacement(interfaceName, out string newInterfaceName))
            line = CodeText.ReplaceFirstCode(line, interfaceName, newInterfaceName, false, true);

        TypeHeaderConverter.ConvertInterfaceHeader(ref line, typesUsedInInheritance, this, ref allocatedFieldInitialization);

        JavaClassTracker.Instance.EnterClass(interfaceName, typesUsedInInheritance, typeParametersDictionary, ClassKind.InterfaceType, true, false, false, new HashSet<TypeReference>());

        BlockStack.Push(new ConvState(BlockType.InterfaceBlock));

        StatementRewriter.EnsureBlockBody(lines, lineIndex);
    }

    /// <summary>
    /// Adjusts one interface member before normal classification. Methods without an access
    /// modifier become public. Default methods with a body lose "default" and continue as ordinary
    /// method headers. Fields lose "final" and become static. Body-less methods are fully converted
    /// here into a def with a "pass" stub, and handled is set.
    /// </summary>
    private void ConvertInterfaceMember(ref string line, List<string> lines, int lineIndex, out bool handled)
    {
        handled = false;

        DeclarationType type = TypeNames.GetDeclarationType(line, Unconverted.IsFollowedByBlock(line, lines, lineIndex), "");

        if (TypeNames.IsTypeHeader(type))
            return;

        if (type == DeclarationType.StandardMethodHeader)
        {
            // A member with no access modifier gets "public" added.
            if (TypeNames.GetAccessModifier(line).Length == 0)
                line = CodeText.GetIndent(line) + Keywords.Public + " " + line.TrimStart();

            // A default method with a body continues as an ordinary method header. handled stays
            // false, so the rest of ConvertLine classifies and converts it.
            if (TypeNames.IsDefaultMethodWithBody(line, lines, lineIndex))
            {
                line = CodeText.ReplaceFirstCode(line, Keywords.Default + " ", "", false, true);
                return;
            }
        }
        else if (type == DeclarationType.FieldDeclaration)
        {
            line = CodeText.ReplaceFirstCode(line, "final ", "", false, true);

            if (CodeText.IndexOfWord(line, "static", 0, true) == -1)
            {
                string modifier = TypeNames.GetAccessModifier(line);
                if (modifier.Length > 0)
                {
                    int index = CodeText.IndexOfWord(line, modifier, 0, true);
                    // "static" goes right after the access modifier: "public int X = 1;" becomes
                    // "public static int X = 1;".
                    line = StringHelper.ReplaceAt(line, index, modifier.Length, modifier + " static");
                    return;
                }

                // Without a modifier it goes in front: "int X = 1;" becomes "static int X = 1;".
                line = CodeText.GetIndent(line) + "static " + line.TrimStart();
                return;
            }
        }
        else if (type == DeclarationType.MethodLogic)
        {
            // With an empty class name, GetDeclarationType gives MethodLogic for a body-less
            // method declaration, so the line is converted into a stub def here, as abstract
            // methods are.
            handled = true;

            if (line.Contains(Keywords.Public))
                line = CodeText.ReplaceFirstCode(line, Keywords.Public + " ", "", false, true);

            if (line.Contains(Keywords.Abstract))
                line = CodeText.ReplaceFirstCode(line, Keywords.Abstract + " ", "", false, true);

            JavaClassTracker.Instance.EnterMethod(CodeText.GetMethodHeader(lines, lineIndex));
            StatementRewriter.AddMethodTypeParameters(TypeVariables);

            // The ";" goes first: the declaration converter appends the return type hint.
            line = line.TrimEnd().TrimEnd(';');
            MethodDeclarationConverter.ConvertMethodDeclaration(ref line, "", true, out _, out string methodName, out ParsedType _, false, this, out _, false);

            IsInMethodBody = true;

            line = CodeText.GetIndent(line) + "def " + line.TrimStart().TrimEnd(';');

            lines.Insert(lineIndex + 1, CodeText.GetIndent(line) + "}");
            lines.Insert(lineIndex + 1, CodeText.GetIndent(line) + Indentation.Unit + "pass");
            lines.Insert(lineIndex + 1, CodeText.GetIndent(line) + "{");

            JavaClassTracker.Instance.ExitMethod();

            int parenthIndex = line.IndexOf('(');

            if (parenthIndex > -1)
                line = line.Insert(parenthIndex + 1, CodeText.NextNonSpaceChar(line, parenthIndex + 1) == ')' ? "self" : "self, ");

            line = line + ":";

            if (MemberRegistry.Instance.TryGetConvertedMethodName(out string methodNameInReferences))
                line = CodeText.ReplaceFirstCode(line, methodName + "(", methodNameInReferences + "(", false, true);

            BlockStack.Push(new ConvState(BlockType.MethodBlock));
        }
    }

    /// <summary>
    /// Converts a try-with-resources header. When catch or finally clauses follow, the resource
    /// block is wrapped in a new outer try so that those clauses belong to it. Otherwise the header
    /// becomes a "with" statement, with each "Type name = value" resource written as "value as
    /// name".
    /// </summary>
    private void ConvertTryWithResources(ref string line, List<string> lines, ref int lineIndex, out bool restructured)
    {
        restructured = false;
        StatementRewriter.EnsureBlockBody(lines, lineIndex);

        if (Unconverted.IsFollowedByBlock(line, lines, lineIndex, out _))
        {
            TypeNames.AnalyzeTryWithResources(lines, lineIndex, out _, out int resourceBlockEndLine, out _, out bool hasCatch, out bool hasFinally);
            restructured = hasCatch || hasFinally;

            // The lines are indented one unit and wrapped: "try", "{" before and "}" after, so the
            // inner try-with-resources has no clauses and the outer try keeps the catch and
            // finally. lineIndex is moved to one before the inserted "try", so the new lines are
            // converted next.
            if (restructured)
            {
                for (int i = lineIndex; i <= resourceBlockEndLine; i++)
                {
                    if (lines[i].Length > 0)
                        lines[i] = Indentation.Unit + lines[i];
                }

                string startOfLine = CodeText.GetIndent(line);

                lines.Insert(resourceBlockEndLine + 1, startOfLine + "}");
                lines.Insert(lineIndex, startOfLine + "{");
                lines.Insert(lineIndex, startOfLine + "try");

                lineIndex = lineIndex - 1;
                return;
            }

            BlockStack.Push(new ConvState(BlockType.TryWithResourceManagementBlock));

            int index = line.IndexOf('(');
            List<string> resources = CodeText.SplitOutsideBrackets(Brackets.GetContents(line, index), ';', false);

            string resourcesAsList = "";

            for (int i = 0; i < resources.Count; i++)
            {
                if (i > 0)
                    resourcesAsList += ", ";

                string resource = resources[i].Trim();
                string firstToken = Identifiers.GetQualifiedIdentifier(resource, 0);

                if (resource == firstToken)
                {
                    resourcesAsList += resource;
                }
                else
                {
                    int eqSign = resource.IndexOf('=');

                    if (eqSign > -1 && !Brackets.IsInsideBrackets(resource, eqSign, BracketType.Round))
                    {
                        string resourceName = Identifiers.GetIdentifierBefore(resource, eqSign - 1);
                        string value = resource[(eqSign + 1)..].TrimStart();
                        // A declared resource becomes "value as name". For "BufferedReader br =
                        // new BufferedReader(f)", the line becomes "with BufferedReader(f) as br:"
                        // once ConvertNewExpressions removes "new".
                        resourcesAsList = resourcesAsList + value + " as " + resourceName;
                    }
                    else
                    {
                        resourcesAsList += resource;
                    }
                }
            }

            line = CodeText.GetIndent(line) + "with " + resourcesAsList + ":";

            ConvertNewExpressions(ref line);
        }
    }

    /// <summary>
    /// Turns a Java assert with a message into Python's form: "assert x &gt; 0 : msg;" becomes
    /// "assert x &gt; 0, msg". Only the first colon outside literals separates the two, and an
    /// assert without a colon is left as it is.
    /// </summary>
    private void ConvertAssert(ref string line)
    {
        int index = CodeText.IndexOfOutsideLiterals(line, ':', 0);

        if (index == -1)
            return;

        int startParamsIndex = StringHelper.IndexOf(line, "assert") + "assert".Length;

        string condition = line[startParamsIndex..index].Trim();
        string explanation = line[(index + 1)..].Trim().TrimEnd(';');

        line = CodeText.GetIndent(line) + "assert " + condition + ", " + explanation;
    }

    /// <summary>
    /// Checks a case label for pattern forms and only records a message; the line is never changed.
    /// A record pattern ends in ")", a guarded case contains "when", and a type pattern such as
    /// "case String s" parses as a declaration that is followed by more text.
    /// </summary>
    private void CheckCasePattern(ref string line)
    {
        int index = StringHelper.IndexOf(line, Keywords.Case, 0);

        string rest = line[(index + Keywords.Case.Length)..].TrimStart().TrimEnd([':', ' ']);

        if (rest.IndexOf(' ') > -1)
        {
            string possibleDeclaration = CodeParser.GetFollowingOperand(rest, -1, ExpressionBoundary.None).Trim();

            if (possibleDeclaration.EndsWith(')'))
            {
                ConversionMessages.AddMessage(MessageKind.CasePatternVariable);
                return;
            }
            else if (CodeText.IndexOfWord(line, "when", 0, true) > -1)
            {
                ConversionMessages.AddMessage(MessageKind.CasePatternVariable);
                return;
            }
            else if (CodeParser.IsDeclaration(rest + ";") && possibleDeclaration.Length > 0 && rest[possibleDeclaration.Length..].TrimStart().Length > 0)
            {
                ConversionMessages.AddMessage(MessageKind.CasePatternVariable);
            }
        }
    }

    /// <summary>
    /// Flags "&gt;&gt;&gt;" when its third "&gt;" closes no "&lt;" (FindOpeningAngle returns -1).
    /// </summary>
    private void CheckUnsignedRightShift(ref string line)
    {
        int index = -1;
        // Searches from each match's index + 1. The break means at most one message per line.
        while ((index = CodeText.IndexOfOutsideLiterals(line, ">>>", index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            if (Brackets.FindOpeningAngle(line, index + 2) <= -1)
            {
                ConversionMessages.AddMessage(MessageKind.UnsignedRightShift);
                break;
            }
        }
    }

    /// <summary>
    /// Removes unboxing calls whose receiver already has the matching type, such as a call on an
    /// Integer value that yields int. The receiver's type must have the built-in kind listed for
    /// the key in UnboxingMethods; BigInteger is also accepted for the int and long methods. A
    /// receiver in one full pair of parentheses loses them: "(a + b)" becomes "a + b".
    /// </summary>
    private void RemoveUnboxingCalls(ref string line)
    {
        foreach (string key in TypeNames.UnboxingMethods.Keys)
        {
            int index = -1;
            while ((index = CodeText.IndexOfOutsideLiterals(line, "." + key, index + 1, true)) > -1)
            {
                if (AppCore.IsAborted)
                    return;

                string value = Qualifiers.GetQualifier(line, index + 1);

                if (value.Length > 0 && TypeAnalyzer.SplitTypeName(value, out string? typeName, out _, out _, false, false))
                {
                    BuiltInType builtInType = TypeNames.UnboxingMethods[key];

                    if (TypeAnalyzer.GetBuiltInType(typeName) == builtInType ||
                        ((typeName == "BigInteger" || typeName == "java.math.BigInteger") && (builtInType == BuiltInType.Int || builtInType == BuiltInType.Long)))
                    {
                        line = line.Remove(index, ("." + key).Length);

                        if (value.StartsWith('(') && Brackets.FindClosingBracket(value, 0) == value.Length - 1)
                        {
                            int startIndex = StringHelper.LastIndexOfOrdinal(line, value, index);
                            line = StringHelper.ReplaceAt(line, startIndex, value.Length, value[1..^1]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rewrites "x instanceof T" as "isinstance(x, T)". Works from the end of the line backwards,
    /// so earlier indexes stay valid after each change. Static so that the final pass
    /// (ConvertJava) shares it: called there without lines or context, a pattern variable only
    /// gets its message.
    /// </summary>
    internal static void ConvertInstanceOf(ref string line, StringBuilder output = null, List<string> lines = null, int lineIndex = -1, ConversionContext context = null)
    {
        int index = line.Length;
        // Moves leftwards from the end of the line. A match with nothing after it is skipped.
        while (index > 0 && (index = CodeText.LastIndexOfOutsideLiterals(line, "instanceof", index - 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            int token1Index = index + "instanceof".Length;
            string next = CodeParser.GetFollowingOperand(line, token1Index, ExpressionBoundary.None);

            if (next.Length == 0)
                continue;

            int token2Index = StringHelper.IndexOf(line, next, token1Index);
            string instance = CodeParser.GetPrecedingOperand(line, index, ExpressionBoundary.None);

            bool patternVariable = false;
            int endIndex = token2Index + next.Length;

            // Text after the type means a pattern form: a record pattern ending in ")" only gets a
            // message, and a following identifier is a pattern variable.
            if (endIndex < line.Length)
            {
                if (next.EndsWith(')'))
                {
                    ConversionMessages.AddMessage(MessageKind.InstanceOfOperatorPatternVariable);
                }
                else
                {
                    string patternVar = Identifiers.GetQualifiedIdentifier(line, endIndex);

                    if (patternVar.Length > 0 && !PythonKeywords.IsReservedWord(patternVar))
                    {
                        if (lines is not null && lineIndex > -1 && context is not null)
                        {
                            string expression = CodeParser.GetPrecedingOperand(line, index, ExpressionBoundary.None).Trim();

                            // A pattern variable is only rewritten when lines and a context were
                            // passed in and the line is not a while header. A boolean backup of
                            // the test and a conditional cast assignment to the variable are
                            // inserted before the statement, and the whole "x instanceof T v" text
                            // is replaced by the backup variable named by
                            // Indentation.InstanceOfBackupVariable.
                            if (expression.Length > 0 && !CodeText.MatchesAt(line, 0, Keywords.While, true, true))
                            {
                                InsertionPoint ifLoc = CodeParser.GetInsertionPoint(line);
                                string backupVarname = Indentation.InstanceOfBackupVariable;

                                string extraConversion_backup = MainPass.ExecuteNested("boolean " + backupVarname + " = " + instance.Trim() + " instanceof " + next + ";", true, null, false);
                                CodeParser.InsertStatementBefore(ref line, ifLoc, output, extraConversion_backup, lines, lineIndex, out bool insertedLine, context, "", "");

                                // Once the first statement is inserted as its own line, the second
                                // uses the IfBlock insertion point.
                                if (insertedLine)
                                    ifLoc = InsertionPoint.IfBlock;

                                string extraConversion_patternVar = next + " " + patternVar + " = " + backupVarname + " ? (" + next.Trim() + ")" + expression + " : null;";
                                extraConversion_patternVar = MainPass.ExecuteNested(extraConversion_patternVar, true, null, false);
                                CodeParser.InsertStatementBefore(ref line, ifLoc, output, extraConversion_patternVar, lines, lineIndex, out insertedLine, context, "", "");

                                int objExprIndex = StringHelper.LastIndexOfOrdinal(line, instance.Trim(), index);
                                int splitIndex = StringHelper.IndexOf(line, patternVar, endIndex) + patternVar.Length;

                                line = StringHelper.ReplaceAt(line, objExprIndex, splitIndex - objExprIndex, backupVarname);

                                CodeParser.SplitDeclaredType(next, out string patternTypeName, out string typeNameInstanceId, out string typeArgs);
                                // The pattern variable is registered as a local at the current
                                // block depth with the pattern's type.
                                MemberRegistry.Instance.AddLocalVariable(patternVar, context.BlockStack.Count, false, typeNameInstanceId, typeArgs, patternTypeName);

                                patternVariable = true;
                            }
                        }

                        if (!patternVariable)
                            ConversionMessages.AddMessage(MessageKind.InstanceOfOperatorPatternVariable);
                    }
                }
            }

            if (!patternVariable)
            {
                int instanceIndex = StringHelper.LastIndexOfOrdinal(line, instance, index);
                // Java's built-in value and collection types are Python's built-in classes; type
                // arguments ("List<?>") have no runtime meaning.
                string typeName = (next.IndexOf('<') > 0 ? next[..next.IndexOf('<')] : next).Trim();
                string pythonType = typeName switch
                {
                    "String" or "Character" or "CharSequence" => "str",
                    "Integer" or "Long" or "Short" or "Byte" or "BigInteger" => "int",
                    "Double" or "Float" => "float",
                    "Number" => "(int, float)",
                    "Boolean" => "bool",
                    "Object" => "object",
                    "List" or "ArrayList" or "LinkedList" => "list",
                    "Map" or "HashMap" or "TreeMap" or "LinkedHashMap" => "dict",
                    "Set" or "HashSet" or "TreeSet" or "LinkedHashSet" => "set",
                    _ => typeName
                };
                // The text from the operand to the end of the type becomes one call: "x instanceof
                // String" becomes "isinstance(x, str)", and a type not in the table keeps its
                // name.
                line = StringHelper.ReplaceAt(line, instanceIndex, endIndex - instanceIndex, "isinstance(" + instance.Trim() + ", " + pythonType + ")");
            }
        }
    }

    /// <summary>
    /// Rewrites enum helpers when the qualifier is a registered enum type. "Color.valueOf(s)"
    /// becomes "Color[s]". "Color.values()" becomes "[e.name for e in Color]", and
    /// "Color.values().length" becomes "len([e.name for e in Color])".
    /// </summary>
    private void ConvertEnumValueCalls(ref string line)
    {
        int index = -1;

        while ((index = CodeText.IndexOfOutsideLiterals(line, ".valueOf(", index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            string value = Qualifiers.GetQualifier(line, index + 1);

            if (value.Length > 0 && MemberRegistry.Instance.IsEnumType(value))
            {
                int indexOfOpenParenthesis = line.IndexOf('(', index);
                int indexOfClosingParenth = Brackets.FindClosingBracket(line, indexOfOpenParenthesis);

                if (indexOfClosingParenth > -1)
                {
                    string innerOfParentheses = Brackets.GetContents(line, indexOfOpenParenthesis, indexOfClosingParenth);
                    // The replacement starts at the ".", so only ".valueOf(s)" is replaced by
                    // "[s]" and the type name stays in front.
                    line = StringHelper.ReplaceAt(line, index, 1 + indexOfClosingParenth - index, "[" + innerOfParentheses + "]");
                }
            }
        }

        int valuesIndex = -1;
        while ((valuesIndex = CodeText.IndexOfOutsideLiterals(line, ".values()", valuesIndex + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            string value = Qualifiers.GetQualifier(line, valuesIndex + 1);

            if (value.Length > 0 && MemberRegistry.Instance.IsEnumType(value))
            {
                int startOfTypeNameIndex = StringHelper.LastIndexOfOrdinal(line, value, valuesIndex);
                int startOfLenCallIndex = valuesIndex + ".values()".Length;
                int newCallIndex;

                if (startOfLenCallIndex < line.Length && CodeText.MatchesAt(line, startOfLenCallIndex, ".length", false, true))
                {
                    int fullLenIndex = startOfLenCallIndex + ".length".Length;
                    string collection = line[startOfTypeNameIndex..startOfLenCallIndex];

                    // ".length" is handled first: "Color.values().length" becomes
                    // "len(Color.values())". Both indexes move right by the length of "len(", so
                    // they still point at "Color" and ".values()".
                    line = StringHelper.ReplaceAt(line, startOfTypeNameIndex, fullLenIndex - startOfTypeNameIndex, "len(" + collection + ")");

                    valuesIndex += "len(".Length;
                    startOfTypeNameIndex += "len(".Length;
                }

                // The first ")" after ".values(" closes that call, so the span from the type name
                // to it is replaced by the list comprehension.
                newCallIndex = line.IndexOf(')', valuesIndex);

                line = StringHelper.ReplaceAt(line, startOfTypeNameIndex, 1 + newCallIndex - startOfTypeNameIndex, "[e.name for e in " + value + "]");
            }
        }
    }

    /// <summary>
    /// Removes Java "new" from each expression on the line. Type arguments after the type are
    /// dropped first. Arrays become list literals or sized lists. Wrapper constructors keep only
    /// their argument, "new String(x)" becomes "str(x)", an empty list or map constructor becomes
    /// "[]" or "{}", one with arguments becomes "list(...)" or "dict(...)", and any other "new
    /// Foo(a)" becomes "Foo(a)".
    /// </summary>
    internal static void ConvertNewExpressions(ref string line)
    {
        int index = -1;
        while ((index = CodeText.IndexOfWord(line, "new ", index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            string initialization = line[(index + "new ".Length)..];
            string firstTokenAfterNew = Identifiers.GetQualifiedIdentifier(initialization, 0);

            // "new ArrayList<String>()" loses its type arguments here, so the empty-constructor
            // check below sees "ArrayList()".
            if (initialization.StartsWith(firstTokenAfterNew + "<") || initialization.StartsWith(firstTokenAfterNew + " <"))
            {
                int startOfGenArgs = CodeText.IndexOfOutsideLiterals(line, '<', index);
                int endOfGenArgs = Brackets.FindClosingAngle(line, startOfGenArgs);

                if (endOfGenArgs > -1)
                {
                    line = line[..startOfGenArgs].TrimEnd() + line[(endOfGenArgs + 1)..].TrimStart();
                    initialization = line[(index + "new ".Length)..];
                }
            }

            if (initialization.StartsWith(firstTokenAfterNew + "[") || initialization.StartsWith(firstTokenAfterNew + " ["))
            {
                int firstOpenBracketIndex = line.IndexOf('[', index);
                int firstCloseBracketIndex = Brackets.FindEndOfBracketGroups(line, firstOpenBracketIndex);

                if (CodeText.NextNonSpaceChar(line, firstCloseBracketIndex + 1) == '{')
                {
                    int openBraceIndex = CodeText.IndexOfOutsideLiterals(line, '{', firstCloseBracketIndex + 1);
                    int closeBraceIndex = Brackets.FindClosingBracket(line, openBraceIndex);

                    if (closeBraceIndex > -1)
                    {
                        string collectionInterior = Brackets.GetContents(line, openBraceIndex, closeBraceIndex);

                        if (!string.IsNullOrWhiteSpace(collectionInterior))
                        {
                            // Nested initializer braces become brackets too, so "{{1, 2}, {3}}"
                            // gives "[[1, 2], [3]]". An empty initializer gives "[]".
                            collectionInterior = CodeText.ReplaceCode(collectionInterior, "{", "[", true, true);
                            collectionInterior = CodeText.ReplaceCode(collectionInterior, "}", "]", true, true);
                            line = StringHelper.ReplaceAt(line, openBraceIndex, 1 + closeBraceIndex - openBraceIndex, "[" + collectionInterior.Trim() + "]");
                        }
                        else
                        {
                            line = StringHelper.ReplaceAt(line, openBraceIndex, 1 + closeBraceIndex - openBraceIndex, "[]");
                        }
                    }

                    // Everything from "new" up to the literal is removed: "x = new int[] [1, 2]"
                    // becomes "x = [1, 2]". The two spacing fixes then tidy the joins next to "="
                    // and "(".
                    line = line.Remove(index, openBraceIndex - index);
                    CodeText.CollapseSpaces(ref line);

                    line = CodeText.ReplaceCode(line, "=[", "= [", true, true);
                    line = CodeText.ReplaceCode(line, "( [", "([", true, true);
                }
                else
                {
                    // Arrays sized without initializer values get their dimensions from BuildSizedArray.
                    // Empty brackets give "[]".
                    string collectionDimensions = Brackets.GetContents(line, firstOpenBracketIndex).Trim().Length > 0 ? StatementRewriter.BuildSizedArray(line.Substring(firstOpenBracketIndex, 1 + firstCloseBracketIndex - firstOpenBracketIndex), Common.DefaultValue(firstTokenAfterNew)) : "[]";

                    line = StringHelper.ReplaceAt(line, index, 1 + firstCloseBracketIndex - index, collectionDimensions);
                }
            }
            else
            {
                int objectOrCollectionIndex = index + "new".Length;
                string objOrCollObj;

                string singleStr = CodeParser.GetFollowingOperand(line, objectOrCollectionIndex, ExpressionBoundary.None);
                bool fullyConverted = false;

                if (singleStr.EndsWith(')'))
                {
                    int startOfCollectionPostfix = Brackets.FindOpeningBracket(singleStr, singleStr.Length - 1);
                    if (startOfCollectionPostfix > -1)
                    {
                        objOrCollObj = singleStr[..startOfCollectionPostfix].TrimEnd();
                        int firstParenthIndex = Brackets.FindClosingBracket(singleStr, startOfCollectionPostfix);
                        if (firstParenthIndex > -1)
                        {
                            int newTypeIndex = StringHelper.IndexOf(line, singleStr, objectOrCollectionIndex);
                            int endIndex = newTypeIndex + singleStr.Length;

                            // For types matched by WrapperConversions.IsWrapperType, only the constructor argument is
                            // kept, and scanning goes on.
                            if (WrapperConversions.IsWrapperType(objOrCollObj))
                            {
                                string parenthInterior = Brackets.GetContents(singleStr, startOfCollectionPostfix, firstParenthIndex);
                                int posOfOpen = line.IndexOf('(', index);

                                int posOfClose = Brackets.FindClosingBracket(line, posOfOpen);
                                if (posOfClose > -1)
                                {
                                    line = StringHelper.ReplaceAt(line, index, 1 + posOfClose - index, parenthInterior);
                                    // The search resumes right after this position, so a "new"
                                    // inside the kept argument is converted as well.
                                    continue;
                                }
                            }
                            else if (objOrCollObj == "String")
                            {
                                line = StringHelper.ReplaceAt(line, newTypeIndex, objOrCollObj.Length, "str");
                            }
                            else if (TypeNames.IsListType(objOrCollObj))
                            {
                                if (singleStr == objOrCollObj + "()")
                                {
                                    fullyConverted = true;
                                    // Only an empty constructor call becomes a literal. With
                                    // arguments, the type name is replaced and the arguments stay:
                                    // "new ArrayList(xs)" becomes "list(xs)".
                                    line = StringHelper.ReplaceAt(line, index, endIndex - index, "[]");
                                }
                                else
                                {
                                    line = StringHelper.ReplaceAt(line, newTypeIndex, objOrCollObj.Length, "list");
                                }
                            }
                            else if (Common.IsMapType(objOrCollObj))
                            {
                                if (singleStr == objOrCollObj + "()")
                                {
                                    fullyConverted = true;
                                    line = StringHelper.ReplaceAt(line, index, endIndex - index, "{}");
                                }
                                else
                                {
                                    line = StringHelper.ReplaceAt(line, newTypeIndex, objOrCollObj.Length, "dict");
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
                    // Leftover type arguments after the type name, as in "Foo<T>(a)", are removed
                    // before "new" is dropped.
                    if (objOrCollObj.EndsWith('>'))
                    {
                        int possibleGenericIndex = line.IndexOf('<', objectOrCollectionIndex);
                        if (possibleGenericIndex > -1)
                        {
                            int endOfGenericIndex = Brackets.FindClosingAngle(line, possibleGenericIndex);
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
    /// Rewrites static calls made through an instance or a type argument (after the keyword
    /// "new") into a direct call on the type.
    /// </summary>
    private void ConvertStaticAccessThroughInstance(ref string line)
    {
        if (line.IndexOf('.') == -1)
            return;

        int index = -1;
        while ((index = CodeText.IndexOfWord(line, PythonKeywords.New, index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            // The search is for whole words; a match at the very end of the line, or one followed
            // by "(" or "=", is skipped.
            int endOfCalledStatic = index + PythonKeywords.New.Length;

            if (endOfCalledStatic == line.Length)
                continue;

            char c = CodeText.NextNonSpaceChar(line, endOfCalledStatic);

            // A "new" followed by "(" or "=" is a call or an assignment, not static access
            // through an instance.
            if (c is '(' or '=')
                continue;

            string callObject = Identifiers.GetQualifiedIdentifier(line, endOfCalledStatic + 1);

            if (callObject.Length == 0)
                continue;

            int indexOfFirstParenth = line.IndexOf('(', index);

            if (indexOfFirstParenth == -1)
                continue;

            string generics;
            int startIndex;

            // Only the type name followed directly by "(", or by type arguments and then "(", is
            // handled. The type arguments are passed on to VariablePrivateInfo with the type name.
            int possibleGenericStartIndex = StringHelper.IndexOf(line, callObject, endOfCalledStatic + 1) + callObject.Length;
            char delimiter = CodeText.NextNonSpaceChar(line, possibleGenericStartIndex);

            if (delimiter == '<')
            {
                int startOfGenerics = line.IndexOf('<', possibleGenericStartIndex);
                int endGenIndex = Brackets.FindClosingAngle(line, startOfGenerics);

                if (CodeText.NextNonSpaceChar(line, endGenIndex + 1) != '(')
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

            if (CodeParser.TryFindAccessedNewExpression(ref line, ref index, ref startIndex, out int closeParenthIndex, out int endParenthIndex))
            {
                VariablePrivateInfo conversion = new VariablePrivateInfo(callObject, generics, "");
                int endIndexOfCall = endParenthIndex + 1;

                VariablePrivateInfo.ConvertUsage(conversion, ref line, ref closeParenthIndex, ref endIndexOfCall);
            }
        }
    }

    /// <summary>
    /// For each "((" outside literals, checks whether a cast begins at the inner parenthesis. If
    /// the cast type is a plain identifier, the usage covered by the outer parentheses is converted
    /// through VariablePrivateInfo with that type and its type arguments. Scanning stops at the
    /// first "((" without a closing bracket.
    /// </summary>
    private void ConvertCastArguments(ref string line)
    {
        if (line.IndexOf('(') == -1)
            return;

        int index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(line, "((", index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            int endIndex = Brackets.FindClosingBracket(line, index);

            if (endIndex == -1)
                break;

            if (StatementRecognizer.TryParseCast(ref line, index + 1, out _, out string arg, out _))
            {
                int endIndexOfCall = endIndex + 1;

                CodeParser.SplitDeclaredType(arg, out string typeName, out string firstVar, out string secondVar);
                if (typeName.Length > 0 && Identifiers.IsIdentifier(typeName))
                {
                    VariablePrivateInfo cast = new VariablePrivateInfo(typeName, firstVar, secondVar);
                    VariablePrivateInfo.ConvertUsage(cast, ref line, ref index, ref endIndexOfCall);
                }
            }
        }
    }

    /// <summary>
    /// Inserts Java members for a non-static nested class right after its opening brace: a "private
    /// final Outer&lt;T&gt; outerInstance;" field and, when the class has no constructor, a
    /// no-argument constructor. That constructor calls super with the outer-instance argument when
    /// the base class takes one. ConvertConstructorHeader later adds the outerInstance parameter
    /// and its assignment to that constructor.
    /// </summary>
    private void InsertOuterInstanceMembers(string line, string className, List<string> lines, int lineIndex, string baseType)
    {
        if (Unconverted.TryFindCodeLine(lines, "{", lineIndex, true, false, out int openBraceLine))
        {
            string startOfLine = CodeText.GetIndent(line);

            if (JavaClassTracker.Instance.IndentReduction > 0 && startOfLine.Length > Indentation.Unit.Length)
                startOfLine = startOfLine[Indentation.Unit.Length..];

            string outerNative = JavaClassTracker.Instance.OuterClassName;
            string owningClass = JavaClassTracker.Instance.OuterClassTypeParameters;

            int position = openBraceLine + 1;

            lines.Insert(position, startOfLine + Indentation.Unit + "private final " + outerNative + owningClass + " outerInstance;");

            position++;
            lines.Insert(position, "");

            ClassConversionCS directState = MemberRegistry.Instance.CurrentClassInfo;

            if (directState is null || !directState.HasConstructor)
            {
                // The generated constructor is counted in the class info, so constructor-count
                // checks treat it as declared.
                if (directState is not null)
                    directState.CountConstructor();

                position++;
                lines.Insert(position, startOfLine + Indentation.Unit + "public " + className + "()");

                position++;
                lines.Insert(position, startOfLine + Indentation.Unit + "{");

                if (baseType.Length > 0)
                {
                    ClassConversionCS parentState = MemberRegistry.Instance.FindClass(baseType);
                    if (parentState is not null && parentState.TakesOuterInstance)
                    {
                        string argsType = ClassStructureHelper.GetOuterInstanceArgument(baseType, outerNative);
                        position++;
                        lines.Insert(position, startOfLine + Indentation.Unit + Indentation.Unit + "super(" + argsType + ");");
                    }
                }

                position++;
                lines.Insert(position, startOfLine + Indentation.Unit + "}");

                position++;
                lines.Insert(position, "");
            }
        }
    }

    /// <summary>
    /// Simplifies generic argument lists outside literals. "?" items are dropped, "? extends T"
    /// becomes "T", "T extends Bound" becomes "T", and "? super" bounds keep only their first
    /// token, with a message. "List&lt;? extends Number&gt;" becomes "List&lt;Number&gt;". A list
    /// left empty, as "List&lt;?&gt;", is not replaced; any argument with other extra text leaves
    /// its whole list unchanged.
    /// </summary>
    private void SimplifyGenericArguments(ref string line)
    {
        int index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(line, '<', index + 1)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            // A "<<" shift operator is stepped over, so its second character is not taken as an
            // opening angle bracket.
            if (index + 1 < line.Length && line[index + 1] == '<')
            {
                index++;
                continue;
            }

            int endIndex;
            if ((endIndex = Brackets.FindClosingAngle(line, index)) > -1)
            {
                string arguments = Brackets.GetInnerText(line, index);

                string simplifiedArguments = "";
                if (!string.IsNullOrWhiteSpace(arguments))
                {
                    bool notSimplifiable = false;

                    endIndex = Brackets.FindClosingAngle(line, index);
                    List<string> genericsArgList = CodeText.SplitOutsideBrackets(arguments, ',', false);

                    for (int i = 0; i < genericsArgList.Count; i++)
                    {
                        if (genericsArgList[i].Trim() == "?")
                            continue;

                        if (StringHelper.StartsWithOrdinal(genericsArgList[i].TrimStart(), "? extends "))
                            genericsArgList[i] = genericsArgList[i].TrimStart()["? extends ".Length..];

                        if (simplifiedArguments.Length > 0)
                            simplifiedArguments += ", ";

                        string firstGenericsArgToken = Identifiers.GetQualifiedIdentifier(genericsArgList[i], 0);

                        if (StringHelper.IndexOf(genericsArgList[i], " " + Keywords.Super) > -1)
                        {
                            ConversionMessages.AddMessage(MessageKind.GenericSuperConstraint);
                            genericsArgList[i] = firstGenericsArgToken;
                        }

                        if (firstGenericsArgToken != genericsArgList[i].Trim())
                        {
                            if (StringHelper.StartsWithOrdinal(StringHelper.RemoveWhitespace(genericsArgList[i]), firstGenericsArgToken + "["))
                            {
                                int postf = genericsArgList[i].IndexOf('[');
                                if (Brackets.FindEndOfBracketGroups(genericsArgList[i], postf) != genericsArgList[i].TrimEnd().Length - 1)
                                {
                                    notSimplifiable = true;
                                    break;
                                }
                            }
                            else if (CodeText.MatchesAt(genericsArgList[i], 0, firstGenericsArgToken + " " + Keywords.Extends, true, true))
                            {
                                int extendsIndex = CodeText.IndexOfWord(genericsArgList[i], Keywords.Extends, 0, true);
                                genericsArgList[i] = genericsArgList[i][..extendsIndex].Trim();
                            }
                            else if (!StringHelper.StartsWithOrdinal(StringHelper.RemoveWhitespace(genericsArgList[i]), firstGenericsArgToken + "<"))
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
                    line = StringHelper.ReplaceAt(line, index, 1 + endIndex - index, "<" + simplifiedArguments + ">");
            }
        }
    }

    /// <summary>
    /// Pops the top block and reports which kind of scope ended. With requireOpenedBlock, a block
    /// whose opening brace was never seen is still removed, but null is returned and no flag is
    /// set.
    /// </summary>
    private ConvState? PopBlock(bool requireOpenedBlock, out bool classEnded, out bool methodEnded, out bool interfaceEnded, out bool enumEnded)
    {
        classEnded = false;
        methodEnded = false;
        interfaceEnded = false;
        enumEnded = false;

        if (BlockStack.Count == 0)
            return null;

        ConvState popped = BlockStack.Pop();

        if (requireOpenedBlock && popped.State != BlockState.WaitingForClosingBrace)
            return null;

        switch (popped.Type)
        {
            case BlockType.MethodBlock:
            case BlockType.ConstructorBlock:
                methodEnded = true;
                break;

            case BlockType.EnumBlock:
                enumEnded = true;
                break;

            case BlockType.InterfaceBlock:
                interfaceEnded = true;
                break;

            case BlockType.ClassBlock:
                classEnded = true;
                break;
        }

        return popped;
    }

    /// <summary>
    /// Returns the innermost enclosing for, while or do-while block, skipping any if, try or other
    /// blocks above it on the stack. Returns null when no loop is open.
    /// </summary>
    private ConvState? FindEnclosingLoop()
    {
        if (BlockStack is not null && BlockStack.Count > 0)
        {
            ConvState[] array = BlockStack.ToArray();

            for (int i = 0; i < array.Length; ++i)
                if (array[i].Type is BlockType.ForBlock or BlockType.WhileBlock or BlockType.DoWhileBlock)
                    return array[i];
        }

        return null;
    }
}
