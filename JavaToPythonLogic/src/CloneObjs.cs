/*
 * Copies lists, read-only lists, hash sets, stacks and dictionaries. Each Clone returns null for
 * null input and a new collection otherwise, and every element passes through Copy, which applies
 * the optional cloner or keeps the same reference. The dictionary copy takes no cloner.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Shallow copies of collections. The optional element cloner copies each element; null keeps
/// the references.
/// </summary>
internal static class CloneObjs
{
    private static T Copy<T>(T item, Func<T, T> cloner) => cloner is null ? item : cloner(item);

    public static List<T> Clone<T>(List<T> source, Func<T, T> cloner = null)
    {
        if (source is null)
            return null;
        List<T> copy = new List<T>(source.Count);
        foreach (T item in source)
            copy.Add(Copy(item, cloner));
        return copy;
    }

    public static IReadOnlyList<T> Clone<T>(IReadOnlyList<T> source, Func<T, T> cloner = null)
    {
        if (source is null)
            return null;
        List<T> copy = new List<T>(source.Count);
        foreach (T item in source)
            copy.Add(Copy(item, cloner));
        return copy;
    }

    public static HashSet<T> Clone<T>(HashSet<T> source, Func<T, T> cloner = null)
    {
        if (source is null)
            return null;
        // The copy keeps the source's comparer, so it matches items the same way; if the cloner
        // maps two items to equal values, only one is kept.
        HashSet<T> copy = new HashSet<T>(source.Comparer);
        foreach (T item in source)
            copy.Add(Copy(item, cloner));
        return copy;
    }

    /// <summary>Copies a stack with its top kept on top (new Stack&lt;T&gt;(s) would reverse it).</summary>
    public static Stack<T> Clone<T>(Stack<T> source, Func<T, T> cloner = null)
    {
        if (source is null)
            return null;
        Stack<T> copy = new Stack<T>(source.Count);
        // A stack enumerates top first, so after pushing 1, 2, 3 it yields 3, 2, 1; reversed, that
        // is 1, 2, 3, and pushing in that order leaves 3 on top again.
        foreach (T item in source.Reverse())
            copy.Push(Copy(item, cloner));
        return copy;
    }

    public static Dictionary<TKey, TValue> Clone<TKey, TValue>(Dictionary<TKey, TValue> source)
    {
        // Keys and values are shared with the source, and its comparer is kept.
        return source is null ? null : new Dictionary<TKey, TValue>(source, source.Comparer);
    }
}
