/// <summary>
/// Java type-name and format-specifier helpers for the method translator.
/// </summary>
internal static class JavaTypes
{
    /// <summary>
    /// The primitive name of a wrapper class (Integer gives int, Character gives char, Boolean gives
    /// boolean, the others their lower-case name). Any other name comes back unchanged.
    /// </summary>
    public static string ToPrimitiveName(string typeName)
    {
        switch (typeName)
        {
            case "Integer":
            case "java.lang.Integer":
                return "int";
            case "Character":
            case "java.lang.Character":
                return "char";
            case "Boolean":
            case "java.lang.Boolean":
                return "boolean";
            case "Byte":
            case "java.lang.Byte":
                return "byte";
            case "Short":
            case "java.lang.Short":
                return "short";
            case "Long":
            case "java.lang.Long":
                return "long";
            case "Float":
            case "java.lang.Float":
                return "float";
            case "Double":
            case "java.lang.Double":
                return "double";
            default:
                return typeName;
        }
    }

    /// <summary>
    /// True for the eight primitives, their wrapper classes and String: the types whose equals
    /// compares values, so that Python's == is the right translation.
    /// </summary>
    public static bool IsPrimitiveOrString(string typeName)
    {
        return TypeAnalyzer.GetBuiltInType(typeName) != BuiltInType.None;
    }

    /// <summary>
    /// Parses the Java format specifier <c>%[n$][flags][width][.precision]conversion</c> that starts
    /// at percentIndex. number is the 1-based explicit argument index, or implicitArgumentNumber when
    /// none is given; lastCharacterIndex is the index of the conversion character; specifier is that
    /// character, or '\0' when the text ends first. The text itself is left unchanged.
    /// </summary>
    public static void ParseFormatSpecifier(ref string format, int percentIndex, int implicitArgumentNumber,
        out int lastCharacterIndex, out bool isLeftJustified, out int number, out string width,
        out string precision, out bool isZeroFilled, out char specifier)
    {
        isLeftJustified = false;
        isZeroFilled = false;
        number = implicitArgumentNumber;
        width = "";
        precision = "";
        specifier = '\0';

        int i = percentIndex + 1;

        // An explicit argument index: digits followed by '$'.
        int digitsEnd = i;
        while (digitsEnd < format.Length && char.IsDigit(format[digitsEnd]))
            digitsEnd++;
        if (digitsEnd > i && digitsEnd < format.Length && format[digitsEnd] == '$')
        {
            number = int.Parse(format.Substring(i, digitsEnd - i));
            i = digitsEnd + 1;
        }

        // Flags. Only '-' and '0' have a Python form here; the others are skipped.
        while (i < format.Length && "-0+ #,(".IndexOf(format[i]) > -1)
        {
            if (format[i] == '-')
                isLeftJustified = true;
            else if (format[i] == '0')
                isZeroFilled = true;
            i++;
        }

        int widthStart = i;
        while (i < format.Length && char.IsDigit(format[i]))
            i++;
        width = format.Substring(widthStart, i - widthStart);

        if (i < format.Length && format[i] == '.')
        {
            int precisionStart = ++i;
            while (i < format.Length && char.IsDigit(format[i]))
                i++;
            precision = format.Substring(precisionStart, i - precisionStart);
        }

        if (i >= format.Length)
        {
            lastCharacterIndex = format.Length - 1;
            return;
        }

        lastCharacterIndex = i;
        specifier = format[i];
    }

    /// <summary>
    /// The Python exception class that stands for a Java library exception class (simple or
    /// java.lang/java.util/java.io qualified name), e.g. IllegalArgumentException gives
    /// ValueError; any other name comes back unchanged.
    /// </summary>
    public static string ToPythonExceptionName(string javaName)
    {
        string simpleName = javaName.Trim();
        foreach (string package in new[] { "java.lang.", "java.util.", "java.io." })
        {
            if (simpleName.StartsWith(package, System.StringComparison.Ordinal))
                simpleName = simpleName.Substring(package.Length);
        }

        switch (simpleName)
        {
            case "Throwable":
                return "BaseException";
            case "Exception":
                return "Exception";
            case "RuntimeException":
            case "IllegalStateException":
            case "ConcurrentModificationException":
            case "Error":
                return "RuntimeError";
            case "IllegalArgumentException":
            case "NumberFormatException":
                return "ValueError";
            case "ArithmeticException":
                return "ZeroDivisionError";
            case "IndexOutOfBoundsException":
            case "ArrayIndexOutOfBoundsException":
            case "StringIndexOutOfBoundsException":
                return "IndexError";
            case "NullPointerException":
                return "AttributeError";
            case "ClassCastException":
                return "TypeError";
            case "UnsupportedOperationException":
                return "NotImplementedError";
            case "NoSuchElementException":
                return "StopIteration";
            case "IOException":
            case "UncheckedIOException":
                return "OSError";
            case "FileNotFoundException":
                return "FileNotFoundError";
            case "InterruptedException":
                return "InterruptedError";
            case "StackOverflowError":
                return "RecursionError";
            case "OutOfMemoryError":
                return "MemoryError";
            default:
                return javaName;
        }
    }
}
