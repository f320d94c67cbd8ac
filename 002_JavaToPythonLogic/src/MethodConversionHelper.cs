using System;
using System.Collections.Generic;
using LorriVik_for_Java_To_Python_Logic;
using System.Linq;

internal static class MethodConversionHelper
{
	/// <summary>
	/// Converts each call argument using the matching parameter type; anyInstanceChanges is set
	/// when any conversion alters an argument outside the varargs part.
	/// </summary>
	public static string ConvertCallArguments (string parameterString, MemberInfoCS method, IReadOnlyList<VariableDeclarationInfo> cSharpParamItems, string returnTypeName, string returnTypeArgs, out bool anyInstanceChanges)
	{
		anyInstanceChanges = false;
		string convertedParams = "";
		List<string> parameters = CodeText.SplitOutsideBrackets(parameterString, ',', false);
		for (int paramIndex = 0; paramIndex < parameters.Count; paramIndex++)
		{
			if (paramIndex > 0)
			{
				convertedParams += ", ";
			}

			string param = parameters[paramIndex].Trim();

			VariableTypeConverter paramDet;
			if (method.HasVarArgs)
			{
				bool passedDirectly = false;
				string before, between, after;
				// A single argument at the varargs position that is the last one and passes this
				// test is passed as it is, with no per-element conversion.
				if (paramIndex == method.MinimumArgumentCount && paramIndex == parameters.Count - 1 && TypeAnalyzer.SplitTypeName(param, out before, out between, out after, false, false) && after.Length > 0)
				{
					passedDirectly = true;
				}
				// An array variable passed alone there is spread into the Python *args.
				bool spreadArray = paramIndex == method.MinimumArgumentCount && paramIndex == parameters.Count - 1
					&& (passedDirectly || Identifiers.IsIdentifier(param) && (JavaToPythonLogic.MemberRegistry.Instance.FindVariable(param)?.FileNode?.ArrayBrackets?.Length ?? 0) > 0);
				if (paramIndex >= method.MinimumArgumentCount)
				{
					if (! passedDirectly)
					{
						// Every argument at or past the varargs position is converted with the
						// type of the varargs parameter.
						VariableTypeConverter varArgDet = new VariableTypeConverter(cSharpParamItems[method.MinimumArgumentCount].TypeName, cSharpParamItems[method.MinimumArgumentCount].GenericParameters, "");
						varArgDet.TryConvertValue(ref param, false);
					}
					if (spreadArray)
					{
						param = "*" + param;
						anyInstanceChanges = true;
					}
					convertedParams += param;
					continue;
				}
			}

			string typeName = cSharpParamItems[paramIndex].TypeName;
			string typeArgs = cSharpParamItems[paramIndex].GenericParameters;
			string typeSuffix = cSharpParamItems[paramIndex].ArrayBrackets;
			// When the parameter type depends on the return type's type arguments, a specialised
			// type is built; otherwise the parameter's own stored type is used.
			if (GenericParameterFunctions.ResolveGenerics(returnTypeArgs, cSharpParamItems[paramIndex].DeclaredType, returnTypeName, ref typeName, ref typeArgs, ref typeSuffix, false))
			{
				paramDet = new VariableTypeConverter(typeName, typeArgs, typeSuffix);
			}
			else
			{
				paramDet = cSharpParamItems[paramIndex].TypeConverter;
			}
			if (paramDet != null && paramDet.TryConvertValue(ref param, false))
			{
				anyInstanceChanges = true;
			}

			convertedParams += param;
		}
		return convertedParams;
	}

	public static void RemoveModifiers (ref string VBnetMethod)
	{
		string modifiers = TypeNames.GetAccessModifier(VBnetMethod);
		if (modifiers.Length > 0)
		{
			VBnetMethod = CodeText.ReplaceFirstCode(VBnetMethod, modifiers + " ", "", false, true);
		}
	}

