/*
 * Exercises the program around the converter: the options dialog under Avalonia's headless test
 * runner, saving and loading options through SettingsStore, and CommandLine.Run on a folder and on
 * a missing file. Each test instance makes its own temporary folder. The constructor saves the
 * current options there, and Dispose loads them back and deletes the folder, so options a test
 * changes do not reach other tests. Dialog tests raise a button's Click event directly instead of
 * showing and clicking the window.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Xunit;

namespace Dorbevo.Tests
{
    /// <summary>
    /// The program around the converter: the options dialog, the stored options and the command line.
    /// Each test puts the options back as it found them.
    /// </summary>
    public sealed class ProgramTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh temporary folder.
        /// </summary>
        private readonly string settingsFolder = Directory.CreateTempSubdirectory("dorbevo-settings").FullName;
        private readonly string savedOptions;

        public ProgramTests()
        {
            this.savedOptions = Path.Combine(this.settingsFolder, "saved.txt");
            // The snapshot is taken before any test body runs, so it holds the options as they
            // were beforehand.
            SettingsStore.Save(this.savedOptions);
        }

        public void Dispose()
        {
            // Loads the snapshot before deleting the folder, because the snapshot file lives
            // inside it.
            SettingsStore.Load(this.savedOptions);
            Directory.Delete(this.settingsFolder, true);
        }

        [AvaloniaFact]
        public void DialogOkStoresTheCheckedValuesAndTheTrimmedImportList()
        {
            // Type hints are turned on before the dialog is created; the third test shows that the
            // limit box is disabled while the type-hints box is unchecked.
            Options.PythonOptions.IncludeTypeHints = true;
            winMiscOptions dialog = new();
            dialog.chkMatchCase.IsChecked = true;
            dialog.chkLimitOptionalTypeHintsToOuterLevel.IsChecked = false;
            dialog.chkCopyNonCodeFiles.IsChecked = true;
            // The surrounding spaces must be trimmed when OK stores the list.
            dialog.txtIgnoreImports.Text = "  java;javax;org.junit  ";

            // Raising Click on the button runs the same handler a user's click would, without a
            // visible window.
            dialog.cmdOK.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

            Assert.Equal(DialogOutcome.OK, dialog.DialogOutcome);
            Assert.True(Options.PythonOptions.ConvertSwitchToMatchCase);
            Assert.False(Options.PythonOptions.LimitOptionalTypeHintsToOuterLevel);
            Assert.True(Options.GeneralOptions.CopyNonCodeFiles);
            Assert.Equal("java;javax;org.junit", Options.ImportOptions.IgnoreImports);
        }

        [AvaloniaFact]
        public void DialogCancelStoresNothing()
        {
            winMiscOptions dialog = new();
            // The box is set to the opposite of the stored option, so a write on Cancel would show
            // as equality.
            dialog.chkMatchCase.IsChecked = !Options.PythonOptions.ConvertSwitchToMatchCase;
            dialog.txtIgnoreImports.Text = "com";

            dialog.cmdCancel.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

            Assert.Equal(DialogOutcome.Cancel, dialog.DialogOutcome);
            // The box still holds the inverted value, so inequality proves the option was left
            // unchanged.
            Assert.NotEqual(dialog.chkMatchCase.IsChecked, Options.PythonOptions.ConvertSwitchToMatchCase);
            Assert.NotEqual("com", Options.ImportOptions.IgnoreImports);
        }

        [AvaloniaFact]
        public void TypeHintsCheckboxDisablesTheLimitBoxAndCheckingItSetsTheLimitAgain()
        {
            Options.PythonOptions.IncludeTypeHints = true;
            Options.PythonOptions.LimitOptionalTypeHintsToOuterLevel = false;
            winMiscOptions dialog = new();

            dialog.chkIncludeTypeHints.IsChecked = false;
            Assert.False(dialog.chkLimitOptionalTypeHintsToOuterLevel.IsEnabled);

            // Checking type hints again re-enables the limit box and checks it, although the
            // option was false when the dialog opened.
            dialog.chkIncludeTypeHints.IsChecked = true;
            Assert.True(dialog.chkLimitOptionalTypeHintsToOuterLevel.IsEnabled);
            Assert.True(dialog.chkLimitOptionalTypeHintsToOuterLevel.IsChecked);
        }

        [Fact]
        public void StoredOptionsAreReadBackAtStart()
        {
            // A separate file from saved.txt, so the snapshot that Dispose restores is not
            // overwritten.
            string path = Path.Combine(this.settingsFolder, "settings.txt");
            Options.PythonOptions.ConvertSwitchToMatchCase = true;
            Options.ImportOptions.IgnoreImports = "java";
            SettingsStore.Save(path);
            // The values are cleared after saving, so only Load can bring them back.
            Options.PythonOptions.ConvertSwitchToMatchCase = false;
            Options.ImportOptions.IgnoreImports = "";

            SettingsStore.Load(path);

            Assert.True(Options.PythonOptions.ConvertSwitchToMatchCase);
            Assert.Equal("java", Options.ImportOptions.IgnoreImports);
        }

        [Fact]
        public void CommandLineFolderConversionCopiesNonCodeFilesOnlyWhileTheOptionIsOn()
        {
            string source = Path.Combine(this.settingsFolder, "project");
            Directory.CreateDirectory(source);
            File.WriteAllText(Path.Combine(source, "Hello.java"), "public class Hello\n{\n    public static void main(String[] args)\n    {\n        System.out.println(\"hi\");\n    }\n}\n");
            File.WriteAllText(Path.Combine(source, "notes.txt"), "notes");

            // With one argument, the output goes to the source path with _Python appended.
            Options.GeneralOptions.CopyNonCodeFiles = false;
            // Exit code 0 means success; TextWriter.Null discards output and TextReader.Null
            // supplies no input.
            Assert.Equal(0, CommandLine.Run(new[] { source }, TextWriter.Null, TextReader.Null));
            Assert.True(File.Exists(Path.Combine(source + "_Python", "Hello.py")));
            Assert.False(File.Exists(Path.Combine(source + "_Python", "notes.txt")));

            Options.GeneralOptions.CopyNonCodeFiles = true;
            // A second argument names the output folder, which is how this run avoids the first
            // run's folder.
            Assert.Equal(0, CommandLine.Run(new[] { source, source + "_Copy" }, TextWriter.Null, TextReader.Null));
            Assert.True(File.Exists(Path.Combine(source + "_Copy", "Hello.py")));
            Assert.True(File.Exists(Path.Combine(source + "_Copy", "notes.txt")));
        }

        [Fact]
        public void CommandLineEndsWithAnErrorOnAnUnreadablePath()
        {
            StringWriter output = new();

            // A missing path gives a non-zero exit code and a message containing "Cannot read" on
            // the given writer.
            Assert.NotEqual(0, CommandLine.Run(new[] { Path.Combine(this.settingsFolder, "missing.java") }, output, TextReader.Null));
            Assert.Contains("Cannot read", output.ToString());
        }
    }
}
