/*
 * Loads converter settings from the static Options groups into checkboxes and a text box, and
 * writes them back only when OK is pressed. The constructor fills the controls, cmdOK_Click copies
 * each value back and marks the outcome OK, and Cancel closes with the outcome left at Cancel. The
 * type-hints checkbox controls the outer-level Optional checkbox, which is disabled while hints
 * are off.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo
{
    internal partial class winMiscOptions : Window, IDialogOutcomeSource
    {
        /// <summary>
        /// Starts as Cancel so that closing by Cancel or the window frame reports Cancel; only
        /// cmdOK_Click sets OK.
        /// </summary>
        public DialogOutcome DialogOutcome { get; private set; } = DialogOutcome.Cancel;

        public winMiscOptions()
        {
            InitializeComponent();

            // In the designer previewer the constructor stops here, so Options is never read.
            if (Avalonia.Controls.Design.IsDesignMode)
                return;

            this.Title = "Miscellaneous Options";

            this.chkIncludeTypeHints.IsChecked = Options.PythonOptions.IncludeTypeHints;
            // With hints off, the dependent checkbox keeps its markup default and is disabled, so
            // the stored outer-level value is not shown.
            if (Options.PythonOptions.IncludeTypeHints)
                this.chkLimitOptionalTypeHintsToOuterLevel.IsChecked = Options.PythonOptions.LimitOptionalTypeHintsToOuterLevel;
            else
                this.chkLimitOptionalTypeHintsToOuterLevel.IsEnabled = false;

            this.chkAssumeImportJavaUtilForSnippetConversions.IsChecked = Options.ImportOptions.AssumeImportJavaUtilForSnippetConversions;
            this.chkCopyNonCodeFiles.IsChecked = Options.GeneralOptions.CopyNonCodeFiles;
            this.chkGeneratePythonMainFunction.IsChecked = Options.MainFunctionOptions.GeneratePythonMainFunction;
            this.chkMatchCase.IsChecked = Options.PythonOptions.ConvertSwitchToMatchCase;
            this.chkKeepConsoleOpenForCommandLineConversions.IsChecked = Options.GeneralOptions.KeepConsoleOpenForCommandLineConversions;
            this.txtIgnoreImports.Text = Options.ImportOptions.IgnoreImports;
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable; .Value throws if a checkbox is indeterminate (null), and the
            // ! only silences the compiler warning.
            Options.PythonOptions.IncludeTypeHints = this.chkIncludeTypeHints.IsChecked!.Value;
            // Skipped when hints are off, so the stored outer-level value is kept for when hints
            // are turned back on.
            if (this.chkIncludeTypeHints.IsChecked.Value)
                Options.PythonOptions.LimitOptionalTypeHintsToOuterLevel = this.chkLimitOptionalTypeHintsToOuterLevel.IsChecked!.Value;

            Options.ImportOptions.AssumeImportJavaUtilForSnippetConversions = this.chkAssumeImportJavaUtilForSnippetConversions.IsChecked!.Value;
            Options.GeneralOptions.CopyNonCodeFiles = this.chkCopyNonCodeFiles.IsChecked!.Value;
            Options.MainFunctionOptions.GeneratePythonMainFunction = this.chkGeneratePythonMainFunction.IsChecked!.Value;
            Options.PythonOptions.ConvertSwitchToMatchCase = this.chkMatchCase.IsChecked!.Value;
            Options.GeneralOptions.KeepConsoleOpenForCommandLineConversions = this.chkKeepConsoleOpenForCommandLineConversions.IsChecked!.Value;
            // Only surrounding whitespace is removed, for example "  java javax " becomes "java
            // javax".
            Options.ImportOptions.IgnoreImports = this.txtIgnoreImports.Text.Trim();

            this.DialogOutcome = DialogOutcome.OK;
            this.Close();
        }

        public async void cmdHelp_Click(object sender, RoutedEventArgs e)
        {
            winHelp winHelp = new(this.Title!, @"• Include type hints: By default, the converter does not insert type hints, but you can change this. Note that type hints have no runtime effect on Python code. If you select this option, the converter limits the use of the 'Optional' type hint to just the outer level, but you can choose to remove this limitation.

• Assume 'import java.util.*' for snippet conversions: By default, the converter assumes that the original Java code has an 'import java.util.*' statement for code snippet conversions, unless you uncheck this option.

• Copy non-code files in folder conversions: By default, the converter does not copy non-code files in folder conversions. If you select this option, all non-code files are copied to the target folder.

• Generate a Python 'main' function to call the original 'main' method, if found: By default, if the converter finds a Java main method, then a Python main function is generated which calls the converted main method.

• Convert 'switch/case' to Python 3.10 'match/case': If you select this option, switch/case will convert to Python 3.10 match/case.

• Ignore 'import' statements starting with: By default, the converter omits the conversion of 'import' statements for package names beginning with 'java' and 'javax', but you can add to these or remove them.");

            // The help window opens modally with this window as owner, and the handler waits here
            // until it closes.
            await winHelp.ShowDialog(this);
        }

        /// <summary>
        /// Enables the dependent checkbox only while hints are checked. Each time hints are turned
        /// on, it is set back to checked, which replaces any earlier unchecked choice. For example,
        /// unchecking hints and then checking them again leaves it checked.
        /// </summary>
        private void chkIncludeTypeHints_CheckedChanged(object sender, RoutedEventArgs e)
        {
            this.chkLimitOptionalTypeHintsToOuterLevel.IsEnabled = this.chkIncludeTypeHints.IsChecked!.Value;
            if (this.chkIncludeTypeHints.IsChecked.Value)
                this.chkLimitOptionalTypeHintsToOuterLevel.IsChecked = true;
        }
    }
}
