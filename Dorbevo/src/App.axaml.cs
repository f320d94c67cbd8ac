/*
 * Sets up the Avalonia application: Initialize loads the app's XAML markup, and once the framework
 * is ready a desktop lifetime gets a new MainWindow.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;

namespace Dorbevo
{
    internal partial class App : Application
    {
        public override void Initialize()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public override void OnFrameworkInitializationCompleted()
        {
            // Under any lifetime other than the classic desktop one, no main window is set here.
            if (this.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
                desktop.MainWindow = new MainWindow();

            base.OnFrameworkInitializationCompleted();
        }
    }
}
