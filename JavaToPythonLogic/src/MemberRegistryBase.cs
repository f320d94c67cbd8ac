using System.Collections.Generic;
using JavaToPythonLogic;
using JavaToPythonLogicCS;

/// <summary>
/// Base of MemberRegistry: the locals of the method being converted, the fields, methods and
/// constructors of every user class by registry key ("Outer.Inner", the class tracker's ClassName),
/// the class infos the pre-scan builds, the enum names and the interfaces each class implements,
/// and the lookups the converters and the member data classes ask it.
/// </summary>
internal abstract class MemberRegistryBase
{
    private readonly Dictionary<string, ClassConversionCS> classesByKey = new Dictionary<string, ClassConversionCS>();
    private readonly Dictionary<string, List<ClassConversionCS>> classesBySimpleName = new Dictionary<string, List<ClassConversionCS>>();
    private readonly HashSet<string> enumNames = new HashSet<string>();
    private readonly Dictionary<string, List<string>> interfacesByKey = new Dictionary<string, List<string>>();

    /// <summary>
    /// The locals and parameters in scope on the current line.
    /// </summary>
    public List<MemberDataCS> LocalVariables { get; } = new List<MemberDataCS>();

    /// <summary>
    /// Fields by the registry key of their class.
    /// </summary>
    public Dictionary<string, List<MemberDataCS>> FieldsByClass { get; } = new Dictionary<string, List<MemberDataCS>>();

    /// <summary>
    /// Methods by the registry key of their class.
    /// </summary>
    public Dictionary<string, List<CustomMemberDataCS>> MethodsByClass { get; } = new Dictionary<string, List<CustomMemberDataCS>>();

    /// <summary>
    /// Constructors by the registry key of their class, in the order the classes were met.
    /// </summary>
    public Dictionary<string, List<ConstructorHeader>> ConstructorsByClass { get; } = new Dictionary<string, List<ConstructorHeader>>();

    /// <summary>
    /// Forgets everything registered; called before the pre-scan of a new conversion.
    /// </summary>
    public void Clear()
    {
        classesByKey.Clear();
        classesBySimpleName.Clear();
        enumNames.Clear();
        interfacesByKey.Clear();
        LocalVariables.Clear();
        FieldsByClass.Clear();
        MethodsByClass.Clear();
        ConstructorsByClass.Clear();
    }

    // ----- class infos -----

    /// <summary>
    /// The class info of the current class, null outside a registered class.
    /// </summary>
    public ClassConversionCS CurrentClassInfo
    {
        get
        {
            return GetClassByKey(JavaClassTracker.Instance.ClassName);
        }
    }

    /// <summary>
    /// Registers the class info of a type declared under its simple name; the info carries its
    /// registry key.
    /// </summary>
    public void RegisterClass(string simpleName, ClassConversionCS classInfo)
    {
        if (classInfo == null)
        {
            return;
        }
        classesByKey[classInfo.FullName] = classInfo;
        if (!classesBySimpleName.TryGetValue(simpleName, out List<ClassConversionCS> sameName))
        {
            sameName = new List<ClassConversionCS>();
            classesBySimpleName.Add(simpleName, sameName);
        }
        sameName.RemoveAll(existing => existing.FullName == classInfo.FullName);
        sameName.Add(classInfo);
    }

    /// <summary>
    /// The class info registered under exactly this key, null if none.
    /// </summary>
    public ClassConversionCS GetClassByKey(string classKey, int arity = 0)
    {
        if (classKey != null && classesByKey.TryGetValue(classKey, out ClassConversionCS classInfo))
        {
            return classInfo;
        }
        return null;
    }

