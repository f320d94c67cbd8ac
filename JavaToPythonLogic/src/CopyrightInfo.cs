/// <summary>
/// The copyright years written into the helper classes the converter adds to its output.
/// </summary>
internal static class CopyrightInfo
{
    const int FirstYear = 2007;
    const int LatestYear = 2025;

    /// <summary>
    /// All products carry the same range, e.g. "2007 - 2025".
    /// </summary>
    public static string CopyrightYearRange(AppCore.Product product)
    {
        return FirstYear + " - " + LatestYear;
    }
}
