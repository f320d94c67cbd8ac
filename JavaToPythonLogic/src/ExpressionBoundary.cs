/// <summary>
/// How far an operand read by CodeParser extends: None stops at any binary operator;
/// Multiplicative keeps "*", "/" and "%" inside the operand.
/// </summary>
internal enum ExpressionBoundary
{
    None,
    Multiplicative
}
