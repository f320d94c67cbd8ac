/// <summary>
/// Where a registered member was declared. Everything the registries hold comes from the user's
/// source.
/// </summary>
internal enum CodeOrigin
{
    UserCode
}
