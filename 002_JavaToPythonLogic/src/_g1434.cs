/// <summary>
/// Where a statement that must run before the current line goes (CodeParser._g1519): before an
/// ordinary line or an if header, or at an else-if header, where Python has no place for it.
/// IfBlock is what the caller passes once a statement has been placed.
/// </summary>
internal enum _g1434
{
    BeforeLine,
    IfHeader,
    ElseIfHeader,
    IfBlock
}
