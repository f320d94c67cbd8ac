using Xunit;

namespace Dorbevo.Tests
{
    public sealed class F1ScratchTests
    {
        [Fact]
        public void Scratch()
        {
            foreach (string file in System.IO.Directory.GetFiles("/tmp/f1scratch/java", "*.java"))
            {
                string py;
                try { py = AppCore.Convert(System.IO.File.ReadAllText(file), null); } catch (System.Exception e) { py = "EXC " + e; }
                System.IO.File.WriteAllText(System.IO.Path.ChangeExtension(file, ".py"), py.Replace("\r\n", "\n") + "\nif __name__ == '__main__' and 'main' not in dir():\n    pass\n");
            }
        }
    }
}
