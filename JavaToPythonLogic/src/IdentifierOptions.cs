/// <summary>Options for CodeParser.ReadIdentifier.</summary>
[System.Flags]
internal enum IdentifierOptions
{
    None = 0,

    /// <summary>The reader starts at a '.' (or unary operator) and skips it before the name.</summary>
    UnaryOps = 1
}
