/// <summary>
/// Supplies the class names, file name, method name and Python source text of two helper classes: a
/// Closeable base whose close does nothing, and an Arrays class with copy_of and fill. The texts
/// break lines with a bare "\r", which HelperClassesHandling turns into CRLF.
/// </summary>
internal static class HelperClasses
{
    public static string CloseableInterfaceFileName
    {
        get { return "closeable_interface.h"; }
    }

    public static string CloseableInterfaceClassName
    {
        get { return "Closeable"; }
    }

    public static string CloseableInterfaceClassText
    {
        get { return "class " + CloseableInterfaceClassName + ":\r    def close(self):\r        pass"; }
    }

    public static string ArrayHelperClassName
    {
        get { return "Arrays"; }
    }

    public static string ArrayHelperCopyOfMethodName
    {
        get { return "copy_of"; }
    }

    /// <summary>
    /// copy_of copies the list and resizes it to length. copy_of([1, 2], 4, 0) gives [1, 2, 0, 0],
    /// and copy_of([1, 2, 3], 2, 0) gives [1, 2], because the padding range is empty and the slice
    /// after index 2 is cleared. fill takes either one value for the whole list, or a from index, a
    /// to index and a value.
    /// </summary>
    public static string ArrayHelperClassText
    {
        get {
            return "# ---------------------------------------------------------------------------------------------------------\r" +
                "# Copyright © " + CopyrightInfo.CopyrightYearRange(AppCore.CurrentProduct) + " Brightline Code Labs Inc.\r" +
                "# This class can be used by anyone provided that the copyright notice remains intact.\r" +
                "#\r" +
                "# This class is used to replace some calls to java.util.Arrays methods with the Python equivalent.\r" +
                "# ---------------------------------------------------------------------------------------------------------\r" +
                "class " + ArrayHelperClassName + ":\r" +
                "    @staticmethod\r" +
                "    def " + ArrayHelperCopyOfMethodName + "(lst, length, default):\r" +
                "        out = lst.copy()\r" +
                "        out[length:] = [default for _ in range(length - len(lst))]\r" +
                "        return out\r" +
                "\r" +
                "    @staticmethod\r" +
                "    def fill(lst, *args):\r" +
                "        if len(args) == 1:\r" +
                "            from_index, to_index, value = 0, len(lst), args[0]\r" +
                "        else:\r" +
                "            from_index, to_index, value = args\r" +
                "        for i in range(from_index, to_index):\r" +
                "            lst[i] = value\r"; }
    }
}
