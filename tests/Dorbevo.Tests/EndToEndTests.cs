/*
 * Converts small Java programs with AppCore and runs the resulting Python in a python3 process,
 * comparing what it prints with the expected text. RunPython writes a set of files into a
 * throwaway temp folder and starts the interpreter there. The test fails on a non-zero exit or on
 * a run longer than thirty seconds. AssertFileRuns is the single-file path through RunPython,
 * naming the module after the Java file. RunPython is internal so that the main-pass tests can
 * reuse it. The switch-with-match test sets a static option directly and resets it itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Dorbevo.Tests
{
    /// <summary>
    /// Whole conversions: small Java programs go through AppCore's entry, and the
    /// Python they give must run under python3 and print what the Java program prints (written
    /// here from a run of java 17).
    /// </summary>
    public class EndToEndTests
    {
        /// <summary>
        /// Writes the files into a fresh folder, runs python3 on entry there and returns what it
        /// printed, with "\n" line ends. A failed run fails the test with python's error output.
        /// </summary>
        internal static string RunPython(IReadOnlyDictionary<string, string> files, string entry)
        {
            // A GUID-named folder keeps concurrent runs apart and leaves no module from one test
            // visible to another.
            string folder = Path.Combine(Path.GetTempPath(), "dorbevo_e2e_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // Keys are bare file names placed side by side in one folder. That lets converted
                // modules import each other by name.
                foreach (KeyValuePair<string, string> file in files)
                    File.WriteAllText(Path.Combine(folder, file.Key), file.Value);

                // Relies on python3 being found on the PATH. The entry file name is passed as the
                // only argument and resolves against WorkingDirectory.
                ProcessStartInfo start = new("python3", entry)
                {
                    WorkingDirectory = folder,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                using Process python = Process.Start(start)!;
                // Standard error is drained asynchronously while standard output is read to its
                // end. Reading both synchronously could hang once the child fills the error pipe
                // and blocks.
                System.Threading.Tasks.Task<string> errors = python.StandardError.ReadToEndAsync();
                string output = python.StandardOutput.ReadToEnd();
                // The wait is capped at 30000 ms, so a converted program that loops forever fails
                // the test instead of stalling the run.
                Assert.True(python.WaitForExit(30000), "python3 did not finish");
                // On a non-zero exit, the failure message carries python's error output followed
                // by the converted source of the entry file.
                Assert.True(python.ExitCode == 0, errors.Result + "\n" + files[entry]);

                // Normalises Windows line ends, so expected strings can be written with "\n" on
                // any platform.
                return output.Replace("\r\n", "\n");
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        static void AssertFileRuns(string java, string fileName, string expected)
        {
            // For example, Loops.java becomes Loops.py, which is both the module name and the file
            // python3 runs.
            string pythonFile = Path.ChangeExtension(fileName, ".py");
            string python = AppCore.Convert(java, fileName);

            Assert.Equal(expected, RunPython(new Dictionary<string, string> { [pythonFile] = python }, pythonFile));
        }

        /// <summary>
        /// Loops: for, while, do-while, break and continue.
        /// </summary>
        [Fact]
        public void ForWhileDoLoopsWithBreakAndContinue()
        {
            // Expected output, traced: the odd numbers 1+3+5+7+9 give 25. The do-while steps k
            // through 3, 6, 9 and 12 before k < 10 fails. The nested loop prints i*j while j <= i:
            // 0, then 0 and 1, then 0, 2 and 4, joined as 001024.
            AssertFileRuns(@"public class Loops {
    public static void main(String[] args) {
        int sum = 0;
        for (int i = 1; i <= 10; i++) {
            if (i % 2 == 0) {
                continue;
            }
            sum += i;
        }
        System.out.println(""Odd sum: "" + sum);
        int n = 5;
        while (n > 0) {
            System.out.print(n + "" "");
            n--;
        }
        System.out.println();
        int k = 0;
        do {
            k += 3;
        } while (k < 10);
        System.out.println(""k = "" + k);
        for (int i = 0; i < 3; i++) {
            for (int j = 0; j < 3; j++) {
                if (j > i) {
                    break;
                }
                System.out.print(i * j);
            }
        }
        System.out.println();
    }
}
", "Loops.java",
                "Odd sum: 25\n5 4 3 2 1 \nk = 12\n001024\n");
        }

        /// <summary>
        /// Strings: the String methods and StringBuilder.
        /// </summary>
        [Fact]
        public void StringMethodsAndStringBuilder()
        {
            // Checks index-based results as well as text, so zero-based positions must survive:
            // indexOf("World") is 7, substring(7) starts there, and charAt(4) is 'o'.
            AssertFileRuns(@"public class Strings {
    public static void main(String[] args) {
        String text = ""Hello, World"";
        System.out.println(text.toUpperCase());
        System.out.println(text.length());
        System.out.println(text.substring(7));
        System.out.println(text.indexOf(""World""));
        System.out.println(text.replace(""World"", ""Java""));
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < 3; i++) {
            sb.append(i).append("","");
        }
        System.out.println(sb.toString());
        String[] parts = ""a-b-c"".split(""-"");
        System.out.println(parts.length + "" parts, first "" + parts[0]);
        if (text.startsWith(""Hello"") && text.contains("","")) {
            System.out.println(""starts with Hello"");
        }
        System.out.println(String.join(""+"", ""x"", ""y"", ""z""));
        char c = text.charAt(4);
        System.out.println(""char "" + c);
        System.out.println(""  trim me  "".trim() + ""|"");
    }
}
", "Strings.java",
                "HELLO, WORLD\n12\nWorld\n7\nHello, Java\n0,1,2,\n3 parts, first a\nstarts with Hello\nx+y+z\nchar o\ntrim me|\n");
        }

        /// <summary>
        /// Arrays: initializers, for-each, Arrays.sort, two dimensions.
        /// </summary>
        [Fact]
        public void ArraysWithForEachSortAndTwoDimensions()
        {
            // Traced: 5+3+8+1 is 17. After sorting, numbers is 1, 3, 5, 8, so the ends print as "1
            // 8". squares[3] is 3*3 = 9. The grid prints 7 + 0, so an untouched cell must read as
            // zero.
            AssertFileRuns(@"import java.util.Arrays;

public class Arrays1 {
    static int total(int[] values) {
        int sum = 0;
        for (int v : values) {
            sum += v;
        }
        return sum;
    }

    public static void main(String[] args) {
        int[] numbers = {5, 3, 8, 1};
        System.out.println(numbers.length);
        System.out.println(total(numbers));
        Arrays.sort(numbers);
        System.out.println(numbers[0] + "" "" + numbers[3]);
        int[] squares = new int[4];
        for (int i = 0; i < squares.length; i++) {
            squares[i] = i * i;
        }
        System.out.println(squares[3]);
        int[][] grid = new int[2][3];
        grid[1][2] = 7;
        System.out.println(grid[1][2] + grid[0][0]);
    }
}
", "Arrays1.java",
                "4\n17\n1 8\n9\n7\n");
        }

        /// <summary>
        /// Collections: ArrayList and HashMap.
        /// </summary>
        [Fact]
        public void ListsAndMaps()
        {
            // remove(0) on a List<String> removes by index, so Ann goes and the list prints "2
            // Bob". A conversion that removed by value would leave three names.
            AssertFileRuns(@"import java.util.ArrayList;
import java.util.HashMap;
import java.util.List;
import java.util.Map;

public class Collections1 {
    public static void main(String[] args) {
        List<String> names = new ArrayList<>();
        names.add(""Ann"");
        names.add(""Bob"");
        names.add(""Cid"");
        System.out.println(names.size());
        System.out.println(names.get(1));
        for (String name : names) {
            System.out.println(""Hi "" + name);
        }
        Map<String, Integer> ages = new HashMap<>();
        ages.put(""Ann"", 30);
        ages.put(""Bob"", 25);
        System.out.println(ages.get(""Bob""));
        if (!ages.containsKey(""Cid"")) {
            System.out.println(""no Cid"");
        }
        names.remove(0);
        System.out.println(names.size() + "" "" + names.get(0));
    }
}
", "Collections1.java",
                "3\nBob\nHi Ann\nHi Bob\nHi Cid\n25\nno Cid\n2 Bob\n");
        }

        /// <summary>
        /// Enums: constants, values() and ordinal().
        /// </summary>
        [Fact]
        public void EnumConstantsValuesAndOrdinal()
        {
            // Printing an enum constant must give its bare name, and ordinal() counts from zero,
            // so BLUE is 2.
            AssertFileRuns(@"public class Enums1 {
    enum Color {
        RED, GREEN, BLUE
    }

    public static void main(String[] args) {
        Color c = Color.GREEN;
        if (c == Color.GREEN) {
            System.out.println(""green"");
        }
        for (Color each : Color.values()) {
            System.out.println(each);
        }
        System.out.println(Color.BLUE.ordinal());
    }
}
", "Enums1.java",
                "green\nRED\nGREEN\nBLUE\n2\n");
        }

        /// <summary>
        /// Exceptions: throw, catch, getMessage and finally.
        /// </summary>
        [Fact]
        public void ExceptionThrownCaughtAndFinally()
        {
            // divide(1, 0) throws before its println, so no second number appears, and finally
            // prints "done" after the catch. The second catch has a final parameter, which must be
            // accepted too.
            AssertFileRuns(@"public class Exceptions1 {
    static int divide(int a, int b) {
        if (b == 0) {
            throw new IllegalArgumentException(""division by zero"");
        }
        return a / b;
    }

    public static void main(String[] args) {
        try {
            System.out.println(divide(10, 2));
            System.out.println(divide(1, 0));
        } catch (IllegalArgumentException e) {
            System.out.println(""caught: "" + e.getMessage());
        } finally {
            System.out.println(""done"");
        }
        try {
            divide(2, 0);
        } catch (final IllegalArgumentException e) {
            System.out.println(""again: "" + e.getMessage());
        }
    }
}
", "Exceptions1.java",
                "5\ncaught: division by zero\ndone\nagain: division by zero\n");
        }

        /// <summary>
        /// Inheritance: an interface, a class implementing it, a subclass calling super.
        /// </summary>
        [Fact]
        public void InheritanceWithAnInterface()
        {
            // Rect inherits area() from Square, so Rect(2, 5) prints side*side = 4. Only name() is
            // overridden, and it reads the subclass's own field.
            AssertFileRuns(@"interface Shape {
    int area();
    String name();
}

class Square implements Shape {
    private int side;

    Square(int side) {
        this.side = side;
    }

    public int area() {
        return side * side;
    }

    public String name() {
        return ""square"";
    }
}

class Rect extends Square {
    private int other;

    Rect(int side, int other) {
        super(side);
        this.other = other;
    }

    public String name() {
        return ""rect of "" + other;
    }
}

public class Shapes {
    public static void main(String[] args) {
        Shape[] shapes = {new Square(3), new Rect(2, 5)};
        for (Shape s : shapes) {
            System.out.println(s.name() + "" "" + s.area());
        }
    }
}
", "Shapes.java",
                "square 9\nrect of 5 4\n");
        }

        /// <summary>
        /// One switch, converted both without and with the match option.
        /// </summary>
        private const string SwitchProgram = @"public class Switch1 {
    static String describe(int day) {
        String result;
        switch (day) {
            case 1:
                result = ""Monday"";
                break;
            case 2:
                result = ""Tuesday"";
                break;
            default:
                result = ""Other"";
                break;
        }
        return result;
    }

    public static void main(String[] args) {
        for (int d = 1; d <= 3; d++) {
            System.out.println(describe(d));
        }
    }
}
";

        /// <summary>
        /// Switch converted without the match option.
        /// </summary>
        [Fact]
        public void SwitchWithoutMatchCase()
        {
            // Day 3 has no case, so the loop's third call falls to default and prints "Other".
            AssertFileRuns(SwitchProgram, "Switch1.java",
                "Monday\nTuesday\nOther\n");
        }

        /// <summary>
        /// The same switch with the match option: Python 3.10 match/case.
        /// </summary>
        [Fact]
        public void SwitchWithMatchCase()
        {
            // The static option is set directly here and cleared in finally, so other tests keep
            // the if-chain default.
            Options.PythonOptions.ConvertSwitchToMatchCase = true;
            try
            {
                string python = AppCore.Convert(SwitchProgram, "Switch1.java");

                // The match form is confirmed in the text before it is run, so this test cannot
                // pass on if-chain output.
                Assert.Contains("match day:", python);
                Assert.Equal("Monday\nTuesday\nOther\n", RunPython(new Dictionary<string, string> { ["Switch1.py"] = python }, "Switch1.py"));
            }
            finally
            {
                Options.PythonOptions.ConvertSwitchToMatchCase = false;
            }
        }

        /// <summary>
        /// Anonymous inner classes of a user interface and of Runnable.
        /// </summary>
        [Fact]
        public void AnonymousInnerClasses()
        {
            // The user interface Greeter is declared in the source, while Runnable comes from the
            // Java library; both anonymous classes must still run.
            AssertFileRuns(@"public class Anon {
    interface Greeter {
        String greet(String name);
    }

    public static void main(String[] args) {
        Greeter g = new Greeter() {
            public String greet(String name) {
                return ""Hello "" + name;
            }
        };
        System.out.println(g.greet(""Ann""));
        Runnable r = new Runnable() {
            public void run() {
                System.out.println(""running"");
            }
        };
        r.run();
    }
}
", "Anon.java",
                "Hello Ann\nrunning\n");
        }

        /// <summary>
        /// A folder of two files where one class uses the other: each file becomes a module that
        /// imports the classes it uses, and the main function is a helper file of its own. Only
        /// the file scanned first imports java.util, so its own imports must be in force.
        /// </summary>
        [Fact]
        public void FolderOfTwoFiles()
        {
            // The dictionary overload maps input file names to source text and returns output file
            // names mapped to Python text.
            Dictionary<string, string> outputs = AppCore.ConvertFolder(new Dictionary<string, string>
            {
                ["Main.java"] = @"import java.util.*;

public class Main {
    public static void main(String[] args) {
        Counter counter = new Counter(""clicks"");
        int[] amounts = new int[2];
        Arrays.fill(amounts, 3);
        for (int amount : amounts) {
            counter.add(amount);
        }
        counter.add(4);
        List<String> names = new ArrayList<>();
        names.add(""Ann"");
        System.out.println(counter.describe() + "" "" + names.size());
    }
}
",
                ["Counter.java"] = @"public class Counter {
    private String label;
    private int total;

    public Counter(String label) {
        this.label = label;
    }

    public void add(int amount) {
        total += amount;
    }

    public String describe() {
        return label + "": "" + total;
    }
}
"
            });

            // Sorted with ordinal comparison so that the order does not depend on culture: two
            // converted modules plus two generated helpers, one for arrays and one for the main
            // function.
            Assert.Equal(new[] { "Counter.py", "Main.py", "dorbevo_arrays.py", "dorbevo_main_main.py" }, outputs.Keys.OrderBy(k => k, StringComparer.Ordinal));
            // Runs the generated main helper rather than Main.py. Traced: the two array slots
            // filled with 3 plus the extra 4 give 10, and the names list holds one entry.
            Assert.Equal("clicks: 10 1\n", RunPython(outputs, "dorbevo_main_main.py"));
        }

        /// <summary>
        /// A snippet of bare statements becomes a script: no class, no notice on top.
        /// </summary>
        [Fact]
        public void SnippetOfBareStatements()
        {
            // A null file name marks the input as a snippet, so the Python runs as a script with
            // no class and no notice. Traced: 1+4+9+16 = 30, then the countdown prints 3, 2, 1.
            string python = AppCore.Convert(@"int total = 0;
for (int i = 1; i <= 4; i++) {
    total += i * i;
}
String label = ""sum of squares"";
System.out.println(label + "" = "" + total);
int countdown = 3;
while (countdown > 0) {
    System.out.println(countdown);
    countdown--;
}
", null);

            Assert.Equal("sum of squares = 30\n3\n2\n1\n", RunPython(new Dictionary<string, string> { ["snippet.py"] = python }, "snippet.py"));
        }
    }
}
