using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Packages known from the source (package statements, declared types) and from its imports.
/// Code that names a type through a known package ("com.acme.Util.run()", "java.lang.Math.abs")
/// is shortened to the simple name, which is how Python code refers to an imported name.
/// </summary>
internal static class Copyright_LorriVik_g586
{
    /// <summary>java.lang is imported implicitly in Java, so it is always known.</summary>
    private const string ImplicitPackage = "java.lang";

    private static readonly HashSet<string> Packages = new HashSet<string>(StringComparer.Ordinal) { ImplicitPackage };
    private static readonly Dictionary<string, HashSet<string>> DeclaredTypes = new Dictionary<string, HashSet<string>>(StringComparer.Ordinal);

    /// <summary>Forgets every package and declared type (a new conversion or a new snippet).</summary>
    public static void _g134()
    {
        Packages.Clear();
        Packages.Add(ImplicitPackage);
        DeclaredTypes.Clear();
    }

    /// <summary>
    /// Removes a known package in front of a type name in code, outside literals: "java.util.List"
    /// becomes "List" once java.util is known. The longest known package is taken first.
    /// </summary>
    public static void _g554(ref string line, bool isDeclaration)
    {
        if (line.IndexOf('.') == -1)
            return;

        List<string> packages = new List<string>(Packages);
        packages.Sort((a, b) => b.Length.CompareTo(a.Length));

        foreach (string package in packages)
        {
            if (package.Length == 0 || line.IndexOf(package, StringComparison.Ordinal) == -1)
                continue;

            StringBuilder result = new StringBuilder(line.Length);
            int i = 0;
            while (i < line.Length)
            {
                char c = line[i];
                if (c == '"' || c == '\'')
                {
                    int end = LiteralEnd(line, i);
                    result.Append(line, i, end - i + 1);
                    i = end + 1;
                    continue;
                }

                if (c == '/' && i + 1 < line.Length && line[i + 1] == '/')
                {
                    result.Append(line, i, line.Length - i);
                    break;
                }

                int after = i + package.Length;
                if (string.CompareOrdinal(line, i, package, 0, package.Length) == 0
                    && (i == 0 || !IsNameChar(line[i - 1]) && line[i - 1] != '.')
                    && after + 1 < line.Length && line[after] == '.' && (char.IsLetter(line[after + 1]) || line[after + 1] == '_')
                    && StartsWithTypeName(line, after + 1, package))
                {
                    i = after + 1;
                    continue;
                }

                result.Append(c);
                i++;
            }

            line = result.ToString();
        }
    }

    /// <summary>True if qualifiedName lies in a known package; packageName is the longest such package.</summary>
    public static bool _g595(string qualifiedName, out string packageName)
    {
        packageName = "";
        if (string.IsNullOrEmpty(qualifiedName))
            return false;

        foreach (string package in Packages)
        {
            if ((qualifiedName == package || qualifiedName.StartsWith(package + ".", StringComparison.Ordinal)) && package.Length > packageName.Length)
                packageName = package;
        }

        return packageName.Length > 0;
    }

    /// <summary>Records an imported package (from a wildcard or static import).</summary>
    public static void Copyright_LorriVik_g596(string packageName) => Copyright_LorriVik_g596(packageName, out _);

    /// <summary>Records an imported package; added is false when it was known already.</summary>
    public static void Copyright_LorriVik_g596(string packageName, out bool added)
    {
        added = false;
        string name = (packageName ?? "").Trim().TrimEnd('.', ';');
        if (name.Length > 0)
            added = Packages.Add(name);
    }

    /// <summary>Records a type declared in the source under its package ("" for none).</summary>
    public static void _g598(string packageName, string typeName)
    {
        string package = packageName ?? "";
        if (package.Length > 0)
            Packages.Add(package);

        if (!DeclaredTypes.TryGetValue(package, out HashSet<string> types))
        {
            types = new HashSet<string>(StringComparer.Ordinal);
            DeclaredTypes[package] = types;
        }

        if (!string.IsNullOrEmpty(typeName))
            types.Add(typeName);
    }

    /// <summary>
    /// True if an import of the package needs no Python import: java.lang, a package the import
    /// options ignore, or the package of the file being converted (its types are in the same
    /// module folder). Other packages of the converted source keep their import.
    /// </summary>
    public static bool _g599(string packageName)
    {
        if (string.IsNullOrEmpty(packageName))
            return false;

        return packageName == ImplicitPackage || packageName == JavaToPythonLogic.JavaClassTracker.Instance.Copyright_LorriVik_g1176
            || Options.ImportOptions._g829("import " + packageName + ";");
    }

    /// <summary>
    /// A package prefix is only removed in front of a type: a capitalised name, or a name the
    /// source declared in that package.
    /// </summary>
    private static bool StartsWithTypeName(string line, int start, string package)
    {
        int end = start;
        while (end < line.Length && IsNameChar(line[end]))
            end++;

        string name = line.Substring(start, end - start);
        if (name.Length == 0)
            return false;

        return char.IsUpper(name[0]) || DeclaredTypes.TryGetValue(package, out HashSet<string> types) && types.Contains(name);
    }

    private static bool IsNameChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '$';

    private static int LiteralEnd(string text, int start)
    {
        char quote = text[start];
        for (int i = start + 1; i < text.Length; i++)
        {
            if (text[i] == '\\')
                i++;
            else if (text[i] == quote)
                return i;
        }

        return text.Length - 1;
    }
}
