using System.Collections.Generic;

/// <summary>
/// Complete, argument-free calls whose value is a String. The translator finds each one in a line
/// and translates a member call chained after it (e.g. <c>input().trim()</c>) as a String call.
/// </summary>
internal static class StringCalls
{
    /// <summary>
    /// The call texts, as they stand in a line when the string translations run: "input()" is
    /// what the System translations have already made of a Scanner's nextLine().
    /// </summary>
    public static IEnumerable<string> StringReturningCalls { get; } = new[]
    {
        "input()",
    };
}
