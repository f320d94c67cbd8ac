/*
 * Each test writes Java whose receivers have known declared types, converts it with
 * AppCore.Convert, and checks the Python for the call each type maps to, along with any import
 * lines that mapping needs. Convert turns CRLF into LF. ClassWith wraps statements in a Main class
 * with a static main method, so imports and class-level rules apply. Every test that uses
 * ClassWith also passes "Main.java" as the file name.
 */
using Xunit;

namespace Dorbevo.Tests
{
    /// <summary>
    /// The method translator: Java library calls become Python, chosen by the static type the
    /// converter works out for the receiver. Each test converts a small snippet or file through
    /// the public entry and checks the rules one group of library calls rests on.
    /// </summary>
    public sealed class TranslatorTests
    {
        private static string Convert(string java, string fileName = null)
        {
            return AppCore.Convert(java, fileName).Replace("\r\n", "\n");
        }

        private static string ClassWith(string body, string imports = "")
        {
            // Imports go ahead of the class and the body is placed inside main, so body lines
            // indented by eight spaces sit at method level.
            return imports + "public class Main {\n    public static void main(String[] args) {\n" + body + "\n    }\n}\n";
        }

        [Fact]
        public void StringCallsFollowTheReceiversStaticType()
        {
            // Every call here depends on s being known as a String: length and charAt map to len
            // and indexing only for that type, and the last line expects the int operand of + to
            // be wrapped in str.
            string python = Convert(
                "String s = \"Hello\";\n" +
                "int n = s.length();\n" +
                "char c = s.charAt(1);\n" +
                "String u = s.substring(1, 3).toUpperCase();\n" +
                "boolean b = s.startsWith(\"He\");\n" +
                "String t = \"n=\" + n;\n");

            Assert.Contains("n = len(s)", python);
            Assert.Contains("c = s[1]", python);
            Assert.Contains("u = s[1:3].upper()", python);
            Assert.Contains("b = s.startswith(\"He\")", python);
            Assert.Contains("t = \"n=\" + str(n)", python);
        }

        [Fact]
        public void ListCallsBecomePythonListOperations()
        {
            // The List and ArrayList types are written fully qualified with no import, and must
            // still be recognised.
            string python = Convert(
                "java.util.List<Integer> items = new java.util.ArrayList<>();\n" +
                "items.add(5);\n" +
                "items.add(0, 3);\n" +
                "items.set(1, 7);\n" +
                "int first = items.get(0);\n" +
                "int size = items.size();\n" +
                "boolean has = items.contains(7);\n" +
                "items.remove(0);\n");

            // add with one argument appends but add with two arguments inserts, so the rule must
            // count arguments; remove(0) on a List becomes pop by index.
            Assert.Contains("items.append(5)", python);
            Assert.Contains("items.insert(0, 3)", python);
            Assert.Contains("items[1] = 7", python);
            Assert.Contains("first = items[0]", python);
            Assert.Contains("size = len(items)", python);
            Assert.Contains("has = 7 in items", python);
            Assert.Contains("items.pop(0)", python);
        }

        [Fact]
        public void MapCallsBecomeIndexersAndMembershipTests()
        {
            // The for header declares e as Map.Entry, so getKey and getValue become tuple indexes
            // [0] and [1]. Only the value, typed Integer, is wrapped in str for the concatenation.
            string python = Convert(
                "java.util.Map<String, Integer> m = new java.util.HashMap<>();\n" +
                "m.put(\"a\", 1);\n" +
                "int v = m.get(\"a\");\n" +
                "boolean k = m.containsKey(\"a\");\n" +
                "int d = m.getOrDefault(\"b\", 0);\n" +
                "for (java.util.Map.Entry<String, Integer> e : m.entrySet()) {\n" +
                "    String line = e.getKey() + \"=\" + e.getValue();\n" +
                "}\n");

            Assert.Contains("m[\"a\"] = 1", python);
            // getOrDefault keeps its default through dict.get, while plain get becomes indexing
            // and containsKey becomes a membership test on keys().
            Assert.Contains("d = m.get(\"b\", 0)", python);
            Assert.Contains("line = e[0] + \"=\" + str(e[1])", python);
            Assert.Contains("v = m[\"a\"]", python);
            Assert.Contains("k = \"a\" in m.keys()", python);
        }

        [Fact]
        public void MathCallsUseBuiltinsOrTheMathModuleWithItsImport()
        {
            // abs is a Python builtin and needs no import, but sqrt and random need their modules
            // imported. floorMod becomes Python % with each operand in parentheses; Python's %
            // already takes the sign of the divisor.
            string python = Convert(
                "double x = -2.5;\n" +
                "double a = Math.abs(x);\n" +
                "double r = Math.sqrt(a);\n" +
                "double p = Math.random();\n" +
                "int m = Math.floorMod(-7, 3);\n");

            Assert.Contains("a = abs(x)", python);
            Assert.Contains("r = math.sqrt(a)", python);
            Assert.Contains("p = random.random()", python);
            Assert.Contains("m = ((-7) % (3))", python);
            Assert.Contains("import math", python);
            Assert.Contains("import random", python);
        }

