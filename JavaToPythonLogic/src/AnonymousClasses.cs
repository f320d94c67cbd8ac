using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Anonymous inner classes. "new Base(args)" followed by a class body becomes
/// "new AnonymousInnerClassN(args)", and the body becomes a generated class
/// "class AnonymousInnerClassN extends Base" (or "implements" for an interface), written after
/// the member that holds the expression. The source-info passes and the main pass number the
/// classes in the same order, so both give each class the same name.
/// </summary>
internal static class AnonymousClasses
{
    public const string GeneratedClassName = "AnonymousInnerClass";

    private static int _classCount;
    private static readonly List<string> _queuedClassLines = new List<string>();

    /// <summary>
    /// Java library interfaces that are commonly implemented anonymously; anything else with no
    /// constructor arguments is taken as a class to extend, unless it is a functional interface.
    /// </summary>
    private static readonly HashSet<string> KnownInterfaces = new HashSet<string>
    {
        "Runnable", "Callable", "Comparator", "Comparable", "Iterator", "Iterable", "Cloneable", "AutoCloseable", "Closeable",
        "ActionListener", "EventListener", "MouseListener", "KeyListener", "WindowListener", "ChangeListener", "ItemListener",
        "PropertyChangeListener", "InvocationHandler", "ThreadFactory", "FileFilter", "FilenameFilter", "Thread.UncaughtExceptionHandler",
        "Collection", "List", "Set", "Map", "Queue", "Deque", "Enumeration", "CharSequence",
    };

    /// <summary>
    /// Clears the numbering and the queue (start of every pass).
    /// </summary>
    public static void Reset()
    {
        _classCount = 0;
        _queuedClassLines.Clear();
    }

    /// <summary>
    /// At the end of a class that is not itself a generated one: classes still queued belong to
    /// it and can no longer be written after one of its members, so they are dropped.
    /// </summary>
    public static void DropQueuedClasses()
    {
        _queuedClassLines.Clear();
    }

    /// <summary>
    /// True when an anonymous class starts on this line: the line ends in "new Base(args)" (or
    /// "new Base(args) {") and its body follows. baseTypeName is "Base" (with type arguments),
    /// classBody the lines inside the braces, openBraceLine and closeBraceLine the lines of its
    /// braces, and lastLine the last line of the statement that holds it (the close brace line,
    /// or the lines after it that only finish the statement, such as ");").
    /// </summary>
    public static bool StartsAnonymousClass(string line, List<string> lines, int lineIndex, out string baseTypeName, out string classBody, out int openBraceLine, out int closeBraceLine, out int lastLine)
    {
        baseTypeName = "";
        classBody = "";
        openBraceLine = -1;
        closeBraceLine = -1;
        lastLine = lineIndex;

        if (lines is null || lineIndex < 0 || lineIndex >= lines.Count || line.IndexOf("new", System.StringComparison.Ordinal) == -1)
            return false;

        string code = line.TrimEnd();
        bool braceOnLine = code.EndsWith('{');
        if (braceOnLine)
            code = code[..^1].TrimEnd();

        if (!FindCreationAtEnd(code, out _, out baseTypeName, out _))
            return false;

        if (braceOnLine)
        {
            openBraceLine = lineIndex;
        }
        else
        {
            int next = CodeParser.FindNextCodeLine(lines, lineIndex + 1);
            if (next == -1 || lines[next].Trim() != "{")
                return false;

            openBraceLine = next;
        }

        closeBraceLine = FindClosingBraceLine(lines, openBraceLine, braceOnLine);
        if (closeBraceLine == -1)
            return false;

        StringBuilder body = new StringBuilder();
        for (int i = openBraceLine + 1; i < closeBraceLine; i++)
        {
            if (body.Length > 0)
                body.Append("\r\n");

            body.Append(lines[i]);
        }

        classBody = body.ToString();

        lastLine = closeBraceLine;
        if (lines[closeBraceLine].Trim() == "}")
        {
            // The layout step puts the rest of the statement ("});" or "};") on the next lines.
            int next = CodeParser.FindNextCodeLine(lines, closeBraceLine + 1);
            while (next > -1 && Regex.IsMatch(lines[next].Trim(), @"^[);,.\]]"))
            {
                lastLine = next;
                if (lines[next].Trim().EndsWith(';'))
                    break;

                next = CodeParser.FindNextCodeLine(lines, next + 1);
            }
        }

        return true;
    }

