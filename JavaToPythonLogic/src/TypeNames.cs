using System;
using System.Collections.Generic;
using JavaToPythonLogic;
using JavaToPythonLogicCS;

/// <summary>
/// The declaration-line parser: classifies a statement at type level and reads the names,
/// modifiers, return type, parameters and type parameters out of class, interface, enum, method
/// and import/package lines. All members are static and work on one comment-free line; leading
/// "@@" annotations (the pre-processed form of Java annotations) are skipped.
/// </summary>
internal static class TypeNames
{
    /// <summary>Unboxing methods and the built-in kind each one returns.</summary>
    public static readonly Dictionary<string, BuiltInType> UnboxingMethods = new Dictionary<string, BuiltInType>
    {
        { "intValue", BuiltInType.Int },
        { "longValue", BuiltInType.Long },
        { "doubleValue", BuiltInType.Double },
        { "floatValue", BuiltInType.Float },
        { "shortValue", BuiltInType.Short },
        { "byteValue", BuiltInType.Byte },
        { "booleanValue", BuiltInType.Boolean },
        { "charValue", BuiltInType.Char }
    };

    private static readonly HashSet<string> AccessModifiers = new HashSet<string> { "public", "private", "protected" };

    private static readonly HashSet<string> OtherModifiers = new HashSet<string>
    {
        "static", "final", "abstract", "native", "synchronized", "transient", "volatile", "strictfp",
        "default", "sealed", "non-sealed"
    };

    /// <summary>Words that start a statement, so a line starting with one is never a declaration.</summary>
    private static readonly HashSet<string> StatementWords = new HashSet<string>
    {
        "if", "else", "for", "while", "do", "switch", "case", "return", "throw", "try", "catch", "finally",
        "break", "continue", "new", "assert", "synchronized", "yield", "this", "super", "goto", "instanceof"
    };

    private static readonly HashSet<string> ListTypes = new HashSet<string>
    {
        "List", "ArrayList", "LinkedList", "Vector", "Stack", "AbstractList", "CopyOnWriteArrayList", "Collection"
    };

    /// <summary>
    /// The kind of a structure-only line: a lone brace, else, try, finally, do, break or continue.
    /// Anything else (also "break label;" and "} while (c);") is None.
    /// </summary>
    public static TypesOfControlLine GetControlLineType(string line, bool isInEnum)
    {
        string text = line.Trim();
        switch (text)
        {
            case "{":
                return TypesOfControlLine.OpeningBrace;
            case "}":
            case "};":
                return TypesOfControlLine.ClosingBrace;
            case "},":
                // The end of an enum constant's own body.
                return isInEnum ? TypesOfControlLine.ClosingBrace : TypesOfControlLine.None;
            case "else":
                return TypesOfControlLine.Else;
            case "break":
            case "break;":
                return TypesOfControlLine.Break;
            case "continue":
            case "continue;":
                return TypesOfControlLine.Continue;
            case "try":
                return TypesOfControlLine.Try;
            case "finally":
                return TypesOfControlLine.Finally;
            case "do":
                return TypesOfControlLine.Do;
            default:
                return TypesOfControlLine.None;
        }
    }

    /// <summary>
    /// The run of modifier words of a method header other than the access modifier, static and
    /// final, as it stands in the text ("abstract", "native", "default"); "" if there is none.
    /// static and final stay: the method header converter still reads them.
    /// </summary>
    public static string GetOtherModifiers(string header)
    {
        List<(string Word, int Start)> words = ReadModifiers(header, out _);
        int first = -1;
        int last = -1;
        for (int i = 0; i < words.Count; i++)
        {
            bool kept = AccessModifiers.Contains(words[i].Word) || words[i].Word is "static" or "final";
            if (kept)
            {
                if (first > -1)
                    break;
                continue;
            }

            if (first == -1)
                first = i;
            last = i;
        }

        if (first == -1)
            return "";

        int start = words[first].Start;
        int end = words[last].Start + words[last].Word.Length;
        return header.Substring(start, end - start);
    }