        [Fact]
        public void StaticImportsAreQualifiedOnce()
        {
            // The static import of System.out turns a bare out.println into print, and the
            // wildcard import of Math lets a bare sqrt resolve to math.sqrt. An already qualified
            // Math.sqrt must not gain a second math prefix.
            string python = Convert(ClassWith(
                "        out.println(\"x\");\n" +
                "        System.out.println(\"y\");\n" +
                "        double r = sqrt(2.0);\n" +
                "        double q = Math.sqrt(3.0);",
                "import static java.lang.System.out;\nimport static java.lang.Math.*;\n"), "Main.java");

            Assert.Contains("print(\"x\")", python);
            Assert.Contains("print(\"y\")", python);
            Assert.DoesNotContain("System.", python);
            Assert.Contains("r = math.sqrt(2.0)", python);
            Assert.Contains("q = math.sqrt(3.0)", python);
            Assert.DoesNotContain("math.math", python);
        }

        [Fact]
        public void FormatStringsBecomeStrFormatPlaceholders()
        {
            // Each % specifier becomes a numbered {n} placeholder in order. %.2f keeps its
            // precision, %-4s left-aligns to width 4 as {2:<4}, and %05d zero-pads to width 5 as
            // {3:0>5d}. printf becomes print with end set to an empty string, because printf adds
            // no newline.
            string python = Convert(
                "int n = 3;\n" +
                "double d = 2.5;\n" +
                "String s = String.format(\"%d items cost %.2f (%-4s|%05d)\", n, d, \"ab\", n);\n" +
                "System.out.printf(\"%s=%d\", \"k\", n);\n");

            Assert.Contains("s = \"{0:d} items cost {1:.2f} ({2:<4}|{3:0>5d})\".format(n, d, \"ab\", n)", python);
            Assert.Contains("print(\"{0}={1:d}\".format(\"k\", n), end = \"\")", python);
        }

        [Fact]
        public void DatesBecomeDatetimeWithTheImportsTheyNeed()
        {
            // getYear becomes the year attribute. plusDays is expected as replace with the day
            // advanced by 3. Instant.now().getEpochSecond() becomes the integer part of
            // time.time().
            string python = Convert(
                "java.time.LocalDateTime now = java.time.LocalDateTime.now();\n" +
                "int y = now.getYear();\n" +
                "java.time.LocalDateTime later = now.plusDays(3);\n" +
                "long t = java.time.Instant.now().getEpochSecond();\n");

            Assert.Contains("now = datetime.datetime.now()", python);
            Assert.Contains("y = now.year", python);
            Assert.Contains("later = now.replace(day = now.day + 3)", python);
            Assert.Contains("t = int(time.time())", python);
            Assert.Contains("import datetime", python);
            Assert.Contains("import time", python);
        }

        [Fact]
        public void WrapperClassCallsBecomeConversionsOrDisappear()
        {
            // valueOf is checked twice. Given the int i, the call disappears; given the String s,
            // it parses. The rule therefore depends on the argument's type.
            string python = Convert(
                "int i = Integer.parseInt(\"12\");\n" +
                "double d = Double.parseDouble(\"1.5\");\n" +
                "String s = Integer.toString(i);\n" +
                "Integer boxed = Integer.valueOf(i);\n" +
                "Integer parsed = Integer.valueOf(s);\n" +
                "int back = boxed.intValue();\n");

            Assert.Contains("i = int(\"12\")", python);
            Assert.Contains("d = float(\"1.5\")", python);
            Assert.Contains("s = str(i)", python);
            Assert.Contains("boxed = i", python);
            Assert.Contains("parsed = int(s)", python);
            Assert.Contains("back = int(boxed)", python);
        }

        [Fact]
        public void EqualsOfStringsComparesValues()
        {
            // equals becomes == whichever side holds a literal, and a leading ! becomes not
            // applied to the whole comparison.
            string python = Convert(
                "String a = \"x\";\n" +
                "String b = \"y\";\n" +
                "boolean same = a.equals(b);\n" +
                "boolean literal = \"x\".equals(a);\n" +
                "boolean differ = !a.equals(b);\n");

            Assert.Contains("same = a == b", python);
            Assert.Contains("literal = \"x\" == a", python);
            Assert.Contains("differ = not a == b", python);
        }
    