    /// <summary>
    /// Source-info pass (Members): takes the next generated name for the anonymous class, so the
    /// numbering matches the main pass, and gives an instance field that holds it to the
    /// constructors. False when the class is not converted (no body), so the caller skips its
    /// lines.
    /// </summary>
    public static bool RegisterScannedClass(string line, bool insideMemberBody, bool priorMethodIsStatic, Dictionary<string, string> importedTypes, Dictionary<string, string> staticImportedTypes, string baseTypeName, List<string> lines, int lineIndex, int lastLine)
    {
        if (baseTypeName.Length == 0 || lastLine <= lineIndex)
            return false;

        _classCount++;

        string code = line.TrimEnd().TrimEnd('{').TrimEnd();
        bool isStatic = insideMemberBody ? priorMethodIsStatic : CodeText.IndexOfWord(code, Keywords.Static, 0, true) > -1;
        int openLine = code.Length < line.TrimEnd().Length ? lineIndex : CodeParser.FindNextCodeLine(lines, lineIndex + 1);
        Register(GeneratedClassName + _classCount, isStatic, lines, openLine, openLine > -1 ? FindClosingBraceLine(lines, openLine, openLine == lineIndex) : -1);

        // An instance field holding the class is set up in the constructors like any other
        // instance field; the scan passes skip the class's lines, so it is added here with the
        // name the main pass will give the class.
        int equals = code.IndexOf('=');
        if (!insideMemberBody && equals > 0 && !isStatic
            && FindCreationAtEnd(code, out _, out _, out string arguments))
        {
            string fieldName = Identifiers.GetLastWord(code[..equals], -1);
            if (fieldName.Length > 0)
                JavaToPythonLogic.MemberRegistry.Instance.CurrentClassInfo?.AddField("this." + fieldName + " = " + Keywords.New + " " + GeneratedClassName + _classCount + "(" + arguments + ");");
        }

        return true;
    }

    /// <summary>
    /// Main pass: replaces "new Base(args)" by "new AnonymousInnerClassN(args)" (the "new" is
    /// converted later like any other), joins the text that finishes the statement after the
    /// body, marks the body lines "ignore", and queues the generated class, which
    /// InsertQueuedClasses writes after the current member. It is static when the expression sits
    /// in a static method. False when the class cannot be restructured.
    /// </summary>
    public static bool ReplaceWithGeneratedClass(ref string line, bool insideMethod, bool isStaticMethod, string baseTypeName, string classBody, List<string> lines, int lineIndex, int openBraceLine, int lastLine)
    {
        string code = line.TrimEnd();
        bool braceOnLine = code.EndsWith('{');
        if (braceOnLine)
            code = code[..^1].TrimEnd();

        if (!FindCreationAtEnd(code, out int newIndex, out string baseType, out string arguments))
            return false;

        int closeBraceLine = FindClosingBraceLine(lines, openBraceLine, braceOnLine);
        if (closeBraceLine == -1 || lastLine < closeBraceLine)
            return false;

        _classCount++;
        string className = GeneratedClassName + _classCount;

        Register(className, isStaticMethod, lines, openBraceLine, closeBraceLine);

        // The rest of the statement after the body: "}" + ");" gives ");".
        StringBuilder rest = new StringBuilder(lines[closeBraceLine].Trim()[1..].Trim());
        for (int i = closeBraceLine + 1; i <= lastLine; i++)
        {
            string trimmed = lines[i].Trim();
            if (trimmed.Length > 0 && trimmed != "ignore")
                rest.Append(trimmed);
        }

        line = code[..newIndex] + Keywords.New + " " + className + "(" + arguments + ")" + rest;

        string indent = CodeText.GetIndent(lines[lineIndex]);
        bool isInterface = arguments.Trim().Length == 0 && IsInterface(baseType);
        string header = indent + (isStaticMethod ? Keywords.Static + " " : "") + "class " + className;

        // A library base (Runnable, Thread, ...) has no Python definition, so it is left out of
        // the header; a functional one is still recorded, so its method becomes "__call__".
        if (IsSourceType(baseType))
            header += " " + (isInterface ? Keywords.Implements : Keywords.Extends) + " " + baseType;
        else
            FunctionalInterfaces.RegisterImplementation(className, baseType);

        List<string> generated = new List<string> { "", header, indent + "{" };
        for (int i = openBraceLine + 1; i < closeBraceLine; i++)
        {
            if (lines[i] != "ignore")
                generated.Add(lines[i]);
        }

        generated.Add(indent + "}");

        for (int i = braceOnLine ? lineIndex + 1 : openBraceLine; i <= lastLine; i++)
            lines[i] = "ignore";

        if (braceOnLine)
            lines[lineIndex] = line;

        _queuedClassLines.AddRange(generated);
        return true;
    }

    /// <summary>
    /// Writes the queued generated classes after lineIndex (the last line of the current member)
    /// and moves lineIndex to their last line.
    /// </summary>
    public static void InsertQueuedClasses(List<string> lines, ref int lineIndex)
    {
        if (_queuedClassLines.Count == 0 || lines is null)
            return;

        int insertAt = System.Math.Min(lineIndex + 1, lines.Count);
        lines.InsertRange(insertAt, _queuedClassLines);
        lineIndex = insertAt + _queuedClassLines.Count - 1;
        _queuedClassLines.Clear();
    }

