using System;
using System.Collections.Generic;
using JavaToPythonLogic;
using JavaToPythonLogicCS;

/// <summary>
/// Works out the static Java type of expression text (a literal, a local or field, a call, an
/// element access, a cast, <c>new T()</c>, an operator expression) from the registered variables
/// and methods and a table of common library members, and classifies built-in type names. The
/// converter asks it while a line is being rewritten, so a few Python forms the translator has
/// already written (<c>len(x)</c>, <c>str(x)</c>, <c>self.x</c>) are understood too.
/// </summary>
internal static class TypeAnalyzer
{
    private static readonly HashSet<string> CollectionTypes = new HashSet<string>(StringComparer.Ordinal)
    {
        "List", "ArrayList", "LinkedList", "Vector", "Stack", "Set", "HashSet", "LinkedHashSet", "TreeSet",
        "SortedSet", "Collection", "Iterable", "Queue", "Deque", "ArrayDeque", "PriorityQueue", "Iterator"
    };

    private static readonly HashSet<string> MapTypes = new HashSet<string>(StringComparer.Ordinal)
    {
        "Map", "HashMap", "LinkedHashMap", "TreeMap", "SortedMap", "Hashtable", "ConcurrentHashMap"
    };

    /// <summary>
    /// The kind of a primitive, boxed or String type name; boxed names give the same kind as their
    /// primitive. Every other name gives None.
    /// </summary>
    public static BuiltInType GetBuiltInType(string typeName)
    {
        switch (StripJavaLang(typeName ?? ""))
        {
            case "boolean":
            case "Boolean":
                return BuiltInType.Boolean;
            case "byte":
            case "Byte":
                return BuiltInType.Byte;
            case "char":
            case "Character":
                return BuiltInType.Char;
            case "short":
            case "Short":
                return BuiltInType.Short;
            case "int":
            case "Integer":
                return BuiltInType.Int;
            case "long":
            case "Long":
                return BuiltInType.Long;
            case "float":
            case "Float":
                return BuiltInType.Float;
            case "double":
            case "Double":
                return BuiltInType.Double;
            case "String":
                return BuiltInType.String;
            default:
                return BuiltInType.None;
        }
    }

    /// <summary>
    /// True for the numeric kinds (byte, short, int, long, float, double); false for char, boolean,
    /// String and None.
    /// </summary>
    public static bool IsNumeric(BuiltInType type)
    {
        return type == BuiltInType.Byte || type == BuiltInType.Short || type == BuiltInType.Int ||
               type == BuiltInType.Long || type == BuiltInType.Float || type == BuiltInType.Double;
    }

    /// <summary>
    /// True for the primitive kinds (and so for their boxed names); false for String and None.
    /// </summary>
    public static bool IsPrimitive(BuiltInType type)
    {
        return type != BuiltInType.None && type != BuiltInType.String;
    }

    /// <summary>
    /// True when the trimmed text is exactly one complete string literal ("a" + b is not).
    /// </summary>
    public static bool IsStringLiteral(string text)
    {
        text = text.Trim();
        return text.Length >= 2 && text[0] == '"' && CodeText.FindStringLiteralEnd(text, 0) == text.Length - 1;
    }

    /// <summary>
    /// True when the text is an integer literal or an expression of type int, short or byte, so
    /// that it is an index (list.remove(i) removes at a position) or a char code (chr(...)).
    /// </summary>
    public static bool IsIntegerExpression(string text)
    {
        text = text.Trim();
        if (IsIntegerLiteral(text))
            return true;

        string typeName = InferTypeName(text);
        return typeName == "int" || typeName == "short" || typeName == "byte";
    }

    /// <summary>
    /// The Java type name (with its array brackets) of one operand, or "" when it is unknown.
    /// </summary>
    public static string InferTypeName(string operand)
    {
        if (SplitTypeName(operand, out string typeName, out _, out string arrayBrackets, false, false))
            return typeName + arrayBrackets;
        return "";
    }

    /// <summary>
    /// True when the simple name means the qualified name in the current file: java.lang types,
    /// a single-type import of it, a package the file imports on demand or declares, and
    /// java.util in a snippet while the option that assumes that import is on.
    /// A class of the same simple name declared in the source wins over the import.
    /// </summary>
    public static bool IsImported(string simpleName, string qualifiedName)
    {
        return IsReachable(simpleName, qualifiedName, true);
    }

    /// <summary>
    /// IsImported, where singleTypeImports says whether a single-type import counts (the import
    /// line itself asks IsSameType, which must not see its own import).
    /// </summary>
    private static bool IsReachable(string simpleName, string qualifiedName, bool singleTypeImports)
    {
        if (!qualifiedName.EndsWith("." + simpleName, StringComparison.Ordinal))
            return false;

        if (MemberRegistry.Instance.IsDefinedClass(simpleName))
            return false;

        string package = qualifiedName.Substring(0, qualifiedName.Length - simpleName.Length - 1);
        if (package == "java.lang")
            return true;

        if (ConversionState.IsSnippet && Options.ImportOptions.AssumeImportJavaUtilForSnippetConversions &&
            package == "java.util")
            return true;

        if (singleTypeImports && KnownPackages.IsImportedType(qualifiedName))
            return true;

        return KnownPackages.TryGetKnownPackage(qualifiedName, out string knownPackage) && knownPackage == package;
    }

    /// <summary>
    /// True when two type names mean the same type: they are equal, differ only by java.lang., or
    /// one is the simple name of the other and that name reaches it (a java or javax library type,
    /// an imported package, or a nested class of the class that qualifies it).
    /// </summary>
    public static bool IsSameType(string typeName, string otherTypeName)
    {
        string first = StripJavaLang(RemoveSpaces(typeName));
        string second = StripJavaLang(RemoveSpaces(otherTypeName));
        if (first == second)
            return true;

        string simple, qualified;
        if (second.EndsWith("." + first, StringComparison.Ordinal))
        {
            simple = first;
            qualified = second;
        }
        else if (first.EndsWith("." + second, StringComparison.Ordinal))
        {
            simple = second;
            qualified = first;
        }
        else
            return false;

        if (simple.IndexOf('.') > -1 || simple.Length == 0)
            return false;

        if (qualified.StartsWith("java.", StringComparison.Ordinal) || qualified.StartsWith("javax.", StringComparison.Ordinal))
            return true;

        // A nested class: the part before the simple name ends with a class name.
        string qualifier = qualified.Substring(0, qualified.Length - simple.Length - 1);
        string lastPart = qualifier.Substring(qualifier.LastIndexOf('.') + 1);
        if (lastPart.Length > 0 && char.IsUpper(lastPart[0]))
            return true;

        return IsReachable(simple, qualified, false);
    }

