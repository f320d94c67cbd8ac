using System.Collections.Generic;

/// <summary>
/// Base of JavaClassTracker: the stack of the Java classes open at the current line, the values
/// derived from the innermost one (its registry key, name, kind, type parameters, base class and
/// implemented types, its enclosing class), the package, the file name, and the method header
/// being converted. Registry keys are the dotted class path from the outermost class, e.g.
/// "Outer.Inner".
/// </summary>
internal abstract class JavaClassTrackerBase
{
    /// <summary>
    /// One open class.
    /// </summary>
    internal class ClassEntry
    {
        /// <summary>
        /// The class name as the header gives it.
        /// </summary>
        public string DeclaredName { get; }

        /// <summary>
        /// The registry key of the class ("Outer.Inner"); set when the entry is pushed.
        /// </summary>
        public string Key { get; internal set; } = "";

        public IReadOnlyList<string> TypeParameterNames { get; }

        public ClassKind Kind { get; }

        public IReadOnlyDictionary<string, List<string>> TypeParameterBounds { get; }

        public string BaseClassName { get; internal set; } = "";

        public string BaseClassTypeArguments { get; internal set; } = "";

        public int BaseClassArity { get; internal set; }

        public List<string> ImplementedTypes { get; internal set; } = new List<string>();

        public ClassEntry(string className, IReadOnlyList<string> typeParameterNames, ClassKind kind, IReadOnlyDictionary<string, List<string>> typeParameterBounds)
        {
            DeclaredName = className ?? "";
            TypeParameterNames = typeParameterNames ?? new List<string>();
            Kind = kind;
            TypeParameterBounds = typeParameterBounds ?? new Dictionary<string, List<string>>();
        }
    }

    private string fileName = "";
    private string currentClassKey = "";
    private string outerClassKey = "";
    private string methodHeader = "";

    /// <summary>
    /// The open classes, innermost on top.
    /// </summary>
    public Stack<ClassEntry> OpenClasses { get; } = new Stack<ClassEntry>();

    /// <summary>
    /// True while the source-info pre-scan runs (set by BeginFile).
    /// </summary>
    public bool IsSourceInfoPass { get; private set; }

    /// <summary>
    /// Set for the header entered by EnterMethod when it opens no callable method (an initializer
    /// block); such members are registered as excluded from call rewriting.
    /// </summary>
    public bool IsInitializerBlock { get; private set; }

    /// <summary>
    /// The package of the file being converted.
    /// </summary>
    public string PackageName { get; private set; } = "";

    /// <summary>
    /// The depth of the indentation the generated class lines drop; the converter writes
    /// classes at the indentation of their Java source, so there is none.
    /// </summary>
    public int IndentReduction { get; private set; }

    /// <summary>
    /// The nesting depth of the current class: 1 for a top-level class, 0 outside any class.
    /// </summary>
    public int ClassLevel
    {
        get
        {
            return OpenClasses.Count;
        }
    }

    /// <summary>
    /// The registry key of the current class, "" outside any class.
    /// </summary>
    public string ClassName
    {
        get
        {
            return currentClassKey;
        }
    }

    /// <summary>
    /// The dotted class path of the current class; it has a dot only in a nested class.
    /// </summary>
    public string CurrentClassPath
    {
        get
        {
            return currentClassKey;
        }
    }

    /// <summary>
    /// The registry key of the enclosing class, "" for a top-level class.
    /// </summary>
    public string OuterClassKey
    {
        get
        {
            return outerClassKey;
        }
    }

    /// <summary>
    /// The name of the enclosing class, "" for a top-level class (the type of outerInstance).
    /// </summary>
    public string OuterClassName
    {
        get
        {
            ClassEntry outer = GetEnclosingEntry(1);
            return outer == null ? "" : outer.DeclaredName;
        }
    }

    /// <summary>
    /// The type parameters of the enclosing class as written after its name ("<T>"), "" if none.
    /// </summary>
    public string OuterClassTypeParameters
    {
        get
        {
            ClassEntry outer = GetEnclosingEntry(1);
            if (outer == null || outer.TypeParameterNames.Count == 0)
            {
                return "";
            }
            return "<" + string.Join(", ", outer.TypeParameterNames) + ">";
        }
    }

    /// <summary>
    /// The registry keys of the enclosing classes, the innermost first.
    /// </summary>
    public IEnumerable<string> EnclosingClassKeys
    {
        get
        {
            bool first = true;
            foreach (ClassEntry entry in OpenClasses)
            {
                if (first)
                {
                    first = false;
                    continue;
                }
                yield return entry.Key;
            }
        }
    }

    /// <summary>
    /// The current class's kind; a class when none is open.
    /// </summary>
    public ClassKind CurrentClassKind
    {
        get
        {
            return OpenClasses.Count > 0 ? OpenClasses.Peek().Kind : ClassKind.ClassType;
        }
    }

    /// <summary>
    /// The current class's type parameter names, null when it has none.
    /// </summary>
    public IReadOnlyList<string> CurrentTypeParameterNames
    {
        get
        {
            if (OpenClasses.Count == 0 || OpenClasses.Peek().TypeParameterNames.Count == 0)
            {
                return null;
            }
            return OpenClasses.Peek().TypeParameterNames;
        }
    }

    /// <summary>
    /// The current class's number of type parameters.
    /// </summary>
    public int CurrentTypeParameterCount
    {
        get
        {
            return OpenClasses.Count > 0 ? OpenClasses.Peek().TypeParameterNames.Count : 0;
        }
    }

    /// <summary>
    /// The registry key of the current class's base class ("" for none), resolved to the user
    /// class it names where the registry knows it.
    /// </summary>
    public string BaseClassKey
    {
        get
        {
            return OpenClasses.Count > 0 ? OpenClasses.Peek().BaseClassName : "";
        }
    }

