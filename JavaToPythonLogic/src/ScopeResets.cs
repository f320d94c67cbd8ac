/// <summary>
/// The resets of per-scope conversion state, one per scope level: the whole run, a type, a line
/// and a method.
/// </summary>
internal static class ScopeResets
{
    /// <summary>
    /// At the start of a top-level main-pass run: the pending messages, the anonymous-class
    /// numbering and queue, the functional-interface records and the locals.
    /// </summary>
    public static void Reset()
    {
        ConversionMessages.ResetLine();
        AnonymousClasses.Reset();
        FunctionalInterfaces.Reset();
        JavaToPythonLogic.MemberRegistry.Instance.TrimLocals(0);
    }

    /// <summary>
    /// Per type: at run start, at a class header and at a class's closing brace. The per-type
    /// state lives in the class tracker and the block stack, which keep it themselves, so
    /// nothing is left to clear here.
    /// </summary>
    public static void ResetType()
    {
    }

    /// <summary>
    /// Per line, just before the trailing comment is split off. The messages of a line are
    /// cleared by ConversionMessages.ResetLine at the line start, so nothing is left to clear.
    /// </summary>
    public static void ResetLine()
    {
    }

    /// <summary>
    /// Per method: at run start and when a method finishes; the method's parameters and locals
    /// go out of scope.
    /// </summary>
    public static void ResetMethod()
    {
        JavaToPythonLogic.MemberRegistry.Instance.TrimLocals(0);
    }
}
