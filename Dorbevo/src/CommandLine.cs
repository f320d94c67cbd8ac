/*
 * Runs one command-line conversion of a Java file or folder, prints each written path to the given
 * writer, and turns the outcome into an exit code: 0 on success, 1 when the source is missing or
 * an I/O or access error occurs.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Dorbevo
{
    /// <summary>
    /// Command-line conversions: "&lt;file.java|folder&gt; [target]".
    /// </summary>
    internal static class CommandLine
    {
        public static int Run(string[] args, TextWriter output, TextReader input)
        {
            // Needs at least one argument (Main only calls this when there is one); a second
            // argument is the target path, otherwise Convert derives one.
            int exitCode = Convert(args[0], args.Length > 1 ? args[1] : null, output);

            // The pause follows the conversion whatever its exit code, so failure messages can be
            // read before the program returns.
            if (Options.GeneralOptions.KeepConsoleOpenForCommandLineConversions)
            {
                output.WriteLine("Press Enter to close.");
                input.ReadLine();
            }

            return exitCode;
        }

        private static int Convert(string sourcePath, string targetPath, TextWriter output)
        {
            try
            {
                if (File.Exists(sourcePath))
                {
                    // With no target, the file is written beside the source with its extension
                    // swapped for the target language's extension.
                    targetPath ??= Path.ChangeExtension(sourcePath, LanguageInfo.TargetFileExtension);
                    File.WriteAllText(targetPath, AppCore.Convert(File.ReadAllText(sourcePath), Path.GetFileName(sourcePath)));
                    output.WriteLine("Wrote " + targetPath);
                    return 0;
                }

                if (Directory.Exists(sourcePath))
                {
                    // The default folder target is a sibling, for example "C:\code\app\" gives
                    // "C:\code\app_Python"; trimming the separator first keeps the suffix off a
                    // trailing slash.
                    targetPath ??= Path.TrimEndingDirectorySeparator(Path.GetFullPath(sourcePath)) + "_Python";
                    foreach (KeyValuePair<string, string> written in AppCore.ConvertFolder(sourcePath, targetPath))
                        output.WriteLine("Wrote " + Path.Combine(targetPath, written.Key));
                    if (Options.GeneralOptions.CopyNonCodeFiles)
                        output.WriteLine("Copied the non-code files to " + targetPath);
                    return 0;
                }

                output.WriteLine("Cannot read " + sourcePath + ": no such file or folder.");
                return 1;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // Only I/O and access errors become exit code 1; any other exception propagates.
                output.WriteLine("Cannot convert " + sourcePath + ": " + ex.Message);
                return 1;
            }
        }
    }
}
