using System.IO;
using Xunit;

namespace Dorbevo.Tests
{
    public class E2Explore
    {
        [Fact]
        public void Explore()
        {
            string[] samples = File.ReadAllText("/tmp/art_E2/samples.txt").Split("=====\n");
            using StreamWriter w = new StreamWriter("/tmp/art_E2/out.txt");
            foreach (string s in samples)
            {
                Options.PythonOptions.ConvertSwitchToMatchCase = s.StartsWith("//OPTS");
                Options.PythonOptions.IncludeTypeHints = s.StartsWith("//OPTS");
                string py;
                try { py = AppCore.Convert(s, null); } catch (System.Exception e) { py = "EXC " + e; }
                w.WriteLine("----- PY\n" + py);
                Options.PythonOptions.ConvertSwitchToMatchCase = false;
                Options.PythonOptions.IncludeTypeHints = false;
            }
        }
    }
}
