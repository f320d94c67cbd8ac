/*
 * Rewrites Java call arguments, method headers and comment lines into Python-style text. Call
 * arguments are split at top-level commas and each is converted with its parameter's type, with a
 * lone array at the varargs position spread as *args. Comment handling runs two passes over a
 * shared line list: the first reshapes block comments and replaces lines in marked regions with
 * "ignore", and the second hands the line comments that result to the configured handler.
 * Annotation extraction strips leading annotations from a header and reports Override and
 * FunctionalInterface to the caller.
 */
using System.Collections.Generic;
using LorriVik_for_Java_To_Python_Logic;

internal static class MethodConversionHelper
{
	/// <summary>
	/// Converts each call argument using the matching parameter type; changed is set when any
	/// conversion alters an argument outside the varargs part, or when an array argument is spread
	/// into *args.
	/// </summary>
	public static string ConvertCallArguments (string argumentText, MemberInfoCS method, IReadOnlyList<VariableDeclarationInfo> declaredParameters, string qualifier, string typeArguments, out bool changed)
	{
		changed = false;
		string convertedParams = "";
		// Splitting only outside brackets keeps commas inside nested calls, generics or array
		// initializers within a single argument.
		List<string> parameters = CodeText.SplitOutsideBrackets(argumentText, ',', false);
		for (int paramIndex = 0; paramIndex < parameters.Count; paramIndex++)
		{
			if (paramIndex > 0)
			{
				convertedParams += ", ";
			}

			string param = parameters[paramIndex].Trim();

			VariableTypeConverter parameterConverter;
			if (method.HasVarArgs)
			{
				bool passedDirectly = false;
				// Direct passing applies only to the last argument sitting exactly at the varargs
				// position, and only when SplitTypeName succeeds and leaves a non-empty trailing
				// part.
				if (paramIndex == method.MinimumArgumentCount && paramIndex == parameters.Count - 1 && TypeAnalyzer.SplitTypeName(param, out _, out _, out string after, false, false) && after.Length > 0)
				{
					passedDirectly = true;
				}
				// An array variable passed alone there is spread into the Python *args.
				bool spreadArray = paramIndex == method.MinimumArgumentCount && paramIndex == parameters.Count - 1
					&& (passedDirectly || Identifiers.IsIdentifier(param) && (JavaToPythonLogic.MemberRegistry.Instance.FindVariable(param)?.FileNode?.ArrayBrackets?.Length ?? 0) > 0);
				// Every argument at or past MinimumArgumentCount uses the declared varargs
				// parameter's type; with MinimumArgumentCount 1 and arguments "a, b, c", a uses
				// parameter 0's type while b and c both use parameter 1's. These conversions never
				// set changed unless the argument is spread.
				if (paramIndex >= method.MinimumArgumentCount)
				{
					if (! passedDirectly)
					{
						VariableTypeConverter varArgConverter = new VariableTypeConverter(declaredParameters[method.MinimumArgumentCount].TypeName, declaredParameters[method.MinimumArgumentCount].GenericParameters, "");
						varArgConverter.TryConvertValue(ref param, false);
					}
					if (spreadArray)
					{
						param = "*" + param;
						changed = true;
					}
					convertedParams += param;
					continue;
				}
			}

			string typeName = declaredParameters[paramIndex].TypeName;
			string typeArgs = declaredParameters[paramIndex].GenericParameters;
			string typeSuffix = declaredParameters[paramIndex].ArrayBrackets;
			// Generic parameters are resolved against the call's type arguments and qualifier;
			// when nothing resolves, the converter precomputed for the declaration is used as is.
			if (GenericParameterFunctions.ResolveGenerics(typeArguments, declaredParameters[paramIndex].DeclaredType, qualifier, ref typeName, ref typeArgs, ref typeSuffix, false))
			{
				parameterConverter = new VariableTypeConverter(typeName, typeArgs, typeSuffix);
			}
			else
			{
				parameterConverter = declaredParameters[paramIndex].TypeConverter;
			}
			// A parameter with no converter leaves the argument text unchanged.
			if (parameterConverter != null && parameterConverter.TryConvertValue(ref param, false))
			{
				changed = true;
			}

			convertedParams += param;
		}
		return convertedParams;
	}

