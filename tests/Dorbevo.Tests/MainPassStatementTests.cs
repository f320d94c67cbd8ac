/*
 * Checks how Java statements are restructured into Python blocks, reading the text AppCore.Convert
 * produces for snippets, with CRLF turned into LF. InMethod places a body inside a class method
 * that takes int n, so the same statements can also be seen in member context with deeper
 * indentation. Two tests set static PythonOptions flags and reset them in finally. One runs its
 * result under python3 through EndToEndTests.RunPython.
 */
using System;
using Xunit;

namespace Dorbevo.Tests
{
    /// <summary>
    /// The statement rewrites of the main pass (StatementRewriter, ClassStructureHelper, AnonymousClasses, FunctionalInterfaces,
    /// LineNormalizer, SwitchExpressions, WrapperConversions), reached through the public conversion entry.
    /// </summary>
    public class MainPassStatementTests
    {
        private static string Convert(string java)
        {
            // Line ends are normalised so that the expected multi-line strings below can be
            // written with "\n".
            return AppCore.Convert(java, null).Replace("\r\n", "\n");
        }

        private static string InMethod(string body)
        {
            // The body text must carry its own eight-space indent to sit inside run.
            return Convert("public class Demo {\n    public void run(int n) {\n" + body + "\n    }\n}\n");
        }

        [Fact]
        public void CountedForLoopsBecomeRange()
        {
            // The range end is exclusive, so each bound is adjusted: i < 10 ends at 10, k <= 5
            // ends at 6, and j >= 0 with a step of -2 ends at -1.
            string py = Convert("for (int i = 0; i < 10; i++) {\n    System.out.println(i);\n}\n"
                + "for (int j = 10; j >= 0; j -= 2) {\n    System.out.println(j);\n}\n"
                + "for (int k = 1; k <= 5; k++) {\n    System.out.println(k);\n}\n");

            Assert.Contains("for i in range(0, 10):", py);
            Assert.Contains("for j in range(10, -1, -2):", py);
            Assert.Contains("for k in range(1, 6):", py);
        }

        [Fact]
        public void LoopOverCollectionSizeBecomesEnumerate()
        {
            string py = InMethod("        for (int i = 0; i < items.size(); i++) {\n            total += i;\n        }");

            Assert.Contains("for i, _ in enumerate(", py);
        }

        [Fact]
        public void UncountedForLoopBecomesWhileWithItsStepBeforeContinue()
        {
            string py = Convert("for (int i = 0, j = 10; i < j; i++, j--) {\n    if (i == 2) {\n        continue;\n    }\n    total += i;\n}\n"
                + "for (int n = 0; n < 5; n++) {\n    n += 2;\n}\n");

            // A while loop would skip the step at continue, so both increments are copied in just
            // before it as well as at the end of the body.
            Assert.Contains("i = 0\nj = 10\nwhile i < j:\n    if i == 2:\n        i += 1; j -= 1\n        continue\n    total += i\n    i += 1; j -= 1", py);
            // The body changes the loop variable, so the loop is not counted.
            Assert.Contains("n = 0\nwhile n < 5:\n    n += 2\n    n += 1", py);
        }

        [Fact]
        public void DoWhileBecomesLoopConditionFlag()
        {
            string py = Convert("int k = 0;\ndo {\n    k++;\n} while (k < 5);\n");

            // A flag that starts as True makes the body run once before the condition is first
            // checked, as a do-while does.
            Assert.Contains("loop_condition = True\nwhile loop_condition:\n    k += 1\n    loop_condition = k < 5", py);
        }

        [Fact]
        public void SideEffectsInConditionsAndIndexesAreMovedOut()
        {
            string py = Convert("int i = 0;\na[i++] = 7;\nwhile ((line = reader.readLine()) != null) {\n    count++;\n}\n"
                + "do {\n    x = 1;\n} while (i-- > 0);\nreturn n++;\n");

            // A postfix increment inside an index is split out: the store uses the old i, and the
            // increment follows as its own statement.
            Assert.Contains("a[i] = 7\ni += 1", py);
            Assert.Contains("while (line := reader.readLine()) is not None:", py);
            // For i-- > 0, the old value is compared first and the decrement comes after, so the
            // flag sees the value from before the step.
            Assert.Contains("loop_condition = i > 0\n    i -= 1", py);
            // A return has no place after it: the increment goes first, the old value is read.
            Assert.Contains("n += 1\nreturn (n - 1)", py);
        }

