using System;

/// <summary>
/// A trace of the passes, written to standard error. It is off unless IsEnabled is set and has
/// no effect on the output.
/// </summary>
internal static class Diagnostics
{
    /// <summary>
    /// Read once at the start of each pass, so changing it affects the next pass. Starts on
    /// when the environment variable DORBEVO_TRACE is "1".
    /// </summary>
    public static bool IsEnabled = Environment.GetEnvironmentVariable("DORBEVO_TRACE") == "1";

    /// <summary>
    /// where names the pass: "FinalPass.Execute", "MainPass.Execute" or "AcquireSourceInfoPass(...)".
    /// </summary>
    public static void LogLine(string line, string where, string fileName, bool isNested)
    {
        Console.Error.WriteLine(where + (isNested ? " (nested)" : "") + " [" + fileName + "]: " + line);
    }

    /// <summary>
    /// tag is "FP", "MP" or "ASIP".
    /// </summary>
    public static void LogTime(string fileName, int elapsedMs, string tag)
    {
        Console.Error.WriteLine(tag + " [" + fileName + "]: " + elapsedMs + " ms");
    }
}