    /// <summary>
    /// The simple name of a (possibly qualified, generic or array) type name; enclosingCount keeps
    /// that many enclosing names in front ("a.Outer.Inner&lt;T&gt;" with 0 gives "Inner", with 1
    /// "Outer.Inner").
    /// </summary>
    public static string GetSimpleName(string typeName, int enclosingCount)
    {
        SplitTypeText(typeName.Trim(), out string name, out _, out _);
        string[] parts = name.Split('.');
        int keep = Math.Min(parts.Length, enclosingCount + 1);
        return string.Join(".", parts, parts.Length - keep, keep);
    }

    /// <summary>
    /// Works out the static type of an expression and returns it split into its name, its
    /// generic arguments ("&lt;K, V&gt;", "" for none) and its array brackets ("[]", "" for none).
    /// Returns false when the type is unknown. fieldsOnly looks a bare name up as a field only;
    /// typeNameAllowed accepts a bare type name (a static qualifier) as a type. Every converter
    /// passes false for both.
    /// </summary>
    public static bool SplitTypeName(string expression, out string typeName, out string genericParameters,
        out string arrayBrackets, bool fieldsOnly, bool typeNameAllowed)
    {
        typeName = "";
        genericParameters = "";
        arrayBrackets = "";
        if (expression == null)
            return false;

        string type = Infer(expression.Trim().TrimEnd(';').Trim(), fieldsOnly, typeNameAllowed, 0);
        if (type == null || type.Length == 0)
            return false;

        SplitTypeText(type, out typeName, out genericParameters, out arrayBrackets);
        return typeName.Length > 0;
    }

    // ****************************** expression inference ******************************

    private static string Infer(string expression, bool fieldsOnly, bool typeNameAllowed, int depth)
    {
        if (expression.Length == 0 || depth > 20 || AppCore.IsAborted)
            return null;

        // A group in parentheses, or a cast in front of an operand.
        if (expression[0] == '(')
        {
            int close = Brackets.FindClosingBracket(expression, 0);
            if (close == -1)
                return null;
            string inner = expression.Substring(1, close - 1).Trim();
            string rest = expression.Substring(close + 1).Trim();
            if (rest.Length == 0)
                return Infer(inner, fieldsOnly, typeNameAllowed, depth + 1);
            if (LooksLikeType(inner) && !IsOperatorStart(rest) && FindTopLevelOperator(rest, out _, out _) == -1)
                return inner;
        }

        // Python forms the translator may already have written: "a if c else b" has the type of
        // a, and "x in y", "not x", "x and y", "x or y" are boolean.
        int ifIndex = FindTopLevelWord(expression, "if");
        if (ifIndex > 0 && FindTopLevelWord(expression, "else") > ifIndex)
            return Infer(expression.Substring(0, ifIndex).Trim(), fieldsOnly, false, depth + 1);
        if (FindTopLevelWord(expression, "in") > 0 || FindTopLevelWord(expression, "and") > 0 ||
            FindTopLevelWord(expression, "or") > 0 || StartsWithWord(expression, "not"))
            return "boolean";

        // Operators, from the loosest binding.
        int operatorIndex = FindTopLevelOperator(expression, out string op, out int level);
        if (operatorIndex > -1)
            return InferOperator(expression, operatorIndex, op, level, fieldsOnly, depth);

        if (expression[0] == '!')
            return "boolean";
        if (expression[0] == '-' || expression[0] == '+' || expression[0] == '~')
        {
            string operandText = expression.TrimStart('-', '+', '~').Trim();
            if (expression.StartsWith("++", StringComparison.Ordinal) || expression.StartsWith("--", StringComparison.Ordinal))
                return Infer(operandText, fieldsOnly, false, depth + 1);
            return Promote(Infer(operandText, fieldsOnly, false, depth + 1), null);
        }
        if (expression.EndsWith("++", StringComparison.Ordinal) || expression.EndsWith("--", StringComparison.Ordinal))
            return Infer(expression.Substring(0, expression.Length - 2).Trim(), fieldsOnly, false, depth + 1);

        string literalType = LiteralType(expression);
        if (literalType != null)
            return literalType.Length > 0 ? literalType : null;

        if (StartsWithWord(expression, "new"))
            return InferNew(expression.Substring(3).Trim(), fieldsOnly, depth);

        return InferChain(expression, fieldsOnly, typeNameAllowed, depth);
    }

    /// <summary>
    /// The type of a binary or conditional expression whose operator (of the given precedence
    /// level) is at operatorIndex.
    /// </summary>
    private static string InferOperator(string expression, int operatorIndex, string op, int level, bool fieldsOnly, int depth)
    {
        string left = expression.Substring(0, operatorIndex).Trim();
        string right = expression.Substring(operatorIndex + op.Length).Trim();

        switch (level)
        {
            case 0: // assignment
                return Infer(left, fieldsOnly, false, depth + 1);
            case 1: // conditional: the type of a branch
            {
                int colon = FindTopLevelChar(right, ':');
                if (colon == -1)
                    return null;
                string trueType = Infer(right.Substring(0, colon).Trim(), fieldsOnly, false, depth + 1);
                return trueType ?? Infer(right.Substring(colon + 1).Trim(), fieldsOnly, false, depth + 1);
            }
            case 2: // logical, equality, relational, instanceof
                return "boolean";
            case 3: // bitwise
            {
                string leftType = Infer(left, fieldsOnly, false, depth + 1);
                if (GetBuiltInType(leftType) == BuiltInType.Boolean)
                    return "boolean";
                return Promote(leftType, Infer(right, fieldsOnly, false, depth + 1));
            }
            case 4: // shift
                return Promote(Infer(left, fieldsOnly, false, depth + 1), null);
            default: // additive and multiplicative
            {
                string leftType = Infer(left, fieldsOnly, false, depth + 1);
                string rightType = Infer(right, fieldsOnly, false, depth + 1);
                if (op == "+" && (GetBuiltInType(leftType) == BuiltInType.String || GetBuiltInType(rightType) == BuiltInType.String))
                    return "String";
                return Promote(leftType, rightType);
            }
        }
    }