	/// <summary>
	/// Swaps currentString for otherString inside str, then moves startLine and endLine by the
	/// change in length so they still point at the same text.
	/// </summary>
	public static void AdjustStaticQualifier (ref string str, string otherString, ref string currentString, ref int currentStringIndex, ref int startLine, ref int endLine)
	{
		if (currentString.Length == 0)
		{
			return;
		}

		if (currentString == PythonKeywords.Self || currentString == PythonKeywords.Super)
		{
			str = StringHelper.ReplaceAt(str, currentStringIndex, currentString.Length, otherString);
			int changeLength = otherString.Length - currentString.Length;
			startLine += changeLength;
			endLine += changeLength;
			currentString = otherString;
		}
		else
		{
			string before, between, after;
			// Beyond the two special values, the swap happens only when otherString differs from
			// the whole current string but matches the text in front of a split part.
			if (! TypeAnalyzer.IsSameType(currentString, otherString) && TypeAnalyzer.SplitTypeName(currentString, out before, out between, out after, false, false) && TypeAnalyzer.IsSameType(before, otherString))
			{
				str = StringHelper.ReplaceAt(str, currentStringIndex, currentString.Length, otherString);
				int changeLength = otherString.Length - currentString.Length;
				startLine += changeLength;
				endLine += changeLength;
				currentString = otherString;
			}
		}

		return;
	}

	/// <summary>
	/// Runs two passes over the lines. The first reshapes block comments and marks lines for
	/// removal. The second hands each line comment to the configured handler. Either pass stops
	/// early when AppCore.IsAborted is set.
	/// </summary>
	public static void ProcessComments (List<string> lines)
	{
		//---------------------------------------
		//PURPOSE: Marks the comment blocks that
		//need to be treated specially later and
		//marks other comments that should be
		//removed from the code.
		//---------------------------------------

		StatementRecognizer.StripCommentDecoration(lines);

		bool tempInsideCommentBlock = false;
		bool doubleSlashesRemoved = false;
		bool addblankline = false;

		bool pyDocStyle = false;
		bool pyCmntStyle = false;
		// The markers look like XML tags built from the configured names, for example <name> and
		// </name>.
		string pyDocMarker = "<" + Options.ImportOptions.CommentedOutRegionTag + ">", pyDocMarkerEnd = "</" + Options.ImportOptions.CommentedOutRegionTag + ">", pyCmntMarker = "<" + Options.ImportOptions.RemovedCommentRegionTag + ">", pyCmntMarkerEnd = "</" + Options.ImportOptions.RemovedCommentRegionTag + ">";

		int i = -1;
		while (i < lines.Count - 1)
		{
			if (AppCore.IsAborted)
			{
				return;
			}

			ConversionMessages.ResetLine();
			i++;
			int lineNumber = i;
			string commentStr = lines[i];

			if (pyCmntStyle)
			{
				if (CodeText.MatchesAt(commentStr, 0, CommentHelper.CommentLinePrefix, true, true) && CodeText.IndexOfOutsideLiterals(commentStr, pyCmntMarkerEnd, 0, true) > -1)
				{
					pyCmntStyle = false;
				}
				// Every line inside a marked comment region, the closing line included, is
				// replaced with "ignore" so it can be dropped later.
				lines[i] = "ignore";
			}
			else if (pyDocStyle)
			{
				if (CodeText.MatchesAt(commentStr, 0, CommentHelper.CommentLinePrefix, true, true) && CodeText.IndexOfOutsideLiterals(commentStr, pyDocMarkerEnd, 0, true) > -1)
				{
					pyDocStyle = false;
					lines[i] = "ignore";
				}
				else
				{
					lines[i] = CommentHelper.CommentOut(commentStr);
				}
			}
			else
			{
				if (CodeText.MatchesAt(commentStr, 0, CommentHelper.CommentLinePrefix, true, true))
				{
					// A marker with an empty configured name is never matched, so that style is
					// turned off.
					if (Options.ImportOptions.RemovedCommentRegionTag.Length > 0 && CodeText.IndexOfOutsideLiterals(commentStr, pyCmntMarker, 0, true) > -1)
					{
						pyCmntStyle = true;
						lines[i] = "ignore";
						continue;
					}
					else if (Options.ImportOptions.CommentedOutRegionTag.Length > 0 && ! tempInsideCommentBlock && CodeText.IndexOfOutsideLiterals(commentStr, pyDocMarker, 0, true) > -1)
					{
						int commentDelimiterIndex = StringHelper.IndexOf(commentStr, CommentHelper.CommentLinePrefix);
						if (CodeText.MatchesAt(commentStr, (commentDelimiterIndex + CommentHelper.CommentLinePrefix.Length), pyDocMarker, true, true))
						{
							pyDocStyle = true;
							lines[i] = "ignore";
							continue;
						}
					}
				}

				if (! tempInsideCommentBlock)
				{
					if (CodeText.MatchesAt(commentStr, 0, CommentHelper.CommentLinePrefix, true, true))
					{
						continue;
					}

					if (commentStr.Trim() == "/**/")
					{
						lines[i] = "ignore";
						continue;
					}
				}
				ConvertBlockComment(ref commentStr, lines, ref lineNumber, ref tempInsideCommentBlock, ref doubleSlashesRemoved, out bool blankLineNeeded);
				ConversionMessages.InsertMessagesBefore(lines, i, out int addLines);
				// Lines may have been inserted before i, so i is moved forward to keep commentStr
				// written back to the line it came from.
				i = i + addLines;
				lines[i] = commentStr;
			}
		}

		i = -1;
		while (i < lines.Count - 1)
		{
			if (AppCore.IsAborted)
			{
				return;
			}

			i++;
			int lineNumber = i;
			string commentStr = lines[i];
			if (CodeText.MatchesAt(commentStr, 0, CommentHelper.CommentLinePrefix, true, true))
			{
				Options.ImportOptions.ProcessCommentLine(commentStr, lines, i, ref lineNumber, ref addblankline);
			}

		}
	}

