/// <summary>
/// How a typed variable's element was reached: through an array index down to the element type,
/// or through a collection index or get(...).
/// </summary>
internal enum ElementAccessKind
{
    None,
    ArrayObjectType,
    CollectionElement
}