    /// <summary>
    /// The class info a type name as written in the current class means: a registry key, a
    /// qualified name ending in one, or a simple name, which is looked for in the current class,
    /// then outwards, then anywhere. Type arguments are ignored; the arity picks among classes of
    /// one name.
    /// </summary>
    public ClassConversionCS FindClass(string typeName, int arity = -1)
    {
        if (string.IsNullOrEmpty(typeName))
        {
            return null;
        }
        string name = StripTypeArguments(typeName);
        if (classesByKey.TryGetValue(name, out ClassConversionCS exact))
        {
            return exact;
        }
        int dot = name.IndexOf('.');
        while (dot > -1)
        {
            // A package or outer qualifier that the key does not carry is dropped.
            string rest = name.Substring(dot + 1);
            if (classesByKey.TryGetValue(rest, out ClassConversionCS qualified))
            {
                return qualified;
            }
            dot = name.IndexOf('.', dot + 1);
        }
        string simpleName = name.Substring(name.LastIndexOf('.') + 1);
        if (!classesBySimpleName.TryGetValue(simpleName, out List<ClassConversionCS> candidates) || candidates.Count == 0)
        {
            return null;
        }
        string scope = JavaClassTracker.Instance.ClassName;
        while (scope.Length > 0)
        {
            if (classesByKey.TryGetValue(scope + "." + simpleName, out ClassConversionCS nested))
            {
                return nested;
            }
            int lastDot = scope.LastIndexOf('.');
            scope = lastDot > -1 ? scope.Substring(0, lastDot) : "";
        }
        if (arity > -1)
        {
            foreach (ClassConversionCS candidate in candidates)
            {
                if (candidate.GenericParameterCount == arity)
                {
                    return candidate;
                }
            }
        }
        return candidates[0];
    }

    /// <summary>
    /// Finds a user class, interface or enum by simple or full name.
    /// </summary>
    public bool TryGetClass(string typeName, int arity, out ClassConversionCS classDefinition)
    {
        classDefinition = FindClass(typeName, arity);
        return classDefinition != null;
    }

    /// <summary>
    /// True when the (possibly qualified) name is a type declared in the user's source.
    /// </summary>
    public bool IsDefinedClass(string typeName)
    {
        return FindClass(typeName) != null;
    }

    /// <summary>
    /// The base class of a user class, with the registry key as its name where the base is a user
    /// class too; null when it is not a user class or has none.
    /// </summary>
    public TypeReference GetBaseType(string typeName, int arity)
    {
        ClassConversionCS classInfo = FindClass(typeName, arity);
        if (classInfo == null || classInfo.BaseType == null)
        {
            return null;
        }
        TypeReference baseType = classInfo.BaseType;
        ClassConversionCS baseInfo = FindClass(baseType.Name, baseType.GenericParameterCount);
        if (baseInfo == null)
        {
            return baseType;
        }
        return new TypeReference(baseType.SimpleName, baseType.WrittenName, baseInfo.FullName, baseType.TypeArguments);
    }

    /// <summary>
    /// Adds to the set the interfaces the class names in its own header.
    /// </summary>
    public void CollectImplementedInterfaces(string typeName, int arity, HashSet<TypeReference> interfaces)
    {
        ClassConversionCS classInfo = FindClass(typeName, arity);
        string key = classInfo != null ? classInfo.FullName : StripTypeArguments(typeName);
        if (!interfacesByKey.TryGetValue(key, out List<string> written))
        {
            return;
        }
        foreach (string interfaceName in written)
        {
            interfaces.Add(MakeReference(interfaceName));
        }
    }

    /// <summary>
    /// Adds to the set every interface the class implements: its own, those of its base classes,
    /// and the interfaces these extend.
    /// </summary>
    public void CollectAllInterfaces(string typeName, int arity, HashSet<TypeReference> interfaces)
    {
        CollectAllInterfaces(typeName, arity, interfaces, new HashSet<string>());
    }

    private void CollectAllInterfaces(string typeName, int arity, HashSet<TypeReference> interfaces, HashSet<string> visited)
    {
        ClassConversionCS classInfo = FindClass(typeName, arity);
        string key = classInfo != null ? classInfo.FullName : StripTypeArguments(typeName);
        if (!visited.Add(key))
        {
            return;
        }
        HashSet<TypeReference> own = new HashSet<TypeReference>();
        CollectImplementedInterfaces(key, arity, own);
        foreach (TypeReference implemented in own)
        {
            interfaces.Add(implemented);
            CollectAllInterfaces(implemented.Name, implemented.GenericParameterCount, interfaces, visited);
        }
        if (classInfo != null && classInfo.BaseType != null)
        {
            CollectAllInterfaces(classInfo.BaseType.Name, classInfo.BaseType.GenericParameterCount, interfaces, visited);
        }
    }

