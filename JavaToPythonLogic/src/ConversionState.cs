/// <summary>
/// Global state shared by the passes; CurrentLine is cleared after each scan.
/// </summary>
public static class ConversionState {
	public static string CurrentStatement = "";
	public static string CurrentLine = "";
	public static string Note;
	public static bool Enabled = true;
	public static bool FirstFlag;
	public static bool SecondFlag;
	public static bool ThirdFlag;
	/// <summary>
	/// The free edition's line limit applies to every conversion; nothing can turn it off.
	/// </summary>
	public static bool IsLimited => true;
	/// <summary>
	/// Set by AppCore for text converted without a file name (a pasted snippet).
	/// </summary>
	public static bool IsSnippet;
}
