using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The conversion settings. Each setting is one value: the options dialog (winMiscOptions)
/// writes it and the converter reads it under the same name. The defaults are the ones the
/// dialog's help text describes. The hooks that no dialog sets (comment formatting, comment
/// regions, custom replacements, file header, naming) start neutral: they change nothing.
/// </summary>
public static class Options
{
    public static class PythonOptions
    {
        /// <summary>
        /// Gates every type hint: field, local and parameter hints, ClassVar, the return arrow
        /// (written as "-:>" by the main pass and turned into "->" by the final pass) and
        /// Generic bases.
        /// </summary>
        public static bool IncludeTypeHints = false;

        /// <summary>
        /// 'Optional' only at the outer level of a type hint; matters only with type hints on.
        /// </summary>
        public static bool LimitOptionalTypeHintsToOuterLevel = true;

        /// <summary>
        /// A convertible switch becomes Python 3.10 match/case instead of if/elif.
        /// </summary>
        public static bool ConvertSwitchToMatchCase = false;

        /// <summary>
        /// Formats a Python comment (it starts with "#", possibly indented) for the output;
        /// comments are kept as written.
        /// </summary>
        internal static string FormatComment(string comment)
        {
            return comment;
        }

        /// <summary>
        /// User replacements on a converted code line; none are configured, so the line is kept.
        /// </summary>
        internal static void ApplyCustomReplacements(ref string line)
        {
        }
    }

    public static class ImportOptions
    {
        public static bool AssumeImportJavaUtilForSnippetConversions = true;

        /// <summary>
        /// Semicolon-delimited package prefixes whose imports are dropped; never null.
        /// </summary>
        public static string IgnoreImports = "java;javax";

        /// <summary>
        /// Tag name of comment regions that are removed (from a "&lt;name&gt;" comment through
        /// "&lt;/name&gt;"); "" turns the regions off.
        /// </summary>
        internal static string RemovedCommentRegionTag = "";

        /// <summary>
        /// Tag name of comment regions whose lines are kept as comments; "" turns them off.
        /// </summary>
        internal static string CommentedOutRegionTag = "";

        /// <summary>
        /// True when the package an import names (Java "import [static] a.b.C;" or Python "from
        /// a.b import C" / "import a.b") is one of the IgnoreImports prefixes or lies under one,
        /// matched by whole dotted segments: "java" covers "java.util" but not "javafx".
        /// </summary>
        internal static bool IsIgnoredImport(string importLine)
        {
            string package = importLine.Trim().TrimEnd(';').Trim();

            if (package.StartsWith("from ", StringComparison.Ordinal))
            {
                package = package.Substring("from ".Length).TrimStart();
                int end = package.IndexOf(' ');
                if (end > -1)
                    package = package.Substring(0, end);
            }
            else if (package.StartsWith("import ", StringComparison.Ordinal))
            {
                package = package.Substring("import ".Length).TrimStart();
                if (package.StartsWith("static ", StringComparison.Ordinal))
                    package = package.Substring("static ".Length).TrimStart();
                int end = package.IndexOf(' ');
                if (end > -1)
                    package = package.Substring(0, end);
            }
            else
                return false;

            foreach (string item in IgnoreImports.Split(';'))
            {
                string prefix = item.Trim();

                if (prefix.Length > 0 && (package == prefix || package.StartsWith(prefix + ".", StringComparison.Ordinal)))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Hook for each comment line after the block comments are reshaped; comments are kept
        /// as they are.
        /// </summary>
        internal static void ProcessCommentLine(string commentLine, List<string> lines, int i, ref int lineNumber, ref bool addBlankLine)
        {
        }
    }

    public static class GeneralOptions
    {
        /// <summary>
        /// Folder conversions copy the files that are not Java code to the target folder.
        /// </summary>
        public static bool CopyNonCodeFiles = false;

        public static bool KeepConsoleOpenForCommandLineConversions = false;
    }

    public static class MainFunctionOptions
    {
        /// <summary>
        /// A Java main method gets a Python main function and an __main__ guard that call it.
        /// </summary>
        public static bool GeneratePythonMainFunction = true;
    }

    /// <summary>
    /// The final pass's hook for comment lines.
    /// </summary>
    internal static class CommentLines
    {
        /// <summary>
        /// handled is true when the hook wrote or dropped the line itself; it never does, so
        /// the final pass appends every comment line.
        /// </summary>
        internal static void HandleCommentLine(string line, StringBuilder converted, List<string> lines, int i, out bool handled)
        {
            handled = false;
        }
    }

    internal static class Replacements
    {
        /// <summary>
        /// Put in front of every file conversion; it ends with its own CRLF. Empty: no header.
        /// </summary>
        internal static string FileHeader = "";

        /// <summary>
        /// User replacements on every non-comment output line; none are configured.
        /// </summary>
        internal static void Apply(ref string line, List<string> lines, int i)
        {
        }
    }

    /// <summary>
    /// The naming of converted members: each method gets the Java name and the name the
    /// converter chose, and returns the name to use; the converter's choice is kept.
    /// </summary>
    internal static class Naming
    {
        /// <summary>
        /// The name of a method.
        /// </summary>
        internal static string MethodName(string javaName, string defaultPythonName, bool isStatic, bool special)
        {
            return defaultPythonName;
        }

        /// <summary>
        /// The name of a local variable.
        /// </summary>
        internal static string LocalName(string javaName, string defaultPythonName, bool special)
        {
            return defaultPythonName;
        }

        /// <summary>
        /// The name of a field.
        /// </summary>
        internal static string FieldName(string javaName, string defaultPythonName, bool isPrivate, bool special)
        {
            return defaultPythonName;
        }
    }
}
