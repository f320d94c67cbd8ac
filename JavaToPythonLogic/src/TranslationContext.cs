using System;

/// <summary>
/// The Java static imports of one conversion that the method translator handles itself: their
/// members are used unqualified in the Java code, and the translator qualifies them again.
/// </summary>
internal sealed class TranslationContext
{
    public bool OutStaticImport;
    public bool SystemStaticImport;
    public bool MathStaticImport;
    public bool CharacterStaticImport;

    /// <summary>
    /// Records a static import of System.out, System, Math or Character and returns true (the
    /// import line is then dropped); returns false for any other static import.
    /// </summary>
    public bool TryRecordStaticImport(string staticImportLine)
    {
        string imported = staticImportLine.Trim().TrimEnd(';').Trim();
        if (imported.StartsWith("import", StringComparison.Ordinal))
            imported = imported.Substring("import".Length).TrimStart();
        if (imported.StartsWith("static", StringComparison.Ordinal))
            imported = imported.Substring("static".Length).TrimStart();
        imported = imported.Replace(" ", "");
        if (imported.StartsWith("java.lang.", StringComparison.Ordinal))
            imported = imported.Substring("java.lang.".Length);

        if (imported == "System.out" || imported.StartsWith("System.out.", StringComparison.Ordinal))
            OutStaticImport = true;
        else if (imported == "System.*")
            SystemStaticImport = true;
        else if (imported.StartsWith("Math.", StringComparison.Ordinal))
            MathStaticImport = true;
        else if (imported.StartsWith("Character.", StringComparison.Ordinal))
            CharacterStaticImport = true;
        else
            return false;

        return true;
    }
}
