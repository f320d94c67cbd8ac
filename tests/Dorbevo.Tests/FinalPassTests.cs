/*
 * Feeds lines shaped like main-pass output straight into ConvertJava.Convert and compares the
 * result line by line. Each case therefore shows one expression or keyword rewrite of the final
 * pass. Final joins its arguments with CRLF, converts them as a snippet with an emptied
 * MemberRegistry, and splits the result again. Two cases instead go through AppCore.Convert,
 * because they need behaviour that depends on the classes the source declares.
 */
using Xunit;

namespace Dorbevo.Tests
{
    /// <summary>
    /// The final pass (ConvertJava.Convert) on main-pass-shaped input: Python block structure that
    /// still holds Java expressions and "//" comments.
    /// </summary>
    public sealed class FinalPassTests
    {
        /// <summary>A snippet conversion (no line-limit notice in front); the flag is put back.</summary>
        static string[] Final(params string[] lines)
        {
            // The previous value is kept so that the finally block restores it, not a hard-coded
            // default.
            bool wasSnippet = ConversionState.IsSnippet;
            ConversionState.IsSnippet = true;
            // The registry is a shared singleton, so it is emptied to stop entries from earlier
            // conversions in the process affecting these rewrites.
            JavaToPythonLogic.MemberRegistry.Instance.Clear();
            try
            {
                // Input and output are joined and split on CRLF, so each array element is compared
                // with one output line.
                return ConvertJava.Convert(string.Join("\r\n", lines), "").Split("\r\n");
            }
            finally
            {
                ConversionState.IsSnippet = wasSnippet;
            }
        }

        [Fact]
        public void CommentsLiteralsAndKeywords()
        {
            // Covers several points at once. The "//" inside a string literal stays text. The two
            // spaces before a trailing comment shrink to one before "#". "== null" becomes "is
            // None". this becomes self, and throw new loses its new.
            Assert.Equal(new[]
            {
                "# note",
                "x = None # trailing",
                "if done is None:",
                "    raise IllegalStateException(\"true\")",
                "s = \"this and // that\"",
                "y = self.flag == False",
            }, Final("// note", "x = null  // trailing", "if done == null:", "    throw new IllegalStateException(\"true\")",
                "s = \"this and // that\"", "y = this.flag == false"));
        }

        [Fact]
        public void LambdasKeepOnlyTheParameterNames()
        {
            // A typed parameter such as String s loses its type, and a bare single parameter is
            // handled the same way as a parenthesised list.
            Assert.Equal(new[] { "f = lambda a, b : a + b", "g = lambda s : s", "h = lambda x : x * 2" },
                Final("f = (a, b) -> a + b", "g = (String s) -> s", "h = x -> x * 2"));
        }

        [Fact]
        public void IncrementsBecomeAugmentedAssignments()
        {
            // Statement-level increments become += and -=. Inside expressions a walrus is used
            // instead. The postfix form subtracts 1 again so that y gets the old value, as in
            // Java.
            Assert.Equal(new[] { "    i += 1", "    self.count -= 1", "    x = (j := j + 1)", "    y = (k := k + 1) - 1" },
                Final("    i++", "    --self.count", "    x = ++j", "    y = k++"));
        }

        [Fact]
        public void TernariesBecomeConditionalExpressions()
        {
            // Nested ternaries keep their grouping. "?" and ":" inside string literals are
            // ignored. The last case, a wildcard "<?>", is not a ternary and must pass through
            // untouched.
            Assert.Equal(new[]
            {
                "y = a if a > b else b",
                "z = 1 if c1 else 2 if c2 else 3",
                "c = (1 if b else 2) if a else 3",
                "if x if flag else y:",
                "s = \"v=\" + (\"y?\" if ok else \"n:\")",
                "call(b if a else c, d)",
                "print(\"yes\" if \"lo\" in s else \"no\")",
                "List<?> xs = foo()",
            }, Final("y = a > b ? a : b", "z = c1 ? 1 : c2 ? 2 : 3", "c = a ? (b ? 1 : 2) : 3", "if flag ? x : y:",
                "s = \"v=\" + (ok ? \"y?\" : \"n:\")", "call(a ? b : c, d)", "print(\"lo\" in s ? \"yes\" : \"no\")", "List<?> xs = foo()"));
        }

        [Fact]
        public void NumericCastsConvertAndReferenceCastsDrop()
        {
            // Numeric casts become calls, with char going through chr and ord. Reference and
            // generic casts are dropped. The last two cases have a parenthesised name followed by
            // an operator or the end of the line, so they are not casts and stay as written.
            Assert.Equal(new[]
            {
                "n = int(d)",
                "c = chr(n + 1)",
                "b = chr(ord('a') + 2)",
                "o = ord('a')",
                "r = float(total) / count",
                "w = -int(y)",
                "i = int(float(x))",
                "d = animal",
                "l = obj",
                "q = foo(a) + (b)",
                "m = (MAX_VALUE) + 1",
            }, Final("n = (int) d", "c = (char) (n + 1)", "b = (char) ('a' + 2)", "o = (int) 'a'", "r = (double) total / count", "w = -(int) y", "i = (int) (double) x",
                "d = (Dog) animal", "l = (List<String>) obj", "q = foo(a) + (b)", "m = (MAX_VALUE) + 1"));
        }

