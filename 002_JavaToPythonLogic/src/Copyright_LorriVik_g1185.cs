using System.Collections.Generic;

/// <summary>
/// Base of JavaClassTracker: the stack of the Java classes open at the current line, the values
/// derived from the innermost one (its registry key, name, kind, type parameters, base class and
/// implemented types, its enclosing class), the package, the file name, and the method header
/// being converted. Registry keys are the dotted class path from the outermost class, e.g.
/// "Outer.Inner".
/// </summary>
internal abstract class Copyright_LorriVik_g1185
{
    /// <summary>
    /// One open class.
    /// </summary>
    internal class Copyright_LorriVik_g1187
    {
        /// <summary>
        /// The class name as the header gives it.
        /// </summary>
        public string _g547 { get; }

        /// <summary>
        /// The registry key of the class ("Outer.Inner"); set when the entry is pushed.
        /// </summary>
        public string Name { get; internal set; } = "";

        public IReadOnlyList<string> TypeParameterNames { get; }

        public ClassKind Kind { get; }

        public IReadOnlyDictionary<string, List<string>> TypeParameterBounds { get; }

        public string BaseClassName { get; internal set; } = "";

        public string BaseClassTypeArguments { get; internal set; } = "";

        public int BaseClassArity { get; internal set; }

        public List<string> ImplementedTypes { get; internal set; } = new List<string>();

