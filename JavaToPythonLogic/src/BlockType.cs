/// <summary>
/// The kind of a block on the main pass's block stack (ConvState.Type).
/// </summary>
internal enum BlockType
{
    UnknownBlock,
    IfBlock,
    ElseIfBlock,
    ElseBlock,
    WhileBlock,
    ForBlock,
    DoWhileBlock,
    SwitchBlock,
    TryBlock,
    CatchBlock,
    FinallyBlock,
    TryWithResourceManagementBlock,
    SynchronizedBlock,
    MethodBlock,
    ConstructorBlock,
    ClassBlock,
    InterfaceBlock,
    EnumBlock
}
