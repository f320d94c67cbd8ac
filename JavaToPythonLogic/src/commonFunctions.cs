using System.Collections.Generic;

/// <summary>
/// Line-gathering helpers for the source-info pre-scan.
/// </summary>
internal static class commonFunctions
{
    /// <summary>
    /// Appends to outLines the statement that starts at lineNumber together with its continuation
    /// lines: for a block (such as an instance initializer that opens with a lone "{") every line
    /// through the matching "}", otherwise the lines up to the one that ends the statement with
    /// ";". The file lines are not changed. Braces inside string and char literals and comments
    /// are not counted.
    /// </summary>
    public static void AddContinuationStatement(List<string> fileLines, int lineNumber, List<string> outLines)
    {
        if (fileLines == null || outLines == null || lineNumber < 0 || lineNumber >= fileLines.Count)
        {
            return;
        }

        int depth = 0;
        bool blockSeen = false;
        for (int i = lineNumber; i < fileLines.Count; i++)
        {
            string line = fileLines[i];
            outLines.Add(line);
            depth += CountBraceBalance(line, ref blockSeen);
            if (blockSeen)
            {
                if (depth <= 0)
                {
                    return;
                }
            }
            else if (line.TrimEnd().EndsWith(";"))
            {
                return;
            }
        }
    }

    private static int CountBraceBalance(string line, ref bool blockSeen)
    {
        int balance = 0;
        char quote = '\0';
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (quote != '\0')
            {
                if (c == '\\')
                {
                    i++;
                }
                else if (c == quote)
                {
                    quote = '\0';
                }
                continue;
            }

            if (c == '"' || c == '\'')
            {
                quote = c;
            }
            else if (c == '/' && i + 1 < line.Length && line[i + 1] == '/')
            {
                break;
            }
            else if (c == '{')
            {
                balance++;
                blockSeen = true;
            }
            else if (c == '}')
            {
                balance--;
            }
        }
        return balance;
    }
}