        [Fact]
        public void ArraysBecomeListsAndLengthBecomesLen()
        {
            string py = Convert("int[][] grid = new int[3][4];\nint[] row = new int[5];\nint size = row.length;\n");

            // The comprehension makes three separate rows. The list-multiply form would repeat one
            // shared row, so writing one cell would change every row.
            Assert.Contains("grid = [[0] * 4 for _ in range(3)]", py);
            Assert.Contains("row = [0] * 5", py);
            Assert.Contains("size = len(row)", py);
        }

        [Fact]
        public void EmptyBlocksGetPassAndBracelessConditionsLoseTheirParentheses()
        {
            string py = Convert("if (a > b) {\n}\nwhile (x) {\n    // nothing\n}\nif (a) b = 1;\n");

            Assert.Contains("if a > b:\n    pass", py);
            Assert.Contains("while x:\n    pass", py);
            Assert.Contains("if a:\n    b = 1", py);
        }

        [Fact]
        public void AnonymousClassBecomesGeneratedCallableClass()
        {
            string py = Convert("public class Demo {\n    public void sort() {\n"
                + "        Comparator<String> c = new Comparator<String>() {\n            @Override\n"
                + "            public int compare(String x, String y) {\n                return x.length() - y.length();\n            }\n        };\n"
                + "        int r = c.compare(\"a\", \"bb\");\n    }\n}\n");

            // An instance method's anonymous class is an inner class: it gets the outer instance.
            Assert.Contains("c = Demo.AnonymousInnerClass1(self)", py);
            // A call to the interface method becomes a direct call, which works through the
            // generated __call__.
            Assert.Contains("r = c(\"a\", \"bb\")", py);
            // A library interface has no Python definition, so the class has no base.
            Assert.Contains("class AnonymousInnerClass1:", py);
            Assert.Contains("def __call__(self, x, y):", py);
        }

        [Fact]
        public void LambdaPassedToFunctionalInterfaceIsCalledDirectly()
        {
            string py = Convert("Function<Integer, Integer> twice = x -> x * 2;\nint y = twice.apply(3);\n"
                + "Supplier<List<Integer>> f = ArrayList::new;\n");
            string hoisted = InMethod("        Runnable r = () -> {\n            int a = 1;\n            a += 2;\n        };");

            // A typed Function variable turns into a plain lambda, and .apply(...) on it becomes
            // an ordinary call.
            Assert.Contains("twice = lambda x : x * 2", py);
            Assert.Contains("y = twice(3)", py);
            Assert.Contains("f = list", py);
            // A block of several statements becomes a local function.
            Assert.Contains("def lambda_5():\n            a = 1\n            a += 2\n        r = lambda_5", hoisted);
        }

        [Fact]
        public void SwitchBecomesMatchAndTypeParametersGetTypeVars()
        {
            Options.PythonOptions.ConvertSwitchToMatchCase = true;
            Options.PythonOptions.IncludeTypeHints = true;
            try
            {
                string py = Convert("public class Box<T> {\n    public String name(int code) {\n        String s = \"\";\n"
                    + "        switch (code) {\n            case 1:\n                s = \"one\";\n                break;\n"
                    + "            default:\n                s = \"other\";\n        }\n        return s;\n    }\n}\n");

                // With type hints on, the class's type parameter T is declared as a TypeVar.
                Assert.Contains("T = TypeVar('T')", py);
                // Under match, break lines are dropped and default becomes case _.
                Assert.Contains("        match code:\n            case 1:\n                s = \"one\"\n            case _:", py);
            }
            finally
            {
                Options.PythonOptions.ConvertSwitchToMatchCase = false;
                Options.PythonOptions.IncludeTypeHints = false;
            }
        }

