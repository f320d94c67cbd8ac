using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo
{
    /// <summary>
    /// The help window a dialog's Help button opens modally: it shows the dialog's help text and closes on OK.
    /// </summary>
    internal partial class winHelp : Window
    {
        public winHelp()
        {
            InitializeComponent();
        }

        public winHelp(string title, string helpText) : this()
        {
            this.Title = title;
            this.lblHelp.Text = helpText;
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
