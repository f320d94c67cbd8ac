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
}