    /// <summary>
    /// The type after binary numeric promotion of one or two operand types; null when an operand
    /// is unknown or not numeric.
    /// </summary>
    private static string Promote(string first, string second)
    {
        BuiltInType a = GetBuiltInType(first);
        BuiltInType b = second == null ? BuiltInType.Int : GetBuiltInType(second);
        if (!(IsNumeric(a) || a == BuiltInType.Char) || !(IsNumeric(b) || b == BuiltInType.Char))
            return null;
        if (a == BuiltInType.Double || b == BuiltInType.Double)
            return "double";
        if (a == BuiltInType.Float || b == BuiltInType.Float)
            return "float";
        if (a == BuiltInType.Long || b == BuiltInType.Long)
            return "long";
        return "int";
    }

    /// <summary>
    /// The type of <c>new T&lt;..&gt;(..)</c>, <c>new T[n][m]</c> or <c>new T[] {..}</c> (text after "new").
    /// </summary>
    private static string InferNew(string rest, bool fieldsOnly, int depth)
    {
        int i = 0;
        while (i < rest.Length && (Identifiers.IsIdentifierCharacter(rest[i]) || rest[i] == '.' || rest[i] == ' '))
        {
            if (rest[i] == ' ' && i + 1 < rest.Length && Identifiers.IsIdentifierCharacter(rest[i + 1]) && i > 0 && Identifiers.IsIdentifierCharacter(rest[i - 1]))
                break;
            i++;
        }
        string name = rest.Substring(0, i).Replace(" ", "");
        if (name.Length == 0)
            return null;

        string generics = "";
        if (i < rest.Length && rest[i] == '<')
        {
            int close = Brackets.FindClosingBracket(rest, i);
            if (close == -1)
                return null;
            generics = rest.Substring(i, close + 1 - i);
            // The diamond takes its arguments from the target, which is not known here.
            if (generics.Replace(" ", "") == "<>")
                generics = "";
            i = close + 1;
        }

        string brackets = "";
        while (i < rest.Length && (rest[i] == '[' || rest[i] == ' '))
        {
            if (rest[i] == '[')
            {
                int close = Brackets.FindClosingBracket(rest, i);
                if (close == -1)
                    break;
                brackets += "[]";
                i = close + 1;
            }
            else
                i++;
        }

        string type = name + generics + brackets;
        if (brackets.Length > 0)
            return type;

        // A member call chained after the object creation: (new T()).m() is written new T().m().
        int open = rest.IndexOf('(', i);
        if (open > -1)
        {
            int close = Brackets.FindClosingBracket(rest, open);
            if (close > -1 && close + 1 < rest.Length && rest.Substring(close + 1).TrimStart().StartsWith('.'))
                return InferMembers(type, false, rest.Substring(close + 1).TrimStart().Substring(1), fieldsOnly, depth);
        }
        return type;
    }

    /// <summary>
    /// The type of a primary expression followed by member accesses, calls and indexers.
    /// </summary>
    private static string InferChain(string expression, bool fieldsOnly, bool typeNameAllowed, int depth)
    {
        List<string> parts = SplitMemberChain(expression);
        if (parts == null || parts.Count == 0)
            return null;

        int next = 1;
        string first = parts[0];
        string type;
        bool isStatic = false;

        SplitSegment(first, out string name, out string arguments, out string indexers);
        if (name.Length == 0)
        {
            // A literal or a group that starts the chain.
            type = Infer(first.Substring(0, first.Length - indexers.Length), fieldsOnly, false, depth + 1);
        }
        else if (name == "this" || name == "self" || name == "super")
        {
            if (parts.Count == 1)
                return null;
            SplitSegment(parts[1], out string member, out string memberArguments, out string memberIndexers);
            if (memberArguments == null)
                type = VariableType(member, true);
            else
                type = MethodType("", member);
            type = ApplyIndexers(type, memberIndexers);
            next = 2;
            indexers = "";
        }
        else if (arguments != null)
            type = FunctionType(name, arguments, fieldsOnly, depth);
        else if ((name == "math" || name == "random") && parts.Count == 2 && VariableType(name, fieldsOnly) == null)
        {
            // The Python math and random modules the translator writes: their functions and
            // constants are floating-point.
            return "double";
        }
        else
        {
            type = VariableType(name, fieldsOnly);
            if (type == null)
            {
                // A type name: a package prefix runs until a part that starts with a capital.
                string typeNameText = name;
                while (!char.IsUpper(typeNameText[0]) && next < parts.Count && IsPlainName(parts[next - 1]))
                {
                    SplitSegment(parts[next], out string part, out string partArguments, out _);
                    if (partArguments != null || part.Length == 0)
                        break;
                    typeNameText += "." + part;
                    next++;
                    if (char.IsUpper(part[0]))
                        break;
                }
                if (!char.IsUpper(typeNameText[typeNameText.LastIndexOf('.') + 1]))
                    return null;

                // A nested type of a user class: Outer.Inner.
                while (next < parts.Count && IsPlainName(parts[next]) && char.IsUpper(parts[next][0]) &&
                       (MemberRegistry.Instance.IsDefinedClass(typeNameText + "." + parts[next]) ||
                        MemberRegistry.Instance.IsEnumType(typeNameText + "." + parts[next])))
                {
                    typeNameText += "." + parts[next];
                    next++;
                }
                type = typeNameText;
                isStatic = true;
                if (next == parts.Count)
                    return typeNameAllowed ? type : null;
            }
        }

        type = ApplyIndexers(type, indexers);
        for (int i = next; i < parts.Count && type != null; i++)
        {
            type = MemberType(type, isStatic, parts[i], fieldsOnly, depth);
            isStatic = false;
        }
        return type;
    }