    /// <summary>
    /// Records the interfaces the class being closed implements (names as written).
    /// </summary>
    public void RecordImplementedInterfaces(List<string> interfaceNames)
    {
        string key = JavaClassTracker.Instance.ClassName;
        if (interfaceNames == null || interfaceNames.Count == 0 || key.Length == 0)
        {
            return;
        }
        AddInterfaces(key, interfaceNames);
    }

    /// <summary>
    /// Records the base interfaces an interface header extends.
    /// </summary>
    public void RecordExtendedInterfaces(string headerLine)
    {
        string key = JavaClassTracker.Instance.ClassName;
        int extendsIndex = CodeText.IndexOfWord(headerLine, Keywords.Extends, 0, true);
        if (key.Length == 0 || extendsIndex == -1)
        {
            return;
        }
        string list = headerLine.Substring(extendsIndex + Keywords.Extends.Length);
        int braceIndex = list.IndexOf('{');
        if (braceIndex > -1)
        {
            list = list.Substring(0, braceIndex);
        }
        List<string> names = new List<string>();
        foreach (string part in CodeText.SplitOutsideBrackets(list.Trim(), ',', false))
        {
            if (part.Trim().Length > 0)
            {
                names.Add(part.Trim());
            }
        }
        AddInterfaces(key, names);
    }

    /// <summary>
    /// Copies the members a base interface registered into the current interface (members it
    /// already has are kept).
    /// </summary>
    public void InheritInterfaceMembers(IReadOnlyList<RegisteredMember> baseMembers, IReadOnlyDictionary<string, string> typeArgumentMap, string className, int arity, string outerClassName, string packageName)
    {
        ClassConversionCS current = FindClass(className, arity);
        if (current == null || baseMembers == null)
        {
            return;
        }
        foreach (RegisteredMember member in baseMembers)
        {
            if (!current.Members.Exists(own => own.IsField == member.IsField && own.Member.Name == member.Member.Name && own.Member.ParameterCount == member.Member.ParameterCount))
            {
                current.Members.Add(member);
            }
        }
    }

    // ----- enums -----

    public void AddEnumName(string enumName)
    {
        if (!string.IsNullOrEmpty(enumName))
        {
            enumNames.Add(enumName);
        }
    }

    /// <summary>
    /// True when the (possibly qualified) name is an enum of the user's source.
    /// </summary>
    public bool IsEnumType(string typeName)
    {
        string name = StripTypeArguments(typeName ?? "");
        if (enumNames.Contains(name) || enumNames.Contains(name.Substring(name.LastIndexOf('.') + 1)))
        {
            return true;
        }
        ClassConversionCS classInfo = FindClass(name);
        return classInfo != null && classInfo.Kind == ClassKind.EnumType;
    }

