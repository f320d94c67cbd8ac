/*
 * Checks the Python that the main pass produces for common Java structures by converting small
 * Java sources through AppCore.Convert and looking for expected fragments in the text. Most tests
 * wrap a statement body in a fixed class and method with InMethod, so expected fragments carry the
 * eight-space indentation of a method body. Tests that turn on a global option (match/case or type
 * hints) save the old value and restore it in a finally block. The options are static, so a value
 * left changed would alter the output that later tests see.
 */
using Xunit;

namespace Dorbevo.Tests
{
    /// <summary>
    /// The structure the main pass gives the Python output: class and method headers, if/else
    /// chains, loops, switch (as if/elif/else or as match/case), and constructs that cannot be
    /// converted, which are commented out with a message. Each test converts a short Java file
    /// through the public entry.
    /// </summary>
    public sealed class MainPassStructureTests
    {
        /// <summary>
        /// Line endings are normalised to LF so that expected strings written with "\n" match on
        /// any platform; the file name defaults to Test.java.
        /// </summary>
        private static string Convert(string java, string fileName = "Test.java")
        {
            return AppCore.Convert(java, fileName).Replace("\r\n", "\n");
        }

        /// <summary>
        /// Gives the snippet a method whose parameters x (int) and s (String) it can use; body
        /// lines are written at eight spaces, and the converted statements also appear at eight
        /// spaces under a def at four.
        /// </summary>
        private static string InMethod(string body)
        {
            return "public class Main {\n    public void run(int x, String s) {\n" + body + "\n    }\n}\n";
        }

        [Fact]
        public void TypeAndMethodHeadersBecomeClassesAndDefs()
        {
            string python = Convert(
                "public abstract class Shape implements Comparable<Shape> {\n" +
                "    protected String name;\n" +
                "    public Shape(String name) {\n        this.name = name;\n    }\n" +
                "    public abstract double area();\n" +
                "    public static int twice(int a) {\n        return a * 2;\n    }\n" +
                "    public int size(int a, int b) {\n        return a + b;\n    }\n" +
                "}\n" +
                "class Square extends Shape {\n" +
                "    public Square() {\n        super(\"sq\");\n    }\n" +
                "    public double area() {\n        return 1.0;\n    }\n" +
                "}\n" +
                "interface Drawable {\n    void draw(int x);\n}\n" +
                "interface Registry extends java.util.Map<String, Integer> {\n}\n");

            // Only the raw name of the implemented generic interface survives as the base class;
            // the type argument is dropped.
            Assert.Contains("class Shape(Comparable):", python);
            Assert.Contains("    def __init__(self, name):", python);
            // An abstract method has no body, so the converter supplies pass to keep the def
            // valid.
            Assert.Contains("    def area(self):\n        pass", python);
            // A static method gets the decorator and loses self; the other defs here keep self as
            // their first parameter.
            Assert.Contains("    @staticmethod\n    def twice(a):\n        return a * 2", python);
            Assert.Contains("    def size(self, a, b):\n        return a + b", python);
            Assert.Contains("class Square(Shape):", python);
            Assert.Contains("class Drawable:", python);
            Assert.Contains("    def draw(self, x):\n        pass", python);
            // An interface extending java.util.Map becomes a subclass of dict.
            Assert.Contains("class Registry(dict):", python);
        }

        [Fact]
        public void IfElseChainsBecomeIfElifElseAndUnbracedBodiesGetBlocks()
        {
            string python = Convert(InMethod(
                "        if (x > 0) {\n            x = 1;\n        } else if (x < 0) {\n            x = -1;\n        } else {\n            x = 0;\n        }\n" +
                "        if (x == 1)\n            x = 2;\n        else\n            x = 3;\n"));

            // The nested else-if collapses into elif rather than an else holding a second if.
            Assert.Contains("        if x > 0:\n            x = 1\n        elif x < 0:\n            x = -1\n        else:\n            x = 0", python);
            // Unbraced single-statement bodies still get their own indented blocks.
            Assert.Contains("        if x == 1:\n            x = 2\n        else:\n            x = 3", python);
        }

