/// <summary>Finds nested uses of a variable inside one of its own usages.</summary>
internal static class NestedExpressions
{
    /// <summary>
    /// Finds, inside the brackets or parentheses of the usage [start, end), another use of the
    /// usage's leading name (as in "a[a[0]]"), which must be converted first. innerEnd is
    /// inclusive. False when there is none.
    /// </summary>
    public static bool TryFindInner(string code, int start, int end, out int innerStart, out int innerEnd)
    {
        innerStart = -1;
        innerEnd = -1;
        if (code is null || start < 0 || end > code.Length || end <= start)
            return false;
        string name = Identifiers.GetIdentifier(code, start);
        if (name.Length == 0)
            return false;
        int firstBracket = -1;
        for (int i = start; i < end; i++)
        {
            if (code[i] == '(' || code[i] == '[')
            {
                firstBracket = i;
                break;
            }
        }
        if (firstBracket == -1)
            return false;
        int index = CodeText.IndexOfWord(code, name, firstBracket + 1, true);
        if (index == -1 || index + name.Length > end || CodeText.PreviousNonSpaceChar(code, index - 1) == '.')
            return false;
        innerStart = index;
        innerEnd = index + name.Length - 1;
        return true;
    }
}
