/// <summary>
/// A member registered on a user type by the source-info pre-scan (a static method or field), as
/// CommentStateCS keeps it and hands it on to derived interfaces, and as the class tracker keeps
/// the members a class takes over.
/// </summary>
internal sealed class RegisteredMember
{
    public MemberInfoCS Member { get; }

    public bool IsField { get; }

    /// <summary>
    /// A field of array type, or a method returning an array.
    /// </summary>
    public bool IsArray { get; }

    public CodeOrigin Origin { get; }

    public bool IsPrivate { get; }

    public RegisteredMember(MemberInfoCS member, bool isField, bool isArray, CodeOrigin origin, bool isPrivate)
    {
        Member = member;
        IsField = isField;
        IsArray = isArray;
        Origin = origin;
        IsPrivate = isPrivate;
    }
}