    private static string InferMembers(string type, bool isStatic, string chain, bool fieldsOnly, int depth)
    {
        List<string> parts = SplitMemberChain(chain);
        if (parts == null)
            return null;
        foreach (string part in parts)
        {
            if (type == null)
                break;
            type = MemberType(type, isStatic, part, fieldsOnly, depth);
            isStatic = false;
        }
        return type;
    }

    /// <summary>
    /// The type of one member segment (name, name(args), with indexers) applied to a value or,
    /// with isStatic, to a type name.
    /// </summary>
    private static string MemberType(string ownerType, bool isStatic, string segment, bool fieldsOnly, int depth)
    {
        SplitSegment(segment, out string member, out string arguments, out string indexers);
        if (member.Length == 0)
            return null;

        SplitTypeText(ownerType, out string owner, out string generics, out string brackets);
        string simpleOwner = GetSimpleName(owner, 0);
        string result;

        if (brackets.Length > 0)
            result = arguments == null && member == "length" ? "int" : (member == "clone" ? ownerType : null);
        else if (isStatic)
            result = StaticMemberType(simpleOwner, member, arguments, fieldsOnly, depth);
        else if (arguments == null)
            result = null;
        else
            result = LibraryMethodType(simpleOwner, generics, member, arguments, fieldsOnly, depth);

        if (result == null && brackets.Length == 0 && MemberRegistry.Instance.IsDefinedClass(owner))
            result = arguments == null ? FieldType(owner, member) : MethodType(owner, member);

        return ApplyIndexers(result, indexers);
    }

    /// <summary>
    /// The type of a bare call: a method of the current class, or a Python built-in the
    /// translator has already written.
    /// </summary>
    private static string FunctionType(string name, string arguments, bool fieldsOnly, int depth)
    {
        switch (name)
        {
            case "len":
            case "hash":
            case "ord":
            case "int":
                return "int";
            case "str":
            case "input":
                return "String";
            case "float":
                return "double";
            case "bool":
                return "boolean";
            case "chr":
                return "char";
            case "abs":
                return Infer(arguments, fieldsOnly, false, depth + 1);
            case "round":
                return "long";
            case "max":
            case "min":
            {
                List<string> argumentList = CodeText.SplitOutsideBrackets(arguments, ',', false);
                return argumentList.Count == 2
                    ? Promote(Infer(argumentList[0].Trim(), fieldsOnly, false, depth + 1), Infer(argumentList[1].Trim(), fieldsOnly, false, depth + 1))
                    : null;
            }
        }
        return MethodType("", name);
    }

    /// <summary>
    /// The declared type of a local or field, or null.
    /// </summary>
    private static string VariableType(string name, bool fieldsOnly)
    {
        MemberDataCS variable = MemberRegistry.Instance.FindVariable(name);
        if (variable == null || variable.FileNode == null || (fieldsOnly && !variable.IsClassMember))
            return null;
        return TypeText(variable.FileNode.TypeName, variable.FileNode.GenericParameters, variable.FileNode.ArrayBrackets);
    }

    /// <summary>
    /// The declared type of a field of a user class (own or inherited), or null.
    /// </summary>
    private static string FieldType(string className, string fieldName)
    {
        MemberDataCS field = MemberRegistry.Instance.FindField(className, fieldName);
        if (field == null || field.FileNode == null)
            return null;
        return TypeText(field.FileNode.TypeName, field.FileNode.GenericParameters, field.FileNode.ArrayBrackets);
    }

    /// <summary>
    /// The return type of a user method (className "" is the current class), or null.
    /// </summary>
    private static string MethodType(string className, string methodName)
    {
        CustomMemberDataCS method = MemberRegistry.Instance.FindMethod(className, methodName);
        if (method == null || method.FileNode == null)
            return null;
        return TypeText(method.FileNode.TypeName, method.FileNode.GenericParameters, method.FileNode.ArrayBrackets);
    }

    private static string TypeText(string typeName, string genericParameters, string arrayBrackets)
    {
        if (string.IsNullOrEmpty(typeName) || typeName == "void" || typeName == "var")
            return null;
        return typeName + (genericParameters ?? "") + (arrayBrackets ?? "");
    }

