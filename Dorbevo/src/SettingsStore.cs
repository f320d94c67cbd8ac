/*
 * Reads and writes the option values as "name=value" lines. Load only overwrites an option whose
 * name is in the file with a valid value, so a missing, partial or hand-edited file leaves the
 * others at their current values. Save rewrites the whole file with every option.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Dorbevo
{
    /// <summary>
    /// Keeps the options the dialog sets in one small "name=value" file in the user's config folder:
    /// loaded at start, saved when the options dialog closes with OK. The config folder is made when
    /// it is missing, since GetFolderPath gives "" for a folder that does not exist yet.
    /// </summary>
    internal static class SettingsStore
    {
        /// <summary>
        /// The Create option makes the ApplicationData folder when it is missing; the "Dorbevo"
        /// subfolder itself is only made by Save.
        /// </summary>
        public static string DefaultPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "Dorbevo", "settings.txt");

        public static void Load(string path)
        {
            // With no file, every option keeps the value it already has.
            if (!File.Exists(path))
                return;

            Dictionary<string, string> values = new();
            foreach (string line in File.ReadAllLines(path))
            {
                int equals = line.IndexOf('=');
                // equals > 0 skips lines with no '=' and lines starting with '=' (an empty name);
                // only the first '=' splits, so "IgnoreImports=a=b" gives the value "a=b", and a
                // repeated name keeps its last value.
                if (equals > 0)
                    values[line.Substring(0, equals)] = line.Substring(equals + 1);
            }

            Options.PythonOptions.IncludeTypeHints = ReadBool(values, "IncludeTypeHints", Options.PythonOptions.IncludeTypeHints);
            Options.PythonOptions.LimitOptionalTypeHintsToOuterLevel = ReadBool(values, "LimitOptionalTypeHintsToOuterLevel", Options.PythonOptions.LimitOptionalTypeHintsToOuterLevel);
            Options.PythonOptions.ConvertSwitchToMatchCase = ReadBool(values, "ConvertSwitchToMatchCase", Options.PythonOptions.ConvertSwitchToMatchCase);
            Options.ImportOptions.AssumeImportJavaUtilForSnippetConversions = ReadBool(values, "AssumeImportJavaUtilForSnippetConversions", Options.ImportOptions.AssumeImportJavaUtilForSnippetConversions);
            Options.GeneralOptions.CopyNonCodeFiles = ReadBool(values, "CopyNonCodeFiles", Options.GeneralOptions.CopyNonCodeFiles);
            Options.MainFunctionOptions.GeneratePythonMainFunction = ReadBool(values, "GeneratePythonMainFunction", Options.MainFunctionOptions.GeneratePythonMainFunction);
            Options.GeneralOptions.KeepConsoleOpenForCommandLineConversions = ReadBool(values, "KeepConsoleOpenForCommandLineConversions", Options.GeneralOptions.KeepConsoleOpenForCommandLineConversions);
            // IgnoreImports is taken as text as it stands, an empty value included.
            if (values.TryGetValue("IgnoreImports", out string ignoreImports))
                Options.ImportOptions.IgnoreImports = ignoreImports;
        }

        public static void Save(string path)
        {
            // WriteAllLines then replaces any existing file rather than merging into it.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Concatenating a bool writes "True" or "False", which bool.TryParse reads back; the
            // names must match Load's keys exactly, since the dictionary there compares them
            // case-sensitively.
            File.WriteAllLines(path, new[]
            {
                "IncludeTypeHints=" + Options.PythonOptions.IncludeTypeHints,
                "LimitOptionalTypeHintsToOuterLevel=" + Options.PythonOptions.LimitOptionalTypeHintsToOuterLevel,
                "ConvertSwitchToMatchCase=" + Options.PythonOptions.ConvertSwitchToMatchCase,
                "AssumeImportJavaUtilForSnippetConversions=" + Options.ImportOptions.AssumeImportJavaUtilForSnippetConversions,
                "CopyNonCodeFiles=" + Options.GeneralOptions.CopyNonCodeFiles,
                "GeneratePythonMainFunction=" + Options.MainFunctionOptions.GeneratePythonMainFunction,
                "KeepConsoleOpenForCommandLineConversions=" + Options.GeneralOptions.KeepConsoleOpenForCommandLineConversions,
                "IgnoreImports=" + Options.ImportOptions.IgnoreImports
            });
        }

        private static bool ReadBool(Dictionary<string, string> values, string name, bool current)
        {
            // A value such as "yes" or "1" fails TryParse, so the option keeps its current value.
            return values.TryGetValue(name, out string text) && bool.TryParse(text, out bool value) ? value : current;
        }
    }
}
