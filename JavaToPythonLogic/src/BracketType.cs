/// <summary>The kinds of bracket the bracket functions match.</summary>
internal enum BracketType
{
    Round,
    Square,
    Curly,
    Angle
}