        [Fact]
        public void LoopsBecomeRangeForInWhileAndDoWhileFlag()
        {
            string python = Convert(InMethod(
                "        for (int i = 0; i < 10; i++) {\n            x += i;\n        }\n" +
                "        for (int j = x; j >= 0; j--) {\n            x--;\n        }\n" +
                "        for (String t : s.split(\",\")) {\n            x++;\n        }\n" +
                "        while (x < 5) {\n            x++;\n        }\n" +
                "        do {\n            x--;\n        } while (x > 0);\n"));

            // With a strict less-than bound and an increment, the loop maps to range(start, end),
            // whose end is excluded as in Java.
            Assert.Contains("        for i in range(0, 10):\n            x += i", python);
            // For j >= 0 counting down, the stop is one below the bound because range excludes it:
            // with x = 3 this yields 3, 2, 1, 0.
            Assert.Contains("        for j in range(x, -1, -1):", python);
            // Only the loop header's start is checked; the translation of s.split is left open
            // here.
            Assert.Contains("        for t in ", python);
            Assert.Contains("        while x < 5:\n            x += 1", python);
            // The flag starts True, so the body runs at least once, as in do/while, and the
            // condition is recomputed at the end of each pass.
            Assert.Contains("        loop_condition = True\n        while loop_condition:\n            x -= 1\n            loop_condition = x > 0", python);
        }

        /// <summary>
        /// Shared by the if-chain and match tests: one case with break, two stacked labels sharing
        /// a body, and a default that holds only break.
        /// </summary>
        private const string SwitchOnInt =
            "        switch (x) {\n" +
            "            case 1:\n                x = 10;\n                break;\n" +
            "            case 2:\n            case 3:\n                x = 20;\n                break;\n" +
            "            default:\n                break;\n" +
            "        }\n";

        [Fact]
        public void SwitchBecomesIfElifElseByDefault()
        {
            // Four switches: on an int, on a String with default first, on a method call result,
            // and with arrow labels.
            string python = Convert(InMethod(SwitchOnInt +
                "        switch (s) {\n            default:\n                x = 0;\n                break;\n            case \"a\":\n                x = 1;\n                break;\n        }\n" +
                "        switch (s.indexOf(\"b\")) {\n            case 0:\n                x = 5;\n                break;\n            case 1:\n                x = 6;\n                break;\n        }\n" +
                "        switch (x) {\n            case 7 -> x = 70;\n            default -> x = 0;\n        }\n"));

            // Empty cases fall through into the next label; a label without statements gets "pass".
            Assert.Contains("        if x == 1:\n            x = 10\n        elif x == 2 or x == 3:\n            x = 20\n        else:\n            pass", python);

            // A String switch compares with the literal first; a default before other labels moves last.
            Assert.Contains("        if \"a\" == s:\n            x = 1\n        else:\n            x = 0", python);

            // An expression with side effects is evaluated once and its value kept for the later tests.
            Assert.Contains("        if (switch_value := ", python);
            // The second comparison reuses switch_value rather than calling s.indexOf again.
            Assert.Contains(") == 0:\n            x = 5\n        elif switch_value == 1:\n            x = 6", python);

            // Arrow labels never fall through.
            Assert.Contains("        if x == 7:\n            x = 70\n        else:\n            x = 0", python);
        }

        [Fact]
        public void SwitchBecomesMatchCaseWhenTheOptionIsOn()
        {
            bool saved = Options.PythonOptions.ConvertSwitchToMatchCase;
            try
            {
                // Switched on only inside the try so the finally block always puts the saved value
                // back, even when an assertion fails.
                Options.PythonOptions.ConvertSwitchToMatchCase = true;
                string python = Convert(InMethod(SwitchOnInt) + "enum Color { RED, GREEN }\n" +
                    "class Paint {\n    String name(Color c, String other) {\n" +
                    "        switch (c) {\n            case RED:\n                return \"r\";\n            default:\n                return \"g\";\n        }\n" +
                    "    }\n}\n");

                // Stacked labels become one alternative pattern (2 | 3), and default becomes the
                // wildcard case _.
                Assert.Contains("        match x:\n            case 1:\n                x = 10\n            case 2 | 3:\n                x = 20\n            case _:\n                pass", python);

                // Bare enum constants would be capture patterns: they are qualified with the enum type.
                Assert.Contains("        match c:\n            case Color.RED:\n                return \"r\"\n            case _:", python);
            }
            finally
            {
                // Restores the value read before the test.
                Options.PythonOptions.ConvertSwitchToMatchCase = saved;
            }
        }