    /// <summary>
    /// The return type of a common library method called on a value of the given type.
    /// </summary>
    private static string LibraryMethodType(string owner, string generics, string member, string arguments,
        bool fieldsOnly, int depth)
    {
        switch (member)
        {
            case "toString":
                return "String";
            case "hashCode":
                return "int";
            case "equals":
                return "boolean";
        }

        List<string> typeArguments = SplitTypeArguments(generics);
        string firstArgument = typeArguments.Count > 0 ? typeArguments[0] : "Object";
        string secondArgument = typeArguments.Count > 1 ? typeArguments[1] : "Object";

        if (GetBuiltInType(owner) == BuiltInType.String)
        {
            switch (member)
            {
                case "length":
                case "indexOf":
                case "lastIndexOf":
                case "compareTo":
                case "compareToIgnoreCase":
                case "codePointAt":
                case "find":
                case "rfind":
                    return "int";
                case "charAt":
                    return "char";
                case "equalsIgnoreCase":
                case "startsWith":
                case "endsWith":
                case "contains":
                case "isEmpty":
                case "isBlank":
                case "matches":
                case "startswith":
                case "endswith":
                case "isalpha":
                case "isdigit":
                case "isalnum":
                case "isspace":
                case "isupper":
                case "islower":
                    return "boolean";
                case "split":
                    return "String[]";
                case "toCharArray":
                    return "char[]";
                case "getBytes":
                    return "byte[]";
                case "substring":
                case "trim":
                case "strip":
                case "stripLeading":
                case "stripTrailing":
                case "toLowerCase":
                case "toUpperCase":
                case "replace":
                case "replaceAll":
                case "replaceFirst":
                case "concat":
                case "repeat":
                case "intern":
                case "formatted":
                case "upper":
                case "lower":
                case "casefold":
                case "lstrip":
                case "rstrip":
                    return "String";
            }
            return null;
        }

        if (IsPrimitive(GetBuiltInType(owner)))
        {
            switch (member)
            {
                case "intValue":
                    return "int";
                case "longValue":
                    return "long";
                case "doubleValue":
                    return "double";
                case "floatValue":
                    return "float";
                case "shortValue":
                    return "short";
                case "byteValue":
                    return "byte";
                case "booleanValue":
                    return "boolean";
                case "charValue":
                    return "char";
                case "compareTo":
                    return "int";
                case "isalpha":
                case "isdigit":
                case "isalnum":
                case "isspace":
                case "isupper":
                case "islower":
                    return "boolean";
            }
            return null;
        }

        switch (owner)
        {
            case "StringBuilder":
            case "StringBuffer":
                switch (member)
                {
                    case "length":
                    case "indexOf":
                    case "find":
                        return "int";
                    case "charAt":
                        return "char";
                    case "append":
                    case "insert":
                    case "reverse":
                    case "deleteCharAt":
                    case "delete":
                        return owner;
                    case "substring":
                        return "String";
                }
                return null;
            case "Scanner":
                switch (member)
                {
                    case "nextInt":
                        return "int";
                    case "nextLong":
                        return "long";
                    case "nextDouble":
                        return "double";
                    case "nextBoolean":
                        return "boolean";
                    case "next":
                    case "nextLine":
                        return "String";
                    case "hasNext":
                    case "hasNextInt":
                    case "hasNextLine":
                        return "boolean";
                }
                return null;
            case "Entry":
                return member == "getKey" ? firstArgument : member == "getValue" ? secondArgument : null;
            case "Optional":
                return member == "get" || member == "orElse" ? firstArgument : member == "isPresent" || member == "isEmpty" ? "boolean" : null;
        }

        if (MapTypes.Contains(owner))
        {
            switch (member)
            {
                case "get":
                case "put":
                case "remove":
                case "getOrDefault":
                case "putIfAbsent":
                    return secondArgument;
                case "containsKey":
                case "containsValue":
                case "isEmpty":
                    return "boolean";
                case "size":
                    return "int";
                case "keySet":
                    return "Set<" + firstArgument + ">";
                case "values":
                    return "Collection<" + secondArgument + ">";
                case "entrySet":
                    return "Set<Map.Entry<" + firstArgument + ", " + secondArgument + ">>";
                case "firstKey":
                case "lastKey":
                    return firstArgument;
            }
            return null;
        }

        if (CollectionTypes.Contains(owner))
        {
            switch (member)
            {
                case "get":
                case "getFirst":
                case "getLast":
                case "first":
                case "last":
                case "peek":
                case "poll":
                case "pop":
                case "element":
                case "removeFirst":
                case "removeLast":
                case "pollFirst":
                case "pollLast":
                case "next":
                    return firstArgument;
                case "remove":
                    // remove(int) returns the element; remove(Object) returns whether it was there.
                    return arguments.Trim().Length == 0 || IsIntegerExpression(arguments) ? firstArgument : "boolean";
                case "size":
                case "indexOf":
                case "lastIndexOf":
                case "index":
                    return "int";
                case "contains":
                case "containsAll":
                case "isEmpty":
                case "add":
                case "addAll":
                case "hasNext":
                    return "boolean";
                case "subList":
                    return owner + generics;
                case "iterator":
                    return "Iterator<" + firstArgument + ">";
            }
        }
        return null;
    }

    /// <summary>
    /// The type of a static member of a library class (Math.abs(x), Integer.MAX_VALUE, ...).
    /// </summary>
    private static string StaticMemberType(string owner, string member, string arguments, bool fieldsOnly, int depth)
    {
        List<string> argumentList = arguments == null || arguments.Trim().Length == 0
            ? new List<string>() : CodeText.SplitOutsideBrackets(arguments, ',', false);
        string firstType = argumentList.Count > 0 ? Infer(argumentList[0].Trim(), fieldsOnly, false, depth + 1) : null;

        if (arguments == null)
        {
            switch (owner + "." + member)
            {
                case "Integer.MAX_VALUE":
                case "Integer.MIN_VALUE":
                    return "int";
                case "Long.MAX_VALUE":
                case "Long.MIN_VALUE":
                    return "long";
                case "Double.MAX_VALUE":
                case "Double.MIN_VALUE":
                case "Double.NaN":
                case "Double.POSITIVE_INFINITY":
                case "Double.NEGATIVE_INFINITY":
                case "Math.PI":
                case "Math.E":
                    return "double";
                case "Float.MAX_VALUE":
                case "Float.MIN_VALUE":
                    return "float";
                case "Short.MAX_VALUE":
                case "Short.MIN_VALUE":
                    return "short";
                case "Byte.MAX_VALUE":
                case "Byte.MIN_VALUE":
                    return "byte";
                case "Character.MAX_VALUE":
                case "Character.MIN_VALUE":
                    return "char";
            }
            // A constant of a user enum has the enum's type; a static field of a user class its
            // declared type.
            if (MemberRegistry.Instance.IsEnumType(owner))
                return owner;
            return MemberRegistry.Instance.IsDefinedClass(owner) ? FieldType(owner, member) : null;
        }

        switch (owner)
        {
            case "Math":
                switch (member)
                {
                    case "abs":
                    case "negateExact":
                        return Promote(firstType, null) == "int" ? "int" : firstType;
                    case "max":
                    case "min":
                    case "floorDiv":
                    case "floorMod":
                    case "addExact":
                    case "multiplyExact":
                        return argumentList.Count == 2 ? Promote(firstType, Infer(argumentList[1].Trim(), fieldsOnly, false, depth + 1)) : null;
                    case "round":
                        return GetBuiltInType(firstType) == BuiltInType.Float ? "int" : "long";
                    case "signum":
                        return GetBuiltInType(firstType) == BuiltInType.Float ? "float" : "double";
                    default:
                        return "double";
                }
            case "Integer":
            case "Long":
            case "Short":
            case "Byte":
            case "Double":
            case "Float":
            case "Boolean":
            case "Character":
            {
                string primitive = JavaTypes.ToPrimitiveName(owner);
                if (member.StartsWith("parse", StringComparison.Ordinal))
                    return primitive;
                if (member.StartsWith("is", StringComparison.Ordinal))
                    return "boolean";
                switch (member)
                {
                    case "valueOf":
                        return owner;
                    case "toString":
                    case "toBinaryString":
                    case "toHexString":
                    case "toOctalString":
                        return "String";
                    case "compare":
                    case "signum":
                    case "bitCount":
                    case "getNumericValue":
                        return "int";
                    case "toUpperCase":
                    case "toLowerCase":
                        return GetBuiltInType(firstType) == BuiltInType.Int ? "int" : "char";
                    case "max":
                    case "min":
                    case "sum":
                    case "abs":
                        return primitive;
                }
                return null;
            }
            case "String":
                return member == "valueOf" || member == "format" || member == "join" || member == "copyValueOf" ? "String" : null;
            case "System":
                return member == "currentTimeMillis" || member == "nanoTime" ? "long" : member == "lineSeparator" || member == "getProperty" ? "String" : null;
            case "Arrays":
                return member == "toString" || member == "deepToString" ? "String" : member == "equals" ? "boolean" : member == "copyOf" || member == "copyOfRange" ? firstType : null;
            case "Objects":
                return member == "equals" || member == "isNull" || member == "nonNull" ? "boolean" : member == "hash" || member == "hashCode" ? "int" : member == "toString" ? "String" : null;
        }

        if (MemberRegistry.Instance.IsDefinedClass(owner))
            return MethodType(owner, member);
        return null;
    }

