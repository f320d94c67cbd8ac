/*
 * Feeds small Java snippets to AppCore.Convert and checks the returned Python for expected
 * fragments. Two tests instead call Common.SplitDeclaration and Common.PythonTypeHint directly.
 * The tests are independent and share only the Convert wrapper.
 */
using Xunit;

namespace Dorbevo.Tests
{
    /// <summary>
    /// The text helpers every pass scans Java through, reached through the converter's own code:
    /// literals are skipped, matches are whole words with '.' as a boundary, brackets and type
    /// arguments nest, and the edges of the text give empty results rather than exceptions.
    /// </summary>
    public sealed class TextHelperTests
    {
        private static string Convert(string java, string fileName = null)
        {
            // Replace turns every CRLF into LF, so assertions can write line breaks as "\n"
            // whatever line endings the converter writes.
            return AppCore.Convert(java, fileName).Replace("\r\n", "\n");
        }

        // Literals

        [Fact]
        public void WordsInsideStringAndCharLiteralsAreNotConverted()
        {
            // Three literal kinds are tested together. The bare true outside quotes must become
            // True, while true, this and null inside the double-quoted string and the comma inside
            // the char literal must stay unchanged.
            string python = Convert("boolean flag = true;\nString t = \"true, this and null\";\nchar c = ',';\n");

            Assert.Contains("flag = True", python);
            Assert.Contains("t = \"true, this and null\"", python);
            Assert.Contains("c = ','", python);
        }

        [Fact]
        public void EscapedQuoteDoesNotEndTheLiteral()
        {
            // The C# text \\\" is a Java backslash-quote, so the literal runs to the last
            // unescaped quote. The null on the next line must still be converted, which only works
            // if the scanner ends the literal at the right quote.
            string python = Convert("String s = \"x \\\"true\\\" null\";\nObject o = null;\n");

            Assert.Contains("s = \"x \\\"true\\\" null\"", python);
            Assert.Contains("o = None", python);
        }

        [Fact]
        public void CommentMarkerInsideAStringIsNotAComment()
        {
            // The first // sits inside quotes, so only the trailing // note becomes a Python #
            // comment, placed after the value with the semicolon dropped.
            string python = Convert("String s = \"a // b\"; // note\n");

            Assert.Contains("s = \"a // b\" # note", python);
        }

        [Fact]
        public void DelimitersAndBracketsInsideLiteralsAreSkipped()
        {
            // The comma inside the format string must not split the argument list, and the
            // unbalanced ")(" must not upset the bracket matching that finds the equals argument.
            string python = Convert("String f = String.format(\"%d, %d\", a, b);\nboolean e = f.equals(\")(\");\n");

            Assert.Contains("\"{0:d}, {1:d}\".format(a, b)", python);
            Assert.Contains("e = f == \")(\"", python);
        }

        // Whole words

        [Fact]
        public void ReplacementsMatchWholeWordsOnly()
        {
            // trueName and nullable begin with true and null; only the standalone literals may
            // change.
            string python = Convert("boolean trueName = true;\nObject nullable = null;\n");

            Assert.Contains("trueName = True", python);
            Assert.Contains("nullable = None", python);
        }

        [Fact]
        public void DotIsAWordBoundary()
        {
            // this is followed by '.', so the dot must count as a word boundary for this to become
            // self.
            string python = Convert("int v = this.value;\n");

            Assert.Contains("v = self.value", python);
        }

        [Fact]
        public void KeywordTestsAtTheLineStartNeedTheWholeWord()
        {
            // Identifiers that begin with class and return must not be read as class or return
            // statements; the last assertion requires that no # appears anywhere in the output.
            string python = Convert("String className;\nclassName = \"c\";\nint returnValue;\nreturnValue = 3;\n");

            Assert.Contains("className = \"c\"", python);
            Assert.Contains("returnValue = 3", python);
            Assert.DoesNotContain("#", python);
        }

        // Nesting of brackets and type arguments

        [Fact]
        public void NestedBracesBecomeNestedLists()
        {
            // Each inner brace must be matched with its own closer so that each pair becomes an
            // inner list.
            string python = Convert("int[][] m = {{1, 2}, {3, 4}};\n");

            Assert.Contains("m = [[1, 2], [3, 4]]", python);
        }

        [Fact]
        public void BracketsInsideTypeArgumentsAreNotArrayBrackets()
        {
            // The [] inside <...> belongs to the type argument, so only the trailing [] is
            // reported as array brackets, and rest keeps the space before the name.
            bool ok = Common.SplitDeclaration("Map<String, int[]>[] data", out string name, out string args, out string brackets, out string rest);

            Assert.True(ok);
            Assert.Equal("Map", name);
            Assert.Equal("<String, int[]>", args);
            Assert.Equal("[]", brackets);
            Assert.Equal(" data", rest);
        }

        [Fact]
        public void TypeArgumentsSplitAtTopLevelCommasOnly()
        {
            // Commas inside nested <...> must not split the argument list; the expected hint is
            // also wrapped in Optional.
            string hint = Common.PythonTypeHint("Map", "<String, Map<Integer, List<String>>>", "", null);

            Assert.Equal("Optional[Dict[str, Dict[int, List[str]]]]", hint);
        }

        [Fact]
        public void EnumConstantsReadTheirParenthesizedValues()
        {
            // Constants without a value count on from the previous one: RED starts at 0, GREEN
            // takes 5 from its parentheses, and BLUE follows as 6.
            string python = Convert("public enum Color {\n    RED, GREEN(5), BLUE;\n}\n", "Color.java");

            Assert.Contains("    RED = 0\n    GREEN = 5\n    BLUE = 6", python);
        }

        // Edges of the text

        [Fact]
        public void EveryLineEndingSplitsAndEmptyLinesStay()
        {
            // "\r\r" is two line endings, which leaves an empty line between a and b. The last
            // line has no ending at all and must still be converted.
            string python = Convert("int a = 1;\r\rint b = 2;\nint c = 3;");

            Assert.Contains("a = 1\n\nb = 2\nc = 3", python);
        }

        [Fact]
        public void TextEdgesGiveEmptyResultsNotExceptions()
        {
            // Empty text fails and gives an empty name, not null. A bare type name also fails but
            // still reports its name, with no type arguments or brackets.
            Assert.False(Common.SplitDeclaration("", out string name, out _, out _, out _));
            Assert.Equal("", name);
            Assert.False(Common.SplitDeclaration("String", out name, out string args, out string brackets, out _));
            Assert.Equal("String", name);
            Assert.Equal("", args + brackets);

            // The string literal never closes, so the scanner reaches the end of the text inside
            // it; the conversion must still return the partial line.
            Assert.Contains("s = \"abc", Convert("String s = \"abc;\n"));
        }
    }
}