        [Fact]
        public void OperatorsAndNumericLiterals()
        {
            // L and f suffixes are dropped, 017 becomes 0o17 and >>> becomes >>. Division of known
            // integers is wrapped in int(...) to truncate toward zero as Java does: -int(7 / 2) is
            // -3, where floor division would give -4. y / 2 stays unwrapped.
            Assert.Equal(new[] { "if a and not b or c != d:", "x = 10", "f = 2.5", "h = 0xFF", "o = 0o17", "u = x >> 2", "q = -int(7 / 2) + y / 2 + int(len(a) / 2)" },
                Final("if a && !b || c != d:", "x = 10L", "f = 2.5f", "h = 0xFFL", "o = 017", "u = x >>> 2", "q = -7 / 2 + y / 2 + len(a) / 2"));
        }

        [Fact]
        public void InstanceOfAndSuper()
        {
            // Java types map to Python ones: String to str and a wildcard List to list.
            // super.count becomes self.count because a field lookup needs no super().
            Assert.Equal(new[] { "ok = isinstance(shape, Circle) and isinstance(o, str) or isinstance(o, list)", "super().run()", "super().__init__(x)", "v = self.count" },
                Final("ok = shape instanceof Circle && o instanceof String || o instanceof List<?>", "super.run()", "super(x)", "v = super.count"));
        }

        [Fact]
        public void StatementsOverSeveralLinesAreJoined()
        {
            // Continuation lines are joined into one statement. A comment left mid-statement moves
            // to the end of the joined line, and a ternary split over three lines is joined before
            // being rewritten.
            Assert.Equal(new[] { "total = first + second # sum", "y = a if ok else b", "z = 1" },
                Final("total = first + // sum", "    second", "y = ok", "    ? a", "    : b", "z = 1"));
        }

        [Fact]
        public void LibraryCallsAndTheImportsTheyNeed()
        {
            // The needed import is placed first and followed by one blank line. The generic <U> is
            // stripped from the def, python_print becomes print, and Integer.MAX_VALUE is inlined
            // as its number.
            Assert.Equal(new[]
            {
                "import math",
                "",
                "TAU = math.pi * 2",
                "n = len(name)",
                "u = s.upper()",
                "w = s[1:3]",
                "xs = [1, 2]",
                "ys = {\"a\": 1}",
                "e = name == \"x\"",
                "m = 2147483647",
                "def convert(self, u):",
                "    print(u)",
            }, Final("TAU = Math.PI * 2", "n = name.length()", "u = s.toUpperCase()", "w = s.substring(1, 3)",
                "xs = Arrays.asList(1, 2)", "ys = Map.of(\"a\", 1)", "e = name.equals(\"x\")", "m = Integer.MAX_VALUE", "def convert<U>(self, u):", "    python_print(u)"));
        }

        [Fact]
        public void AMethodNameTheSourceDeclaresIsLeftAlone()
        {
            string python = AppCore.Convert("class Rope {\n    int length() { return 3; }\n    int twice(Rope r) { return r.length() * 2; }\n}\n", null);

            // Because Rope declares its own length(), the call is kept rather than rewritten to
            // len().
            Assert.Contains("return r.length() * 2", python);
        }

        [Fact]
        public void RunsOfBlankLinesBecomeOne()
        {
            // Leading and trailing blank lines are dropped, and the three blank lines in the
            // middle collapse to one.
            Assert.Equal(new[] { "a = 1", "", "b = 2" }, Final("", "a = 1", "", "", "", "b = 2", ""));
        }

        [Fact]
        public void PythonTextPassesUnchanged()
        {
            string[] python =
            {
                "def f(self, x):",
                "    for i in range(0, 10):",
                "        print(f\"{x}\")",
                "    y = not z",
                "    s = \"a ? b : c\"",
                "    if (a) and b:",
                "        return (a)",
                "    z = (x) if c else y",
                "    g = lambda: 0",
                "    e = 1e-5 + x[1:2]",
            };
            // Text that is already valid Python must come back unchanged, including f-strings, "?"
            // inside strings, parenthesised names and exponent literals.
            Assert.Equal(python, Final(python));
        }

        [Fact]
        public void EnumConstantsWithoutValuesCountOn()
        {
            // Constants without a value count on from the previous one: RED is 0, GREEN takes its
            // given 5, and BLUE follows as 6.
            string python = AppCore.Convert("enum Color { RED, GREEN(5), BLUE }", null);

            Assert.Contains("    RED = 0\r\n    GREEN = 5\r\n    BLUE = 6", python);
        }
    }
}
