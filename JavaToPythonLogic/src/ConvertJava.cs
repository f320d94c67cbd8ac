/*
 * Turns Java source into Python one input line at a time; a multi-line statement can consume later
 * lines early. Each code line has its comment split off and then goes through a fixed series of
 * rewrites: keywords and literals, super calls, instanceof and new expressions, lambdas, return
 * arrows, then string, collection, increment, ternary, cast, operator and math conversions.
 * Comment lines take a separate formatting path. An exception inside one line's handling is
 * reported into the output, and the loop goes on to the next line.
 */
using System;
using System.Collections.Generic;
using System.Text;

public static class ConvertJava
{
    /// <summary>
    /// Converts Java to Python one line at a time and joins output lines with CRLF. Returns "" if
    /// the conversion is aborted. With the limit active (always, see ConversionState.IsLimited),
    /// output stops at the limit with a notice.
    /// </summary>
    public static string Convert(string javaCode, string fileName)
    {
        int tickCount = Environment.TickCount;
        StringBuilder converted = new(javaCode.Length);

        List<string> lines = CodeText.SplitLines(javaCode);
        int entry = 0;

        bool isTracing = Diagnostics.IsEnabled;
        // lineNum starts at -1 and is increased at the top of the loop, so every continue still
        // moves on to the next line. A multi-line statement can move it ahead through
        // lastLineIndex.
        int lineNum = -1;
        while (lineNum < lines.Count - 1)
        {
            if (AppCore.IsAborted) // If aborted
            {
                return "";
            }

            lineNum++;
            int lastLineIndex = lineNum;
            string currentLine = lines[lineNum];
            // A line whose whole text is "ignore" is dropped with no output.
            if (currentLine == "ignore")
                continue;

            if (isTracing)
                Diagnostics.LogLine(currentLine, "FinalPass.Execute", fileName, false);

            ConversionMessages.ResetLine();

            string comment = "";

            try
            {
                bool isComment = false;
                if (!string.IsNullOrWhiteSpace(currentLine))
                {
                    ConversionState.CurrentLine = currentLine;

                    // Only lines longer than one character after trimming can count as comments.
                    // The first "//" becomes "#", and the line is then formatted by the Python
                    // options.
                    if (currentLine.AsSpan().Trim().Length > 1 && CodeText.MatchesAt(currentLine, 0, CommentHelper.Marker, true, true)) // Comment.
                    {
                        isComment = true;
                        currentLine = CodeText.ReplaceFirstCode(currentLine, "//", "#", false, true);
                        currentLine = Options.PythonOptions.FormatComment(currentLine);
                    }

                    // One-character lines, such as a lone "}", skip every rewrite below and do not
                    // count toward the line limit.
                    if (currentLine.AsSpan().Trim().Length > 1 && !isComment)
                    {
                        if (ConversionState.IsLimited)
                        {
                            if (AppCore.ExceedsLineLimit(++entry))
                            {
                                AppCore.AppendLineLimitNotice(converted);
                                break;
                            }
                        }

                        // Remove comments.
                        CommentHelper.ExtractComment(ref currentLine, out comment);
                        ConversionState.CurrentStatement = currentLine;

                        // Common to all code.

                        currentLine = CodeText.ReplaceCode(currentLine, "throw", "raise", true, true);

                        currentLine = CodeText.ReplaceCode(currentLine, "true", "True", true, true);
                        currentLine = CodeText.ReplaceCode(currentLine, "false", "False", true, true);

                        currentLine = CodeText.ReplaceCode(currentLine, "this", "self", true, true);
                        currentLine = CodeText.ReplaceCode(currentLine, "null", "None", true, true);

                        // These run after null has become None, so "x == null" turns into "x ==
                        // None" and then into "x is None".
                        currentLine = CodeText.ReplaceCode(currentLine, " == None", " is None", true, true);
                        currentLine = CodeText.ReplaceCode(currentLine, "== None", " is None", true, true);
                        currentLine = CodeText.ReplaceCode(currentLine, " != None", " is not None", true, true);
                        currentLine = CodeText.ReplaceCode(currentLine, "!= None", " is not None", true, true);

                        // A constructor call super(...) becomes super().__init__(...). The loop
                        // below handles super followed by a dot: "super.run()" becomes
                        // "super().run()", and "super.count" with no call becomes "self.count".
                        // Each search restarts one past the last match, and a rewritten super is
                        // followed by '(' rather than a dot, so it is not rewritten again.
                        currentLine = CodeText.ReplaceCode(currentLine, "super(", "super().__init__(", true, true);

                        int pos = -1;
                        while ((pos = CodeText.IndexOfWord(currentLine, Keywords.Super, pos + 1, true)) > -1)
                        {
                            if (AppCore.IsAborted) // If aborted
                            {
                                return "";
                            }

                            if (pos + Keywords.Super.Length < currentLine.Length && currentLine[pos + Keywords.Super.Length] == '.')
                            {
                                int memberStart = pos + Keywords.Super.Length + 1;
                                string memberName = Identifiers.GetQualifiedIdentifier(currentLine.Substring(memberStart), 0);

                                if (CodeText.NextNonSpaceChar(currentLine, memberStart + memberName.Length) == '(')
                                    currentLine = StringHelper.ReplaceAt(currentLine, pos, Keywords.Super.Length, Keywords.Super + "()");
                                else
                                    currentLine = StringHelper.ReplaceAt(currentLine, pos, Keywords.Super.Length, "self");
                            }
                        }

                        ConversionContext.ConvertInstanceOf(ref currentLine);

                        ConversionContext.ConvertNewExpressions(ref currentLine);

                        // When the statement spans lines and is converted as a whole, the loop
                        // resumes after its last line, and none of the steps below run for it,
                        // including appending to converted.
                        if (StatementConverter.ConvertMultiLineStatement(currentLine, lines, ref lastLineIndex, comment))
                        {
                            // The loop goes on after the last line the statement consumed.
                            lineNum = lastLineIndex;
                            continue;
                        }

                        int lambdaPos = -1;
                        // Each arrow found outside literals after index 0 becomes a Python lambda
                        // head. "(a, b) -> a + b" becomes "lambda a, b : a + b"; typed parameters
                        // keep only their last word, so "(String s) ->" gives "lambda s :". "()
                        // ->" gives "lambda :", and "x -> x * 2" gives "lambda x : x * 2". If no
                        // matching '(' is found, the arrow stays as it is and the search moves
                        // past it.
                        while ((lambdaPos = CodeText.IndexOfOutsideLiterals(currentLine, "->", lambdaPos + 1, true)) > 0) // Matches ->.
                        {
                            if (AppCore.IsAborted) // If aborted
                                break;

                            char ch = CodeText.PreviousNonSpaceChar(currentLine, lambdaPos - 1);

                            if (ch == ')')
                            {
                                int closeParamsPos = currentLine.LastIndexOf(')', lambdaPos - 1);
                                int openPos = Brackets.FindOpeningBracket(currentLine, closeParamsPos);

                                if (openPos > -1)
                                {
                                    string parameterText = Brackets.GetContents(currentLine, openPos, closeParamsPos);

                                    if (parameterText.Length > 0)
                                    {
                                        string parameterList = "";
                                        List<string> parameters = CodeText.SplitOutsideBrackets(parameterText, ',', false);
                                        for (int i = 0; i < parameters.Count; i++)
                                        {
                                            if (i > 0)
                                                parameterList += ", ";

                                            string parameter = parameters[i].Trim();
                                            string parameterName;
                                            if (parameter.Contains(' '))
                                                parameterName = Identifiers.GetLastWord(parameter, -1);
                                            else
                                                parameterName = parameter;

                                            parameterList += parameterName;
                                        }

                                        currentLine = StringHelper.ReplaceAt(currentLine, openPos, lambdaPos + "->".Length - openPos, "lambda " + parameterList + " :");
                                    }
                                    else
                                        currentLine = StringHelper.ReplaceAt(currentLine, openPos, lambdaPos + "->".Length - openPos, "lambda :");
                                }
                            }
                            else
                            {
                                string parameterName = Identifiers.GetIdentifierBefore(currentLine, lambdaPos - 1);
                                if (parameterName.Length > 0)
                                {
                                    int parameterStart = StringHelper.LastIndexOfOrdinal(currentLine, parameterName, lambdaPos - 1);
                                    currentLine = StringHelper.ReplaceAt(currentLine, parameterStart, lambdaPos + "->".Length - parameterStart, "lambda " + parameterName + " :");
                                }
                            }
                        }

                        if (Options.PythonOptions.IncludeTypeHints)
                        {
                            // The "-:>" return marker becomes "->" only after the lambda loop, so
                            // that loop never treats a return-type arrow as a lambda. Without type
                            // hints this step does nothing.
                            int returnArrowPos = StringHelper.LastIndexOfOrdinal(currentLine, "-:>");

                            if (returnArrowPos > -1)
                                currentLine = StringHelper.ReplaceAt(currentLine, returnArrowPos, "-:>".Length, "->");
                        }

                        ExpressionConverter.ConvertStringMethods(ref currentLine);

                        ExpressionConverter.ConvertCollectionMethods(ref currentLine);

                        StatementHelper.ConvertIncrements(ref currentLine);

                        StatementConverter.ConvertTernary(ref currentLine);

                        Casts.ConvertCasts(ref currentLine);

                        ExpressionConverter.ConvertOperators(ref currentLine);

                        ExpressionConverter.ConvertMathMethods(ref currentLine);

                        // Messages raised while converting this line are written before the line
                        // itself, so they sit above it in the output.
                        ConversionMessages.InsertMessages(converted);
                    }

                    currentLine = CodeText.TrimTrailing(currentLine);

                    if (!isComment)
                    {
                        Options.PythonOptions.ApplyCustomReplacements(ref currentLine);
                    }

                    if (isComment)
                    {
                        Options.CommentLines.HandleCommentLine(currentLine, converted, lines, lineNum, out bool continueWhile);

                        if (continueWhile)
                        {
                            continue;
                        }
                    }
                }

                // Revert "DorbevoGlobalScope." as needed:
                if (currentLine.IndexOf('.') > -1 && currentLine.Length > "DorbevoGlobalScope".Length)
                    currentLine = CodeText.ReplaceCode(currentLine, "DorbevoGlobalScope.", "global::", true, true);

                if (!isComment)
                {
                    Options.Replacements.Apply(ref currentLine, lines, lineNum);
                }

                // A line merged into earlier output is not appended again, and its separated
                // comment is not added either.
                if (LineMerger.TryMergeLine(currentLine, converted))
                {
                    continue;
                }

                if (converted.Length == 0)
                {
                    converted.Append(currentLine);
                }
                else
                {
                    converted.Append("\r\n" + currentLine);
                }

                if (comment.Length > 0)
                {
                    converted.Append(" " + Options.PythonOptions.FormatComment("#" + comment));
                }
            }
            catch
            {
                ConversionMessages.AddConversionError(converted);
            }
        }

        string convertedJava = converted.ToString();

        // Post-processing works on the whole joined text, after every line has been emitted.
        PostProcessing.Finish(ref convertedJava);

        ConversionState.CurrentLine = "";
        if (isTracing)
        {
            Diagnostics.LogTime(fileName, Environment.TickCount - tickCount, "FP");
        }

        // The file header is added only when a file name was given, so a conversion without a name
        // gets none.
        if (fileName.Length > 0 && Options.Replacements.FileHeader.Length > 0)
            convertedJava = Options.Replacements.FileHeader + convertedJava;

        if (ConversionState.IsLimited && !ConversionState.IsSnippet)
            return AppCore.LineLimitNotice + convertedJava;
        else
            return convertedJava;
    }
}