    /// <summary>
    /// The method header entered last (kept after ExitMethod so the registry can look the method up).
    /// </summary>
    public string CurrentMethodHeader
    {
        get
        {
            return methodHeader;
        }
    }

    /// <summary>
    /// True between EnterMethod and ExitMethod: in the main pass, while the body of a method is converted.
    /// </summary>
    public bool IsInMethod { get; private set; }

    /// <summary>
    /// The current class's own name, "" outside any class.
    /// </summary>
    public string GetSimpleClassName()
    {
        return OpenClasses.Count > 0 ? OpenClasses.Peek().DeclaredName : "";
    }

    /// <summary>
    /// The name of the file being converted, without folder and extension; "" for a snippet.
    /// </summary>
    public string GetFileName()
    {
        return fileName;
    }

    /// <summary>
    /// Starts a pass over one file: no class or method is open, and the package is unknown.
    /// </summary>
    public void BeginFile(bool isSourceInfoPass, string sourceName)
    {
        OpenClasses.Clear();
        IsSourceInfoPass = isSourceInfoPass;
        PackageName = "";
        methodHeader = "";
        IsInitializerBlock = false;
        IsInMethod = false;
        fileName = System.IO.Path.GetFileNameWithoutExtension(sourceName ?? "") ?? "";
        UpdateCurrentClassKey();
        UpdateOuterClassKey();
    }

    /// <summary>
    /// Forgets everything between two conversions (a folder's files share one conversion).
    /// </summary>
    public void Clear()
    {
        BeginFile(false, "");
    }

    public void SetPackageName(string packageName)
    {
        PackageName = packageName ?? "";
    }

    /// <summary>
    /// Opens a class or interface; a header for the class already on top is ignored.
    /// </summary>
    public void PushClass(string className, IReadOnlyList<string> typeParameterNames, IReadOnlyDictionary<string, List<string>> typeParameterBounds, ClassKind kind)
    {
        if (OpenClasses.Count > 0 && OpenClasses.Peek().DeclaredName == className)
        {
            return;
        }
        OpenClasses.Push(new ClassEntry(className, typeParameterNames, kind, typeParameterBounds));
        UpdateCurrentClassKey();
        UpdateOuterClassKey();
    }

    /// <summary>
    /// Closes the current class.
    /// </summary>
    public void PopClass()
    {
        if (OpenClasses.Count > 0)
        {
            OpenClasses.Pop();
        }
        UpdateCurrentClassKey();
        UpdateOuterClassKey();
    }

    /// <summary>
    /// Records the base class of the current class as written (type arguments apart).
    /// </summary>
    public virtual void SetBaseClass(string baseClassName, string baseTypeArguments)
    {
        if (OpenClasses.Count == 0)
        {
            return;
        }
        ClassEntry entry = OpenClasses.Peek();
        entry.BaseClassName = baseClassName ?? "";
        entry.BaseClassTypeArguments = baseTypeArguments ?? "";
    }

    /// <summary>
    /// Resolves the base class recorded by SetBaseClass to the registry key of the
    /// user class it names, given its generic arity.
    /// </summary>
    public void ResolveBaseClass(string baseClassName, int arity)
    {
        if (OpenClasses.Count == 0 || string.IsNullOrEmpty(baseClassName))
        {
            return;
        }
        ClassEntry entry = OpenClasses.Peek();
        entry.BaseClassArity = arity;
        JavaToPythonLogicCS.ClassConversionCS baseInfo = JavaToPythonLogic.MemberRegistry.Instance.FindClass(baseClassName, arity);
        entry.BaseClassName = baseInfo != null ? baseInfo.FullName : baseClassName;
    }

    /// <summary>
    /// Records the types the current class implements (or, for an interface, extends).
    /// </summary>
    public void SetImplementedTypes(List<string> implementedTypes)
    {
        if (OpenClasses.Count > 0)
        {
            OpenClasses.Peek().ImplementedTypes = implementedTypes ?? new List<string>();
        }
    }

    /// <summary>
    /// Enters a method whose header (merged onto one line) is given.
    /// </summary>
    public void EnterMethod(string header)
    {
        methodHeader = header ?? "";
        IsInitializerBlock = methodHeader.IndexOf('(') == -1;
        IsInMethod = true;
    }

    /// <summary>
    /// Leaves the method; its header stays readable until the next one is entered.
    /// </summary>
    public void ExitMethod()
    {
        IsInitializerBlock = false;
        IsInMethod = false;
    }

    /// <summary>
    /// Gives the class just pushed its registry key and recomputes the current key.
    /// </summary>
    protected void UpdateCurrentClassKey()
    {
        if (OpenClasses.Count == 0)
        {
            currentClassKey = "";
            return;
        }
        ClassEntry top = OpenClasses.Peek();
        if (top.Key.Length == 0)
        {
            ClassEntry outer = GetEnclosingEntry(1);
            top.Key = outer == null || outer.Key.Length == 0 ? top.DeclaredName : outer.Key + "." + top.DeclaredName;
        }
        currentClassKey = top.Key;
    }

    /// <summary>
    /// Recomputes the values that depend on the enclosing class.
    /// </summary>
    protected void UpdateOuterClassKey()
    {
        ClassEntry outer = GetEnclosingEntry(1);
        outerClassKey = outer == null ? "" : outer.Key;
    }

    private ClassEntry GetEnclosingEntry(int level)
    {
        int index = 0;
        foreach (ClassEntry entry in OpenClasses)
        {
            if (index == level)
            {
                return entry;
            }
            index++;
        }
        return null;
    }
}