	private static void ConvertBlockComment (ref string commentStr, List<string> lines, ref int currentIndex, ref bool insideCommentBlock, ref bool doubleSlashesRemoved, out bool blankLineneeded)
	{
		blankLineneeded = false;

		if (insideCommentBlock)
		{
			int endComment = StringHelper.IndexOf(commentStr, "*/");
			if (endComment > -1)
			{
				commentStr = commentStr.Remove(endComment, 2);
				commentStr = "//" + commentStr;
				blankLineneeded = true;
				insideCommentBlock = false;
				doubleSlashesRemoved = false;
			}
			else
			{
				commentStr = "//" + commentStr;
				blankLineneeded = true;
			}
		}
		else if (CodeText.IndexOfOutsideLiterals(commentStr, "/*", 0, true) > -1)
		{
			int singleLineIndex = CommentHelper.IndexOfComment(commentStr);

			int startComment = -1;
			while ((startComment = CodeText.IndexOfOutsideLiterals(commentStr, "/*", startComment + 1, true)) > -1)
			{
				if (AppCore.IsAborted)
				{
					return;
				}
				if (singleLineIndex > -1 && singleLineIndex < startComment)
				{
					continue;
				}

				bool atStart;
				if (StringHelper.StartsWithOrdinal(commentStr.TrimStart(), "/*"))
				{
					atStart = true;
				}
				else
				{
					if (commentStr[startComment - 1] == '/')
					{
						return;
					}
					atStart = false;
				}

				int endComment = StringHelper.IndexOf(commentStr, "*/", startComment + 2);
				// When one block comment is followed right away by another, the end of the second
				// is used as the end.
				if (endComment > -1 && endComment + 2 < commentStr.Length && StringHelper.StartsWithOrdinal(commentStr.Substring(endComment + 2), "/*"))
				{
					endComment = StringHelper.IndexOf(commentStr, "*/", endComment + 2);
				}
				if (endComment == - 1)
				{
					insideCommentBlock = true;
					if (atStart)
					{
						if (doubleSlashesRemoved)
						{
							commentStr = "//" + commentStr.Remove(startComment, 2);
						}
						else
						{
							commentStr = "//" + commentStr.Remove(startComment, 2);
							doubleSlashesRemoved = true;
						}
						blankLineneeded = true;
					}
					else
					{
						// An opening brace just before an unclosed comment is moved onto its own
						// inserted line, with the comment on the line after it, and both lines
						// keep the original indentation.
						if (CodeText.PreviousNonSpaceChar(commentStr, startComment - 1) == '{')
						{
							int bracketStart = commentStr.LastIndexOf('{', startComment);
							string tempComment = commentStr.Substring(startComment);
							currentIndex = currentIndex + 1;
							lines.Insert(currentIndex, CodeText.GetIndent(commentStr) + "{");
							currentIndex = currentIndex + 1;
							lines.Insert(currentIndex, CodeText.GetIndent(commentStr) + tempComment);
							commentStr = commentStr.Substring(0, bracketStart).TrimEnd();
							insideCommentBlock = false;
							return;
						}
						commentStr = StringHelper.ReplaceAt(commentStr, startComment, 2, "//");
					}
				}
				else if (commentStr.Length > endComment + 2 && ! string.IsNullOrWhiteSpace(commentStr.Substring(endComment + 2)))
				{
					if (atStart)
					{
						commentStr = CodeText.GetIndent(commentStr) + commentStr.Substring(endComment + 2).Trim();
					}
					else
					{
						commentStr = commentStr.Substring(0, startComment) + commentStr.Substring(endComment + 2);
						CodeText.CollapseSpaces(ref commentStr);
					}
				}
				else
				{
					if (atStart)
					{
						commentStr = commentStr.Remove(endComment, 2);
						commentStr = StringHelper.ReplaceAt(commentStr, startComment, 2, "//");
						blankLineneeded = true;
					}
					else
					{
						commentStr = commentStr.Remove(endComment, 2);
						commentStr = StringHelper.ReplaceAt(commentStr, startComment, 2, "//");
					}
				}
			}
		}
	}