        [Fact]
        public void EarlyRewritesHandleTextBlocksQualifiedNamesAndWrapperConstants()
        {
            string py = InMethod("        String t = \"\"\"\n            Hello\n              \"World\"\n            \"\"\";\n"
                + "        java.lang.String s = java.lang.Integer.toString(Integer.MAX_VALUE);\n        Integer boxed = new Integer(5);");

            // The text block loses the indentation common to its lines but keeps the extra two
            // spaces. Inner quotes are escaped, and the line before the closing delimiter leaves a
            // trailing \n.
            Assert.Contains("t = \"Hello\\n  \\\"World\\\"\\n\"", py);
            // The java.lang qualifiers are removed, Integer.toString becomes str, and MAX_VALUE is
            // inlined.
            Assert.Contains("s = str(2147483647)", py);
            Assert.Contains("boxed = 5", py);
        }

        [Fact]
        public void ConvertedLoopsArraysAndCallablesRunUnderPython()
        {
            string python = AppCore.Convert("public class Demo {\n    public static void main(String[] args) {\n"
                + "        int sum = 0;\n        for (int i = 0, j = 3; i < j; i++, j--) {\n            if (i == 1) {\n                continue;\n            }\n            sum += i * j;\n        }\n"
                + "        int k = 0;\n        do {\n            k++;\n        } while (k < 3);\n        int[][] grid = new int[2][3];\n        grid[1][2] = 5;\n"
                + "        Function<Integer, Integer> twice = x -> x * 2;\n        Comparator<String> byLen = new Comparator<String>() {\n"
                + "            public int compare(String a, String b) {\n                return a.length() - b.length();\n            }\n        };\n"
                + "        System.out.println(sum + k + grid[1][2] + grid.length);\n        System.out.println(twice.apply(21) + byLen.compare(\"aa\", \"b\"));\n    }\n}\n", "Demo.java");

            string output = EndToEndTests.RunPython(new System.Collections.Generic.Dictionary<string, string> { ["Demo.py"] = python }, "Demo.py");

            // Traced: the loop adds 0*3 at i=0, skips i=1 and stops at i=2 with j=1, so sum is 0.
            // The do-while leaves k at 3, the grid cell is 5 and grid.length is 2, giving 10.
            // twice(21) is 42 and the length difference is 2-1 = 1, giving 43.
            Assert.Equal("10\n43\n", output);
        }

        [Fact]
        public void ClassStructureStepsMergeReportAndQualify()
        {
            string py = Convert("public class Outer {\n    private Set<String> names = new HashSet<>();\n    {\n        names.add(\"a\");\n    }\n"
                + "    public void go() {\n        @SuppressWarnings(\"unchecked\") List<String> raw = null;\n"
                + "        String c = Outer.class.getSimpleName() + getClass().getName();\n        Object o = Outer.this;\n"
                + "        int total = items.stream()\n            .mapToInt(v -> v)\n            .sum();\n"
                + "        String day = switch (n) {\n            case 1 -> \"one\";\n            default -> \"many\";\n        };\n    }\n}\n");

            // The instance initializer must not be left as a statement at class-body indentation.
            Assert.DoesNotContain("\n    self.names.add", py);
            // The annotation is dropped and reported, with the message comment placed directly
            // above the converted line.
            Assert.Contains("# TODO TASK: Java annotations have no direct Python equivalent:\n        raw = None", py);
            Assert.Contains("Outer.__name__ + type(self).__name__", py);
            Assert.Contains("o = self", py);
            // The three-line stream chain is joined onto one line, and its lambda is rewritten
            // inside it.
            Assert.Contains("total = items.stream().mapToInt(lambda v : v).sum()", py);
            // A switch expression is reported and its original Java is kept commented out.
            Assert.Contains("'switch expression' cannot be converted by Dorbevo:\n        #String day = switch (n)", py);
        }
    }
}
