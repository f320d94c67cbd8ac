/*
 * Keeps a static table of helper classes, each with a used flag that converters set through Use.
 * The used helpers are either inserted into the converted code by AppendUsed, which clears their
 * flags, or returned as separate outputs by UsedHelperClasses, which leaves the flags set. The
 * main-function entry has no fixed text: BuildMainFunction writes it from the current class and
 * file name and marks it used, so it must run before either collection step. Reset clears the
 * flags.
 */
using JavaToPythonLogic;
using System.Collections.Generic;

public static class HelperClassesHandling
{
    static readonly Dictionary<HelperClass, HelperClassInfo> _helperClasses;
    static string _fileName, _mainFunction;

    static HelperClassesHandling()
    {
        _helperClasses = new();
        Initialize();
    }

    private static void Initialize()
    {
        _helperClasses.Clear();

        // Each text has its bare "\r" breaks turned into CRLF. The MainFunction entry is left
        // empty because its text lives in _mainFunction.
        _helperClasses.TryAdd(HelperClass.ArrayHelper, new(HelperClasses.ArrayHelperClassName, "dorbevo_arrays" + LanguageInfo.TargetFileExtension, HelperClasses.ArrayHelperClassText.Replace("\r", "\r\n")));
        _helperClasses.TryAdd(HelperClass.CloseableInterface, new(HelperClasses.CloseableInterfaceFileName, "dorbevo_closeable" + LanguageInfo.TargetFileExtension, HelperClasses.CloseableInterfaceClassText.Replace("\r", "\r\n")));
        _helperClasses.TryAdd(HelperClass.MainFunction, new("", "", ""));
    }

    /// <summary>
    /// Kinds missing from the table are ignored here and in SetFileName, and IsUsed reports false
    /// for them.
    /// </summary>
    internal static void Use(HelperClass helperClass)
    {
        if (_helperClasses.ContainsKey(helperClass))
            _helperClasses[helperClass].MarkUsed();
    }

    internal static bool IsUsed(HelperClass helperClass)
    {
        return _helperClasses.ContainsKey(helperClass) && _helperClasses[helperClass].IsUsed;
    }

    /// <summary>
    /// Only the used flags are cleared; file names and the last Output keep their values.
    /// </summary>
    internal static void Reset()
    {
        foreach (HelperClass hc in _helperClasses.Keys)
            _helperClasses[hc].IsUsed = false;
    }

    internal static void SetFileName(HelperClass helperClass, string fileName)
    {
        if (_helperClasses.ContainsKey(helperClass))
            _helperClasses[helperClass].FileName = fileName;
    }

    /// <summary>
    /// Adds each used helper after a header comment, then clears its used flag. A second call
    /// therefore appends nothing until Use is called again. The order follows dictionary
    /// enumeration.
    /// </summary>
    public static void AppendUsed(ref string code)
    {
        foreach (HelperClass hc in _helperClasses.Keys)
        {
            if (_helperClasses[hc].IsUsed)
            {
                _helperClasses[hc].Output = "\r\n\r\n# Helper class added by " + AppCore.CurrentProductName + ":";

                if (hc == HelperClass.MainFunction)
                    _helperClasses[hc].Output += "\r\n\r\n" + _mainFunction;
                else
                    _helperClasses[hc].Output += "\r\n\r\n" + _helperClasses[hc].Text;

                // A helper class may be the base of a converted class, so it goes in front of the
                // code (after its leading comments and imports); the main function comes last.
                if (hc == HelperClass.MainFunction)
                    code += _helperClasses[hc].Output;
                else
                    code = InsertBeforeCode(code, _helperClasses[hc].Output.Trim('\r', '\n'));

                _helperClasses[hc].IsUsed = false;
            }
        }
    }

    /// <summary>
    /// Inserts the text, set off by blank lines, before the first line of code that is not a
    /// comment or an import.
    /// </summary>
    private static string InsertBeforeCode(string code, string text)
    {
        // For "import x\r\n\r\nclass A:" the scan stops at index 2. The line before is blank, so
        // no break is added in front, and a break is added after, giving "import x", "", text, "",
        // "class A:". If every line is blank, a comment or an import, the text goes at the end
        // with no trailing break. Lines are tested untrimmed, so an indented comment ends the
        // scan.
        List<string> lines = new(code.Split("\r\n"));

        int index = 0;
        while (index < lines.Count && (lines[index].Trim().Length == 0 || lines[index].StartsWith('#')
            || lines[index].StartsWith("import ", System.StringComparison.Ordinal) || lines[index].StartsWith("from ", System.StringComparison.Ordinal)))
            index++;

        if (index > 0 && lines[index - 1].Trim().Length > 0)
            text = "\r\n" + text;
        if (index < lines.Count)
            text += "\r\n";

        lines.Insert(index, text);
        return string.Join("\r\n", lines);
    }

    /// <summary>
    /// Unlike AppendUsed, this sets Output to the bare text with no header comment, ends it with
    /// CRLF, and leaves the used flags set. The returned list holds the table's own instances.
    /// </summary>
    public static List<HelperClassInfo> UsedHelperClasses
    {
        get
        {
            List<HelperClassInfo> hcs = new();

            foreach (HelperClass hc in _helperClasses.Keys)
            {
                if (_helperClasses[hc].IsUsed)
                {
                    if (hc == HelperClass.MainFunction)
                        _helperClasses[hc].Output = _mainFunction;
                    else
                        _helperClasses[hc].Output = _helperClasses[hc].Text;

                    if (!StringHelper.EndsWithOrdinal(_helperClasses[hc].Output, "\r\n"))
                        _helperClasses[hc].Output += "\r\n";

                    hcs.Add(_helperClasses[hc]);
                }
            }

            return hcs;
        }
    }

    internal static bool AnyUsed
    {
        get
        {
            foreach (HelperClass hc in _helperClasses.Keys)
            {
                if (_helperClasses[hc].IsUsed)
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// When the class is "App" and GetFileName returns "App", this registers "dorbevo_app_main"
    /// plus the target extension. It writes a def main() that calls App.main([]), then an if
    /// __name__ == "__main__" guard that calls main(). With no class name the call is just
    /// main([]). A snippet with no file name uses "snippet" as the name, and only non-snippets get
    /// the trailing CRLF.
    /// </summary>
    internal static void BuildMainFunction()
    {
        _mainFunction = "";
        _fileName = JavaClassTracker.Instance.GetFileName();

        if (ConversionState.IsSnippet && _fileName.Length == 0)
            _fileName = "snippet";

        Use(HelperClass.MainFunction);
        SetFileName(HelperClass.MainFunction, "dorbevo_" + _fileName.ToLower() + "_main" + LanguageInfo.TargetFileExtension);

        string prefix = JavaClassTracker.Instance.ClassName;

        if (prefix.Length > 0)
            prefix += ".";

        _mainFunction += "def main():";
        _mainFunction += "\r\n" + Indentation.Unit + prefix + "main([])";
        _mainFunction += "\r\n";

        _mainFunction += "\r\nif __name__ == \"__main__\":";
        _mainFunction += "\r\n" + Indentation.Unit + "main()";

        if (!ConversionState.IsSnippet)
            _mainFunction += "\r\n";
    }

    public sealed class HelperClassInfo
    {
        readonly string _className;
        public string Text { get; }
        public string Output = "";
        public string FileName;
        public bool IsUsed;

        public HelperClassInfo(string className, string fileName, string text)
        {
            _className = className;
            FileName = fileName;
            Text = text;
        }

        public void MarkUsed()
        {
            IsUsed = true;
        }
    }
}
