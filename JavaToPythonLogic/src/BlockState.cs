/// <summary>
/// Progress of a block on the main pass's block stack: a new block waits for its opening brace,
/// then for its closing brace.
/// </summary>
internal enum BlockState
{
    WaitingForOpeningBrace,
    WaitingForClosingBrace
}
