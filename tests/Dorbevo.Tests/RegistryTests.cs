/*
 * Checks how identifiers are rewritten in the converted Python. Bare fields and methods gain self
 * or the class name, while locals and parameters stay bare and hide a member of the same name only
 * in their own method. Python keywords get a trailing underscore, inner classes reach outer
 * members through a chain of outerInstance references, and overloads, varargs and chained
 * constructors are called correctly. Most tests look for whole trimmed lines, and one runs a
 * converted program under Python and compares what it prints.
 */
using Xunit;

namespace Dorbevo.Tests
{
    /// <summary>
    /// The class and member registries, through whole conversions: MemberRegistry's reference
    /// rewrites on a line (fields, methods, statics, locals), JavaClassTracker's scopes when
    /// classes nest (the outer instance), and overloads and constructors.
    /// </summary>
    public sealed class RegistryTests
    {
        /// <summary>
        /// Removes CR and splits on LF, so each array entry is one output line.
        /// </summary>
        private static string[] Convert(string java, string fileName)
        {
            string python = AppCore.Convert(java, fileName);
            return python.Replace("\r", "").Split('\n');
        }

        private static void AssertLine(string[] lines, string expected)
        {
            // Each line is trimmed and must equal the expected text exactly, so indentation is
            // ignored but a fragment of a line does not match.
            Assert.Contains(expected, lines.Select(line => line.Trim()));
        }

        // ----- reference rewrites on a line -----

        private const string Counter = @"
public class Counter {
    private int value;
    private static int created = 0;

    public Counter(int start) {
        value = start;
        created++;
    }

    public void add(int n) {
        value += n;
        report();
    }

    private void report() {
        int shown = value * 2;
        int copy = shown;
    }

    public boolean same(Counter other) {
        return other.value == value;
    }

    private static int twice(int v) {
        return v * 2;
    }

    public int doubled() {
        return twice(value);
    }
}
";

        [Fact]
        public void BareFieldOfTheClassBecomesSelfField()
        {
            string[] lines = Convert(Counter, "Counter.java");
            // The bare field value is rewritten to self.value.
            AssertLine(lines, "self.value += n");
        }

        [Fact]
        public void BareCallOfAMethodOfTheClassBecomesSelfCall()
        {
            string[] lines = Convert(Counter, "Counter.java");
            AssertLine(lines, "self.report()");
        }

        [Fact]
        public void StaticMembersAreQualifiedWithTheClassInsideMethods()
        {
            string[] lines = Convert(Counter, "Counter.java");
            // The static field is qualified with its class, and ++ becomes += 1.
            AssertLine(lines, "Counter.created += 1");
            // The bare call of a static method is qualified with the class, while its
            // instance-field argument goes through self.
            AssertLine(lines, "return Counter.twice(self.value)");
        }

        [Fact]
        public void LocalsStayBareAndAnotherObjectsFieldKeepsItsQualifier()
        {
            string[] lines = Convert(Counter, "Counter.java");
            AssertLine(lines, "shown = self.value * 2");
            AssertLine(lines, "copy = shown");
            // A field read through another object keeps that qualifier; only the bare value gets
            // self.
            AssertLine(lines, "return other.value == self.value");
        }