    // ****************************** text helpers ******************************

    /// <summary>
    /// Splits type text such as "Map&lt;K, V&gt;[]" into "Map", "&lt;K, V&gt;" and "[]".
    /// </summary>
    private static void SplitTypeText(string type, out string name, out string generics, out string brackets)
    {
        type = type.Trim();
        int angle = type.IndexOf('<');
        int square = type.IndexOf('[');
        int nameEnd = angle > -1 ? angle : (square > -1 ? square : type.Length);
        if (square > -1 && square < nameEnd)
            nameEnd = square;
        name = type.Substring(0, nameEnd).Trim();
        generics = "";
        brackets = "";
        int i = nameEnd;
        if (angle == nameEnd)
        {
            int close = Brackets.FindClosingBracket(type, angle);
            if (close == -1)
                close = type.LastIndexOf('>');
            generics = type.Substring(angle, close + 1 - angle);
            i = close + 1;
        }
        if (i < type.Length)
            brackets = type.Substring(i).Replace(" ", "");
    }

    private static List<string> SplitTypeArguments(string generics)
    {
        List<string> result = new List<string>();
        if (generics.Length < 2)
            return result;
        foreach (string argument in CodeText.SplitOutsideBrackets(generics.Substring(1, generics.Length - 2), ',', false))
        {
            string trimmed = argument.Trim();
            if (trimmed.StartsWith("? extends ", StringComparison.Ordinal))
                trimmed = trimmed.Substring("? extends ".Length).Trim();
            result.Add(trimmed);
        }
        return result;
    }

    /// <summary>
    /// The type after the indexers ("[i]" groups): one array level less each, or the element type
    /// of a list (or the value type of a map) the translator already turned into an indexer.
    /// </summary>
    private static string ApplyIndexers(string type, string indexers)
    {
        if (type == null || indexers.Length == 0)
            return type;

        List<string> indexes = new List<string>();
        for (int i = 0; i < indexers.Length; i++)
        {
            if (indexers[i] == '[')
            {
                int close = Brackets.FindClosingBracket(indexers, i);
                if (close == -1)
                    return null;
                indexes.Add(indexers.Substring(i + 1, close - i - 1).Trim());
                i = close;
            }
        }

        for (int n = 0; n < indexes.Count && type != null; n++)
        {
            SplitTypeText(type, out string name, out string generics, out string brackets);
            string simple = GetSimpleName(name, 0);
            if (brackets.Length == 0 && simple == "Entry" && (indexes[n] == "0" || indexes[n] == "1"))
            {
                // A map entry the translator turned into a (key, value) tuple.
                List<string> arguments = SplitTypeArguments(generics);
                int position = indexes[n] == "0" ? 0 : 1;
                type = arguments.Count > position ? arguments[position] : "Object";
            }
            else if (brackets.Length >= 2)
                type = name + generics + brackets.Substring(2);
            else if (GetBuiltInType(simple) == BuiltInType.String)
                type = "char";
            else if (CollectionTypes.Contains(simple))
            {
                List<string> arguments = SplitTypeArguments(generics);
                type = arguments.Count > 0 ? arguments[0] : "Object";
            }
            else if (MapTypes.Contains(simple))
            {
                List<string> arguments = SplitTypeArguments(generics);
                type = arguments.Count > 1 ? arguments[1] : "Object";
            }
            else
                type = null;
        }
        return type;
    }

    /// <summary>
    /// Splits "a.b(c)[0].d" at its top-level dots; null when the text is not one postfix chain.
    /// </summary>
    private static List<string> SplitMemberChain(string expression)
    {
        List<string> parts = new List<string>();
        int start = 0;
        for (int i = 0; i < expression.Length; i++)
        {
            char c = expression[i];
            if (c == '"' || c == '\'')
            {
                int end = CodeText.FindStringLiteralEnd(expression, i);
                if (end == -1)
                    return null;
                i = end;
            }
            else if (c == '(' || c == '[')
            {
                int close = Brackets.FindClosingBracket(expression, i);
                if (close == -1)
                    return null;
                i = close;
            }
            else if (c == '<' && i > 0 && Identifiers.IsIdentifierCharacter(expression[i - 1]))
            {
                // Explicit type arguments of a generic method call: Collections.<T>emptyList().
                int close = Brackets.FindClosingBracket(expression, i);
                if (close == -1)
                    return null;
                i = close;
            }
            else if (c == '.' && !(i > 0 && char.IsDigit(expression[i - 1]) && start == 0 && IsNumberText(expression.Substring(0, i))))
            {
                parts.Add(expression.Substring(start, i - start).Trim());
                start = i + 1;
            }
            else if (!Identifiers.IsIdentifierCharacter(c) && c != ' ')
                return null;
        }
        parts.Add(expression.Substring(start).Trim());
        foreach (string part in parts)
        {
            if (part.Length == 0)
                return null;
        }
        return parts;
    }

