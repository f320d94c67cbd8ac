using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Brings Java source into the layout the passes expect: block comments reshaped by
/// MethodConversionHelper.ProcessComments, every block brace on a line of its own (except the
/// "} while (...);" that ends a do-while), one statement per line, a header spread over lines
/// joined, leading tabs expanded, trailing blanks removed, and annotations marked "@@".
/// Braces of array initializers stay where they are.
/// </summary>
internal static class JavaSourceLayout
{
    public static string Prepare(string javaSource)
    {
        List<string> lines = new();
        foreach (string line in javaSource.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'))
            lines.Add(ExpandLeadingTabs(line).TrimEnd());

        MethodConversionHelper.ProcessComments(lines);

        return string.Join("\r\n", new LayoutScanner().Reshape(JoinOpenParentheses(lines)));
    }

    /// <summary>
    /// Joins a header or statement whose parentheses are still open at the line end with the
    /// lines that follow, up to the line that closes them ("void f(int a," + "int b)"), and a
    /// method header with the "throws" clause on the next line, so the scan passes see it whole. A line ending in "{" or ";" is not continued (a lambda or
    /// anonymous class body inside a call keeps its lines). Trailing comments of the joined
    /// lines go to the end.
    /// </summary>
    static List<string> JoinOpenParentheses(List<string> lines)
    {
        List<string> joined = new();

        for (int i = 0; i < lines.Count; i++)
        {
            string code = lines[i];
            string comments = "";

            ScanParentheses(code, out int openCount, out char lastCodeChar, out int commentIndex);
            while (i + 1 < lines.Count && lastCodeChar != '{' && lastCodeChar != ';'
                && (openCount > 0 || (lastCodeChar == ')' && lines[i + 1].TrimStart().StartsWith("throws ", StringComparison.Ordinal)))
                && lines[i + 1] != "ignore" && lines[i + 1].Trim().Length > 0 && !code.Contains("\"\"\"") && !lines[i + 1].Contains("\"\"\""))
            {
                if (commentIndex > -1)
                {
                    comments += " " + code.Substring(commentIndex).Trim();
                    code = code.Substring(0, commentIndex);
                }

                i++;
                code = code.TrimEnd() + " " + lines[i].Trim();
                ScanParentheses(code, out openCount, out lastCodeChar, out commentIndex);
            }

            joined.Add(code + comments);
        }

        return joined;
    }

    /// <summary>
    /// Counts the parentheses a line leaves open, outside literals and comments, and finds its
    /// last code character and the start of its trailing "//" comment (-1 if none).
    /// </summary>
    static void ScanParentheses(string line, out int openCount, out char lastCodeChar, out int commentIndex)
    {
        openCount = 0;
        lastCodeChar = '\0';
        commentIndex = -1;

        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];

            if (c == '/' && i + 1 < line.Length && line[i + 1] == '/')
            {
                commentIndex = i;
                return;
            }

            if (c == '"' || c == '\'')
            {
                i++;
                while (i < line.Length && line[i] != c)
                    i += line[i] == '\\' ? 2 : 1;
            }
            else if (c == '(')
                openCount++;
            else if (c == ')')
                openCount--;

            if (!char.IsWhiteSpace(c))
                lastCodeChar = c;
        }
    }

    /// <summary>
    /// True when a line outside every block starts with an access or static modifier: a
    /// snippet of loose lines is then a set of fields rather than statements. Source is the
    /// prepared text, whose block braces stand on lines of their own.
    /// </summary>
    public static bool HasFieldModifiers(string source)
    {
        int depth = 0;

        foreach (string line in source.Split('\n'))
        {
            string trimmed = line.Trim();

            if (trimmed == "{")
                depth++;
            else if (trimmed.StartsWith('}'))
                depth--;
            else if (depth == 0)
            {
                foreach (string modifier in new[] { "private ", "protected ", "public ", "static " })
                {
                    if (trimmed.StartsWith(modifier, StringComparison.Ordinal))
                        return true;
                }
            }
        }

        return false;
    }

    static string ExpandLeadingTabs(string line)
    {
        int count = 0;
        while (count < line.Length && (line[count] == ' ' || line[count] == '\t'))
            count++;

        if (line.IndexOf('\t', 0, count) == -1)
            return line;

        return line.Substring(0, count).Replace("\t", Indentation.Unit) + line.Substring(count);
    }

    /// <summary>
    /// Splits lines at block braces and statement ends. The state that spans lines (block
    /// comments, text blocks, array initializers, open parentheses) lives in the instance.
    /// </summary>
    sealed class LayoutScanner
    {
        bool _inBlockComment, _inTextBlock;
        int _initializerDepth, _parenDepth;
        char _lastCodeChar = '\0';

        readonly List<string> _output = new();
        readonly List<(int Depth, string Text)> _pieces = new();
        readonly StringBuilder _piece = new();
        int _depth;
        bool _annotationMarked;

        public List<string> Reshape(List<string> lines)
        {
            foreach (string line in lines)
            {
                if (line == "ignore" || string.IsNullOrWhiteSpace(line))
                    _output.Add(line);
                else
                    ReshapeLine(line);
            }

            return _output;
        }

        void ReshapeLine(string line)
        {
            string indent = line.Substring(0, line.Length - line.TrimStart().Length);
            string comment = "";
            _pieces.Clear();
            _piece.Clear();
            _depth = 0;
            _annotationMarked = false;

            int i = 0;
            while (i < line.Length)
            {
                char c = line[i];

                if (_inTextBlock || _inBlockComment)
                {
                    string end = _inTextBlock ? "\"\"\"" : "*/";
                    int endIndex = line.IndexOf(end, i, StringComparison.Ordinal);
                    int stop = endIndex == -1 ? line.Length : endIndex + end.Length;
                    _piece.Append(line, i, stop - i);
                    if (endIndex > -1)
                        _inTextBlock = _inBlockComment = false;
                    i = stop;
                }
                else if (c == '/' && i + 1 < line.Length && line[i + 1] == '/')
                {
                    comment = line.Substring(i);
                    break;
                }
                else if (c == '/' && i + 1 < line.Length && line[i + 1] == '*')
                {
                    _inBlockComment = true;
                    _piece.Append("/*");
                    i += 2;
                }
                else if (c == '"' && string.CompareOrdinal(line, i, "\"\"\"", 0, 3) == 0)
                {
                    _inTextBlock = true;
                    _piece.Append("\"\"\"");
                    _lastCodeChar = '"';
                    i += 3;
                }
                else if (c == '"' || c == '\'')
                {
                    int end = i + 1;
                    while (end < line.Length && line[end] != c)
                        end += line[end] == '\\' ? 2 : 1;
                    end = Math.Min(end + 1, line.Length);
                    _piece.Append(line, i, end - i);
                    _lastCodeChar = c;
                    i = end;
                }
                else
                {
                    ReadCodeChar(line, i);
                    i++;
                }
            }

            Flush();
            WritePieces(line, indent, comment);
        }

        void ReadCodeChar(string line, int i)
        {
            char c = line[i];

            if (c == '{')
            {
                if (_initializerDepth > 0 || _lastCodeChar is '=' or ']' or '(')
                {
                    _initializerDepth++;
                    _piece.Append(c);
                }
                else
                {
                    Flush();
                    _pieces.Add((_depth, "{"));
                    _depth++;
                }
            }
            else if (c == '}')
            {
                if (_initializerDepth > 0)
                {
                    _initializerDepth--;
                    _piece.Append(c);
                }
                else
                {
                    Flush();
                    _depth--;
                    // "} while (cond);" closes a do-while and stays one line.
                    if (line.AsSpan(i + 1).TrimStart().StartsWith("while", StringComparison.Ordinal))
                        _piece.Append("} ");
                    else
                        _pieces.Add((_depth, "}"));
                }
            }
            else if (c == ';' && _parenDepth == 0 && _initializerDepth == 0)
            {
                _piece.Append(c);
                Flush();
            }
            else if (c == '@' && i + 1 < line.Length && char.IsLetter(line[i + 1]) && (i == 0 || line[i - 1] != '@'))
            {
                _piece.Append("@@");
                _annotationMarked = true;
            }
            else
            {
                if (c == '(')
                    _parenDepth++;
                else if (c == ')')
                    _parenDepth = Math.Max(0, _parenDepth - 1);

                _piece.Append(c);
            }

            if (!char.IsWhiteSpace(c))
                _lastCodeChar = c;
        }

        /// <summary>
        /// Ends the current piece. A control header or switch label with its statement on the
        /// same line ("if (c) return;", "else x++;", "case 1: x++;") is split, with the
        /// statement one level deeper.
        /// </summary>
        void Flush()
        {
            string text = _piece.ToString().Trim();
            _piece.Clear();
            int depth = _depth;

            while (text.Length > 0)
            {
                int headerLength = ControlHeaderLength(text);
                if (headerLength == 0)
                    headerLength = SwitchLabelLength(text);
                string body = headerLength > 0 ? text.Substring(headerLength).Trim() : "";

                if (body.Length == 0 || body == ";")
                {
                    _pieces.Add((depth, text));
                    break;
                }

                _pieces.Add((depth, text.Substring(0, headerLength).Trim()));
                depth++;
                text = body;
            }
        }

        /// <summary>
        /// The length of the "if (...)", "else if (...)", "for (...)", "while (...)" or "else"
        /// that starts text, or 0.
        /// </summary>
        static int ControlHeaderLength(string text)
        {
            int start = 0;

            if (StartsWithWord(text, 0, "else"))
            {
                start = text.Length - text.Substring(4).TrimStart().Length;
                if (!StartsWithWord(text, start, "if"))
                    return 4;
            }

            if (!StartsWithWord(text, start, "if") && !StartsWithWord(text, start, "for") && !StartsWithWord(text, start, "while"))
                return 0;

            int open = text.IndexOf('(', start);
            if (open == -1 || text.Substring(start, open - start).Trim().IndexOf(' ') > -1)
                return 0;

            int nesting = 0;
            for (int i = open; i < text.Length; i++)
            {
                char c = text[i];

                if (c == '"' || c == '\'')
                {
                    i++;
                    while (i < text.Length && text[i] != c)
                        i += text[i] == '\\' ? 2 : 1;
                }
                else if (c == '(')
                    nesting++;
                else if (c == ')' && --nesting == 0)
                    return i + 1;
            }

            return 0;
        }

        /// <summary>
        /// The length of the "case ...:" or "default:" label that starts text, or 0 (also for
        /// the arrow form "case ... ->").
        /// </summary>
        static int SwitchLabelLength(string text)
        {
            if (!StartsWithWord(text, 0, "case") && !StartsWithWord(text, 0, "default"))
                return 0;

            int nesting = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];

                if (c == '"' || c == '\'')
                {
                    i++;
                    while (i < text.Length && text[i] != c)
                        i += text[i] == '\\' ? 2 : 1;
                }
                else if (c == '(')
                    nesting++;
                else if (c == ')')
                    nesting--;
                else if (c == '-' && i + 1 < text.Length && text[i + 1] == '>')
                    return 0;
                else if (c == ':' && nesting == 0)
                    return i + 1;
            }

            return 0;
        }

        static bool StartsWithWord(string text, int index, string word)
        {
            int end = index + word.Length;

            return string.CompareOrdinal(text, index, word, 0, word.Length) == 0
                && (end == text.Length || !(char.IsLetterOrDigit(text[end]) || text[end] == '_'));
        }

        /// <summary>
        /// A line that needed no change is kept as written. Otherwise each piece is indented by
        /// its brace depth relative to the line's first piece, and the trailing comment goes
        /// with the first piece that is not a lone brace (or on a line of its own before them).
        /// </summary>
        void WritePieces(string line, string indent, string comment)
        {
            bool isOnePiece = _pieces.Count == 0 || (_pieces.Count == 1 && (_pieces[0].Text is not ("{" or "}") || comment.Length == 0));
            if (isOnePiece && !_annotationMarked)
            {
                _output.Add(line);
                return;
            }

            int commentPiece = _pieces.FindIndex(p => p.Text is not ("{" or "}"));
            if (comment.Length > 0 && commentPiece == -1)
                _output.Add(indent + comment);

            for (int p = 0; p < _pieces.Count; p++)
            {
                string text = _pieces[p].Text;
                if (p == commentPiece && comment.Length > 0)
                    text += " " + comment;

                _output.Add(Indent(indent, _pieces[p].Depth - _pieces[0].Depth) + text);
            }
        }

        static string Indent(string indent, int depth)
        {
            if (depth >= 0)
            {
                for (int d = 0; d < depth; d++)
                    indent += Indentation.Unit;
                return indent;
            }

            return indent.Substring(Math.Min(indent.Length, -depth * Indentation.Unit.Length));
        }
    }
}