	/// <summary>
	/// Removes the leading "@@"-style annotations and reports them. Override alone is not reported;
	/// every other annotation is, including any annotation with arguments.
	/// </summary>
	public static void ExtractAnnotations (ref string VBnetMethod, out string annotations, out bool overrideExists, out bool functionalInterfaceExists)
	{
		annotations = "";
		overrideExists = false;
		functionalInterfaceExists = false;

		bool annotationsExists = false;

		int atIndex;
		int currentIndex = 0;
		while (currentIndex < VBnetMethod.Length && (atIndex = StringHelper.IndexOf(VBnetMethod, "@@", currentIndex)) > -1)
		{
			if (AppCore.IsAborted)
			{
				return;
			}
			// The scan stops at a marker inside round brackets, so annotations on parameters are
			// not removed from the method text.
			if (Brackets.IsInsideBrackets(VBnetMethod, atIndex, BracketType.Round))
			{
				break;
			}

			string annotation = Identifiers.GetQualifiedIdentifier(VBnetMethod, atIndex + "@@".Length);
			int startAnnotationText = StringHelper.IndexOf(VBnetMethod, annotation, atIndex);
			if (CodeText.NextNonSpaceChar(VBnetMethod, startAnnotationText + annotation.Length) == '(')
			{
				int startParen = CodeText.IndexOfOutsideLiterals(VBnetMethod, '(', startAnnotationText);
				int endParen = Brackets.FindClosingBracket(VBnetMethod, startParen);
				annotationsExists = true;
				currentIndex = endParen + 1;
			}
			else
			{
				currentIndex = startAnnotationText + annotation.Length;
				if (annotation == "Override" || annotation == "java.lang.Override")
				{
					overrideExists = true;
				}
				else if (annotation == "FunctionalInterface" || annotation == "java.lang.FunctionalInterface")
				{
					functionalInterfaceExists = true;
					annotationsExists = true;
				}
				else
				{
					annotationsExists = true;
				}
			}
		}

		// The text before currentIndex is dropped but its leading indentation is kept.
		VBnetMethod = CodeText.GetIndent(VBnetMethod) + VBnetMethod.Substring(currentIndex).TrimStart();
		if (annotationsExists)
		{
			ConversionMessages.AddMessage(MessageKind.Annotations);
		}
		_ = annotations.Length;
	}
}