    /// <summary>
    /// The return type of a method header ("int", "List&lt;String&gt;", "int[]"); "" for void and for
    /// constructors.
    /// </summary>
    public static string GetReturnType(string header)
    {
        if (!ParseMethodHeader(header, out string returnType, out _, out _, out _))
            return "";

        return returnType == "void" ? "" : returnType;
    }

    /// <summary>True if this interface method header is a "default" method followed by its body.</summary>
    public static bool IsDefaultMethodWithBody(string line, List<string> lines, int lineIndex)
    {
        bool isDefault = false;
        foreach ((string word, int _) in ReadModifiers(line, out _))
        {
            if (word == "default")
                isDefault = true;
        }

        return isDefault && Unconverted.IsFollowedByBlock(line, lines, lineIndex);
    }

    /// <summary>
    /// Classifies a comment-free statement at type level. A method-shaped line is a header only
    /// when a block follows it, or when it is abstract or native; without a body it is a
    /// statement (an interface method, or a call in a snippet). A constructor has no return type;
    /// currentClassName is not needed for that.
    /// </summary>
    public static DeclarationType GetDeclarationType(string statement, bool nextLineBeginsBlock, string currentClassName)
    {
        string text = statement.Trim();
        if (text.Length == 0)
            return DeclarationType.MethodLogic;

        if (StartsWithWord(text, "package"))
            return DeclarationType.PackageStatement;

        if (StartsWithWord(text, "import"))
            return DeclarationType.ImportStatement;

        List<(string Word, int Start)> modifiers = ReadModifiers(text, out int restIndex);
        string rest = text.Substring(restIndex);
        string firstWord = ReadWord(rest, 0);
        bool hasModifier(string word) => modifiers.Exists(m => m.Word == word);

        switch (firstWord)
        {
            case "class":
                return DeclarationType.ClassHeader;
            case "interface":
                return DeclarationType.InterfaceHeader;
            case "enum":
                return DeclarationType.EnumHeader;
            case "record":
                if (ReadWord(rest, SkipSpaces(rest, 6)).Length > 0)
                    return DeclarationType.RecordHeader;
                break;
        }

        if (rest.StartsWith("@interface", StringComparison.Ordinal) || rest.StartsWith("@@interface", StringComparison.Ordinal))
            return DeclarationType.InterfaceHeader;

        if (ParseMethodHeader(text, out string returnType, out string name, out _, out _))
        {
            bool withoutBody = hasModifier("abstract") || hasModifier("native");
            if (!nextLineBeginsBlock && !withoutBody)
                return DeclarationType.MethodLogic;

            if (hasModifier("native"))
                return DeclarationType.APIDeclaration;

            // Only a constructor has no return type (a method may even bear the class's name).
            if (returnType.Length == 0)
                return DeclarationType.ConstructorMethodHeader;

            return DeclarationType.StandardMethodHeader;
        }

        if (IsFieldDeclaration(rest))
            return DeclarationType.FieldDeclaration;

        if (modifiers.Count == 0 && IsEnumConstantList(rest))
            return DeclarationType.EnumConstant;

        return DeclarationType.MethodLogic;
    }

    /// <summary>True if the header has no body: abstract or native, or ending with ";".</summary>
    public static bool HasNoBody(string line)
    {
        foreach ((string word, int _) in ReadModifiers(line.Trim(), out _))
        {
            if (word == "abstract" || word == "native")
                return true;
        }

        return line.TrimEnd().EndsWith(';');
    }

    /// <summary>
    /// True if the line declares an interface member (a method header or a field); isMethod tells
    /// which.
    /// </summary>
    public static bool IsInterfaceMember(string line, string className, out bool isMethod)
    {
        isMethod = false;
        string text = line.Trim();
        if (text.Length == 0)
            return false;

        ReadModifiers(text, out int restIndex);
        string rest = text.Substring(restIndex);
        string firstWord = ReadWord(rest, 0);
        if (firstWord is "class" or "interface" or "enum" or "record")
            return false;

        if (ParseMethodHeader(text, out _, out _, out _, out _))
        {
            isMethod = true;
            return true;
        }

        return IsFieldDeclaration(rest);
    }

