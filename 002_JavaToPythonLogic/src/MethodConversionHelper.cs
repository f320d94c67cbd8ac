using System;
using System.Collections.Generic;
using System.Linq;

internal static class MethodConversionHelper
{
	/// <summary>
	/// Converts each call argument using the matching parameter type; anyInstanceChanges is set
	/// when any conversion alters an argument outside the varargs part.
	/// </summary>
	public static string ConvertCallArguments (string parameterString, _g374 method, IReadOnlyList<_g2055> cSharpParamItems, string returnTypeName, string returnTypeArgs, out bool anyInstanceChanges)
	{
		anyInstanceChanges = false;
		string convertedParams = "";
		List<string> parameters = _g1270.Copyright_LorriVik_g1306(parameterString, ',', false);
		for (int paramIndex = 0; paramIndex < parameters.Count; paramIndex++)
		{
			if (paramIndex > 0)
			{
				convertedParams += ", ";
			}

			string param = parameters[paramIndex].Trim();

			Copyright_LorriVik_g2041 paramDet;
			if (method._g383)
			{
				bool passedDirectly = false;
				string before, between, after;
				// A single argument at the varargs position that is the last one and passes this
				// test is passed as it is, with no per-element conversion.
				if (paramIndex == method._g382 && paramIndex == parameters.Count - 1 && _g1669._g1377(param, out before, out between, out after, false, false) && after.Length > 0)
				{
					passedDirectly = true;
				}
				if (paramIndex >= method._g382)
				{
					if (! passedDirectly)
					{
						// Every argument at or past the varargs position is converted with the
						// type of the varargs parameter.
						Copyright_LorriVik_g2041 varArgDet = new Copyright_LorriVik_g2041(cSharpParamItems[method._g382]._g367, cSharpParamItems[method._g382]._g2029, "");
						varArgDet._g2048(ref param, false);
					}
					convertedParams += param;
					continue;
				}
			}

			string typeName = cSharpParamItems[paramIndex]._g367;
			string typeArgs = cSharpParamItems[paramIndex]._g2029;
			string typeSuffix = cSharpParamItems[paramIndex]._g389;
			// When the parameter type depends on the return type's type arguments, a specialised
			// type is built; otherwise the parameter's own stored type is used.
			if (_g669._g673(returnTypeArgs, cSharpParamItems[paramIndex]._g2027, returnTypeName, ref typeName, ref typeArgs, ref typeSuffix, false))
			{
				paramDet = new Copyright_LorriVik_g2041(typeName, typeArgs, typeSuffix);
			}
			else
			{
				paramDet = cSharpParamItems[paramIndex]._g2013;
			}
			if (paramDet != null && paramDet._g2048(ref param, false))
			{
				anyInstanceChanges = true;
			}

			convertedParams += param;
		}
		return convertedParams;
	}

	public static void RemoveModifiers (ref string VBnetMethod)
	{
		string modifiers = _g755._g785(VBnetMethod);
		if (modifiers.Length > 0)
		{
			VBnetMethod = _g1270._g1305(VBnetMethod, modifiers + " ", "", false, true);
		}
	}

