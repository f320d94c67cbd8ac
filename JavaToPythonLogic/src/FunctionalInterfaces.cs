using System;
using System.Collections.Generic;
using JavaToPythonLogic;

/// <summary>
/// Java functional interfaces: the java.util.function types (FunctionalTypes), Runnable, Callable
/// and Comparator. A lambda becomes a Python function, so calling the interface method on a value
/// of such a type ("f.apply(x)") becomes a plain call ("f(x)"), and a class that implements one
/// names its method "__call__" so that its objects can be called the same way.
/// </summary>
internal static class FunctionalInterfaces
{
    private static readonly Dictionary<string, (string Method, int ParameterCount)> OtherInterfaces = new Dictionary<string, (string, int)>
    {
        { "Runnable", ("run", 0) },
        { "Callable", ("call", 0) },
        { "Comparator", ("compare", 2) },
    };

    /// <summary>
    /// Methods that only functional interfaces declare, so a call of one of them on a value of
    /// unknown type is still taken as a call of the function.
    /// </summary>
    private static readonly HashSet<string> DistinctiveMethods = new HashSet<string>
    {
        "apply", "accept", "applyAsInt", "applyAsLong", "applyAsDouble", "getAsInt", "getAsLong", "getAsDouble", "getAsBoolean",
    };

    /// <summary>
    /// Type names the source declares itself; they hide a java.util.function type of that name.
    /// </summary>
    private static readonly HashSet<string> DeclaredTypes = new HashSet<string>();

    /// <summary>
    /// The functional interfaces each class of the source implements or extends (key: the class's
    /// simple name).
    /// </summary>
    private static readonly Dictionary<string, List<string>> ImplementedByClass = new Dictionary<string, List<string>>();

    /// <summary>
    /// Forgets the declared types and implementers of the previous conversion.
    /// </summary>
    public static void Reset()
    {
        DeclaredTypes.Clear();
        ImplementedByClass.Clear();
    }

    /// <summary>
    /// True for a functional interface type name ("Function", "java.util.function.BiConsumer",
    /// "Supplier&lt;T&gt;", "Runnable"), unless the source declares a type of that name itself.
    /// </summary>
    public static bool IsFunctionalInterface(string typeName)
    {
        return TryGetMethod(typeName, out _, out _);
    }

    /// <summary>
    /// The early call rewrite: "f.apply(x)" gives "f(x)" when f is a value of a functional
    /// interface type (or of unknown type and the method is one only functional interfaces have).
    /// </summary>
    public static void ConvertFunctionalCalls(ref string line)
    {
        int index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(line, ".", index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            string method = Identifiers.GetQualifiedIdentifier(line, index + 1);
            if (method.Length == 0 || method.Contains('.'))
                continue;

            int open = index + 1 + method.Length;
            if (CodeText.NextNonSpaceChar(line, open) != '(')
                continue;

            string receiver = Qualifiers.GetQualifier(line, index + 1);
            if (receiver.Length == 0 || receiver == "this" || receiver == "super")
                continue;

            bool isCall;
            if (TypeAnalyzer.SplitTypeName(receiver, out string typeName, out _, out string arrayBrackets, false, false) && typeName.Length > 0)
                isCall = arrayBrackets.Length == 0 && TryGetMethod(typeName, out string functionalMethod, out _) && functionalMethod == method;
            else
                isCall = DistinctiveMethods.Contains(method) && !char.IsUpper(receiver[0]);

            if (!isCall)
                continue;

            // ".apply" is removed; the argument list stays.
            line = line.Remove(index, 1 + method.Length);
            index--;
        }
    }

    /// <summary>
    /// Records a type the source declares (the class of the header being converted, with its
    /// type parameters) and its base type. A base that is a functional interface makes the
    /// current class one of its implementers.
    /// </summary>
    public static void RegisterType(string typeName, string typeArguments)
    {
        if (string.IsNullOrEmpty(typeName))
            return;

        string currentClass = JavaClassTracker.Instance.GetSimpleClassName();
        if (typeName == currentClass)
        {
            DeclaredTypes.Add(SimpleName(typeName));
            return;
        }

        AddImplemented(currentClass, typeName);
    }

    /// <summary>
    /// Records the functional interfaces among the types the current class implements.
    /// </summary>
    public static void RegisterImplementedTypes(List<string> implementedTypes)
    {
        if (implementedTypes is null)
            return;

        string currentClass = JavaClassTracker.Instance.GetSimpleClassName();
        foreach (string implemented in implementedTypes)
            AddImplemented(currentClass, implemented);
    }