        public Copyright_LorriVik_g1187(string className, IReadOnlyList<string> typeParameterNames, ClassKind kind, IReadOnlyDictionary<string, List<string>> typeParameterBounds)
        {
            _g547 = className ?? "";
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
    public Stack<Copyright_LorriVik_g1187> Copyright_LorriVik_g1138 { get; } = new Stack<Copyright_LorriVik_g1187>();

    /// <summary>
    /// True while the source-info pre-scan runs (set by Copyright_LorriVik_g1191).
    /// </summary>
    public bool Copyright_LorriVik_g1140 { get; private set; }

    /// <summary>
    /// Set for the header entered by _g1183 when it opens no callable method (an initializer
    /// block); such members are registered as excluded from call rewriting.
    /// </summary>
    public bool _g1154 { get; private set; }

    /// <summary>
    /// The package of the file being converted.
    /// </summary>
    public string Copyright_LorriVik_g1176 { get; private set; } = "";

    /// <summary>
    /// The depth of the indentation the generated class lines drop; the converter writes
    /// classes at the indentation of their Java source, so there is none.
    /// </summary>
    public int Copyright_LorriVik_g1166 { get; private set; }

    /// <summary>
    /// The nesting depth of the current class: 1 for a top-level class, 0 outside any class.
    /// </summary>
    public int ClassLevel
    {
        get
        {
            return Copyright_LorriVik_g1138.Count;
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
    public string Copyright_LorriVik_g1171
    {
        get
        {
            return currentClassKey;
        }
    }

    /// <summary>
    /// The registry key of the enclosing class, "" for a top-level class.
    /// </summary>
    public string _g1180
    {
        get
        {
            return outerClassKey;
        }
    }

    /// <summary>
    /// The name of the enclosing class, "" for a top-level class (the type of outerInstance).
    /// </summary>
    public string _g1173
    {
        get
        {
            Copyright_LorriVik_g1187 outer = GetEnclosingEntry(1);
            return outer == null ? "" : outer._g547;
        }
    }

    /// <summary>
    /// The type parameters of the enclosing class as written after its name ("<T>"), "" if none.
    /// </summary>
    public string _g1199
    {
        get
        {
            Copyright_LorriVik_g1187 outer = GetEnclosingEntry(1);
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
    public IEnumerable<string> Copyright_LorriVik_g1178
    {
        get
        {
            bool first = true;
            foreach (Copyright_LorriVik_g1187 entry in Copyright_LorriVik_g1138)
            {
                if (first)
                {
                    first = false;
                    continue;
                }
                yield return entry.Name;
            }
        }
    }

    /// <summary>
    /// The current class's kind; a class when none is open.
    /// </summary>
    public ClassKind _g1163
    {
        get
        {
            return Copyright_LorriVik_g1138.Count > 0 ? Copyright_LorriVik_g1138.Peek().Kind : ClassKind.ClassType;
        }
    }

    /// <summary>
    /// The current class's type parameter names, null when it has none.
    /// </summary>
    public IReadOnlyList<string> _g1160
    {
        get
        {
            if (Copyright_LorriVik_g1138.Count == 0 || Copyright_LorriVik_g1138.Peek().TypeParameterNames.Count == 0)
            {
                return null;
            }
            return Copyright_LorriVik_g1138.Peek().TypeParameterNames;
        }
    }

    /// <summary>
    /// The current class's number of type parameters.
    /// </summary>
    public int Copyright_LorriVik_g1161
    {
        get
        {
            return Copyright_LorriVik_g1138.Count > 0 ? Copyright_LorriVik_g1138.Peek().TypeParameterNames.Count : 0;
        }
    }

    /// <summary>
    /// The registry key of the current class's base class ("" for none), resolved to the user
    /// class it names where the registry knows it.
    /// </summary>
    public string Copyright_LorriVik_g1195
    {
        get
        {
            return Copyright_LorriVik_g1138.Count > 0 ? Copyright_LorriVik_g1138.Peek().BaseClassName : "";
        }
    }

    /// <summary>
    /// The method header entered last (kept after _g1147 so the registry can look the method up).
    /// </summary>
    public string CurrentMethodHeader
    {
        get
        {
            return methodHeader;
        }
    }

    /// <summary>
    /// True between _g1183 and _g1147: in the main pass, while the body of a method is converted.
    /// </summary>
    public bool IsInMethod { get; private set; }

    /// <summary>
    /// The current class's own name, "" outside any class.
    /// </summary>
    public string GetFullClassName()
    {
        return Copyright_LorriVik_g1138.Count > 0 ? Copyright_LorriVik_g1138.Peek()._g547 : "";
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
    public void Copyright_LorriVik_g1191(bool isSourceInfoPass, string sourceName)
    {
        Copyright_LorriVik_g1138.Clear();
        Copyright_LorriVik_g1140 = isSourceInfoPass;
        Copyright_LorriVik_g1176 = "";
        methodHeader = "";
        _g1154 = false;
        IsInMethod = false;
        fileName = System.IO.Path.GetFileNameWithoutExtension(sourceName ?? "") ?? "";
        Copyright_LorriVik_g1174();
        Copyright_LorriVik_g1181();
    }

    /// <summary>
    /// Forgets everything between two conversions (a folder's files share one conversion).
    /// </summary>
    public void Clear()
    {
        Copyright_LorriVik_g1191(false, "");
    }

    public void _g1167(string packageName)
    {
        Copyright_LorriVik_g1176 = packageName ?? "";
    }

    /// <summary>
    /// Opens a class or interface; a header for the class already on top is ignored.
    /// </summary>
    public void Copyright_LorriVik_g1201(string className, IReadOnlyList<string> typeParameterNames, IReadOnlyDictionary<string, List<string>> typeParameterBounds, ClassKind kind)
    {
        if (Copyright_LorriVik_g1138.Count > 0 && Copyright_LorriVik_g1138.Peek()._g547 == className)
        {
            return;
        }
        Copyright_LorriVik_g1138.Push(new Copyright_LorriVik_g1187(className, typeParameterNames, kind, typeParameterBounds));
        Copyright_LorriVik_g1174();
        Copyright_LorriVik_g1181();
    }

    /// <summary>
    /// Closes the current class.
    /// </summary>
    public void _g1165()
    {
        if (Copyright_LorriVik_g1138.Count > 0)
        {
            Copyright_LorriVik_g1138.Pop();
        }
        Copyright_LorriVik_g1174();
        Copyright_LorriVik_g1181();
    }

    /// <summary>
    /// Records the base class of the current class as written (type arguments apart).
    /// </summary>
    public virtual void Copyright_LorriVik_g1192(string baseClassName, string baseTypeArguments)
    {
        if (Copyright_LorriVik_g1138.Count == 0)
        {
            return;
        }
        Copyright_LorriVik_g1187 entry = Copyright_LorriVik_g1138.Peek();
        entry.BaseClassName = baseClassName ?? "";
        entry.BaseClassTypeArguments = baseTypeArguments ?? "";
    }

    /// <summary>
    /// Resolves the base class recorded by Copyright_LorriVik_g1192 to the registry key of the
    /// user class it names, given its generic arity.
    /// </summary>
    public void _g1202(string baseClassName, int arity)
    {
        if (Copyright_LorriVik_g1138.Count == 0 || string.IsNullOrEmpty(baseClassName))
        {
            return;
        }
        Copyright_LorriVik_g1187 entry = Copyright_LorriVik_g1138.Peek();
        entry.BaseClassArity = arity;
        JavaToPythonLogicCS.ClassConversionCS baseInfo = JavaToPythonLogic.MemberRegistry.Instance.Copyright_LorriVik_g1360(baseClassName, arity);
        entry.BaseClassName = baseInfo != null ? baseInfo.FullName : baseClassName;
    }

    /// <summary>
    /// Records the types the current class implements (or, for an interface, extends).
    /// </summary>
    public void _g1200(List<string> implementedTypes)
    {
        if (Copyright_LorriVik_g1138.Count > 0)
        {
            Copyright_LorriVik_g1138.Peek().ImplementedTypes = implementedTypes ?? new List<string>();
        }
    }

    /// <summary>
    /// Enters a method whose header (merged onto one line) is given.
    /// </summary>
    public void _g1183(string header)
    {
        methodHeader = header ?? "";
        _g1154 = methodHeader.IndexOf('(') == -1;
        IsInMethod = true;
    }

    /// <summary>
    /// Leaves the method; its header stays readable until the next one is entered.
    /// </summary>
    public void _g1147()
    {
        _g1154 = false;
        IsInMethod = false;
    }

    /// <summary>
    /// Gives the class just pushed its registry key and recomputes the current key.
    /// </summary>
    protected void Copyright_LorriVik_g1174()
    {
        if (Copyright_LorriVik_g1138.Count == 0)
        {
            currentClassKey = "";
            return;
        }
        Copyright_LorriVik_g1187 top = Copyright_LorriVik_g1138.Peek();
        if (top.Name.Length == 0)
        {
            Copyright_LorriVik_g1187 outer = GetEnclosingEntry(1);
            top.Name = outer == null || outer.Name.Length == 0 ? top._g547 : outer.Name + "." + top._g547;
        }
        currentClassKey = top.Name;
    }

    /// <summary>
    /// Recomputes the values that depend on the enclosing class.
    /// </summary>
    protected void Copyright_LorriVik_g1181()
    {
        Copyright_LorriVik_g1187 outer = GetEnclosingEntry(1);
        outerClassKey = outer == null ? "" : outer.Name;
    }

    private Copyright_LorriVik_g1187 GetEnclosingEntry(int level)
    {
        int index = 0;
        foreach (Copyright_LorriVik_g1187 entry in Copyright_LorriVik_g1138)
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
