/*
 * Maps a Java library type name to its list of method-call rules, which
 * MethodCallConverter.TryConvert then applies by taking the first rule whose name and argument
 * count match the call. GetConversions looks the type's own name up first and, only when that
 * finds nothing, the name of its base type, one level only. Find strips one package prefix and
 * then needs an exact, case-sensitive key in ByType. The rule lists are static and shared, so one
 * list instance serves several type names.
 */
using System.Collections.Generic;

/// <summary>
/// The method-call rules of the library types that the typed translators of
/// JavaToPythonMethodTranslator do not cover: sets, stacks, queues and deques, iterators and
/// Optional. A user class that extends one of them gets the rules of its base type.
/// </summary>
internal static class MethodConversionMap
{
    private static readonly IReadOnlyList<MethodConversion> SetConversions = new List<MethodConversion>
    {
        new MethodConversion("contains", 1, "{1} in {0}"),
        new MethodConversion("remove", 1, "{0}.discard({1})"),
        new MethodConversion("size", 0, "len({0})"),
        new MethodConversion("isEmpty", 0, "len({0}) == 0"),
        new MethodConversion("addAll", 1, "{0}.update({1})"),
        new MethodConversion("removeAll", 1, "{0}.difference_update({1})"),
        new MethodConversion("retainAll", 1, "{0}.intersection_update({1})"),
        new MethodConversion("containsAll", 1, "{0}.issuperset({1})")
    };

    /// <summary>
    /// Models a stack as a Python list whose top is its last element, so push appends and peek
    /// reads index -1.
    /// </summary>
    private static readonly IReadOnlyList<MethodConversion> StackConversions = new List<MethodConversion>
    {
        new MethodConversion("push", 1, "{0}.append({1})"),
        new MethodConversion("pop", 0, "{0}.pop()"),
        new MethodConversion("peek", 0, "{0}[-1]"),
        new MethodConversion("empty", 0, "len({0}) == 0"),
        new MethodConversion("isEmpty", 0, "len({0}) == 0"),
        new MethodConversion("size", 0, "len({0})"),
        new MethodConversion("contains", 1, "{1} in {0}")
    };

    /// <summary>
    /// Models queues and deques as a Python list whose front is index 0: addFirst, offerFirst and
    /// push insert at 0; poll, remove and pop take index 0; the Last variants use the end.
    /// </summary>
    private static readonly IReadOnlyList<MethodConversion> QueueConversions = new List<MethodConversion>
    {
        new MethodConversion("offer", 1, "{0}.append({1})"),
        new MethodConversion("add", 1, "{0}.append({1})"),
        new MethodConversion("addLast", 1, "{0}.append({1})"),
        new MethodConversion("offerLast", 1, "{0}.append({1})"),
        new MethodConversion("addFirst", 1, "{0}.insert(0, {1})"),
        new MethodConversion("offerFirst", 1, "{0}.insert(0, {1})"),
        new MethodConversion("push", 1, "{0}.insert(0, {1})"),
        new MethodConversion("poll", 0, "{0}.pop(0)"),
        new MethodConversion("remove", 0, "{0}.pop(0)"),
        new MethodConversion("pop", 0, "{0}.pop(0)"),
        new MethodConversion("pollFirst", 0, "{0}.pop(0)"),
        new MethodConversion("removeFirst", 0, "{0}.pop(0)"),
        new MethodConversion("pollLast", 0, "{0}.pop()"),
        new MethodConversion("removeLast", 0, "{0}.pop()"),
        new MethodConversion("peek", 0, "{0}[0]"),
        new MethodConversion("element", 0, "{0}[0]"),
        new MethodConversion("peekFirst", 0, "{0}[0]"),
        new MethodConversion("getFirst", 0, "{0}[0]"),
        new MethodConversion("peekLast", 0, "{0}[-1]"),
        new MethodConversion("getLast", 0, "{0}[-1]"),
        new MethodConversion("size", 0, "len({0})"),
        new MethodConversion("isEmpty", 0, "len({0}) == 0"),
        new MethodConversion("contains", 1, "{1} in {0}")
    };

    private static readonly IReadOnlyList<MethodConversion> IteratorConversions = new List<MethodConversion>
    {
        new MethodConversion("next", 0, "next({0})")
    };

    /// <summary>
    /// Treats the Optional variable as holding either its value or None, so get and orElseThrow
    /// become the variable itself. The orElse template is already parenthesized, and its spaces sit
    /// inside those parentheses, so TryConvert adds no further grouping; it repeats {0}, and
    /// TryConvert's offset points at the first copy.
    /// </summary>
    private static readonly IReadOnlyList<MethodConversion> OptionalConversions = new List<MethodConversion>
    {
        new MethodConversion("isPresent", 0, "{0} is not None"),
        new MethodConversion("isEmpty", 0, "{0} is None"),
        new MethodConversion("get", 0, "{0}"),
        new MethodConversion("orElseThrow", 0, "{0}"),
        new MethodConversion("orElse", 1, "({0} if {0} is not None else {1})")
    };

    /// <summary>
    /// The keys are simple names. For example, "java.util.TreeSet" reaches "TreeSet" only after
    /// Find strips the prefix.
    /// </summary>
    private static readonly Dictionary<string, IReadOnlyList<MethodConversion>> ByType = new Dictionary<string, IReadOnlyList<MethodConversion>>
    {
        { "Set", SetConversions },
        { "HashSet", SetConversions },
        { "TreeSet", SetConversions },
        { "LinkedHashSet", SetConversions },
        { "SortedSet", SetConversions },
        { "NavigableSet", SetConversions },
        { "Stack", StackConversions },
        { "Queue", QueueConversions },
        { "Deque", QueueConversions },
        { "ArrayDeque", QueueConversions },
        { "Iterator", IteratorConversions },
        { "ListIterator", IteratorConversions },
        { "Optional", OptionalConversions }
    };

    /// <summary>
    /// The rules for the type, or else for its base type; null when there are none. The package
    /// prefixes java.util. and java.util.concurrent. are ignored.
    /// </summary>
    public static IReadOnlyList<MethodConversion> GetConversions(string typeName, string genericParameters, TypeReference baseType)
    {
        IReadOnlyList<MethodConversion> conversions = Find(typeName);
        // A base type is consulted only when the type itself has no rules, so a registered type
        // keeps its own rules.
        if (conversions == null && baseType != null)
        {
            conversions = Find(baseType.Name);
        }
        return conversions;
    }

    private static IReadOnlyList<MethodConversion> Find(string typeName)
    {
        // A null or empty name has no rules; this also covers a base type without a name.
        if (typeName == null || typeName.Length == 0)
        {
            return null;
        }

        string name = typeName;
        // The longer prefix must be tested first: "java.util.concurrent.X" also starts with
        // "java.util.", which would leave "concurrent.X", and that name is never a key.
        if (name.StartsWith("java.util.concurrent."))
        {
            name = name.Substring("java.util.concurrent.".Length);
        }
        else if (name.StartsWith("java.util."))
        {
            name = name.Substring("java.util.".Length);
        }

        // Unknown names give null rather than an empty list, e.g.
        // "java.util.concurrent.ConcurrentLinkedQueue" becomes "ConcurrentLinkedQueue", which has
        // no entry.
        return ByType.TryGetValue(name, out IReadOnlyList<MethodConversion> conversions) ? conversions : null;
    }
}