    /// <summary>
    /// True if the line is clearly a statement: it starts with a control keyword, or it is a call,
    /// an assignment or an increment.
    /// </summary>
    public static bool IsStatement(string line)
    {
        string text = line.Trim();
        if (text.Length == 0)
            return false;

        string firstWord = ReadWord(text, 0);
        if (firstWord is "if" or "for" or "while" or "do" or "switch" or "return" or "throw" or "try" or "break" or "continue" or "assert"
            or "synchronized" or "new")
            return true;

        if (text.StartsWith("++", StringComparison.Ordinal) || text.StartsWith("--", StringComparison.Ordinal))
            return true;

        if (firstWord.Length == 0 || StatementWords.Contains(firstWord) && firstWord is not ("this" or "super"))
            return false;

        // An l-value or a call target: a (qualified) name, possibly indexed.
        int i = 0;
        while (i < text.Length)
        {
            string word = ReadWord(text, i);
            if (word.Length == 0)
                return false;
            i = SkipSpaces(text, i + word.Length);

            while (i < text.Length && text[i] == '[')
            {
                int close = Brackets.FindClosingBracket(text, i);
                if (close == -1)
                    return false;
                i = SkipSpaces(text, close + 1);
            }

            if (i < text.Length && text[i] == '(')
            {
                // A call whose arguments go on over the next lines (a lambda body) is a statement too.
                int close = Brackets.FindClosingBracket(text, i);
                if (close == -1)
                    return true;
                i = SkipSpaces(text, close + 1);
                if (i >= text.Length || text[i] == ';')
                    return true;
                if (text[i] != '.')
                    return false;
            }

            if (i < text.Length && text[i] == '.')
            {
                i = SkipSpaces(text, i + 1);
                continue;
            }

            break;
        }

        if (i >= text.Length)
            return false;

        string after = text.Substring(i);
        if (after.StartsWith("++", StringComparison.Ordinal) || after.StartsWith("--", StringComparison.Ordinal))
            return true;

        foreach (string op in new[] { "=", "+=", "-=", "*=", "/=", "%=", "&=", "|=", "^=", "<<=", ">>=", ">>>=" })
        {
            if (after.StartsWith(op, StringComparison.Ordinal) && !after.StartsWith("==", StringComparison.Ordinal))
                return true;
        }

        return false;
    }

    /// <summary>
    /// True if the lone "{" at lineIndex opens an initializer block: a block without a header at
    /// type level, where the code line before it ends a statement or a block. Where no
    /// initializer can stand (insideBody: inside a member body, an interface or an enum) it is
    /// false, and the brace is an ordinary nested block.
    /// </summary>
    public static bool OpensInitializerBlock(List<string> lines, int lineIndex, bool insideBody)
    {
        if (insideBody)
            return false;

        for (int i = lineIndex - 1; i >= 0; i--)
        {
            string previous = lines[i].Trim();
            if (previous.Length == 0 || previous == "ignore" || previous.StartsWith("//", StringComparison.Ordinal)
                || previous.StartsWith("@@", StringComparison.Ordinal))
                continue;

            int commentIndex = CodeText.IndexOfOutsideLiterals(previous, "//", 0, true);
            if (commentIndex > -1)
                previous = previous.Substring(0, commentIndex).TrimEnd();
            if (previous.Length == 0)
                continue;

            char last = previous[previous.Length - 1];
            return last == ';' || last == '}' || last == '{';
        }

        return false;
    }

    /// <summary>The class name of a class header, without its type parameters.</summary>
    public static string GetClassName(string line) => NameAfterKeyword(line, "class");

    /// <summary>The enum name of an enum header.</summary>
    public static string GetEnumName(string line) => NameAfterKeyword(line, "enum");

