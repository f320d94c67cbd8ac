/*
 * Enumerates 43 kinds of functional interface, named like those of Java's java.util.function
 * package, plus None. The type is internal, so it is usable only inside this assembly.
 */
namespace JavaToPythonLogic
{
    /// <summary>
    /// No member has an explicit value, so each takes its position. None is 0, and the numbered
    /// comments give the rest, from Consumer at 1 to ToLongFunction at 43. Inserting a member
    /// shifts every later value.
    /// </summary>
    internal enum FunctionalTypes
    {
        /// <summary>
        /// As value 0, None is what a field or array element of this type holds until it is set.
        /// </summary>
        None,

        //1
        Consumer,

        //2
        BiConsumer,

        //3
        IntConsumer,

        //4
        DoubleConsumer,

        //5
        LongConsumer,

        //6
        ObjIntConsumer,

        //7
        ObjDoubleConsumer,

        //8
        ObjLongConsumer,

        //9
        Predicate,

        //10
        BiPredicate,

        //11
        IntPredicate,

        //12
        DoublePredicate,

        //13
        LongPredicate,

        //14
        Supplier,

        //15
        LongSupplier,

        //16
        DoubleSupplier,

        //17
        BooleanSupplier,

        //18
        IntSupplier,

        //19
        BinaryOperator,

        //20
        UnaryOperator,

        //21
        DoubleBinaryOperator,

        //22
        DoubleUnaryOperator,

        //23
        IntBinaryOperator,

        //24
        IntUnaryOperator,

        //25
        LongBinaryOperator,

        //26
        LongUnaryOperator,

        //27
        Function,

        //28
        BiFunction,

        //29
        IntFunction,

        //30
        DoubleFunction,

        //31
        LongFunction,

        //32
        DoubleToIntFunction,

        //33
        DoubleToLongFunction,

        //34
        IntToDoubleFunction,

        //35
        IntToLongFunction,

        //36
        LongToDoubleFunction,

        //37
        LongToIntFunction,

        //38
        ToDoubleBiFunction,

        //39
        ToDoubleFunction,

        //40
        ToIntBiFunction,

        //41
        ToIntFunction,

        //42
        ToLongBiFunction,

        //43
        ToLongFunction

    }
}