        [Fact]
        public void LocalOfAFieldsNameHidesTheFieldOnlyInsideItsMethod()
        {
            string[] lines = Convert(@"
public class Shadow {
    private int x = 10;

    int local() {
        int x = 3;
        return x;
    }

    int after() {
        return x;
    }
}
", "Shadow.java");
            // In local() the local x hides the field; in after() the same name refers to the field
            // again.
            AssertLine(lines, "return x");
            AssertLine(lines, "return self.x");
        }

        [Fact]
        public void PythonKeywordNamesAreRenamedAtDeclarationAndEveryReference()
        {
            string[] lines = Convert(@"
public class Gate {
    int pass = 1;
    static int lambda = 2;

    int is(int in) {
        return in + pass;
    }

    int with(Gate other) {
        return other.pass + other.is(3);
    }
}

class User {
    int use(Gate g) {
        return g.pass + g.is(2) + Gate.lambda;
    }
}
", "Gate.java");
            // pass, lambda, is and in are Python keywords, renamed with a trailing underscore
            // where declared, inside their class, through another object and through the class
            // name.
            AssertLine(lines, "self.pass_ = 1");
            AssertLine(lines, "def is_(self, in_):");
            AssertLine(lines, "return in_ + self.pass_");
            AssertLine(lines, "return other.pass_ + other.is_(3)");
            AssertLine(lines, "return g.pass_ + g.is_(2) + Gate.lambda_");
        }

        [Fact]
        public void LocalFunctionHidesAMethodOfItsNameButAPlainLocalDoesNot()
        {
            string[] lines = Convert(@"
import java.util.function.*;
public class Calc {
    int add(int a, int b) { return a + b; }
    int size() { return 3; }
    void run() {
        BiFunction<Integer, Integer, Integer> add = (a, b) -> a * b;
        int r = add.apply(2, 3);
        int size = size();
    }
}
", "Calc.java");
            // The local add holds a lambda, so add.apply(2, 3) becomes a direct call and add is
            // not taken as the method self.add.
            AssertLine(lines, "r = add(2, 3)");
            // An int local named size does not hide the method, so size() still becomes
            // self.size().
            AssertLine(lines, "size = self.size()");
        }

        // ----- scopes of nested classes -----

        private const string Nested = @"
public class Outer {
    private int x = 10;

    int get() { return x; }

    class Inner {
        int y = 1;
        void show() {
            int a = y + x;
            int b = Outer.this.x + get();
            Deep d = new Deep();
            d.run();
        }
        class Deep {
            void run() {
                int c = get() + y;
            }
        }
    }

    static class Box {
        int size;
        Box(int size) { this.size = size; }
    }

    void make() {
        Inner a = new Inner();
        Box b = new Box(4);
    }

    public static void main(String[] args) {
        Outer o = new Outer();
        Outer.Inner in = o.new Inner();
        in.show();
    }
}
";

        [Fact]
        public void InnerClassReachesOuterMembersThroughTheOuterInstance()
        {
            string[] lines = Convert(Nested, "Outer.java");
            // y is Inner's own field, so it goes through self; x belongs to Outer, so it goes
            // through self.outerInstance.
            AssertLine(lines, "a = self.y + self.outerInstance.x");
            // Outer.this.x and a bare call to Outer's method both resolve to the outer instance.
            AssertLine(lines, "b = self.outerInstance.x + self.outerInstance.get()");
        }

        [Fact]
        public void ClassNestedTwoDeepChainsTheOuterInstances()
        {
            string[] lines = Convert(Nested, "Outer.java");
            // Deep sits two levels inside Outer, so Outer's get() takes two outerInstance hops
            // while Inner's y takes one.
            AssertLine(lines, "c = self.outerInstance.outerInstance.get() + self.outerInstance.y");
        }

        [Fact]
        public void InnerClassTakesItsOuterInstanceFirst()
        {
            string[] lines = Convert(Nested, "Outer.java");
            // The inner class constructor takes the outer instance before its other parameters and
            // stores it.
            AssertLine(lines, "def __init__(self, outerInstance):");
            AssertLine(lines, "self.outerInstance = outerInstance");
        }

        [Fact]
        public void CreatingAnInnerClassPassesTheOuterInstanceAndQualifiesTheClass()
        {
            string[] lines = Convert(Nested, "Outer.java");
            // Inside Outer, new Inner() passes self; inside Inner, new Deep() passes the Inner
            // instance; o.new Inner() passes o, and in is renamed in_.
            AssertLine(lines, "a = Outer.Inner(self)");
            AssertLine(lines, "d = Outer.Inner.Deep(self)");
            AssertLine(lines, "in_ = Outer.Inner(o)");
        }

        [Fact]
        public void StaticNestedClassIsQualifiedButGetsNoOuterInstance()
        {
            string[] lines = Convert(Nested, "Outer.java");
            // The static nested class is qualified with Outer, but its constructor takes only its
            // own parameter.
            AssertLine(lines, "b = Outer.Box(4)");
            AssertLine(lines, "def __init__(self, size):");
        }

        [Fact]
        public void NestedTypesAreReachedThroughTheirOuterClassInsideMethodsOnly()
        {
            string[] lines = Convert(@"
public class Game {
    enum Color { RED, GREEN }
    static class Helper {
        static int twice(int x) { return x * 2; }
    }
    static Color start = Color.GREEN;
    static Helper shared = new Helper();

    int limit() {
        return Helper.twice(2);
    }

    Color pick() {
        Color c = Color.RED;
        return c;
    }
}
", "Game.java");
            // Inside methods, nested types are qualified with Game; in the class-level
            // initialisers of start and shared they stay bare.
            AssertLine(lines, "return Game.Helper.twice(2)");
            AssertLine(lines, "c = Game.Color.RED");
            AssertLine(lines, "start = Color.GREEN");
            AssertLine(lines, "shared = Helper()");
        }

        [Fact]
        public void ProgramWithAnInnerClassRunsUnderPythonAsInJava()
        {
            string python = AppCore.Convert(@"
public class Bank {
    private int total = 0;
    private static int accounts = 0;

    class Account {
        private int balance;
        Account(int start) {
            balance = start;
            total += start;
            accounts++;
        }
        void deposit(int amount) {
            balance += amount;
            addToTotal(amount);
        }
        int getBalance() { return balance; }
    }

    void addToTotal(int amount) {
        total += amount;
    }

    Account open(int start) {
        return new Account(start);
    }

    public static void main(String[] args) {
        Bank bank = new Bank();
        Account a = bank.open(10);
        Bank.Account b = bank.new Account(5);
        a.deposit(7);
        b.deposit(3);
        System.out.println(a.getBalance());
        System.out.println(b.getBalance());
        System.out.println(bank.total);
        System.out.println(accounts);
    }
}
", "Bank.java");
            // The expected output traces as follows. a starts at 10 and gains 7, giving 17; b
            // starts at 5 and gains 3, giving 8. total gets 10 + 5 from the constructors and 7 + 3
            // from the deposits, giving 25, and two constructions make accounts 2.
            string output = EndToEndTests.RunPython(new System.Collections.Generic.Dictionary<string, string> { ["Bank.py"] = python }, "Bank.py");
            Assert.Equal("17\n8\n25\n2\n", output);
        }

        // ----- inheritance, overloads and constructors -----

        [Fact]
        public void InheritedAndInterfaceMethodsAreCalledThroughSelf()
        {
            string[] lines = Convert(@"
interface Named {
    String name();
    default String describe() {
        return ""I am "" + name();
    }
}

class Base implements Named {
    protected int id = 3;
    public String name() {
        return ""base"" + id;
    }
}
", "Named.java");
            // A default interface method calls the abstract name() through self.
            AssertLine(lines, "return \"I am \" + self.name()");
            // The int field joined to a string is wrapped in str().
            AssertLine(lines, "return \"base\" + str(self.id)");
        }

        [Fact]
        public void OverloadedMethodsAreEachCalledThroughSelf()
        {
            string[] lines = Convert(@"
public class Calc {
    int twice(int x) { return x * 2; }
    int twice(String s) { return s.length() * 2; }
    int both() { return twice(4) + twice(""ab""); }
}
", "Calc.java");
            // Both overloads share one Python name and are called through self.
            AssertLine(lines, "return self.twice(4) + self.twice(\"ab\")");
        }

        [Fact]
        public void VarargsCallsMatchTheirMethodAndConstructor()
        {
            string[] lines = Convert(@"
public class Sum {
    Sum(int... xs) { }

    static int sum(int... values) {
        int total = 0;
        for (int v : values) {
            total += v;
        }
        return total;
    }

    public static void main(String[] args) {
        int s = sum(1, 2, 3);
        Sum t = new Sum(7, 8);
    }
}
", "Sum.java");
            // A varargs parameter becomes a starred parameter.
            AssertLine(lines, "def sum(*values):");
            // The static method called bare from static main is qualified with the class.
            AssertLine(lines, "s = Sum.sum(1, 2, 3)");
            // The varargs constructor is called with its arguments listed directly.
            AssertLine(lines, "t = Sum(7, 8)");
        }

        [Fact]
        public void ChainedConstructorCallIsMatchedAndItsParameterHidesTheFieldOnlyInside()
        {
            string[] lines = Convert(@"
public class Point {
    private int x;

    Point() {
        this(5);
    }

    Point(int x) {
        this.x = x;
    }

    int get() {
        return x;
    }
}
", "Point.java");
            // this(5) becomes a call of __init__ on self; the parameter x hides the field only in
            // its constructor, so get() still reads self.x.
            AssertLine(lines, "self.__init__(5)");
            AssertLine(lines, "self.x = x");
            AssertLine(lines, "return self.x");
        }
    }
}
