using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo
{
    /// <summary>
    /// The main window: the Java pane, the Python pane, and the Convert and Options buttons.
    /// </summary>
    internal partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        internal TextBox Pane(CodePane pane)
        {
            return pane == CodePane.OriginalCode ? this.txtOriginalCode : this.txtConvertedCode;
        }

        /// <summary>
        /// The pane's text is converted as a snippet: it has no file name.
        /// </summary>
        internal void cmdConvert_Click(object sender, RoutedEventArgs e)
        {
            this.Pane(CodePane.ConvertedCode).Text = AppCore.Convert(this.Pane(CodePane.OriginalCode).Text ?? "", null);
        }

        private async void cmdOptions_Click(object sender, RoutedEventArgs e)
        {
            winMiscOptions dialog = new();
            await dialog.ShowDialog(this);
            if (dialog.DialogOutcome == DialogOutcome.OK)
                SettingsStore.Save(SettingsStore.DefaultPath);
        }
    }
}
