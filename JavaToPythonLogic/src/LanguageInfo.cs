/// <summary>
/// The target language of this converter.
/// </summary>
internal static class LanguageInfo
{
    public const string TargetFileExtension = ".py";
    public const string TargetLanguageName = "Python";
}