    /// <summary>
    /// Splits a chain segment into its name ("" for a literal or group), its argument text (null
    /// when it is not a call) and its trailing indexers.
    /// </summary>
    private static void SplitSegment(string segment, out string name, out string arguments, out string indexers)
    {
        name = "";
        arguments = null;
        indexers = "";
        int i = 0;
        if (segment.Length > 0 && segment[0] == '<')
        {
            int closeAngle = Brackets.FindClosingBracket(segment, 0);
            i = closeAngle == -1 ? 0 : closeAngle + 1;
        }
        int nameStart = i;
        while (i < segment.Length && Identifiers.IsIdentifierCharacter(segment[i]))
            i++;
        name = segment.Substring(nameStart, i - nameStart);
        if (name.Length > 0 && char.IsDigit(name[0]))
            name = "";

        int rest = i;
        while (rest < segment.Length && segment[rest] == ' ')
            rest++;
        if (name.Length > 0 && rest < segment.Length && segment[rest] == '(')
        {
            int close = Brackets.FindClosingBracket(segment, rest);
            if (close > -1)
            {
                arguments = segment.Substring(rest + 1, close - rest - 1);
                rest = close + 1;
            }
        }

        int indexStart = rest;
        if (name.Length == 0)
        {
            // A literal or group: its indexers are the trailing [..] groups.
            indexStart = segment.Length;
            while (indexStart > 0 && segment[indexStart - 1] == ']')
            {
                int open = segment.LastIndexOf('[', indexStart - 1);
                if (open <= 0 || Brackets.FindClosingBracket(segment, open) != indexStart - 1)
                    break;
                indexStart = open;
            }
        }
        indexers = segment.Substring(indexStart).Trim();
    }

    /// <summary>
    /// The index of the loosest-binding top-level operator, with its text and level (0
    /// assignment, 1 conditional, 2 boolean-valued, 3 bitwise, 4 shift, 5 additive, 6
    /// multiplicative), or -1. Left-associative operators give their last occurrence.
    /// </summary>
    private static int FindTopLevelOperator(string expression, out string op, out int level)
    {
        op = "";
        level = int.MaxValue;
        int best = -1;

        for (int i = 0; i < expression.Length; i++)
        {
            char c = expression[i];
            if (c == '"' || c == '\'')
            {
                int end = CodeText.FindStringLiteralEnd(expression, i);
                if (end == -1)
                    return -1;
                i = end;
                continue;
            }
            if (c == '(' || c == '[' || c == '{')
            {
                int close = Brackets.FindClosingBracket(expression, i);
                if (close == -1)
                    return -1;
                i = close;
                continue;
            }
            if (c == '<' && IsGenericOpen(expression, i, out int genericClose))
            {
                i = genericClose;
                continue;
            }

            string found = null;
            int foundLevel = -1;
            if (c == 'i' && StartsWithWord(expression.Substring(i), "instanceof") && i > 0 && !Identifiers.IsIdentifierCharacter(expression[i - 1]))
            {
                found = "instanceof";
                foundLevel = 2;
            }
            else if ("=?|&^!<>+-*/%:".IndexOf(c) > -1)
            {
                string three = i + 3 <= expression.Length ? expression.Substring(i, 3) : "";
                string two = i + 2 <= expression.Length ? expression.Substring(i, 2) : "";
                if (three == ">>>" || three == "<<=" || three == ">>=")
                    found = three;
                else if (two == "==" || two == "!=" || two == "<=" || two == ">=" || two == "&&" || two == "||" ||
                         two == "<<" || two == ">>" || two == "+=" || two == "-=" || two == "*=" || two == "/=" ||
                         two == "%=" || two == "&=" || two == "|=" || two == "^=" || two == "++" || two == "--" || two == "->")
                    found = two;
                else
                    found = c.ToString();

                foundLevel = OperatorLevel(found);
                if (found == "++" || found == "--" || found == "->" || found == "!" || found == ":")
                    foundLevel = -1;
                else if ((found == "+" || found == "-") && IsUnaryPosition(expression, i))
                    foundLevel = -1;
            }

            if (found != null && foundLevel > -1)
            {
                // The loosest level wins; at equal levels the last one (left associativity), except
                // for the right-associative assignment and conditional, where the first one wins.
                if (foundLevel < level || (foundLevel == level && foundLevel >= 2))
                {
                    best = i;
                    op = found;
                    level = foundLevel;
                }
            }
            if (found != null)
                i += found.Length - 1;
        }
        return best;
    }

    private static int OperatorLevel(string op)
    {
        switch (op)
        {
            case "=":
            case "+=":
            case "-=":
            case "*=":
            case "/=":
            case "%=":
            case "&=":
            case "|=":
            case "^=":
            case "<<=":
            case ">>=":
                return 0;
            case "?":
                return 1;
            case "||":
            case "&&":
            case "==":
            case "!=":
            case "<":
            case ">":
            case "<=":
            case ">=":
            case "instanceof":
                return 2;
            case "|":
            case "&":
            case "^":
                return 3;
            case "<<":
            case ">>":
            case ">>>":
                return 4;
            case "+":
            case "-":
                return 5;
            case "*":
            case "/":
            case "%":
                return 6;
        }
        return -1;
    }

    /// <summary>
    /// True when the + or - at index is a sign (at the start or after another operator).
    /// </summary>
    private static bool IsUnaryPosition(string expression, int index)
    {
        int i = index - 1;
        while (i >= 0 && expression[i] == ' ')
            i--;
        if (i < 0)
            return true;
        char c = expression[i];
        // "x++ + y": the '+' after a postfix increment is binary.
        if ((c == '+' || c == '-') && i > 0 && expression[i - 1] == c)
            return false;
        return "=?|&^!<>+-*/%:(,".IndexOf(c) > -1;
    }