    public static string GetInterfaceName(string line) => GetInterfaceName(line, out _);

    /// <summary>The interface name of an interface header; hasTypeParameters tells if "&lt;" follows it.</summary>
    public static string GetInterfaceName(string line, out bool hasTypeParameters)
    {
        string name = NameAfterKeyword(line, "interface");
        hasTypeParameters = false;
        if (name.Length > 0)
        {
            int index = CodeText.IndexOfWord(line, name, CodeText.IndexOfWord(line, "interface", 0, true), true);
            int next = SkipSpaces(line, index + name.Length);
            hasTypeParameters = next < line.Length && line[next] == '<';
        }

        return name;
    }

    /// <summary>The access modifier (public, private or protected) among the leading modifiers; "".</summary>
    public static string GetAccessModifier(string line)
    {
        foreach ((string word, int _) in ReadModifiers(line, out _))
        {
            if (AccessModifiers.Contains(word))
                return word;
        }

        return "";
    }

    /// <summary>
    /// True if the line can only stand at file or type level (package, import, or a type
    /// header), so the source is not a snippet of fields or statements.
    /// </summary>
    public static bool IsPackageImportOrTypeHeader(string line)
    {
        string text = line.Trim();
        if (StartsWithWord(text, "package") || StartsWithWord(text, "import"))
            return true;

        ReadModifiers(text, out int restIndex);
        string firstWord = ReadWord(text, restIndex);
        if (firstWord is "class" or "interface" or "enum")
            return true;

        return firstWord == "record" && ReadWord(text, SkipSpaces(text, restIndex + 6)).Length > 0
            || text.Substring(restIndex).StartsWith("@interface", StringComparison.Ordinal);
    }

    /// <summary>The parameter list text of a method header, trimmed; "" if there is none.</summary>
    public static string GetParameterList(string line)
    {
        return ParseMethodHeader(line, out _, out _, out string parameters, out _) ? parameters : "";
    }

    /// <summary>The package name of "package a.b;".</summary>
    public static string GetPackageName(string line)
    {
        string text = line.Trim();
        if (!StartsWithWord(text, "package"))
            return "";

        return text.Substring("package".Length).Trim().TrimEnd(';').Trim();
    }

    /// <summary>The method or constructor name of a header; "" if the line is not method-shaped.</summary>
    public static string GetMethodName(string line)
    {
        return ParseMethodHeader(line, out _, out string name, out _, out _) ? name : "";
    }

    /// <summary>True if the text (before a "&lt;") holds only modifiers and annotations.</summary>
    public static bool HasOnlyModifiers(string text)
    {
        ReadModifiers(text.Trim(), out int restIndex);
        return restIndex >= text.Trim().Length;
    }

    /// <summary>
    /// Looks at what follows the body of a try-with-resources that starts at lineIndex. The body's
    /// braces are at resourceBlockOpenLine and resourceBlockEndLine; statementEndLine is the last
    /// line of the whole statement (with its catch and finally clauses). hasCatch is true when
    /// catch clauses follow, hasFinally when a finally clause follows: both need an outer try
    /// around the "with" block.
    /// </summary>
    public static void AnalyzeTryWithResources(List<string> lines, int lineIndex, out int resourceBlockOpenLine, out int resourceBlockEndLine, out int statementEndLine, out bool hasCatch, out bool hasFinally)
    {
        hasCatch = false;
        hasFinally = false;
        Unconverted.IsFollowedByBlock(lines[lineIndex], lines, lineIndex, out resourceBlockOpenLine);
        resourceBlockEndLine = Unconverted.FindBlockEnd(lines, lineIndex);
        statementEndLine = resourceBlockEndLine;
        if (resourceBlockEndLine == -1)
        {
            resourceBlockEndLine = lineIndex;
            statementEndLine = lineIndex;
            return;
        }

        int next = CodeParser.FindNextCodeLine(lines, resourceBlockEndLine + 1);
        while (next > -1)
        {
            string text = lines[next].Trim();
            if (StartsWithWord(text, "catch"))
                hasCatch = true;
            else if (StartsWithWord(text, "finally"))
                hasFinally = true;
            else
                break;

            int end = Unconverted.FindBlockEnd(lines, next);
            if (end == -1)
                break;

            statementEndLine = end;
            next = CodeParser.FindNextCodeLine(lines, end + 1);
        }
    }

