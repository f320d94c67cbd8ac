using System;
using Avalonia;

namespace Dorbevo
{
    internal static class Program
    {
        /// <summary>
        /// With no argument the window opens; with arguments the program converts on the command line.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            SettingsStore.Load(SettingsStore.DefaultPath);
            if (args.Length > 0)
                return CommandLine.Run(args, Console.Out, Console.In);

            return BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
        }

        public static AppBuilder BuildAvaloniaApp()
        {
            return AppBuilder.Configure<App>().UsePlatformDetect().LogToTrace();
        }
    }
}