    /// <summary>
    /// True when the '&lt;' at index opens type arguments (after a name, closed by a '&gt;' with
    /// only type text between).
    /// </summary>
    private static bool IsGenericOpen(string expression, int index, out int close)
    {
        close = -1;
        if (index == 0 || !Identifiers.IsIdentifierCharacter(expression[index - 1]))
            return false;
        int depth = 0;
        for (int i = index; i < expression.Length; i++)
        {
            char c = expression[i];
            if (c == '<')
                depth++;
            else if (c == '>')
            {
                depth--;
                if (depth == 0)
                {
                    close = i;
                    return true;
                }
            }
            else if (!Identifiers.IsIdentifierCharacter(c) && c != '.' && c != ',' && c != ' ' && c != '?' && c != '[' && c != ']')
                return false;
        }
        return false;
    }

    /// <summary>
    /// The index of the first top-level occurrence of word with spaces on both sides, or -1.
    /// </summary>
    private static int FindTopLevelWord(string text, string word)
    {
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '"' || c == '\'')
            {
                int end = CodeText.FindStringLiteralEnd(text, i);
                if (end == -1)
                    return -1;
                i = end;
            }
            else if (c == '(' || c == '[' || c == '{')
            {
                int close = Brackets.FindClosingBracket(text, i);
                if (close == -1)
                    return -1;
                i = close;
            }
            else if (c == ' ' && string.CompareOrdinal(text, i + 1, word, 0, word.Length) == 0 &&
                     i + 1 + word.Length < text.Length && text[i + 1 + word.Length] == ' ')
                return i + 1;
        }
        return -1;
    }

    private static int FindTopLevelChar(string text, char wanted)
    {
        int nested = 0;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '"' || c == '\'')
            {
                int end = CodeText.FindStringLiteralEnd(text, i);
                if (end == -1)
                    return -1;
                i = end;
            }
            else if (c == '(' || c == '[' || c == '{')
            {
                int close = Brackets.FindClosingBracket(text, i);
                if (close == -1)
                    return -1;
                i = close;
            }
            else if (c == '?')
                nested++;
            else if (c == wanted)
            {
                if (nested == 0)
                    return i;
                nested--;
            }
        }
        return -1;
    }

    /// <summary>
    /// The type of a literal: "" for null, null when the text is not a literal.
    /// </summary>
    private static string LiteralType(string text)
    {
        if (text[0] == '"')
            return CodeText.FindStringLiteralEnd(text, 0) == text.Length - 1 ? "String" : null;
        if (text[0] == '\'')
            return CodeText.FindStringLiteralEnd(text, 0) == text.Length - 1 ? "char" : null;
        if (text == "true" || text == "false" || text == "True" || text == "False")
            return "boolean";
        if (text == "null" || text == "None")
            return "";
        if (!char.IsDigit(text[0]) && !(text[0] == '.' && text.Length > 1 && char.IsDigit(text[1])))
            return null;
        if (!IsNumberText(text))
            return null;

        string lower = text.ToLowerInvariant();
        bool isHex = lower.StartsWith("0x", StringComparison.Ordinal);
        if (lower.EndsWith('l'))
            return "long";
        if (!isHex && lower.EndsWith('f'))
            return "float";
        if (!isHex && (lower.EndsWith('d') || lower.IndexOf('.') > -1 || lower.IndexOf('e') > -1))
            return "double";
        return "int";
    }

    private static bool IsIntegerLiteral(string text)
    {
        string value = text.StartsWith('-') ? text.Substring(1).Trim() : text;
        return value.Length > 0 && LiteralTypeOrNull(value) == "int";
    }

    private static string LiteralTypeOrNull(string text)
    {
        return text.Length == 0 ? null : LiteralType(text);
    }

    private static bool IsNumberText(string text)
    {
        foreach (char c in text)
        {
            if (!char.IsLetterOrDigit(c) && c != '.' && c != '_')
                return false;
        }
        return text.Length > 0 && (char.IsDigit(text[0]) || text[0] == '.');
    }

    /// <summary>
    /// True for text that reads as a type (a cast's parentheses): a name, possibly qualified,
    /// with type arguments and array brackets, whose last name part starts with a capital or is a
    /// primitive.
    /// </summary>
    private static bool LooksLikeType(string text)
    {
        if (text.Length == 0)
            return false;
        SplitTypeText(text, out string name, out _, out string brackets);
        if (name.Length == 0 || brackets.Replace("[]", "").Length > 0)
            return false;
        foreach (char c in name)
        {
            if (!Identifiers.IsIdentifierCharacter(c) && c != '.')
                return false;
        }
        string simple = name.Substring(name.LastIndexOf('.') + 1);
        return simple.Length > 0 && (char.IsUpper(simple[0]) || IsPrimitive(GetBuiltInType(simple)));
    }

    private static bool IsOperatorStart(string text)
    {
        // "(a) - b" is a subtraction, but "(int) -b" is a cast: only operators that cannot start an
        // operand decide against a cast.
        return text.Length > 0 && "=?|&^<>*/%.:[,)".IndexOf(text[0]) > -1;
    }

    private static bool IsPlainName(string segment)
    {
        foreach (char c in segment)
        {
            if (!Identifiers.IsIdentifierCharacter(c))
                return false;
        }
        return segment.Length > 0;
    }

    private static bool StartsWithWord(string text, string word)
    {
        return text.StartsWith(word, StringComparison.Ordinal) &&
               (text.Length == word.Length || !Identifiers.IsIdentifierCharacter(text[word.Length]));
    }

    private static string StripJavaLang(string typeName)
    {
        return typeName.StartsWith("java.lang.", StringComparison.Ordinal) && typeName.IndexOf('.', "java.lang.".Length) == -1
            ? typeName.Substring("java.lang.".Length) : typeName;
    }

    private static string RemoveSpaces(string text)
    {
        return (text ?? "").Replace(" ", "");
    }
}
