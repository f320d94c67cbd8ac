/// <summary>
/// The helper classes the converter can add to its output (see HelperClassesHandling).
/// </summary>
internal enum HelperClass
{
    ArrayHelper,
    CloseableInterface,
    MainFunction
}
