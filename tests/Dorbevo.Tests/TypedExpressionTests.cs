/*
 * Wraps each snippet in a Sample class via ConvertMethodBody. The statements then sit inside an
 * instance method run, and extra fields, nested classes or static methods sit at class level,
 * where the converter records their types. Each test checks one fragment of the returned Python.
 * Line endings are not normalised here, so no expected fragment contains a line break.
 */
using Xunit;

namespace Dorbevo.Tests
{
    /// <summary>
    /// Conversions that depend on the declared type of the receiver: a variable's type picks the
    /// rules its uses are converted by (VariablePrivateInfo, VariableTypeConverter and the rule
    /// tables beside them), reached through the public conversion entry.
    /// </summary>
    public class TypedExpressionTests
    {
        private static string ConvertMethodBody(string body, string extraMembers = "")
        {
            // extraMembers is placed before run, so its declarations come ahead of the body that
            // uses them; the empty default leaves just the class and the method.
            string java = "public class Sample {\n" + extraMembers +
                          "    public void run() {\n" + body + "\n    }\n}\n";
            return AppCore.Convert(java, "Sample.java");
        }

        // ---- typed receivers handled by the method translator ----

        [Fact]
        public void StringReceiver_LengthBecomesLen()
        {
            string python = ConvertMethodBody("        String s = \"abc\";\n        int n = s.length();");
            Assert.Contains("len(s)", python);
        }

        [Fact]
        public void ListReceiver_AddBecomesAppend()
        {
            string python = ConvertMethodBody("        List<Integer> xs = new ArrayList<>();\n        xs.add(4);");
            Assert.Contains("xs.append(4)", python);
        }

        [Fact]
        public void MapReceiver_GetBecomesIndex()
        {
            string python = ConvertMethodBody("        Map<String, Integer> m = new HashMap<>();\n        int v = m.get(\"a\");");
            Assert.Contains("m[\"a\"]", python);
        }

        [Fact]
        public void ArrayReceiver_LengthBecomesLen()
        {
            // arr.length is a field access with no parentheses, so it maps to len only because arr
            // is declared int[]. The second assertion ensures no untranslated .length remains.
            string python = ConvertMethodBody("        int[] arr = new int[3];\n        int n = arr.length;");
            Assert.Contains("len(arr)", python);
            Assert.DoesNotContain("arr.length", python);
        }

        [Fact]
        public void MapElement_TypedByTheValueTypeArgument()
        {
            // get on a Map whose value type is List<Integer> gives a List, so the chained size()
            // becomes len around the indexed element.
            string python = ConvertMethodBody("        Map<String, List<Integer>> groups = new HashMap<>();\n        int n = groups.get(\"k\").size();");
            Assert.Contains("len(groups[\"k\"])", python);
        }

        // ---- rule tables of the typed conversion ----

        [Fact]
        public void BoxedReceiver_NegatedEqualsBecomesNotEqual()
        {
            // On boxed Integer receivers a negated equals is expected to fold into !=, unlike the
            // String case in TranslatorTests, which keeps not ... ==.
            string python = ConvertMethodBody("        Integer a = 5;\n        Integer b = 6;\n        boolean d = !a.equals(b);");
            Assert.Contains("a != b", python);
        }

        [Fact]
        public void BoxedReceiver_ToStringBecomesStr()
        {
            string python = ConvertMethodBody("        Integer a = 5;\n        String t = a.toString();");
            Assert.Contains("str(a)", python);
        }

        [Fact]
        public void SetReceiver_ContainsBecomesIn()
        {
            string python = ConvertMethodBody("        Set<String> seen = new HashSet<>();\n        boolean found = seen.contains(\"x\");");
            Assert.Contains("\"x\" in seen", python);
        }

        [Fact]
        public void StackReceiver_PushAndPeek()
        {
            // push appends, and peek reads the last element without removing it.
            string python = ConvertMethodBody("        Stack<Integer> st = new Stack<>();\n        st.push(1);\n        int top = st.peek();");
            Assert.Contains("st.append(1)", python);
            Assert.Contains("st[-1]", python);
        }

        [Fact]
        public void QueueReceiver_OfferAndPoll()
        {
            // offer appends at the end and poll takes from the front with pop(0), so the Deque
            // acts as a first-in, first-out queue.
            string python = ConvertMethodBody("        Deque<Integer> q = new ArrayDeque<>();\n        q.offer(3);\n        int f = q.poll();");
            Assert.Contains("q.append(3)", python);
            Assert.Contains("q.pop(0)", python);
        }

        [Fact]
        public void MembershipResult_GroupedNextToAComparison()
        {
            // Python chains in and == as comparisons, so the membership test must be put in
            // parentheses to stay one operand of ==.
            string python = ConvertMethodBody("        Set<String> seen = new HashSet<>();\n        boolean z = seen.contains(\"y\") == false;");
            Assert.Contains("(\"y\" in seen) ==", python);
        }

        // ---- values converted to the variable's type ----

        [Fact]
        public void NumericVariable_CharOperandsTakeTheirCode()
        {
            string python = ConvertMethodBody("        char c = '7';\n        int d = c - '0';");
            Assert.Contains("ord(c) - ord('0')", python);
        }

