using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// The converter's core: the product identity, the abort flag every loop tests, the line limit of
/// the free edition, and the one public conversion entry that runs the passes in their order.
/// </summary>
public static class AppCore
{
    /// <summary>
    /// The products that share this code base; only the product value is passed around (to
    /// CopyrightInfo), so one member is enough here.
    /// </summary>
    public enum Product
    {
        DorbevoJavaToPython
    }

    /// <summary>
    /// The free edition's limit: the final pass stops after this many counted code lines.
    /// </summary>
    public const int LineLimit = 100;

    public static readonly string CurrentProductName = "Dorbevo";

    /// <summary>
    /// Read once, by HelperClassesHandling's static constructor (through the array helper's
    /// copyright line), so it is a readonly field initialized with the class.
    /// </summary>
    public static readonly Product CurrentProduct = Product.DorbevoJavaToPython;

    /// <summary>
    /// Set by the app to abort a running conversion; every pass loop tests it and returns "" (or
    /// stops) once it is set. Convert clears it when a new conversion starts.
    /// </summary>
    public static volatile bool IsAborted;

    /// <summary>
    /// The notice prepended to every limited file conversion; one comment line ending in CRLF,
    /// because the result it goes in front of has no leading newline.
    /// </summary>
    public static string LineLimitNotice
    {
        get { return "# Converted by the free edition of " + CurrentProductName + ", which converts at most " + LineLimit + " lines of code per file.\r\n"; }
    }

    /// <summary>
    /// countedCodeLines is 1-based, so the line that makes the count pass the limit is the first
    /// one cut.
    /// </summary>
    public static bool ExceedsLineLimit(int countedCodeLines)
    {
        return countedCodeLines > LineLimit;
    }

    /// <summary>
    /// Written at the cut point. Output lines are joined by CRLF with no trailing CRLF, so the
    /// notice gets a leading CRLF unless it is the first output line.
    /// </summary>
    public static void AppendLineLimitNotice(StringBuilder converted)
    {
        if (converted.Length > 0)
            converted.Append("\r\n");

        converted.Append("# The free edition of " + CurrentProductName + " stops here: only the first " + LineLimit + " lines of code are converted.");
    }

    /// <summary>
    /// The SourceInfoPass passes, in the order each one needs what the ones before it recorded.
    /// </summary>
    static readonly ScanPass[] SourceInfoPasses =
    {
        ScanPass.TypesAndStaticMembers, ScanPass.BaseClasses, ScanPass.InheritedMembers,
        ScanPass.BaseInterfaceMembers, ScanPass.Members, ScanPass.FieldInitializers
    };

    /// <summary>
    /// The converter's state is static, so conversions run one at a time.
    /// </summary>
    static readonly object ConversionLock = new();

    /// <summary>
    /// Converts one Java text to Python. fileName null means a snippet (text pasted in the
    /// window); otherwise it names the file the text came from. The used helper classes are
    /// appended to the result. Returns "" if the conversion is aborted.
    /// </summary>
    public static string Convert(string javaSource, string fileName)
    {
        lock (ConversionLock)
        {
            bool isSnippet = fileName == null;
            string sourceName = isSnippet ? "" : Path.GetFileNameWithoutExtension(fileName);

            BeginConversion(isSnippet);

            string source = JavaSourceLayout.Prepare(javaSource);
            bool isStatements = isSnippet && SourceInfoPass.IsFieldsOrStatementsOnly(source) && !JavaSourceLayout.HasFieldModifiers(source);

            foreach (ScanPass pass in SourceInfoPasses)
                SourceInfoPass.AcquireSourceInfo(source, pass, isStatements, sourceName);

            string converted = ConvertPrepared(source, sourceName, isStatements);

            if (IsAborted)
                return "";

            HelperClassesHandling.AppendUsed(ref converted);
            return converted;
        }
    }

    /// <summary>
    /// Converts the Java files of one folder: every SourceInfoPass pass runs over all files
    /// before the main pass of any file, so each file sees the classes of the others; each file's
    /// own imports are put back for its main and final passes. The keys
    /// of javaFiles are the files' paths relative to the folder. Returns the Python text per
    /// output path (".py" in place of ".java"), then one entry per used helper class under its
    /// own file name; an empty result if the conversion is aborted.
    /// </summary>
    public static Dictionary<string, string> ConvertFolder(IReadOnlyDictionary<string, string> javaFiles)
    {
        lock (ConversionLock)
        {
            Dictionary<string, string> outputs = new();

            BeginConversion(false);

            Dictionary<string, string> sources = new();
            foreach (KeyValuePair<string, string> file in javaFiles)
                sources[file.Key] = JavaSourceLayout.Prepare(file.Value);

            foreach (ScanPass pass in SourceInfoPasses)
            {
                foreach (KeyValuePair<string, string> file in sources)
                {
                    SourceInfoPass.AcquireSourceInfo(file.Value, pass, false, Path.GetFileNameWithoutExtension(file.Key));
                    KnownPackages.KeepImportsOf(file.Key);
                }
            }

            foreach (KeyValuePair<string, string> file in sources)
            {
                KnownPackages.UseImportsOf(file.Key);
                string converted = ConvertPrepared(file.Value, Path.GetFileNameWithoutExtension(file.Key), false);

                if (IsAborted)
                    return new Dictionary<string, string>();

                outputs[Path.ChangeExtension(file.Key, LanguageInfo.TargetFileExtension)] = converted;
            }

            foreach (HelperClassesHandling.HelperClassInfo helper in HelperClassesHandling.UsedHelperClasses)
                outputs[helper.FileName] = helper.Output;

            ImportClassesAcrossFiles(outputs);
            return outputs;
        }
    }