    /// <summary>
    /// Registers the generated class like a class the source declares, so that its creation gets
    /// its outer instance and qualifier from the registry's reference rewrites. A body that starts
    /// with a block ("new ArrayList&lt;&gt;() {{ add(1); }}") gets that block as its constructor
    /// (ClassStructureHelper.InsertDoubleBraceConstructor), so it counts as having one and no
    /// default constructor is generated.
    /// </summary>
    private static void Register(string className, bool isStatic, List<string> lines, int openBraceLine, int closeBraceLine)
    {
        string enclosingKey = JavaToPythonLogic.JavaClassTracker.Instance.ClassName;
        JavaToPythonLogicCS.ClassConversionCS classInfo = new JavaToPythonLogicCS.ClassConversionCS(className, (enclosingKey.Length > 0 ? enclosingKey + "." : "") + className, ClassKind.ClassType, null, isStatic, false, false);
        JavaToPythonLogic.MemberRegistry.Instance.RegisterClass(className, classInfo);

        if (openBraceLine < 0 || closeBraceLine < 0)
            return;

        int firstBodyLine = CodeParser.FindNextCodeLine(lines, openBraceLine + 1);
        if (firstBodyLine > -1 && firstBodyLine < closeBraceLine && lines[firstBodyLine].Trim() == "{")
            classInfo.CountConstructor();
    }

    /// <summary>
    /// True for a type the source declares (the registry knows it) and for Closeable, which has a
    /// helper class.
    /// </summary>
    private static bool IsSourceType(string baseType)
    {
        string name = Regex.Replace(baseType, @"<.*$", "").Trim();
        string simpleName = name[(name.LastIndexOf('.') + 1)..];
        return simpleName == "Closeable" || JavaToPythonLogic.MemberRegistry.Instance.FindClass(simpleName) is not null;
    }

    private static bool IsInterface(string baseType)
    {
        string name = Regex.Replace(baseType, @"<.*$", "").Trim();
        string simpleName = name[(name.LastIndexOf('.') + 1)..];
        JavaToPythonLogicCS.ClassConversionCS? sourceType = JavaToPythonLogic.MemberRegistry.Instance.FindClass(simpleName);
        if (sourceType is not null)
            return sourceType.Kind == ClassKind.InterfaceType;

        return KnownInterfaces.Contains(simpleName) || KnownInterfaces.Contains(name) || FunctionalInterfaces.IsFunctionalInterface(name);
    }

    /// <summary>
    /// Finds "new Type&lt;...&gt;(args)" ending the code: the index of "new", the type text and the
    /// argument text.
    /// </summary>
    private static bool FindCreationAtEnd(string code, out int newIndex, out string typeName, out string arguments)
    {
        newIndex = -1;
        typeName = "";
        arguments = "";

        if (!code.EndsWith(')'))
            return false;

        int open = Brackets.FindOpeningBracket(code, code.Length - 1);
        if (open <= 0)
            return false;

        Match m = Regex.Match(code[..open], @"(?<![\w$.])new\s+(?<type>[A-Za-z_$][\w$.]*\s*(<.*>)?)\s*$");
        if (!m.Success)
            return false;

        newIndex = m.Index;
        typeName = m.Groups["type"].Value.Trim();
        arguments = code.Substring(open + 1, code.Length - open - 2);
        return true;
    }

    /// <summary>
    /// The line whose "}" closes the body opened at openLine (a lone "{" line, or the end of the
    /// header line when braceOnLine), or -1.
    /// </summary>
    private static int FindClosingBraceLine(List<string> lines, int openLine, bool braceOnLine)
    {
        int depth = braceOnLine ? 1 : 0;
        for (int i = braceOnLine ? openLine + 1 : openLine; i < lines.Count; i++)
        {
            string code = lines[i];
            if (code == "ignore")
                continue;

            CommentHelper.ExtractComment(ref code, out _);
            bool inString = false;
            bool inChar = false;
            for (int c = 0; c < code.Length; c++)
            {
                char ch = code[c];
                if ((inString || inChar) && ch == '\\')
                {
                    c++;
                    continue;
                }

                if (!inChar && ch == '"')
                    inString = !inString;
                else if (!inString && ch == '\'')
                    inChar = !inChar;
                else if (!inString && !inChar && ch == '{')
                    depth++;
                else if (!inString && !inChar && ch == '}')
                {
                    depth--;
                    if (depth == 0)
                        return i;
                }
            }
        }

        return -1;
    }
}