    /// <summary>
    /// True when the name is a constant of a user enum (enum constants stay as written).
    /// </summary>
    public bool IsEnumConstant(string name)
    {
        foreach (KeyValuePair<string, List<MemberDataCS>> entry in FieldsByClass)
        {
            if (!IsEnumType(entry.Key))
            {
                continue;
            }
            foreach (MemberDataCS field in entry.Value)
            {
                if (field.Name == name && field.IsStatic && field.IsConstant)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True for the numeric reference types whose fields default to 0 like the primitives (the
    /// boxed integral types and the big numbers; the user's source cannot declare one).
    /// </summary>
    public bool IsNumericType(string typeName)
    {
        switch (StripTypeArguments(typeName ?? "").Trim())
        {
            case "Byte":
            case "Short":
            case "Integer":
            case "Long":
            case "Float":
            case "Double":
            case "BigInteger":
            case "BigDecimal":
            case "java.math.BigInteger":
            case "java.math.BigDecimal":
                return true;
        }
        return false;
    }

    // ----- members -----

    /// <summary>
    /// The methods visible in a class: its own, then those of its base classes that it does not
    /// declare again.
    /// </summary>
    public IReadOnlyList<CustomMemberDataCS> GetVisibleMethods(string classKey)
    {
        List<CustomMemberDataCS> visible = new List<CustomMemberDataCS>();
        HashSet<string> visited = new HashSet<string>();
        string key = classKey;
        while (key != null && visited.Add(key))
        {
            if (MethodsByClass.TryGetValue(key, out List<CustomMemberDataCS> methods))
            {
                foreach (CustomMemberDataCS method in methods)
                {
                    if (!visible.Exists(own => own.Member.Name == method.Member.Name && own.Member.ParameterCount == method.Member.ParameterCount))
                    {
                        visible.Add(method);
                    }
                }
            }
            key = GetBaseKey(key);
        }
        return visible;
    }

    /// <summary>
    /// The fields visible in a class: its own, then the non-private ones of its base classes.
    /// </summary>
    public IReadOnlyList<MemberDataCS> GetVisibleFields(string classKey)
    {
        List<MemberDataCS> visible = new List<MemberDataCS>();
        HashSet<string> visited = new HashSet<string>();
        string key = classKey;
        bool own = true;
        while (key != null && visited.Add(key))
        {
            if (FieldsByClass.TryGetValue(key, out List<MemberDataCS> fields))
            {
                foreach (MemberDataCS field in fields)
                {
                    if ((own || !field.IsPrivate) && !visible.Exists(existing => existing.Name == field.Name))
                    {
                        visible.Add(field);
                    }
                }
            }
            own = false;
            key = GetBaseKey(key);
        }
        return visible;
    }

    /// <summary>
    /// True for a name that is not tracked as a local: "" and text that is no Java identifier.
    /// </summary>
    public bool IsUntrackedName(string name)
    {
        return string.IsNullOrEmpty(name) || !Identifiers.IsIdentifier(name) || name == "_";
    }

    /// <summary>
    /// True when a field of an enclosing class of this name is hidden on the current line by a
    /// local or a field of the current class.
    /// </summary>
    public bool IsIgnoredField(string name)
    {
        foreach (MemberDataCS local in LocalVariables)
        {
            if (local.Name == name)
            {
                return true;
            }
        }
        if (FieldsByClass.TryGetValue(JavaClassTracker.Instance.ClassName, out List<MemberDataCS> fields))
        {
            foreach (MemberDataCS field in fields)
            {
                if (field.Name == name)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True when a method of an enclosing class of this name is hidden by a method of the current
    /// class.
    /// </summary>
    public bool IsIgnoredMethod(string name)
    {
        if (MethodsByClass.TryGetValue(JavaClassTracker.Instance.ClassName, out List<CustomMemberDataCS> methods))
        {
            foreach (CustomMemberDataCS method in methods)
            {
                if (method.Member.Name == name)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The number of methods of this name in the current class (more than one = overloads).
    /// </summary>
    public int CountMethods(string methodName)
    {
        int count = 0;
        if (MethodsByClass.TryGetValue(JavaClassTracker.Instance.ClassName, out List<CustomMemberDataCS> methods))
        {
            foreach (CustomMemberDataCS method in methods)
            {
                if (method.Member.Name == methodName)
                {
                    count++;
                }
            }
        }
        return count;
    }

    public bool TryGetConvertedMethodName(out string convertedName)
    {
        return TryGetConvertedMethodName(out convertedName, out _);
    }

    /// <summary>
    /// For the method whose header the class tracker entered last: true when the registry gave it
    /// another Python name, which is returned with its kind.
    /// </summary>
    public bool TryGetConvertedMethodName(out string convertedName, out ClassInfoCS kind)
    {
        convertedName = "";
        kind = ClassInfoCS.None;
        CustomMemberDataCS method = FindMethodOfHeader(JavaClassTracker.Instance.CurrentMethodHeader);
        if (method == null || method.ReplacementName.Length == 0)
        {
            return false;
        }
        convertedName = method.ReplacementName;
        kind = method.Kind;
        return true;
    }

    /// <summary>
    /// True when a local of this name is registered; returns its Python name and kind.
    /// </summary>
    public bool TryGetConvertedLocalName(string localName, out string convertedName, out ClassInfoCS kind)
    {
        for (int index = LocalVariables.Count - 1; index >= 0; index--)
        {
            MemberDataCS local = LocalVariables[index];
            if (local.Name == localName)
            {
                convertedName = local.ReplacementName;
                kind = local.Kind;
                return true;
            }
        }
        convertedName = "";
        kind = ClassInfoCS.None;
        return false;
    }

    /// <summary>
    /// The variable a bare name means here: the innermost local of that name, else the field of
    /// the current class (own or inherited), then of its enclosing classes; null if none.
    /// </summary>
    public MemberDataCS FindVariable(string name)
    {
        MemberDataCS found = null;
        foreach (MemberDataCS local in LocalVariables)
        {
            if (IsNamed(local, name) && (found == null || local.DeclarationLevel >= found.DeclarationLevel))
            {
                found = local;
            }
        }
        if (found != null)
        {
            return found;
        }
        foreach (string key in CurrentAndEnclosingKeys())
        {
            foreach (MemberDataCS field in GetVisibleFields(key))
            {
                if (IsNamed(field, name))
                {
                    return field;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// A variable is found by its Java name and, once renamed, by its Python name too (the
    /// later steps see the renamed text).
    /// </summary>
    private static bool IsNamed(MemberDataCS variable, string name)
    {
        return variable.Name == name || (variable.ReplacementName.Length > 0 && variable.ReplacementName == name);
    }

    /// <summary>
    /// A field of this (Java or Python) name declared or inherited by the user class the type
    /// name means; null if none.
    /// </summary>
    public MemberDataCS FindField(string className, string fieldName)
    {
        ClassConversionCS classInfo = FindClass(className ?? "");
        if (classInfo == null)
        {
            return null;
        }
        foreach (MemberDataCS field in GetVisibleFields(classInfo.FullName))
        {
            if (IsNamed(field, fieldName))
            {
                return field;
            }
        }
        return null;
    }

    /// <summary>
    /// A method of this name declared or inherited by the class ("" = the current class, then its
    /// enclosing classes); null if none.
    /// </summary>
    public CustomMemberDataCS FindMethod(string className, string methodName)
    {
        IEnumerable<string> keys;
        if (string.IsNullOrEmpty(className))
        {
            keys = CurrentAndEnclosingKeys();
        }
        else
        {
            ClassConversionCS classInfo = FindClass(className);
            keys = new[] { classInfo != null ? classInfo.FullName : StripTypeArguments(className) };
        }
        foreach (string key in keys)
        {
            foreach (CustomMemberDataCS method in GetVisibleMethods(key))
            {
                if (method.Member.Name == methodName)
                {
                    return method;
                }
            }
        }
        return null;
    }

    // ----- line rewrites -----

    /// <summary>
    /// Writes the names that imports bring in with what they stand for: a nested class imported
    /// by its short name ("Inner" for "a.b.Outer.Inner" gives "Outer.Inner"), a statically
    /// imported member ("max" gives "Math.max"). Only references are rewritten: not a name after a
    /// '.', not the name a declaration introduces, not a local or field of that name (unless it is
    /// called), and nothing inside literals or a trailing comment.
    /// </summary>
    public void ReplaceImportedNames(ref string line, Dictionary<string, string> nameMap)
    {
        if (nameMap == null || nameMap.Count == 0 || string.IsNullOrEmpty(line))
        {
            return;
        }
        int index = 0;
        while (index < line.Length)
        {
            char c = line[index];
            if (c == '"' || c == '\'')
            {
                int close = CodeText.FindStringLiteralEnd(line, index);
                index = close < 0 ? line.Length : close + 1;
                continue;
            }
            if (c == '/' && index + 1 < line.Length && line[index + 1] == '/')
            {
                return;
            }
            if (!Identifiers.IsIdentifierCharacter(c) || (index > 0 && Identifiers.IsIdentifierCharacter(line[index - 1])))
            {
                index++;
                continue;
            }
            int end = index;
            while (end < line.Length && Identifiers.IsIdentifierCharacter(line[end]))
            {
                end++;
            }
            string word = line.Substring(index, end - index);
            if (nameMap.TryGetValue(word, out string mapped) && mapped.Length > 0 && mapped != word && IsImportedNameReference(line, index, end, word))
            {
                line = line.Substring(0, index) + mapped + line.Substring(end);
                end = index + mapped.Length;
            }
            index = end;
        }
    }

    private bool IsImportedNameReference(string line, int start, int end, string word)
    {
        if (start > 0 && CodeText.PreviousNonSpaceChar(line, start - 1) == '.')
        {
            return false;
        }
        if (MemberMatcher.IsDeclaredName(line, start))
        {
            return false;
        }
        bool isCall = CodeText.NextNonSpaceChar(line, end) == '(';
        return isCall || FindVariable(word) == null;
    }

    /// <summary>
    /// Passes the outer instance to the constructors of non-static nested classes: in
    /// `new Inner(a)` it adds `this` (written in the class that declares Inner) or the chain of
    /// `outerInstance` that reaches that class, as the first argument. `x.new Inner(a)` is left to
    /// RewriteNestedClassReferences.
    /// </summary>
    public void AddOuterInstanceArguments(ref string line, bool unused)
    {
        int position = -1;
        while ((position = CodeText.IndexOfWord(line, Keywords.New, position + 1, true)) > -1)
        {
            if (position > 0 && CodeText.PreviousNonSpaceChar(line, position - 1) == '.')
            {
                continue;
            }
            int nameStart = position + Keywords.New.Length;
            string typeText = Identifiers.GetQualifiedIdentifier(line, nameStart);
            if (typeText.Length == 0)
            {
                continue;
            }
            ClassConversionCS classInfo = FindClass(typeText);
            if (classInfo == null)
            {
                continue;
            }
            if (!classInfo.TakesOuterInstance)
            {
                QualifyNestedClassName(ref line, nameStart, typeText, classInfo);
                continue;
            }
            int open = line.IndexOf('(', nameStart);
            if (open == -1 || line.Substring(nameStart, open - nameStart).Trim().TrimEnd('>').Length == 0)
            {
                continue;
            }
            string arguments = Brackets.GetContents(line, open).Trim();
            string firstArgument = CodeText.SplitOutsideBrackets(arguments, ',', false).Count > 0 ? CodeText.SplitOutsideBrackets(arguments, ',', false)[0].Trim() : "";
            if (firstArgument == "this" || firstArgument.StartsWith("outerInstance") || firstArgument.StartsWith("this.outerInstance"))
            {
                continue;
            }
            string outerInstance = GetOuterInstanceExpression(classInfo.FullName);
            if (outerInstance.Length == 0)
            {
                continue;
            }
            line = line.Insert(open + 1, arguments.Length == 0 ? outerInstance : outerInstance + ", ");
            QualifyNestedClassName(ref line, nameStart, typeText, classInfo);
        }
    }

    /// <summary>
    /// Rewrites a qualified creation of a nested class, `outer.new Inner(a)`, into
    /// `new Outer.Inner(outer, a)`, and, inside a method, writes a nested class used as a
    /// qualifier with its outer classes (`Color.RED` gives `Game.Color.RED`), since Python finds
    /// a nested class only through its outer class.
    /// </summary>
    public void RewriteNestedClassReferences(ref string line, bool unused)
    {
        RemoveExplicitTypeArguments(ref line);
        RewriteQualifiedCreations(ref line);
        if (JavaClassTracker.Instance.IsInMethod)
        {
            QualifyNestedTypeReferences(ref line);
        }
    }

    /// <summary>
    /// Drops the explicit type arguments of a generic method call, which Java writes between the
    /// '.' and the name (`Pair.<String>of(x)` gives `Pair.of(x)`); Python has no place for them.
    /// </summary>
    private static void RemoveExplicitTypeArguments(ref string line)
    {
        int index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(line, '.', index + 1)) > -1)
        {
            int open = index + 1;
            while (open < line.Length && line[open] == ' ')
            {
                open++;
            }
            if (open >= line.Length || line[open] != '<')
            {
                continue;
            }
            int close = Brackets.FindClosingAngle(line, open);
            if (close == -1)
            {
                continue;
            }
            string name = Identifiers.GetIdentifier(line, close + 1);
            if (name.Length == 0 || CodeText.NextNonSpaceChar(line, line.IndexOf(name, close + 1, System.StringComparison.Ordinal) + name.Length) != '(')
            {
                continue;
            }
            line = line.Substring(0, index + 1) + line.Substring(close + 1).TrimStart();
        }
    }

    private void QualifyNestedTypeReferences(ref string line)
    {
        int index = 0;
        while (index < line.Length)
        {
            char c = line[index];
            if (c == '"' || c == '\'')
            {
                int close = CodeText.FindStringLiteralEnd(line, index);
                index = close < 0 ? line.Length : close + 1;
                continue;
            }
            if (c == '/' && index + 1 < line.Length && line[index + 1] == '/')
            {
                return;
            }
            if (!char.IsUpper(c) || (index > 0 && (Identifiers.IsIdentifierCharacter(line[index - 1]) || CodeText.PreviousNonSpaceChar(line, index - 1) == '.')))
            {
                index++;
                continue;
            }
            int end = index;
            while (end < line.Length && Identifiers.IsIdentifierCharacter(line[end]))
            {
                end++;
            }
            string word = line.Substring(index, end - index);
            int next = end;
            while (next < line.Length && line[next] == ' ')
            {
                next++;
            }
            if (next < line.Length && line[next] == '.' && classesBySimpleName.ContainsKey(word) && FindVariable(word) == null)
            {
                ClassConversionCS classInfo = FindClass(word);
                if (classInfo != null && classInfo.FullName.IndexOf('.') > -1 && classInfo.FullName != word)
                {
                    line = line.Substring(0, index) + classInfo.FullName + line.Substring(end);
                    end = index + classInfo.FullName.Length;
                }
            }
            index = end;
        }
    }

    private void RewriteQualifiedCreations(ref string line)
    {
        int position = -1;
        while ((position = CodeText.IndexOfWord(line, Keywords.New, position + 1, true)) > -1)
        {
            int dot = position - 1;
            while (dot >= 0 && line[dot] == ' ')
            {
                dot--;
            }
            if (dot < 0 || line[dot] != '.')
            {
                continue;
            }
            string qualifier = CodeParser.GetPrecedingOperand(line, dot, ExpressionBoundary.None);
            if (qualifier.Length == 0)
            {
                continue;
            }
            int qualifierStart = line.LastIndexOf(qualifier, dot, System.StringComparison.Ordinal);
            int open = line.IndexOf('(', position);
            if (qualifierStart == -1 || open == -1)
            {
                continue;
            }
            string arguments = Brackets.GetContents(line, open).Trim();
            string creation = line.Substring(position, open + 1 - position) + (arguments.Length == 0 ? qualifier : qualifier + ", ");
            line = line.Substring(0, qualifierStart) + creation + line.Substring(open + 1);
            position = qualifierStart;
            string typeText = Identifiers.GetQualifiedIdentifier(line, position + Keywords.New.Length);
            ClassConversionCS classInfo = FindClass(typeText);
            if (classInfo != null)
            {
                QualifyNestedClassName(ref line, position + Keywords.New.Length, typeText, classInfo);
            }
        }
    }

    // ----- helpers -----

    private string GetOuterInstanceExpression(string nestedKey)
    {
        int lastDot = nestedKey.LastIndexOf('.');
        if (lastDot == -1)
        {
            return "";
        }
        string declaringKey = nestedKey.Substring(0, lastDot);
        string current = JavaClassTracker.Instance.ClassName;
        if (current == declaringKey || IsSubclassOf(current, declaringKey))
        {
            return "this";
        }
        string chain = "";
        string scope = current;
        while (scope.Length > 0)
        {
            int dot = scope.LastIndexOf('.');
            if (dot == -1)
            {
                return "";
            }
            scope = scope.Substring(0, dot);
            chain = chain.Length == 0 ? "outerInstance" : chain + ".outerInstance";
            if (scope == declaringKey || IsSubclassOf(scope, declaringKey))
            {
                return chain;
            }
        }
        return "";
    }

    /// <summary>
    /// A nested class is an attribute of its outer class in Python, so inside a method the
    /// created type is written with its outer classes ("new Inner(" gives "new Outer.Inner(").
    /// </summary>
    private static void QualifyNestedClassName(ref string line, int nameStart, string typeText, ClassConversionCS classInfo)
    {
        // A class body line runs while the outer class is not yet defined in Python.
        if (!JavaClassTracker.Instance.IsInMethod || classInfo.FullName.IndexOf('.') == -1 || typeText == classInfo.FullName)
        {
            return;
        }
        int typeStart = line.IndexOf(typeText, nameStart, System.StringComparison.Ordinal);
        if (typeStart > -1)
        {
            line = line.Substring(0, typeStart) + classInfo.FullName + line.Substring(typeStart + typeText.Length);
        }
    }

    private bool IsSubclassOf(string classKey, string baseKey)
    {
        HashSet<string> visited = new HashSet<string>();
        string key = GetBaseKey(classKey);
        while (key != null && visited.Add(key))
        {
            if (key == baseKey)
            {
                return true;
            }
            key = GetBaseKey(key);
        }
        return false;
    }

    private string GetBaseKey(string classKey)
    {
        ClassConversionCS classInfo = GetClassByKey(classKey);
        if (classInfo == null || classInfo.BaseType == null)
        {
            return null;
        }
        ClassConversionCS baseInfo = FindClass(classInfo.BaseType.Name, classInfo.BaseType.GenericParameterCount);
        return baseInfo?.FullName;
    }

    private IEnumerable<string> CurrentAndEnclosingKeys()
    {
        string key = JavaClassTracker.Instance.ClassName;
        while (key.Length > 0)
        {
            yield return key;
            int dot = key.LastIndexOf('.');
            key = dot > -1 ? key.Substring(0, dot) : "";
        }
    }

    private CustomMemberDataCS FindMethodOfHeader(string header)
    {
        if (string.IsNullOrEmpty(header))
        {
            return null;
        }
        int open = header.IndexOf('(');
        if (open == -1)
        {
            return null;
        }
        string name = Identifiers.GetLastWord(header, open - 1);
        if (name.Length == 0 || !MethodsByClass.TryGetValue(JavaClassTracker.Instance.ClassName, out List<CustomMemberDataCS> methods))
        {
            return null;
        }
        string parameterText = Brackets.GetContents(header, open).Trim();
        int parameterCount = parameterText.Length == 0 ? 0 : CodeText.SplitOutsideBrackets(parameterText, ',', false).Count;
        CustomMemberDataCS byName = null;
        foreach (CustomMemberDataCS method in methods)
        {
            if (method.Member.Name != name)
            {
                continue;
            }
            if (method.Member.ParameterCount == parameterCount)
            {
                return method;
            }
            byName ??= method;
        }
        return byName;
    }

    private void AddInterfaces(string key, List<string> interfaceNames)
    {
        if (!interfacesByKey.TryGetValue(key, out List<string> names))
        {
            names = new List<string>();
            interfacesByKey.Add(key, names);
        }
        foreach (string name in interfaceNames)
        {
            if (!names.Contains(name))
            {
                names.Add(name);
            }
        }
    }

    private TypeReference MakeReference(string writtenName)
    {
        string name = writtenName.Trim();
        string typeArguments = "";
        int angle = name.IndexOf('<');
        if (angle > -1)
        {
            typeArguments = name.Substring(angle);
            name = name.Substring(0, angle).Trim();
        }
        ClassConversionCS classInfo = FindClass(name, GenericParameterFunctions.CountParameters(typeArguments));
        string simpleName = name.Substring(name.LastIndexOf('.') + 1);
        return new TypeReference(simpleName, writtenName.Trim(), classInfo != null ? classInfo.FullName : name, typeArguments);
    }

    private static string StripTypeArguments(string typeName)
    {
        int angle = typeName.IndexOf('<');
        return (angle > -1 ? typeName.Substring(0, angle) : typeName).Trim();
    }
}