    /// <summary>
    /// Records an import: a single-type import is noted in KnownPackages, a nested class
    /// ("a.b.Outer.Inner") maps its short name to "Outer.Inner" in typeMap; a static import maps
    /// the member to "Class.member" in memberMap. ignore is true for java.lang, which Java imports
    /// implicitly (the other packages follow the import options).
    /// </summary>
    public static void RecordImport(string importLine, Dictionary<string, string> typeMap, Dictionary<string, string> memberMap, out bool ignore)
    {
        ignore = false;
        string text = importLine.Trim().TrimEnd(';').Trim();
        if (StartsWithWord(text, "import"))
            text = text.Substring("import".Length).Trim();

        bool isStatic = StartsWithWord(text, "static");
        if (isStatic)
            text = text.Substring("static".Length).Trim();

        text = text.Replace(" ", "");
        string[] parts = text.Split('.');
        int firstTypePart = Array.FindIndex(parts, p => p.Length > 0 && char.IsUpper(p[0]));

        // java.lang is imported implicitly in Java and has no Python module.
        if (text.StartsWith("java.lang.", StringComparison.Ordinal) && firstTypePart == 2)
            ignore = true;

        if (firstTypePart == -1 || parts[parts.Length - 1] == "*")
            return;

        if (!isStatic)
            KnownPackages.AddImportedType(text);

        string shortName = parts[parts.Length - 1];
        string qualified = string.Join(".", parts, firstTypePart, parts.Length - firstTypePart);
        if (isStatic)
        {
            if (memberMap is not null && qualified != shortName)
                memberMap[shortName] = qualified;
        }
        else if (typeMap is not null && qualified != shortName)
        {
            typeMap[shortName] = qualified;
        }
    }

    /// <summary>True if the line declares a nested type (class, interface, enum or record); its name.</summary>
    public static bool IsNestedTypeDeclaration(string line, DeclarationType type, out string nestedTypeName)
    {
        nestedTypeName = "";
        if (!IsTypeHeader(type))
            return false;

        nestedTypeName = type switch
        {
            DeclarationType.ClassHeader => GetClassName(line),
            DeclarationType.InterfaceHeader => GetInterfaceName(line),
            DeclarationType.EnumHeader => GetEnumName(line),
            _ => NameAfterKeyword(line, "record")
        };
        return true;
    }

    public static bool IsTypeHeader(DeclarationType type) => type is DeclarationType.ClassHeader or DeclarationType.InterfaceHeader or DeclarationType.EnumHeader or DeclarationType.RecordHeader;

    /// <summary>
    /// True if the statement starting at lineIndex carries nothing the scan can use and must be
    /// skipped as a whole: an annotation type declaration ("@interface"), or a module declaration.
    /// endLine is its last line.
    /// </summary>
    public static bool IsAnnotationTypeOrModule(string line, List<string> lines, int lineIndex, out int endLine)
    {
        endLine = lineIndex;
        string text = line.Trim();
        ReadModifiers(text, out int restIndex);
        string rest = text.Substring(restIndex);
        bool skip = rest.StartsWith("@interface", StringComparison.Ordinal) || rest.StartsWith("@@interface", StringComparison.Ordinal)
            || System.Text.RegularExpressions.Regex.IsMatch(text, @"^(open\s+)?module\s+[\w.]+\s*\{?$");
        if (!skip)
            return false;

        int end = Unconverted.FindBlockEnd(lines, lineIndex);
        if (end > -1)
            endLine = end;
        return true;
    }

