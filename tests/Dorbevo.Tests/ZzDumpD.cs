using Xunit;
namespace Dorbevo.Tests
{
    public class ZzDumpD
    {
        [Fact]
        public void Dump()
        {
            string dir = "/tmp/art_D/in";
            var sb = new System.Text.StringBuilder();
            foreach (var f in System.IO.Directory.GetFiles(dir, "*.java"))
            {
                sb.AppendLine("==== " + f);
                sb.AppendLine(AppCore.Convert(System.IO.File.ReadAllText(f), System.IO.Path.GetFileName(f)));
            }
            System.IO.File.WriteAllText("/tmp/art_D/out.txt", sb.ToString());
        }
    }
}