    /// <summary>
    /// An instance method that implements the method of a functional interface of its class
    /// ("apply" with one parameter in a class implementing Function) is renamed "__call__" in the
    /// header and in methodName.
    /// </summary>
    public static void RenameImplementingMethod(ref string line, ref string methodName, int parameterCount, bool isInstanceMethod)
    {
        if (!isInstanceMethod || string.IsNullOrEmpty(methodName))
            return;

        if (!ImplementedByClass.TryGetValue(JavaClassTracker.Instance.GetSimpleClassName(), out List<string>? interfaces))
            return;

        foreach (string functional in interfaces)
        {
            if (TryGetMethod(functional, out string method, out int count) && method == methodName && count == parameterCount)
            {
                int index = CodeText.IndexOfWord(line, methodName + "(", 0, true);
                if (index == -1)
                    index = CodeText.IndexOfWord(line, methodName, 0, true);

                if (index > -1)
                    line = StringHelper.ReplaceAt(line, index, methodName.Length, "__call__");

                methodName = "__call__";
                return;
            }
        }
    }

    /// <summary>
    /// Records that the class of the source named className implements typeName, for a class whose
    /// header does not name it (a generated class whose library base is left out).
    /// </summary>
    public static void RegisterImplementation(string className, string typeName)
    {
        AddImplemented(className, typeName);
    }

    private static void AddImplemented(string className, string typeName)
    {
        if (!IsFunctionalInterface(typeName))
            return;

        if (!ImplementedByClass.TryGetValue(className, out List<string>? interfaces))
        {
            interfaces = new List<string>();
            ImplementedByClass[className] = interfaces;
        }

        if (!interfaces.Contains(typeName))
            interfaces.Add(typeName);
    }

    private static string SimpleName(string typeName)
    {
        string name = typeName;
        int generic = name.IndexOf('<');
        if (generic > -1)
            name = name[..generic];

        name = name.Trim();
        return name[(name.LastIndexOf('.') + 1)..];
    }

    /// <summary>
    /// The single abstract method of a functional interface and its parameter count, worked out
    /// from the java.util.function naming scheme: consumers "accept", predicates "test",
    /// suppliers "get"/"getAsX", "XToYFunction"/"ToYFunction" and "XOperator" of a primitive
    /// "applyAsY", every other function or operator "apply"; "Bi" types, "ObjXConsumer" and
    /// binary operators take two arguments, suppliers none.
    /// </summary>
    private static bool TryGetMethod(string typeName, out string method, out int parameterCount)
    {
        method = "";
        parameterCount = 0;

        if (string.IsNullOrWhiteSpace(typeName))
            return false;

        string qualified = typeName.Trim();
        int generic = qualified.IndexOf('<');
        if (generic > -1)
            qualified = qualified[..generic].Trim();

        string name = SimpleName(qualified);
        bool isQualifiedJava = qualified.StartsWith("java.", StringComparison.Ordinal);
        if (!isQualifiedJava && DeclaredTypes.Contains(name))
            return false;

        if (OtherInterfaces.TryGetValue(name, out var other))
        {
            method = other.Method;
            parameterCount = other.ParameterCount;
            return true;
        }

        if (!Enum.TryParse(name, false, out FunctionalTypes kind) || kind == FunctionalTypes.None || !Enum.IsDefined(typeof(FunctionalTypes), kind) || kind.ToString() != name)
            return false;

        bool isBinary = name.StartsWith("Bi", StringComparison.Ordinal) || name.Contains("BiFunction", StringComparison.Ordinal)
            || name.Contains("BinaryOperator", StringComparison.Ordinal) || (name.StartsWith("Obj", StringComparison.Ordinal) && name.EndsWith("Consumer", StringComparison.Ordinal));

        if (name.EndsWith("Consumer", StringComparison.Ordinal))
        {
            method = "accept";
            parameterCount = isBinary ? 2 : 1;
        }
        else if (name.EndsWith("Predicate", StringComparison.Ordinal))
        {
            method = "test";
            parameterCount = isBinary ? 2 : 1;
        }
        else if (name.EndsWith("Supplier", StringComparison.Ordinal))
        {
            string primitive = name[..^"Supplier".Length];
            method = primitive.Length == 0 ? "get" : "getAs" + primitive;
            parameterCount = 0;
        }
        else
        {
            parameterCount = isBinary ? 2 : 1;
            int to = name.IndexOf("To", StringComparison.Ordinal);
            if (to > -1 && name.EndsWith("Function", StringComparison.Ordinal))
            {
                // "ToIntFunction", "DoubleToLongFunction", "ToDoubleBiFunction".
                string result = name[(to + 2)..];
                int bi = result.IndexOf("Bi", StringComparison.Ordinal);
                result = result[..(bi > 0 ? bi : result.IndexOf("Function", StringComparison.Ordinal))];
                method = "applyAs" + result;
            }
            else if (name.EndsWith("Operator", StringComparison.Ordinal) && (name.StartsWith("Int", StringComparison.Ordinal) || name.StartsWith("Long", StringComparison.Ordinal) || name.StartsWith("Double", StringComparison.Ordinal)))
            {
                method = "applyAs" + (name.StartsWith("Int", StringComparison.Ordinal) ? "Int" : name.StartsWith("Long", StringComparison.Ordinal) ? "Long" : "Double");
            }
            else
            {
                method = "apply";
            }
        }

        return true;
    }
}
