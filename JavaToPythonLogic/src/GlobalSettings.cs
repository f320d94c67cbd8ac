/// <summary>
/// Settings that are not part of the options dialog. MemberPrefix is copied into
/// CustomMemberDataCS.Prefix; it starts empty (no prefix).
/// </summary>
internal static class GlobalSettings
{
    public static string MemberPrefix = "";
}
