/// <summary>
/// How a reference to a registered member is looked for on a line: qualified access from anywhere
/// (`x.name`), inside the declaring or an enclosing class (bare, or through this/super/outerInstance),
/// or as a plain local identifier.
/// </summary>
internal enum ReferenceScope
{
    Global,
    ClassLevel,
    Local
}