        [Fact]
        public void InferredTypesDriveTheTranslationOfVarVariables()
        {
            // The type of "new ArrayList<String>()" gives the list its list calls, and the type of
            // its element [0] gives the loop variable its String calls.
            string python = Convert(
                "var words = new java.util.ArrayList<String>();\n" +
                "words.add(\"ab\");\n" +
                "for (var w : words) {\n" +
                "    int l = w.length();\n" +
                "}\n");

            Assert.Contains("words.append(\"ab\")", python);
            Assert.Contains("l = len(w)", python);
        }

        [Fact]
        public void CalendarsBecomeDatetimesThatAreReplacedNotChanged()
        {
            // Calendar mutators become reassignments because Python datetime values are immutable.
            // add rebuilds cal with the year plus 1, and set builds a new datetime from its three
            // arguments as written.
            string python = Convert(
                "java.util.Calendar cal = java.util.Calendar.getInstance();\n" +
                "int year = cal.get(java.util.Calendar.YEAR);\n" +
                "cal.add(java.util.Calendar.YEAR, 1);\n" +
                "cal.set(2020, 1, 15);\n");

            Assert.Contains("cal = datetime.datetime.now()", python);
            Assert.Contains("year = cal.year", python);
            Assert.Contains("cal = cal.replace(year = cal.year + 1)", python);
            Assert.Contains("cal = datetime.datetime(2020, 1, 15)", python);
        }

        [Fact]
        public void CharacterTestsAndCastsFollowPythonStrings()
        {
            // A cast of a char to int and a subtraction of chars both go through ord, while c++
            // becomes chr of the incremented code. The converter also writes a note that isLetter
            // differs from isalpha, which the last assertion looks for.
            string python = Convert(
                "boolean ok = Character.isDigit('5') && Character.isLetter('x');\n" +
                "char c = 'a';\n" +
                "int code = (int) c;\n" +
                "int digit = c - '0';\n" +
                "c++;\n");

            Assert.Contains("ok = '5'.isdigit() and 'x'.isalpha()", python);
            Assert.Contains("code = ord(c)", python);
            Assert.Contains("digit = ord(c) - ord('0')", python);
            Assert.Contains("c = chr(ord(c) + 1)", python);
            Assert.Contains("'isLetter' is not identical to Python 'isalpha'", python);
        }
    

        [Fact]
        public void DivisionOfIntegersTruncatesAsInJava()
        {
            // Integer division becomes int() around a true division, which truncates toward zero
            // as Java does; a double divisor keeps plain /.
            string python = Convert("int total = 7;\nint half = total / 2;\ndouble avg = total / 2.0;\n");

            Assert.Contains("half = int(total / 2)", python);
            Assert.Contains("avg = total / 2.0", python);
        }

        [Fact]
        public void StringBuildersBecomeStringsThatAreAssignedBack()
        {
            // StringBuilder becomes a plain str that starts empty, so each mutating call must
            // assign back. The chained appends collapse into one +=, reverse becomes a slice with
            // step -1, and length becomes len.
            string python = Convert(
                "StringBuilder sb = new StringBuilder();\n" +
                "sb.append(1).append(\",\");\n" +
                "sb.reverse();\n" +
                "String s = sb.toString() + \"!\" + sb.length();\n" +
                "String j = String.join(\"-\", \"a\", \"b\");\n");

            Assert.Contains("sb = \"\"", python);
            Assert.Contains("sb += str(1) + \",\"", python);
            Assert.Contains("sb = sb[::-1]", python);
            Assert.Contains("s = str(sb) + \"!\" + str(len(sb))", python);
            Assert.Contains("j = \"-\".join([\"a\", \"b\"])", python);
        }

        [Fact]
        public void LibraryExceptionsBecomePythonExceptions()
        {
            // IllegalArgumentException maps to ValueError, and getMessage on the caught exception
            // becomes str(e).
            string python = Convert(ClassWith(
                "        try {\n" +
                "            throw new IllegalArgumentException(\"m\");\n" +
                "        } catch (RuntimeException e) {\n" +
                "            System.out.println(e.getMessage());\n" +
                "        }"), "Main.java");

            Assert.Contains("raise ValueError(\"m\")", python);
            Assert.Contains("print(str(e))", python);
        }
    

        [Fact]
        public void ArraysCallsFollowTheFilesImports()
        {
            // The same call is converted once inside a file with an explicit Arrays import and
            // once as a bare snippet; both must give an in-place sort.
            string file = Convert(ClassWith("        int[] a = {3, 1};\n        Arrays.sort(a);", "import java.util.Arrays;\n"), "Main.java");
            string snippet = Convert("int[] a = {3, 1};\nArrays.sort(a);\n");

            Assert.Contains("a.sort()", file);
            Assert.Contains("a.sort()", snippet);
        }
    }
}
