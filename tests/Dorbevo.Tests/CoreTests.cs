/*
 * Checks the conversion rules through AppCore.Convert and AppCore.ConvertFolder, mostly against
 * one shared Java sample. Settings live in static Options objects and in flags such as
 * AppCore.IsAborted, and these stay set across tests. For that reason every test here that changes
 * one goes through With, which puts the default back in a finally block. The other tests rely on
 * those defaults being in force. Output is split on CRLF, so the checks depend on the converter
 * writing CRLF line ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Dorbevo.Tests
{
    /// <summary>
    /// The core rules, each reached through the public entry AppCore.Convert: the line
    /// limit, each dialog setting, the messages, the abort flag and the imports on top.
    /// </summary>
    public class CoreTests
    {
        /// <summary>
        /// Text that ends the last output line when the converter cuts a conversion short at its
        /// line limit; the tests match it with EndsWith or Contains.
        /// </summary>
        const string Cut = "only the first 100 lines of code are converted.";

        /// <summary>
        /// Shared input holding one case for each rule under test: a java.util import and a
        /// non-java import, a generic field, a static method, a synchronized method with a switch
        /// and Math.random(), and a static main.
        /// </summary>
        const string Sample = @"import java.util.List;
import com.acme.Tool;
public class Sample {
    private List<Integer> items;
    public static int twice(int x) {
        return x * 2;
    }
    public synchronized void work(int n) {
        switch (n) {
            case 1:
                System.out.println(""one"");
                break;
            default:
                System.out.println(""many"");
        }
        double r = Math.random();
    }
    public static void main(String[] args) {
        System.out.println(twice(2));
    }
}
";

        /// <summary>
        /// Converts Sample as a file named Sample.java rather than as a snippet, which is why its
        /// output carries the top notice.
        /// </summary>
        static string ConvertSample() => AppCore.Convert(Sample, "Sample.java");

        /// <summary>
        /// Splits on CRLF only, so the indexes the tests use depend on the converter's line ends;
        /// text that does not end in CRLF gives no trailing empty element.
        /// </summary>
        static List<string> Lines(string python) => python.Split("\r\n").ToList();

        /// <summary>
        /// Runs convert with a setting changed, and puts the setting back afterwards.
        /// </summary>
        static string With(Action change, Action restore, Func<string> convert)
        {
            change();
            try
            {
                return convert();
            }
            finally
            {
                restore();
            }
        }

        // The line limit

        [Fact]
        public void FileOverTheLimitIsCutWithANoticeAndCarriesTheTopNotice()
        {
            // Two header lines followed by 120 one-line declarations, v0 to v119, so the body runs
            // well past the limit.
            string java = "public class Big {\n    static void run() {\n"
                + string.Concat(Enumerable.Range(0, 120).Select(i => $"        int v{i} = {i};\n")) + "    }\n}\n";

            List<string> lines = Lines(AppCore.Convert(java, "Big.java"));

            // The notice is the first output line, and it is compared with its CRLF put back
            // because Lines strips it.
            Assert.Equal(AppCore.LineLimitNotice, lines[0] + "\r\n");
            // The asserts pin the exact cut point: v96 is the last declaration kept and v97 is the
            // first one dropped.
            Assert.Contains(lines, l => l.Trim() == "v96 = 96");
            Assert.DoesNotContain(lines, l => l.Trim() == "v97 = 97");
            Assert.EndsWith(Cut, lines.Last());
        }

        [Fact]
        public void SnippetOverTheLimitIsCutButHasNoTopNotice()
        {
            // Bare statements with no class, converted with a null file name, so the input is
            // treated as a snippet.
            string java = string.Concat(Enumerable.Range(0, 120).Select(i => $"int v{i} = {i};\n"));

            List<string> lines = Lines(AppCore.Convert(java, null));

            // With no notice on top, the first output line is the first converted statement.
            Assert.Equal("v0 = 0", lines[0]);
            // Here exactly 100 statements survive, v0 to v99, and the cut message follows as the
            // final line.
            Assert.Equal("v99 = 99", lines[^2]);
            Assert.EndsWith(Cut, lines[^1]);
        }

        [Fact]
        public void FileUnderTheLimitIsWholeAndStillCarriesTheTopNotice()
        {
            string python = ConvertSample();

            Assert.StartsWith(AppCore.LineLimitNotice, python);
            Assert.DoesNotContain(Cut, python);
            // The limit flag is set whenever a file is converted, even when nothing was cut.
            Assert.True(ConversionState.IsLimited);
        }

        // The dialog settings

        [Fact]
        public void TypeHintsAreWrittenOnlyWhenIncluded()
        {
            string plain = ConvertSample();
            // The restore value false is also the default that plain relies on.
            string hinted = With(() => Options.PythonOptions.IncludeTypeHints = true, () => Options.PythonOptions.IncludeTypeHints = false, ConvertSample);

            Assert.Contains("def twice(x):", plain);
            Assert.Contains("def twice(x: int) -> int:", hinted);
            // Guards against the return arrow coming out scrambled.
            Assert.DoesNotContain("-:>", hinted);
        }

        [Fact]
        public void OptionalIsLimitedToTheOuterLevelUnlessTheLimitIsRemoved()
        {
            // Wrapped as a Func so that the second With can run it. That makes the limit setting
            // the outer change and type hints the inner one.
            Func<string> hinted = () => With(() => Options.PythonOptions.IncludeTypeHints = true, () => Options.PythonOptions.IncludeTypeHints = false, ConvertSample);

            string outer = hinted();
            string nested = With(() => Options.PythonOptions.LimitOptionalTypeHintsToOuterLevel = false, () => Options.PythonOptions.LimitOptionalTypeHintsToOuterLevel = true, hinted);

            // By default, Optional wraps only the outer type. Removing that limit also wraps each
            // type argument, so int becomes Optional[int].
            Assert.Contains("self.items: Optional[List[int]] = None", outer);
            Assert.Contains("self.items: Optional[List[Optional[int]]] = None", nested);
        }

        [Fact]
        public void SwitchBecomesMatchCaseOnlyWhenChosen()
        {
            List<string> plain = Lines(ConvertSample());
            List<string> matched = Lines(With(() => Options.PythonOptions.ConvertSwitchToMatchCase = true, () => Options.PythonOptions.ConvertSwitchToMatchCase = false, ConvertSample));

            // Without the option, the switch is turned into an if chain on the switch value.
            Assert.Contains(plain, l => l.Trim() == "if n == 1:");
            Assert.Contains(matched, l => l.Trim() == "match n:");
            Assert.Contains(matched, l => l.Trim() == "case 1:");
        }

        [Fact]
        public void MainFunctionIsGeneratedUnlessTurnedOff()
        {
            string withMain = ConvertSample();
            string withoutMain = With(() => Options.MainFunctionOptions.GeneratePythonMainFunction = false, () => Options.MainFunctionOptions.GeneratePythonMainFunction = true, ConvertSample);

            // The generated main calls the Java class's static main with an empty list in place of
            // String[] args.
            Assert.Contains("def main():\r\n    Sample.main([])", withMain);
            Assert.Contains("if __name__ == \"__main__\":", withMain);
            Assert.DoesNotContain("def main():", withoutMain);
        }

        [Fact]
        public void ImportsUnderTheIgnoredPrefixesAreDropped()
        {
            string byDefault = ConvertSample();
            // The value is a semicolon-separated list of package prefixes; the restore value
            // "java;javax" is the default that byDefault sees.
            string ignored = With(() => Options.ImportOptions.IgnoreImports = "java;javax;com.acme", () => Options.ImportOptions.IgnoreImports = "java;javax", ConvertSample);

            // Java library imports are dropped by default, while the other import becomes a Python
            // from-import.
            Assert.DoesNotContain("java.util", byDefault);
            Assert.Contains("from com.acme import Tool", byDefault);
            Assert.DoesNotContain("com.acme", ignored);
        }

        [Fact]
        public void SnippetsAssumeJavaUtilImportedUnlessTurnedOff()
        {
            const string snippet = "int[] a = {3, 1, 2};\nArrays.sort(a);\n";

            // The snippet has no import line, so Arrays.sort can only be recognised through the
            // assumed java.util import.
            string assumed = AppCore.Convert(snippet, null);
            string notAssumed = With(() => Options.ImportOptions.AssumeImportJavaUtilForSnippetConversions = false,
                () => Options.ImportOptions.AssumeImportJavaUtilForSnippetConversions = true, () => AppCore.Convert(snippet, null));

            Assert.Contains("a.sort()", assumed);
            Assert.DoesNotContain("a.sort()", notAssumed);
        }

        [Fact]
        public void FolderConversionCopiesNonCodeFilesOnlyWhenChosen()
        {
            // A GUID in the N format gives a fresh folder name for each run, so parallel or
            // repeated runs never share files.
            string root = Path.Combine(Path.GetTempPath(), "dorbevo_core_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "in"));
            File.WriteAllText(Path.Combine(root, "in", "Sample.java"), Sample);
            File.WriteAllText(Path.Combine(root, "in", "notes.txt"), "notes");
            try
            {
                AppCore.ConvertFolder(Path.Combine(root, "in"), Path.Combine(root, "plain"));
                // ConvertFolder is wrapped in a lambda returning "" only because With takes a
                // Func<string>.
                With(() => Options.GeneralOptions.CopyNonCodeFiles = true, () => Options.GeneralOptions.CopyNonCodeFiles = false,
                    () => { AppCore.ConvertFolder(Path.Combine(root, "in"), Path.Combine(root, "copied")); return ""; });

                // The .java file becomes a .py file of the same base name in the output folder.
                Assert.True(File.Exists(Path.Combine(root, "plain", "Sample.py")));
                Assert.False(File.Exists(Path.Combine(root, "plain", "notes.txt")));
                Assert.Equal("notes", File.ReadAllText(Path.Combine(root, "copied", "notes.txt")));
            }
            finally
            {
                // Recursive delete in finally removes every output folder even when an assert
                // fails.
                Directory.Delete(root, true);
            }
        }

        // Messages, abort, imports

        [Fact]
        public void MessagesAreWrittenAsCommentsBeforeTheirLine()
        {
            List<string> lines = Lines(ConvertSample());

            // FindIndex returns -1 when nothing matches. The check below it rules that out, and it
            // also rules out index 0, which holds the notice.
            int message = lines.FindIndex(l => l.Trim() == "# TODO TASK: Synchronized methods are not converted by Dorbevo:");

            Assert.True(message > 0);
            // The message comment sits directly above the def it refers to.
            Assert.Equal("def work(self, n):", lines[message + 1].Trim());
        }

        [Fact]
        public void AnAbortedRunGivesAnEmptyResult()
        {
            // With the abort flag raised, the whole result is an empty string rather than partial
            // output. The flag is static, so it is lowered again in finally.
            string python = With(() => AppCore.IsAborted = true, () => AppCore.IsAborted = false, ConvertSample);

            Assert.Equal("", python);
        }

        [Fact]
        public void ImportsTheOutputNeedsAreWrittenOnTop()
        {
            List<string> lines = Lines(ConvertSample());

            Assert.Equal("import random", lines[1]);
            Assert.Contains(lines, l => l.Trim() == "r = random.random()");
        }
    }
}
