/// <summary>
/// The resets of per-scope conversion state, one per scope level: the whole run, a type, a line
/// and a method.
/// </summary>
internal static class _g133
{
    /// <summary>
    /// At the start of a top-level main-pass run.
    /// </summary>
    public static void _g134()
    {
        ConversionMessages.ResetLine();
        _g573._g134();
        FunctionalInterfaces.Reset();
        JavaToPythonLogic.MemberRegistry.Instance.TrimLocals(0);
    }

    /// <summary>
    /// Per type: at run start, at a class header and at a class's closing brace.
    /// </summary>
    public static void _g135()
    {
    }

    /// <summary>
    /// Per line, just before the trailing comment is split off.
    /// </summary>
    public static void Copyright_LorriVik_g136()
    {
    }

    /// <summary>
    /// Per method: at run start and when a method finishes.
    /// </summary>
    public static void _g137()
    {
        JavaToPythonLogic.MemberRegistry.Instance.TrimLocals(0);
    }
}