	public static void RemoveModifiers (ref string header)
	{
		// Only the access modifier is taken out, together with the space after it, and only its
		// first occurrence.
		string modifiers = TypeNames.GetAccessModifier(header);
		if (modifiers.Length > 0)
		{
			header = CodeText.ReplaceFirstCode(header, modifiers + " ", "", false, true);
		}
	}

	/// <summary>
	/// Swaps qualifier for className inside line, then moves position and end by the change in
	/// length so they still point at the same text.
	/// </summary>
	public static void AdjustStaticQualifier (ref string line, string className, ref string qualifier, ref int qualifierStart, ref int position, ref int end)
	{
		// An empty qualifier means an unqualified call, so line, position and end stay untouched.
		if (qualifier.Length == 0)
		{
			return;
		}

		if (qualifier == PythonKeywords.Self || qualifier == PythonKeywords.Super)
		{
			// The positions shift by the length difference; a 4-character qualifier replaced by a
			// 5-character class name moves position and end right by 1.
			line = StringHelper.ReplaceAt(line, qualifierStart, qualifier.Length, className);
			int changeLength = className.Length - qualifier.Length;
			position += changeLength;
			end += changeLength;
			qualifier = className;
		}
		else
		{
			// Beyond the two special values, the swap happens only when className differs from
			// the whole qualifier but matches the text in front of a split part.
			if (! TypeAnalyzer.IsSameType(qualifier, className) && TypeAnalyzer.SplitTypeName(qualifier, out string before, out _, out _, false, false) && TypeAnalyzer.IsSameType(before, className))
			{
				line = StringHelper.ReplaceAt(line, qualifierStart, qualifier.Length, className);
				int changeLength = className.Length - qualifier.Length;
				position += changeLength;
				end += changeLength;
				qualifier = className;
			}
		}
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

		bool insideCommentBlock = false;
		bool doubleSlashesRemoved = false;
		bool addblankline = false;

		bool pyDocStyle = false;
		bool pyCmntStyle = false;
		string pyDocMarker = "<" + Options.ImportOptions.CommentedOutRegionTag + ">", pyDocMarkerEnd = "</" + Options.ImportOptions.CommentedOutRegionTag + ">", pyCmntMarker = "<" + Options.ImportOptions.RemovedCommentRegionTag + ">", pyCmntMarkerEnd = "</" + Options.ImportOptions.RemovedCommentRegionTag + ">";

		int i = -1;
		// The bound is re-read every pass because converting a line can insert message lines or
		// split a brace onto new lines.
		while (i < lines.Count - 1)
		{
			if (AppCore.IsAborted)
			{
				return;
			}

			// Messages are collected per line so that only those raised while converting this line
			// are inserted above it.
			ConversionMessages.ResetLine();
			i++;
			int lineNumber = i;
			string commentStr = lines[i];

			// Inside a removed-comment region every line, the closing-marker line included,
			// becomes "ignore".
			if (pyCmntStyle)
			{
				if (CodeText.MatchesAt(commentStr, 0, CommentHelper.CommentLinePrefix, true, true) && CodeText.IndexOfOutsideLiterals(commentStr, pyCmntMarkerEnd, 0, true) > -1)
				{
					pyCmntStyle = false;
				}
				lines[i] = "ignore";
			}
			else if (pyDocStyle)
			{
				// In a commented-out region the closing-marker line is dropped, and every line
				// before it is commented out.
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
					// A region opens only when its tag is configured; an empty tag would make the
					// marker an empty pair of angle brackets.
					if (Options.ImportOptions.RemovedCommentRegionTag.Length > 0 && CodeText.IndexOfOutsideLiterals(commentStr, pyCmntMarker, 0, true) > -1)
					{
						pyCmntStyle = true;
						lines[i] = "ignore";
						continue;
					}
					else if (Options.ImportOptions.CommentedOutRegionTag.Length > 0 && ! insideCommentBlock && CodeText.IndexOfOutsideLiterals(commentStr, pyDocMarker, 0, true) > -1)
					{
						int commentDelimiterIndex = StringHelper.IndexOf(commentStr, CommentHelper.CommentLinePrefix);
						// The commented-out region starts only when its marker comes directly
						// after the line comment prefix, not elsewhere in the comment.
						if (CodeText.MatchesAt(commentStr, (commentDelimiterIndex + CommentHelper.CommentLinePrefix.Length), pyDocMarker, true, true))
						{
							pyDocStyle = true;
							lines[i] = "ignore";
							continue;
						}
					}
				}

				if (! insideCommentBlock)
				{
					// Outside a block, plain line comments are left for the second pass.
					if (CodeText.MatchesAt(commentStr, 0, CommentHelper.CommentLinePrefix, true, true))
					{
						continue;
					}

					// An empty block comment carries nothing and is dropped.
					if (commentStr.Trim() == "/**/")
					{
						lines[i] = "ignore";
						continue;
					}
				}
				ConvertBlockComment(ref commentStr, lines, ref lineNumber, ref insideCommentBlock, ref doubleSlashesRemoved, out _);
				ConversionMessages.InsertMessagesBefore(lines, i, out int addLines);
				// Inserted message lines push the converted line down, so i is advanced by their
				// count to write the result back to the right slot.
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
				// The handler receives the whole list and index, so it can edit neighbouring lines
				// as well as this one.
				Options.ImportOptions.ProcessCommentLine(commentStr, lines, i, ref lineNumber, ref addblankline);
			}

		}
	}

	private static void ConvertBlockComment (ref string commentStr, List<string> lines, ref int currentIndex, ref bool insideCommentBlock, ref bool doubleSlashesRemoved, out bool blankLineNeeded)
	{
		blankLineNeeded = false;

		if (insideCommentBlock)
		{
			int endComment = StringHelper.IndexOf(commentStr, "*/");
			if (endComment > -1)
			{
				commentStr = commentStr.Remove(endComment, 2);
				commentStr = "//" + commentStr;
				blankLineNeeded = true;
				insideCommentBlock = false;
				doubleSlashesRemoved = false;
			}
			else
			{
				commentStr = "//" + commentStr;
				blankLineNeeded = true;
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
						blankLineNeeded = true;
					}
					else
					{
						if (CodeText.PreviousNonSpaceChar(commentStr, startComment - 1) == '{')
						{
							int bracketStart = commentStr.LastIndexOf('{', startComment);
							string commentText = commentStr.Substring(startComment);
							currentIndex = currentIndex + 1;
							lines.Insert(currentIndex, CodeText.GetIndent(commentStr) + "{");
							currentIndex = currentIndex + 1;
							lines.Insert(currentIndex, CodeText.GetIndent(commentStr) + commentText);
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
						blankLineNeeded = true;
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

	public static void ExtractAnnotations (ref string text, out string annotations, out bool overrideExists, out bool functionalInterfaceExists)
	{
		annotations = "";
		overrideExists = false;
		functionalInterfaceExists = false;

		bool annotationsExists = false;

		int atIndex;
		int currentIndex = 0;
		// Scanning continues past each annotation and stops at the first text that is no longer an
		// annotation; currentIndex marks where the kept text begins.
		while (currentIndex < text.Length && (atIndex = StringHelper.IndexOf(text, "@@", currentIndex)) > -1)
		{
			if (AppCore.IsAborted)
			{
				return;
			}
			// A marker inside round brackets belongs to a parameter or argument, not to the header
			// being scanned.
			if (Brackets.IsInsideBrackets(text, atIndex, BracketType.Round))
			{
				break;
			}

			string annotation = Identifiers.GetQualifiedIdentifier(text, atIndex + "@@".Length);
			int startAnnotationText = StringHelper.IndexOf(text, annotation, atIndex);
			// An annotation with an argument list is skipped up to its closing parenthesis and
			// always counts as an annotation.
			if (CodeText.NextNonSpaceChar(text, startAnnotationText + annotation.Length) == '(')
			{
				int startParen = CodeText.IndexOfOutsideLiterals(text, '(', startAnnotationText);
				int endParen = Brackets.FindClosingBracket(text, startParen);
				annotationsExists = true;
				currentIndex = endParen + 1;
			}
			else
			{
				currentIndex = startAnnotationText + annotation.Length;
				// Override alone sets only its flag and raises no annotation message.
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

		// For "    @@Override public void f()" the result is "    public void f()", keeping the
		// indent GetIndent returns for the original text.
		text = CodeText.GetIndent(text) + text.Substring(currentIndex).TrimStart();
		if (annotationsExists)
		{
			ConversionMessages.AddMessage(MessageKind.Annotations);
		}
	}
}
