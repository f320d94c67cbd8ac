/// <summary>
/// The special-member kind stored with a registered field, local or method. The converter
/// registers only ordinary members, so None is the one kind it produces; MemberRegistry passes the
/// kind on to HandleSpecialKind wherever it is not None.
/// </summary>
internal enum ClassInfoCS
{
    None
}
