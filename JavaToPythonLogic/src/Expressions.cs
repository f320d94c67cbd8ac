using System.Globalization;

/// <summary>
/// Expression helpers of the final pass and of the enum converter.
/// </summary>
internal static class Expressions
{
    /// <summary>
    /// The value one past <paramref name="value"/>, for an enum constant written without one:
    /// "-1" gives "0" and "5" gives "6"; "BASE + 2" gives "BASE + 3"; any other expression x gives
    /// "x + 1".
    /// </summary>
    public static string IncrementValue(string value)
    {
        value = value.Trim();
        if (long.TryParse(value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long number))
            return (number + 1).ToString(CultureInfo.InvariantCulture);

        int plus = value.LastIndexOf(" + ", System.StringComparison.Ordinal);
        if (plus > 0 && long.TryParse(value[(plus + 3)..], NumberStyles.None, CultureInfo.InvariantCulture, out long step))
            return value[..plus] + " + " + (step + 1).ToString(CultureInfo.InvariantCulture);

        return value.Length == 0 ? "0" : value + " + 1";
    }
}