        [Fact]
        public void SwitchOnUnqualifiedNamesStaysAnIfChainEvenWithMatchOn()
        {
            bool saved = Options.PythonOptions.ConvertSwitchToMatchCase;
            try
            {
                // LIMIT is a bare name, which a match pattern would treat as a capture that
                // matches anything, so the switch must stay an if chain even though the option is
                // on.
                Options.PythonOptions.ConvertSwitchToMatchCase = true;
                string python = Convert(InMethod(
                    "        switch (x) {\n            case LIMIT:\n                x = 1;\n                break;\n        }\n"));

                // No match statement is emitted for this switch.
                Assert.DoesNotContain("match x", python);
                Assert.Contains("        if x == LIMIT:\n            x = 1", python);
            }
            finally
            {
                Options.PythonOptions.ConvertSwitchToMatchCase = saved;
            }
        }

        [Fact]
        public void UnconvertibleBlocksAreCommentedOutWithTheirMessage()
        {
            // Three constructs that are not converted: a class declared inside a method, a record,
            // and an enum holding a nested class and a method.
            string python = Convert(InMethod(
                "        class Local {\n            int y;\n        }\n        x = 2;\n") +
                "record Point(int x, int y) {\n    int sum() {\n        return x + y;\n    }\n}\n" +
                "enum Color {\n    RED;\n    static class Helper {\n    }\n    int code() {\n        return 1;\n    }\n}\n");

            Assert.Contains("Local classes are not converted", python);
            // The local class is commented out line by line at its own indentation, with braces on
            // their own lines and semicolons dropped, and the statement after it is converted
            // normally.
            Assert.Contains("        #class Local\n        #{\n        #    int y\n        #}\n        x = 2", python);
            Assert.Contains("records' are not converted", python);
            // A top-level record is commented out at column zero, including its method.
            Assert.Contains("#record Point(int x, int y)\n#{\n#    int sum()\n#    {\n#        return x + y\n#    }\n#}", python);
            // The nested class is skipped in the enum's scan, so the method after it still makes
            // the enum complex.
            Assert.Contains("Complex Java enums are not converted", python);
        }

        [Fact]
        public void FieldTypeHintsReachTheOutput()
        {
            bool saved = Options.PythonOptions.IncludeTypeHints;
            try
            {
                // Type hints are off unless turned on here, and the previous value is restored in
                // finally.
                Options.PythonOptions.IncludeTypeHints = true;
                string python = Convert("public class Counter {\n    private int count;\n    private String name = \"n\";\n}\n");

                // An int field without an initialiser gets the hint int and the default 0,
                // assigned on self.
                Assert.Contains("self.count: int = 0", python);
                // A String field's hint is wrapped in Optional, and its Java initialiser is kept.
                Assert.Contains("self.name: Optional[str] = \"n\"", python);
            }
            finally
            {
                Options.PythonOptions.IncludeTypeHints = saved;
            }
        }

        [Fact]
        public void InheritedMembersAndInterfaceConstantsAreReachedExplicitly()
        {
            string python = Convert(
                "interface Config {\n    int MAX = 5;\n}\n" +
                "public class Base {\n    protected int total;\n    public static int made;\n    public void reset() {\n        total = 0;\n    }\n}\n" +
                "class Derived extends Base implements Config {\n    public int bump() {\n        total++;\n        made++;\n        reset();\n        return MAX;\n    }\n}\n");

            // Each reference is resolved by where it is declared: the inherited instance field and
            // method go through self, the inherited static field through Base, and the interface
            // constant through Config; ++ becomes += 1.
            Assert.Contains("        self.total += 1\n        Base.made += 1\n        self.reset()\n        return Config.MAX", python);
        }

        [Fact]
        public void ImportsAndQualifiedNamesFollowTheKnownPackages()
        {
            string python = Convert(
                "package com.acme;\n\nimport java.util.List;\nimport com.acme.util.Helper;\nimport com.other.tools.*;\n\n" +
                "public class Calc {\n    public int abs(int x) {\n        return java.lang.Math.abs(x);\n    }\n}\n");

            // No "java" text survives: the java.util.List import is dropped and the fully
            // qualified java.lang.Math.abs becomes the built-in abs.
            Assert.DoesNotContain("java", python);
            // A single-type import becomes a from-import of the name from its package, and a
            // wildcard import becomes from package import *.
            Assert.Contains("from com.acme.util import Helper", python);
            Assert.Contains("from com.other.tools import *", python);
            Assert.Contains("        return abs(x)", python);
        }
    }
}