    /// <summary>
    /// Gives a class the static members its (user-declared) base class has, so that references
    /// to inherited members resolve. The base class's info must already exist; a missing base is
    /// left alone.
    /// </summary>
    public static void CopyBaseClassMembers(ClassConversionCS classInfo)
    {
        if (classInfo?.BaseType is null)
            return;

        ClassConversionCS baseInfo = MemberRegistry.Instance.FindClass(classInfo.BaseType.Name, classInfo.BaseType.GenericParameterCount);
        if (baseInfo is null || ReferenceEquals(baseInfo, classInfo))
            return;

        MemberRegistry.Instance.InheritInterfaceMembers(baseInfo.Members, null, classInfo.Name, classInfo.GenericParameterCount, "", "");
    }

    /// <summary>True for the Java list types (simple or qualified, with or without type arguments).</summary>
    public static bool IsListType(string typeName)
    {
        if (string.IsNullOrEmpty(typeName))
            return false;

        string name = typeName.Trim();
        int angle = name.IndexOf('<');
        if (angle > -1)
            name = name.Substring(0, angle).TrimEnd();

        int dot = name.LastIndexOf('.');
        if (dot > -1)
        {
            string package = name.Substring(0, dot);
            if (package != "java.util" && package != "java.util.concurrent")
                return false;
            name = name.Substring(dot + 1);
        }

        return ListTypes.Contains(name);
    }

    /// <summary>
    /// The type parameters declared by a class, interface, record or method header and their
    /// bounds: "class A&lt;T extends B &amp; C, U&gt;" gives [T, U] and {T: [B, C]}. Both are empty
    /// when the header declares none.
    /// </summary>
    public static void GetTypeParameters(string line, out List<string> typeParameters, out Dictionary<string, List<string>> bounds)
    {
        typeParameters = new List<string>();
        bounds = new Dictionary<string, List<string>>();

        string text = line.Trim();
        ReadModifiers(text, out int restIndex);
        int open;
        string keyword = ReadWord(text, restIndex);
        if (keyword is "class" or "interface" or "enum" or "record")
        {
            int nameStart = SkipSpaces(text, restIndex + keyword.Length);
            string name = ReadWord(text, nameStart);
            open = SkipSpaces(text, nameStart + name.Length);
        }
        else
        {
            // A method's type parameters come right after its modifiers.
            open = restIndex;
        }

        if (open >= text.Length || text[open] != '<')
            return;

        int close = Brackets.FindClosingBracket(text, open);
        if (close == -1)
            return;

        foreach (string parameter in CodeText.SplitOutsideBrackets(text.Substring(open + 1, close - open - 1), ',', false))
        {
            string p = parameter.Trim();
            if (p.Length == 0)
                continue;

            string name = ReadWord(p, 0);
            if (name.Length == 0)
                continue;

            typeParameters.Add(name);
            int extendsIndex = CodeText.IndexOfWord(p, "extends", name.Length, true);
            if (extendsIndex > -1)
            {
                List<string> list = new List<string>();
                foreach (string bound in CodeText.SplitOutsideBrackets(p.Substring(extendsIndex + "extends".Length), '&', false))
                {
                    if (bound.Trim().Length > 0)
                        list.Add(bound.Trim());
                }

                bounds[name] = list;
            }
        }
    }

    // ---- private scanning helpers ----

    /// <summary>
    /// Parses "[modifiers] [&lt;T&gt;] ReturnType name(params) [throws X] [{|;]". A constructor has an
    /// empty returnType. False when the line is not method-shaped (no "(", an "=" before it, a
    /// keyword or qualified name in place of the name, or a bad return type).
    /// </summary>
    private static bool ParseMethodHeader(string line, out string returnType, out string name, out string parameters, out int openParen)
    {
        returnType = "";
        name = "";
        parameters = "";
        openParen = -1;

        string text = line.Trim();
        ReadModifiers(text, out int index);
        if (index < text.Length && text[index] == '<')
        {
            int close = Brackets.FindClosingBracket(text, index);
            if (close == -1)
                return false;
            index = SkipSpaces(text, close + 1);
        }

        int paren = -1;
        for (int i = index; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '"' || c == '\'')
                return false;
            if (c == '(')
            {
                paren = i;
                break;
            }
            if (c == '<' || c == '[')
            {
                int close = Brackets.FindClosingBracket(text, i);
                if (close == -1)
                    return false;
                i = close;
                continue;
            }
            if (c == '=' || c == ';' || c == '{' || c == ',' || c == ':' || c == '?' || c == '!' || c == '+' || c == '-' || c == '*' || c == '/')
                return false;
        }