        [Fact]
        public void CharVariable_ComparedNumberBecomesChrButArithmeticStaysNumeric()
        {
            // Comparing the char c with 67 turns the number into a one-character string. Inside
            // the (char) cast, c + 1 is arithmetic, so the 1 must not become chr(1).
            string python = ConvertMethodBody("        char c = 'c';\n        boolean b = c == 67;\n        char d = (char) (c + 1);");
            Assert.Contains("c == chr(67)", python);
            Assert.DoesNotContain("chr(1)", python);
        }

        [Fact]
        public void StringVariable_CompoundAddOfANumberTakesStr()
        {
            // += onto a String with an int on the right needs str, because Python will not add an
            // int to a str.
            string python = ConvertMethodBody("        String acc = \"\";\n        int i = 3;\n        acc += i;");
            Assert.Contains("acc += str(i)", python);
        }

        [Fact]
        public void ListVariable_ArraysAsListBecomesListLiteral()
        {
            string python = ConvertMethodBody("        List<Integer> xs = Arrays.asList(1, 2, 3);");
            Assert.Contains("[1, 2, 3]", python);
            Assert.DoesNotContain("asList", python);
        }

        [Fact]
        public void MapVariable_MapOfBecomesDictLiteral()
        {
            // Map.of pairs its arguments as key, value in order, so four arguments give a dict
            // with two entries.
            string python = ConvertMethodBody("        Map<String, Integer> m = Map.of(\"a\", 1, \"b\", 2);");
            Assert.Contains("{\"a\": 1, \"b\": 2}", python);
        }

        [Fact]
        public void OptionalVariable_HeldAsValueOrNone()
        {
            // Optional is not wrapped: empty becomes None, of stores the value itself, and
            // isPresent becomes a test against None.
            string python = ConvertMethodBody("        Optional<String> o = Optional.empty();\n        o = Optional.of(\"v\");\n        boolean b = o.isPresent();");
            Assert.Contains("o = None", python);
            Assert.Contains("o = \"v\"", python);
            Assert.Contains("b = o is not None", python);
        }

        // ---- types resolved from type parameters ----

        [Fact]
        public void GenericField_TakesTheQualifiersTypeArgument()
        {
            // Holder<T>'s field value has type T, so through h, declared Holder<Set<String>>, it
            // is a Set and contains becomes in.
            string python = ConvertMethodBody(
                "        Holder<Set<String>> h = new Holder<>();\n        boolean has = h.value.contains(\"q\");",
                "    static class Holder<T> { public T value; }\n");
            Assert.Contains("\"q\" in h.value", python);
        }

        [Fact]
        public void GenericMethodCall_InfersTypeArgumentFromArguments()
        {
            // firstOf(sets) binds E to Set<Integer> through the List<E> parameter, which makes the
            // call's result a Set. The static method is qualified with the class name.
            string python = ConvertMethodBody(
                "        List<Set<Integer>> sets = new ArrayList<>();\n        boolean in = firstOf(sets).contains(4);",
                "    static <E> E firstOf(List<E> items) { return items.get(0); }\n");
            Assert.Contains("4 in Sample.firstOf(sets)", python);
        }

        [Fact]
        public void BoundedTypeParameter_ConvertsAsItsBound()
        {
            // values has type N with the bound Set<Integer>, so contains inside check is converted
            // by the Set rules.
            string python = ConvertMethodBody("        boolean b = check(null);",
                "    static <N extends Set<Integer>> boolean check(N values) { return values.contains(3); }\n");
            Assert.Contains("return 3 in values", python);
        }

        [Fact]
        public void WildcardTypeArgument_ElementTakesTheUpperBound()
        {
            // ls is a field, hence self.ls, and its element type ? extends Set<Integer> is treated
            // as Set<Integer>.
            string python = ConvertMethodBody("        boolean b = ls.get(0).contains(1);",
                "    List<? extends Set<Integer>> ls;\n");
            Assert.Contains("1 in self.ls[0]", python);
        }

        [Fact]
        public void ConditionalValue_EachBranchConvertedToTheVariableType()
        {
            // r is an int, so the char branch 'x' is converted with ord while a stays as it is,
            // inside Python's conditional expression.
            string python = ConvertMethodBody("        boolean f = true;\n        int a = 2;\n        int r = f ? 'x' : a;");
            Assert.Contains("r = ord('x') if f else a", python);
        }

        // ---- class infos of the source-info pass ----

        [Fact]
        public void InnerClass_TakesTheOuterInstance()
        {
            // Inner is a non-static nested class, so it is given the outer object. Its constructor
            // takes outerInstance, the outer field x is reached through it, and the creation
            // passes self.
            string python = ConvertMethodBody("        Inner i = new Inner();",
                "    int x;\n    class Inner {\n        int get() { return x; }\n    }\n");
            Assert.Contains("def __init__(self, outerInstance)", python);
            Assert.Contains("return self.outerInstance.x", python);
            Assert.Contains("Sample.Inner(self)", python);
        }

        [Fact]
        public void InstanceInitializerBlock_RunsInTheConstructor()
        {
            // The unnamed block in the class body must move into __init__, where a = 1 becomes an
            // assignment on self.
            string python = AppCore.Convert("public class Init {\n    int a;\n    {\n        a = 1;\n    }\n}\n", "Init.java");
            Assert.Contains("def __init__(self)", python);
            Assert.Contains("self.a = 1", python);
        }
    }
}