	/// <summary>
	/// Swaps currentString for otherString inside str, then moves startLine and endLine by the
	/// change in length so they still point at the same text.
	/// </summary>
	public static void UpdateCurrentString (ref string str, string otherString, ref string currentString, ref int currentStringIndex, ref int startLine, ref int endLine)
	{
		if (currentString.Length == 0)
		{
			return;
		}

		if (currentString == _g890._g929 || currentString == _g890._g930)
		{
			str = _g1237._g1242(str, currentStringIndex, currentString.Length, otherString);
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
			if (! _g1669._g1772(currentString, otherString) && _g1669._g1377(currentString, out before, out between, out after, false, false) && _g1669._g1772(before, otherString))
			{
				str = _g1237._g1242(str, currentStringIndex, currentString.Length, otherString);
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
	/// early when AppCore._g43 is set.
	/// </summary>
	public static void ProcessComments (List<string> lines)
	{
		//---------------------------------------
		//PURPOSE: Marks the comment blocks that
		//need to be treated specially later and
		//marks other comments that should be
		//removed from the code.
		//---------------------------------------

		_g405._g409(lines);

		bool tempInsideCommentBlock = false;
		bool doubleSlashesRemoved = false;
		bool addblankline = false;

		bool pyDocStyle = false;
		bool pyCmntStyle = false;
		// The markers look like XML tags built from the configured names, for example <name> and
		// </name>.
		string pyDocMarker = "<" + Options._g807.Copyright_LorriVik_g821 + ">", pyDocMarkerEnd = "</" + Options._g807.Copyright_LorriVik_g821 + ">", pyCmntMarker = "<" + Options._g807._g819 + ">", pyCmntMarkerEnd = "</" + Options._g807._g819 + ">";

		int i = -1;
		while (i < lines.Count - 1)
		{
			if (AppCore._g43)
			{
				return;
			}

			Copyright_LorriVik_g966._g980();
			i++;
			int lineNumber = i;
			string commentStr = lines[i];

			if (pyCmntStyle)
			{
				if (_g1270.Copyright_LorriVik_g1286(commentStr, 0, _g140.Copyright_LorriVik_g141, true, true) && _g1270._g1309(commentStr, pyCmntMarkerEnd, 0, true) > -1)
				{
					pyCmntStyle = false;
				}
				// Every line inside a marked comment region, the closing line included, is
				// replaced with "ignore" so it can be dropped later.
				lines[i] = "ignore";
			}
			else if (pyDocStyle)
			{
				if (_g1270.Copyright_LorriVik_g1286(commentStr, 0, _g140.Copyright_LorriVik_g141, true, true) && _g1270._g1309(commentStr, pyDocMarkerEnd, 0, true) > -1)
				{
					pyDocStyle = false;
					lines[i] = "ignore";
				}
				else
				{
					lines[i] = _g140.Copyright_LorriVik_g151(commentStr);
				}
			}
			else
			{
				if (_g1270.Copyright_LorriVik_g1286(commentStr, 0, _g140.Copyright_LorriVik_g141, true, true))
				{
					// A marker with an empty configured name is never matched, so that style is
					// turned off.
					if (Options._g807._g819.Length > 0 && _g1270._g1309(commentStr, pyCmntMarker, 0, true) > -1)
					{
						pyCmntStyle = true;
						lines[i] = "ignore";
						continue;
					}
					else if (Options._g807.Copyright_LorriVik_g821.Length > 0 && ! tempInsideCommentBlock && _g1270._g1309(commentStr, pyDocMarker, 0, true) > -1)
					{
						int commentDelimiterIndex = _g1237._g1248(commentStr, _g140.Copyright_LorriVik_g141);
						if (_g1270.Copyright_LorriVik_g1286(commentStr, (commentDelimiterIndex + _g140.Copyright_LorriVik_g141.Length), pyDocMarker, true, true))
						{
							pyDocStyle = true;
							lines[i] = "ignore";
							continue;
						}
					}
				}

				if (! tempInsideCommentBlock)
				{
					if (_g1270.Copyright_LorriVik_g1286(commentStr, 0, _g140.Copyright_LorriVik_g141, true, true))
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
				Copyright_LorriVik_g966._g984(lines, i, out int addLines);
				// Lines may have been inserted before i, so i is moved forward to keep commentStr
				// written back to the line it came from.
				i = i + addLines;
				lines[i] = commentStr;
			}
		}

		i = -1;
		while (i < lines.Count - 1)
		{
			if (AppCore._g43)
			{
				return;
			}

			i++;
			int lineNumber = i;
			string commentStr = lines[i];
			if (_g1270.Copyright_LorriVik_g1286(commentStr, 0, _g140.Copyright_LorriVik_g141, true, true))
			{
				Options._g807._g830(commentStr, lines, i, ref lineNumber, ref addblankline);
			}

		}
	}

	private static void ConvertBlockComment (ref string commentStr, List<string> lines, ref int currentIndex, ref bool insideCommentBlock, ref bool doubleSlashesRemoved, out bool blankLineneeded)
	{
		blankLineneeded = false;

		if (insideCommentBlock)
		{
			int endComment = _g1237._g1248(commentStr, "*/");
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
		else if (_g1270._g1309(commentStr, "/*", 0, true) > -1)
		{
			int singleLineIndex = _g140._g147(commentStr);

			int startComment = -1;
			while ((startComment = _g1270._g1309(commentStr, "/*", startComment + 1, true)) > -1)
			{
				if (AppCore._g43)
				{
					return;
				}
				if (singleLineIndex > -1 && singleLineIndex < startComment)
				{
					continue;
				}

				bool atStart;
				if (_g1237._g1244(commentStr.TrimStart(), "/*"))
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

				int endComment = _g1237._g1248(commentStr, "*/", startComment + 2);
				// When one block comment is followed right away by another, the end of the second
				// is used as the end.
				if (endComment > -1 && endComment + 2 < commentStr.Length && _g1237._g1244(commentStr.Substring(endComment + 2), "/*"))
				{
					endComment = _g1237._g1248(commentStr, "*/", endComment + 2);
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
						if (_g1270._g1327(commentStr, startComment - 1) == '{')
						{
							int bracketStart = commentStr.LastIndexOf('{', startComment);
							string tempComment = commentStr.Substring(startComment);
							currentIndex = currentIndex + 1;
							lines.Insert(currentIndex, _g1270.Copyright_LorriVik_g1281(commentStr) + "{");
							currentIndex = currentIndex + 1;
							lines.Insert(currentIndex, _g1270.Copyright_LorriVik_g1281(commentStr) + tempComment);
							commentStr = commentStr.Substring(0, bracketStart).TrimEnd();
							insideCommentBlock = false;
							return;
						}
						commentStr = _g1237._g1242(commentStr, startComment, 2, "//");
					}
				}
				else if (commentStr.Length > endComment + 2 && ! string.IsNullOrWhiteSpace(commentStr.Substring(endComment + 2)))
				{
					if (atStart)
					{
						commentStr = _g1270.Copyright_LorriVik_g1281(commentStr) + commentStr.Substring(endComment + 2).Trim();
					}
					else
					{
						commentStr = commentStr.Substring(0, startComment) + commentStr.Substring(endComment + 2);
						_g1270._g1313(ref commentStr);
					}
				}
				else
				{
					if (atStart)
					{
						commentStr = commentStr.Remove(endComment, 2);
						commentStr = _g1237._g1242(commentStr, startComment, 2, "//");
						blankLineneeded = true;
					}
					else
					{
						commentStr = commentStr.Remove(endComment, 2);
						commentStr = _g1237._g1242(commentStr, startComment, 2, "//");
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
		while (currentIndex < VBnetMethod.Length && (atIndex = _g1237._g1248(VBnetMethod, "@@", currentIndex)) > -1)
		{
			if (AppCore._g43)
			{
				return;
			}
			// The scan stops at a marker inside round brackets, so annotations on parameters are
			// not removed from the method text.
			if (_g107._g119(VBnetMethod, atIndex, _g105.Round))
			{
				break;
			}

			string annotation = _g687._g697(VBnetMethod, atIndex + "@@".Length);
			int startAnnotationText = _g1237._g1248(VBnetMethod, annotation, atIndex);
			if (_g1270._g1325(VBnetMethod, startAnnotationText + annotation.Length) == '(')
			{
				int startParen = _g1270._g1309(VBnetMethod, '(', startAnnotationText);
				int endParen = _g107._g112(VBnetMethod, startParen);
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
		VBnetMethod = _g1270.Copyright_LorriVik_g1281(VBnetMethod) + VBnetMethod.Substring(currentIndex).TrimStart();
		if (annotationsExists)
		{
			Copyright_LorriVik_g966._g988(_g397.Annotations);
		}
		_ = annotations.Length;
	}
}