        if (paren == -1)
            return false;

        string before = text.Substring(index, paren - index).TrimEnd();

        // A method's type parameters may have been moved right before the "(".
        if (before.EndsWith('>'))
        {
            int open = Brackets.FindOpeningAngle(before, before.Length - 1);
            if (open == -1)
                return false;
            before = before.Substring(0, open).TrimEnd();
        }

        int nameStart = before.Length;
        while (nameStart > 0 && CodeText.IsWordChar(before[nameStart - 1]))
            nameStart--;

        name = before.Substring(nameStart);
        if (name.Length == 0 || char.IsDigit(name[0]) || StatementWords.Contains(name) || IsPrimitive(name))
            return false;

        returnType = before.Substring(0, nameStart).Trim();
        if (returnType.Length > 0)
        {
            string typeWord = ReadWord(returnType, 0);
            if (typeWord.Length == 0 || StatementWords.Contains(typeWord) || returnType.EndsWith('.') || !IsTypeText(returnType))
                return false;
        }

        int closeParen = Brackets.FindClosingBracket(text, paren);
        if (closeParen == -1)
            return false;

        // After the parameters only a throws clause, array brackets, a body or ";" may follow.
        string after = text.Substring(closeParen + 1).Trim();
        if (after.Length > 0 && !(after[0] == '{' || after[0] == ';' || after[0] == '[' || StartsWithWord(after, "throws") || StartsWithWord(after, "default")))
            return false;