    /// <summary>
    /// Converts the Java files under sourceFolder into targetFolder, keeping the folder layout,
    /// and copies the other files too when the option says so. Returns the written texts by
    /// their paths relative to targetFolder.
    /// </summary>
    public static Dictionary<string, string> ConvertFolder(string sourceFolder, string targetFolder)
    {
        Dictionary<string, string> javaFiles = new();
        List<string> otherFiles = new();

        foreach (string path in Directory.GetFiles(sourceFolder, "*", SearchOption.AllDirectories))
        {
            string relativePath = Path.GetRelativePath(sourceFolder, path);

            if (string.Equals(Path.GetExtension(path), ".java", StringComparison.OrdinalIgnoreCase))
                javaFiles[relativePath] = File.ReadAllText(path);
            else
                otherFiles.Add(relativePath);
        }

        Dictionary<string, string> outputs = ConvertFolder(javaFiles);

        foreach (KeyValuePair<string, string> output in outputs)
        {
            string targetPath = Path.Combine(targetFolder, output.Key);
            Directory.CreateDirectory(Path.GetDirectoryName(targetPath)!);
            File.WriteAllText(targetPath, output.Value);
        }

        if (Options.GeneralOptions.CopyNonCodeFiles)
        {
            foreach (string relativePath in otherFiles)
            {
                string targetPath = Path.Combine(targetFolder, relativePath);
                Directory.CreateDirectory(Path.GetDirectoryName(targetPath)!);
                File.Copy(Path.Combine(sourceFolder, relativePath), targetPath, true);
            }
        }

        return outputs;
    }

    /// <summary>
    /// Each output of a folder is a module of its own, so an output that uses a class another
    /// output defines at its top level ("class Name") gets "from module import Name" on top.
    /// This covers the Java files of one package, which use each other without imports, and the
    /// helper classes, including the main function that calls the class holding main.
    /// </summary>
    static void ImportClassesAcrossFiles(Dictionary<string, string> outputs)
    {
        Dictionary<string, List<string>> definedNames = new();
        foreach (KeyValuePair<string, string> output in outputs)
        {
            definedNames[output.Key] = new List<string>();
            foreach (string line in output.Value.Split("\r\n"))
            {
                if (line.StartsWith("class ", StringComparison.Ordinal))
                    definedNames[output.Key].Add(Identifiers.GetQualifiedIdentifier(line.Substring("class ".Length), 0));
            }
        }

        foreach (string user in new List<string>(outputs.Keys))
        {
            List<string> imports = new();
            foreach (KeyValuePair<string, List<string>> provider in definedNames)
            {
                if (provider.Key == user)
                    continue;

                string module = Path.ChangeExtension(provider.Key, null).Replace(Path.DirectorySeparatorChar, '.').Replace('/', '.');
                foreach (string name in provider.Value)
                {
                    if (UsesName(outputs[user], name))
                        imports.Add("from " + module + " import " + name);
                }
            }

            if (imports.Count > 0)
                outputs[user] = InsertImports(outputs[user], imports);
        }
    }

    static bool UsesName(string python, string name)
    {
        foreach (string line in python.Split("\r\n"))
        {
            if (!line.TrimStart().StartsWith('#') && CodeText.IndexOfWord(line, name, 0, true) > -1)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Puts the import lines after the leading comments (the line-limit notice, a header) and
    /// the imports already there, with a blank line before the code that follows.
    /// </summary>
    static string InsertImports(string python, List<string> imports)
    {
        List<string> lines = new(python.Split("\r\n"));

        int index = 0;
        while (index < lines.Count && lines[index].StartsWith('#'))
            index++;
        while (index < lines.Count && (lines[index].StartsWith("import ", StringComparison.Ordinal) || lines[index].StartsWith("from ", StringComparison.Ordinal)))
            index++;

        if (index < lines.Count && lines[index].Trim().Length > 0)
            imports.Add("");

        lines.InsertRange(index, imports);
        return string.Join("\r\n", lines);
    }

    /// <summary>
    /// Resets the state one conversion leaves behind, before the next one starts.
    /// </summary>
    static void BeginConversion(bool isSnippet)
    {
        ConversionState.IsSnippet = isSnippet;
        ConversionState.CurrentLine = "";
        ConversionState.CurrentStatement = "";
        ConversionMessages.ResetLine();
        HelperClassesHandling.Reset();
        JavaToPythonLogic.MemberRegistry.Instance.Clear();
        JavaToPythonLogic.JavaClassTracker.Instance.Clear();
        ReservedWords.Reset();
        KnownPackages.Clear();
        TypeAliasRegistry.Instance.Clear();
        JavaToPythonLogicCS.ClassConversionCS.ClearSharedFieldInitializers();
    }

    /// <summary>
    /// The main pass and the final pass of one prepared source. The final pass writes its
    /// messages with the Python comment marker, because its output is not processed again.
    /// </summary>
    static string ConvertPrepared(string source, string sourceName, bool isStatements)
    {
        string main = MainPass.Execute(source, false, false, isStatements, sourceName);

        if (IsAborted)
            return "";

        try
        {
            ConversionMessages.CommentMarker = "#";
            return ConvertJava.Convert(main, sourceName);
        }
        finally
        {
            ConversionMessages.CommentMarker = CommentHelper.Marker;
        }
    }
}
