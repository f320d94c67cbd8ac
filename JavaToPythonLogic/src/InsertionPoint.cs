/// <summary>
/// Where a statement that must run before the current line goes (CodeParser.GetInsertionPoint): before an
/// ordinary line or an if header, or at an else-if header, where Python has no place for it.
/// IfBlock is what the caller passes once a statement has been placed.
/// </summary>
internal enum InsertionPoint
{
    BeforeLine,
    IfHeader,
    ElseIfHeader,
    IfBlock
}