        parameters = text.Substring(paren + 1, closeParen - paren - 1).Trim();
        openParen = paren;
        return true;
    }

    /// <summary>"[Type] name [= …] [, name2] [;]" with a type text before the first name.</summary>
    private static bool IsFieldDeclaration(string rest)
    {
        string text = rest.Trim();
        string firstWord = ReadWord(text, 0);
        if (firstWord.Length == 0 || StatementWords.Contains(firstWord))
            return false;

        // Read the type: qualified name, type arguments, array brackets.
        int i = 0;
        while (true)
        {
            string word = ReadWord(text, i);
            if (word.Length == 0)
                return false;
            i += word.Length;
            int j = SkipSpaces(text, i);
            if (j < text.Length && text[j] == '.')
            {
                i = SkipSpaces(text, j + 1);
                continue;
            }

            i = j;
            break;
        }

        if (i < text.Length && text[i] == '<')
        {
            int close = Brackets.FindClosingBracket(text, i);
            if (close == -1)
                return false;
            i = SkipSpaces(text, close + 1);
        }

        while (i < text.Length && text[i] == '[')
        {
            int close = SkipSpaces(text, i + 1);
            if (close >= text.Length || text[close] != ']')
                break;
            i = SkipSpaces(text, close + 1);
        }

        if (i < text.Length && text.Substring(i).StartsWith("...", StringComparison.Ordinal))
            return false;

        string variable = ReadWord(text, i);
        if (variable.Length == 0 || StatementWords.Contains(variable) || variable == "instanceof")
            return false;

        i = SkipSpaces(text, i + variable.Length);
        return i >= text.Length || text[i] is '=' or ';' or ',' or '[';
    }

    /// <summary>"A, B(1), C" or "A;" - names, each with optional arguments, separated by commas.</summary>
    private static bool IsEnumConstantList(string rest)
    {
        string text = rest.Trim();
        bool endsList = text.EndsWith(',') || text.EndsWith(';');
        text = text.TrimEnd(',', ';', ' ');
        if (text.EndsWith('{'))
            text = text.TrimEnd('{', ' ');
        if (text.Length == 0)
            return false;

        List<string> items = CodeText.SplitOutsideBrackets(text, ',', false);
        foreach (string item in items)
        {
            string element = item.Trim();
            string name = ReadWord(element, 0);
            if (name.Length == 0 || StatementWords.Contains(name) || IsPrimitive(name))
                return false;

            string after = element.Substring(name.Length).Trim();
            if (after.Length > 0 && !(after[0] == '(' && Brackets.FindClosingBracket(after, 0) == after.Length - 1))
                return false;
        }

        // A single "name(args)" is a call unless it is capitalised like a constant.
        if (items.Count == 1 && text.EndsWith(')') && !char.IsUpper(text[0]))
            return false;

        return items.Count > 1 || endsList || !text.EndsWith(')') || char.IsUpper(text[0]);
    }

    private static bool IsTypeText(string text)
    {
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (!(CodeText.IsWordChar(c) || c is '.' or '<' or '>' or '[' or ']' or ',' or ' ' or '?' or '&'))
                return false;
        }

        // "a b c" (three plain words) is no type.
        return !text.Contains(' ') || text.Contains('<') || text.Contains('[');
    }

    private static bool IsPrimitive(string word) =>
        word is "int" or "long" or "short" or "byte" or "char" or "boolean" or "float" or "double" or "void";

    /// <summary>The leading modifiers and annotations; restIndex is where the rest of the line starts.</summary>
    private static List<(string Word, int Start)> ReadModifiers(string text, out int restIndex)
    {
        List<(string Word, int Start)> words = new List<(string Word, int Start)>();
        int i = SkipSpaces(text, 0);
        while (i < text.Length)
        {
            if (text[i] == '@' && !text.Substring(i).StartsWith("@interface", StringComparison.Ordinal) && !text.Substring(i).StartsWith("@@interface", StringComparison.Ordinal))
            {
                int j = i;
                while (j < text.Length && text[j] == '@')
                    j++;
                while (j < text.Length && (CodeText.IsWordChar(text[j]) || text[j] == '.'))
                    j++;
                int k = SkipSpaces(text, j);
                if (k < text.Length && text[k] == '(')
                {
                    int close = Brackets.FindClosingBracket(text, k);
                    j = close == -1 ? text.Length : close + 1;
                }

                i = SkipSpaces(text, j);
                continue;
            }

            string word = ReadWord(text, i);
            if (word == "non" && text.Substring(i).StartsWith("non-sealed", StringComparison.Ordinal))
                word = "non-sealed";

            if (!AccessModifiers.Contains(word) && !OtherModifiers.Contains(word))
                break;

            // "synchronized (x)" is a statement, "default:" a switch label.
            int next = SkipSpaces(text, i + word.Length);
            if (next < text.Length && (text[next] == '(' || text[next] == ':'))
                break;

            words.Add((word, i));
            i = next;
        }

        restIndex = i;
        return words;
    }

    private static string NameAfterKeyword(string line, string keyword)
    {
        int index = CodeText.IndexOfWord(line, keyword, 0, true);
        if (index == -1)
            return "";

        int start = SkipSpaces(line, index + keyword.Length);
        return ReadWord(line, start);
    }

    private static bool StartsWithWord(string text, string word)
    {
        return text.StartsWith(word, StringComparison.Ordinal) && (text.Length == word.Length || !CodeText.IsWordChar(text[word.Length]));
    }

    private static string ReadWord(string text, int start)
    {
        if (start < 0 || start >= text.Length || !(char.IsLetter(text[start]) || text[start] == '_' || text[start] == '$'))
            return "";

        int end = start;
        while (end < text.Length && CodeText.IsWordChar(text[end]))
            end++;
        return text.Substring(start, end - start);
    }

    private static int SkipSpaces(string text, int index)
    {
        while (index < text.Length && char.IsWhiteSpace(text[index]))
            index++;
        return index;
    }

}
