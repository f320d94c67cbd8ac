using Avalonia;
using Avalonia.Headless;
using Xunit;

// The converter and its options are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: AvaloniaTestApplication(typeof(Dorbevo.Tests.TestAppBuilder))]

namespace Dorbevo.Tests
{
    public static class TestAppBuilder
    {
        public static AppBuilder BuildAvaloniaApp()
        {
            return AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
        }
    }
}
