using System.Collections.Generic;

/// <summary>Operator characters the value converters split on.</summary>
internal static class OperatorCharacters
{
    /// <summary>The binary arithmetic operators.</summary>
    public static readonly IReadOnlyList<char> Arithmetic = new[] { '+', '-', '*', '/', '%' };
}
