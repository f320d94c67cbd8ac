using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Packages known from the source (package statements, declared types) and from its imports.
/// Code that names a type through a known package ("com.acme.Util.run()", "java.lang.Math.abs")
/// is shortened to the simple name, which is how Python code refers to an imported name.
/// </summary>
internal static class KnownPackages
{
    /// <summary>java.lang is imported implicitly in Java, so it is always known.</summary>
    private const string ImplicitPackage = "java.lang";

    /// <summary>Packages named by the imports of the file being scanned or converted.</summary>
    private static readonly HashSet<string> ImportedPackages = new HashSet<string>(StringComparer.Ordinal);

    /// <summary>Qualified names of the single-type imports of the file ("import a.b.C;").</summary>
    private static readonly HashSet<string> ImportedTypes = new HashSet<string>(StringComparer.Ordinal);

    /// <summary>Package -> types the converted source declares in it (kept for all files of a conversion).</summary>
    private static readonly Dictionary<string, HashSet<string>> DeclaredTypes = new Dictionary<string, HashSet<string>>(StringComparer.Ordinal);

    /// <summary>
    /// The imports each file of a folder recorded when it was scanned: every scan runs before the
    /// first main pass, so a file's own imports are put back before its main and final passes.
    /// </summary>
    private static readonly Dictionary<string, (HashSet<string> Packages, HashSet<string> Types)> ImportsByFile = new Dictionary<string, (HashSet<string> Packages, HashSet<string> Types)>(StringComparer.Ordinal);

    /// <summary>
    /// Forgets the imported packages: every scan pass over a file, and a snippet's package
    /// statement, start with the imports of one file. The declared types stay.
    /// </summary>
    public static void Reset()
    {
        ImportedPackages.Clear();
        ImportedTypes.Clear();
    }

    /// <summary>Forgets everything, declared types included (the start of a conversion).</summary>
    public static void Clear()
    {
        ImportedPackages.Clear();
        ImportedTypes.Clear();
        DeclaredTypes.Clear();
        ImportsByFile.Clear();
    }

    /// <summary>Keeps the imports of the file just scanned.</summary>
    public static void KeepImportsOf(string file)
    {
        ImportsByFile[file] = (new HashSet<string>(ImportedPackages), new HashSet<string>(ImportedTypes));
    }

    /// <summary>Puts back the imports KeepImportsOf kept for file, in place of the last scanned file's.</summary>
    public static void UseImportsOf(string file)
    {
        Reset();
        ImportedPackages.UnionWith(ImportsByFile[file].Packages);
        ImportedTypes.UnionWith(ImportsByFile[file].Types);
    }

    /// <summary>Every known package: java.lang, the imported ones and those the source declares types in.</summary>
    private static IEnumerable<string> Packages
    {
        get
        {
            yield return ImplicitPackage;
            foreach (string package in ImportedPackages)
                yield return package;
            foreach (string package in DeclaredTypes.Keys)
            {
                if (package.Length > 0 && !ImportedPackages.Contains(package))
                    yield return package;
            }
        }
    }

    /// <summary>
    /// Removes a known package in front of a type name in code, outside literals: "java.util.List"
    /// becomes "List" once java.util is known. The longest known package is taken first.
    /// </summary>
    public static void RemovePackagePrefixes(ref string line, bool isDeclaration)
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
                    int end = CodeText.FindStringLiteralEndOrLast(line, i);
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
                    && (i == 0 || !CodeText.IsWordChar(line[i - 1]) && line[i - 1] != '.')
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
    public static bool TryGetKnownPackage(string qualifiedName, out string packageName)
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
    public static void AddImportedPackage(string packageName) => AddImportedPackage(packageName, out _);

    /// <summary>Records an imported package; added is false when it was known already.</summary>
    public static void AddImportedPackage(string packageName, out bool added)
    {
        added = false;
        string name = (packageName ?? "").Trim().TrimEnd('.', ';');
        if (name.Length > 0 && name != ImplicitPackage)
            added = ImportedPackages.Add(name);
    }

    /// <summary>Records a single-type import ("a.b.C" of "import a.b.C;").</summary>
    public static void AddImportedType(string qualifiedName)
    {
        if (!string.IsNullOrEmpty(qualifiedName))
            ImportedTypes.Add(qualifiedName);
    }

    /// <summary>True when the file has the single-type import "import qualifiedName;".</summary>
    public static bool IsImportedType(string qualifiedName) => !string.IsNullOrEmpty(qualifiedName) && ImportedTypes.Contains(qualifiedName);

    /// <summary>Records a type declared in the source under its package ("" for none).</summary>
    public static void AddDeclaredType(string packageName, string typeName)
    {
        string package = packageName ?? "";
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
    public static bool NeedsNoImport(string packageName)
    {
        if (string.IsNullOrEmpty(packageName))
            return false;

        return packageName == ImplicitPackage || packageName == JavaToPythonLogic.JavaClassTracker.Instance.PackageName
            || Options.ImportOptions.IsIgnoredImport("import " + packageName + ";");
    }

    /// <summary>
    /// A package prefix is only removed in front of a type: a capitalised name, or a name the
    /// source declared in that package.
    /// </summary>
    private static bool StartsWithTypeName(string line, int start, string package)
    {
        int end = start;
        while (end < line.Length && CodeText.IsWordChar(line[end]))
            end++;

        string name = line.Substring(start, end - start);
        if (name.Length == 0)
            return false;

        return char.IsUpper(name[0]) || DeclaredTypes.TryGetValue(package, out HashSet<string> types) && types.Contains(name);
    }
}
