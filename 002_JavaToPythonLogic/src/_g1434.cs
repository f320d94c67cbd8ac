/// <summary>
/// Where a statement that must run before the current line goes: before the line itself, or,
/// when the line is an if or else-if header, into a block made from it.
/// </summary>
internal enum _g1434
{
    BeforeLine,
    IfHeader,
    ElseIfHeader,
    IfBlock
}
