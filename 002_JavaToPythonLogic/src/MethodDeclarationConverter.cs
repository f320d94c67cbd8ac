using JavaToPythonLogicCS;
using JavaToPythonLogic;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Turns one Java method or constructor declaration into a Python-style signature in place,
/// stripping strictfp, synchronized, throws clauses and modifiers and reporting each unsupported
/// feature it removes.
/// </summary>
internal static class MethodDeclarationConverter
{
	public static void ConvertMethodDeclaration (ref string VBnetMethod, string originalReturnType, bool keepModifiers, out bool isSynchronized, out string methodReturnType, out ParsedType methodReturnTypeObj, bool convertTypes, ConversionContext item, out int anonymousClassParamCount, bool isConstructor)
	{
		methodReturnType = TypeNames.GetMethodName(VBnetMethod);
		methodReturnTypeObj = null;
		anonymousClassParamCount = 0;

		// Constructors skip the strictfp and synchronized checks, so these features are reported
		// only for ordinary methods.
		if (! isConstructor && CodeText.IndexOfWord(VBnetMethod, "strictfp ", 0, true) > -1)
		{
			VBnetMethod = CodeText.ReplaceFirstCode(VBnetMethod, "strictfp ", "", false, true);
			ConversionMessages.AddMessage(MessageKind.Strictfp);
		}

		// The search looks for "synchronized" with no trailing space but removes "synchronized "
		// with one, so a keyword directly followed by another character is flagged without being
		// stripped.
		if (! isConstructor && CodeText.IndexOfWord(VBnetMethod, "synchronized", 0, true) > -1)
		{
			VBnetMethod = CodeText.ReplaceFirstCode(VBnetMethod, "synchronized ", "", false, true);
			isSynchronized = true;
			ConversionMessages.AddMessage(MessageKind.SynchronizedMethod);
		}
		else
		{
			isSynchronized = false;
		}

		// Everything from the throws keyword onward is cut off, so this has to run before the
		// parameter list and return type are parsed.
		int throwsIndex = CodeText.IndexOfOutsideLiterals(VBnetMethod, Keywords.Throws, 0, true);
		if (throwsIndex > -1)
		{
			//remove the throws clause
			VBnetMethod = VBnetMethod.Substring(0, throwsIndex).TrimEnd();
			ConversionMessages.AddMessage(MessageKind.MethodThrowsClause);
		}

		//remove the modifiers
		string modifiers = TypeNames.GetOtherModifiers(VBnetMethod);
		if (modifiers.Length > 0)
		{
			// When the modifiers sit between spaces they collapse to one space, which keeps the
			// neighbouring tokens apart; otherwise they are removed outright.
			if (CodeText.IndexOfOutsideLiterals(VBnetMethod, " " + modifiers + " ", 0, true) > -1)
			{
				VBnetMethod = CodeText.ReplaceCode(VBnetMethod, " " + modifiers + " ", " ", false, true);
			}
			else
			{
				VBnetMethod = CodeText.ReplaceCode(VBnetMethod, modifiers, "", false, true);
			}
		}

		int startParen = VBnetMethod.IndexOf('(');
		int endParen;
		if (startParen > -1)
		{
			//convert the parameter list
			endParen = Brackets.FindClosingBracket(VBnetMethod, startParen);
			if (endParen > -1)
			{
				string convertedParams = MethodDeclarationConverter.ConvertParameters(Brackets.GetInnerText(VBnetMethod, startParen, endParen), convertTypes, false, -1, item);
				if (convertedParams.Length > 0)
				{
					VBnetMethod = StringHelper.ReplaceAt(VBnetMethod, startParen + 1, endParen - startParen - 1, convertedParams);
					// The count comes from the rewritten list, so a declaration with no parameters
					// leaves it at zero.
					anonymousClassParamCount = CodeText.SplitOutsideBrackets(convertedParams, ',', false).Count;
				}
			}
		}

		//move the generic type parameters to just before the parameter list
		int lessThanIndex = VBnetMethod.IndexOf('<');
		// Only a type-parameter list that comes before the opening parenthesis is moved; a '<'
		// inside the parameters belongs to a parameter type.
		if (lessThanIndex > -1 && lessThanIndex < startParen)
		{
			int tempGreaterIndex = Brackets.FindClosingAngle(VBnetMethod, lessThanIndex);
			if (tempGreaterIndex > -1 && TypeNames.HasOnlyModifiers(VBnetMethod.Substring(0, lessThanIndex).Trim()))
			{
				if (VBnetMethod[tempGreaterIndex + 1] == ' ')
				{
					if (lessThanIndex <= 0 || VBnetMethod[lessThanIndex - 1] != ' ')
					{
						//remove space
						VBnetMethod = VBnetMethod.Remove(tempGreaterIndex + 1, 1);
						// Removing a character before the parenthesis moves it one place left, so
						// startParen is kept in step before the insert below.
						startParen--;
					}
				}

				string greaterThan = VBnetMethod.Substring(lessThanIndex, 1 + tempGreaterIndex - lessThanIndex);
				// The insert comes before the remove because startParen is counted on the
				// unshortened string; removing first would move the parenthesis and the insert
				// would land in the wrong place.
				VBnetMethod = VBnetMethod.Insert(startParen, greaterThan);
				VBnetMethod = VBnetMethod.Remove(lessThanIndex, greaterThan.Length);
				if (VBnetMethod[lessThanIndex] == ' ')
				{
					VBnetMethod = VBnetMethod.Remove(lessThanIndex, 1);
				}

				if (lessThanIndex > 0 && VBnetMethod[lessThanIndex - 1] != ' ')
				{
					VBnetMethod = VBnetMethod.Insert(lessThanIndex, " ");
				}

				CodeText.CollapseSpaces(ref VBnetMethod);

				// The move shifts the parenthesis, so its position is found again.
				startParen = VBnetMethod.IndexOf('(');
			}
		}

		if (isConstructor && originalReturnType.Length == 0)
		{
			ConversionMessages.AddMessage(MessageKind.ConstructorOutsideOfClass);
		}

		if (! keepModifiers)
		{
			MethodConversionHelper.RemoveModifiers(ref VBnetMethod);
		}

		if (! isConstructor)
		{
			//get the return type
			string returnType = TypeNames.GetReturnType(VBnetMethod);
			if (returnType.Length == 0)
			{
				if (Options.PythonOptions.IncludeTypeHints)
				{
					// With an empty return type the annotation is always "None", and a leftover
					// "void " is removed.
					VBnetMethod = VBnetMethod + " -:> None";
				}
				VBnetMethod = CodeText.ReplaceFirstCode(VBnetMethod, "void ", "", false, true);
			}
			else
			{
				CodeParser.SplitDeclaredType(returnType, out string typeName, out string typeArgs, out string arrayBrackets);
				methodReturnTypeObj = new ParsedType(typeName, typeArgs, arrayBrackets);
				if (Options.PythonOptions.IncludeTypeHints)
				{
					string gtrThan = " -:> " + Common.PythonTypeHint(typeName, typeArgs, arrayBrackets, item, false);
					VBnetMethod = VBnetMethod + gtrThan;
				}
				// The return type is removed only after its annotation has been built from the
				// parsed name, arguments and brackets.
				VBnetMethod = CodeText.ReplaceFirstCode(VBnetMethod, returnType + " ", "", false, true);
			}
			CodeText.CollapseSpaces(ref VBnetMethod);
		}
	}

	/// <summary>
	/// Splits a comma-separated Java parameter list and rebuilds it as names, each with an optional
	/// "*" for varargs and an optional type hint; an empty input gives an empty result.
	/// </summary>
	public static string ConvertParameters (string _params, bool convertTypes, bool useMatchParamCount, int matchParamCount, ConversionContext item)
	{
		if (_params.Length > 0)
		{
			List<string> paramList = CodeText.SplitOutsideBrackets(_params, ',', false);
			string temp = "";
			for (int i = 0; i < paramList.Count; i++)
			{
				if (i > 0)
				{
					temp = temp + ", ";
				}
				string paramTemp = paramList[i].Trim();
				string paramName, paramArrayBrackets, paramTypeArgs, paramType;
				bool isVarArg, isFinal;
				if (SeparateType(ref paramTemp, out paramName, out paramArrayBrackets, out paramTypeArgs, out paramType, out isVarArg, out isFinal))
				{
					if (isFinal && ! JavaClassTracker.Instance.IsSourceInfoPass)
					{
						ConversionMessages.AddMessage(MessageKind.FinalParameter);
					}

					// Type arguments are dropped from a plain java.lang.Class parameter but kept
					// on Class arrays.
					if (paramTypeArgs.Length > 0 && paramType == "java.lang.Class" && paramArrayBrackets.Length == 0)
					{
						paramTypeArgs = "";
					}

					if (convertTypes)
					{
						MemberDataCS dtType = MemberRegistry.Instance.AddLocalVariable(paramName, useMatchParamCount ? matchParamCount : 0, false, paramTypeArgs, paramArrayBrackets, paramType);
						if (dtType != null && dtType.ReplacementName.Length > 0)
						{
							paramName = dtType.ReplacementName;
						}
					}
				}
				else
				{
					// When the parameter cannot be split into a type and a name, the trimmed text
					// is used unchanged as the name.
					paramName = paramTemp;
				}

				if (isVarArg)
				{
					temp = temp + "*" + paramName.Trim();
				}
				else
				{
					temp = temp + paramName.Trim();
				}

				if (Options.PythonOptions.IncludeTypeHints)
				{
					string ptrType = ": " + Common.PythonTypeHint(paramType, paramTypeArgs, paramArrayBrackets, item, false);
					temp = temp + ptrType;
				}
			}
			return temp;
		}
		return "";
	}

	/// <summary>
	/// Splits one parameter into type, type arguments, array brackets and name, and notes final and
	/// varargs; it returns false when no name can be found.
	/// </summary>
	public static bool SeparateType (ref string _param, out string pName, out string pArrayBrackets, out string pTypeArgs, out string pType, out bool isParamArray, out bool isFinal)
	{
		pTypeArgs = "";

		isParamArray = false;
		isFinal = false;

		MethodConversionHelper.ExtractAnnotations(ref _param, out string annotations, out bool overrideExists, out bool functionalInterfaceExists);

		if (CodeText.IndexOfWord(_param, Keywords.Final, 0, true) > -1)
		{
			isFinal = true;
			_param = CodeText.ReplaceFirstCode(_param, Keywords.Final, "", false, true);
		}

		_param = _param.Trim();

		if (_param.Contains("..."))
		{
			int varArgsIndex = StringHelper.IndexOf(_param, "...");
			string temp = _param.Substring(0, varArgsIndex).Trim();
			pName = _param.Substring(varArgsIndex + "...".Length).Trim();
			isParamArray = true;

			string tempParam;
			if (temp.EndsWith(']'))
			{
				int startBracket = Brackets.FindStartOfBracketGroups(temp, temp.Length - 1);
				string tempArrayBrackets = temp.Substring(startBracket);

				tempParam = temp.Substring(0, startBracket).TrimEnd();
				// A varargs parameter gets an extra array dimension ahead of any declared
				// brackets, so "int[]... x" gives "[][]".
				pArrayBrackets = "[]" + tempArrayBrackets;
			}
			else
			{
				pArrayBrackets = "[]";
				tempParam = temp;
			}
			// The type is taken from temp, so brackets written before "..." stay in the type name
			// whenever type arguments are present.
			int lessThanIndex = temp.IndexOf('<');
			if (lessThanIndex > -1)
			{
				pType = temp.Substring(0, lessThanIndex).TrimEnd();

				int tempGreaterIndex = Brackets.FindClosingAngle(temp, lessThanIndex);
				if (tempGreaterIndex > -1)
				{
					pTypeArgs = temp.Substring(lessThanIndex, 1 + tempGreaterIndex - lessThanIndex);
				}
			}
			else
			{
				pType = tempParam;
			}

			return true;
		}

		Common.SplitDeclaration(_param, out pType, out pTypeArgs, out pArrayBrackets, out string remainderString);

		remainderString = remainderString.Trim();

		pName = Identifiers.GetIdentifier(remainderString, 0);
		if (pName.Length == 0)
		{
			return false;
		}
		// Whatever follows the name is checked for C-style brackets such as "int x[]", and these
		// become the array brackets.
		string remainderString2 = remainderString.Trim().Substring(pName.Length);
		if (CodeText.MatchesAt(remainderString2, 0, '[', true))
		{
			remainderString2 = remainderString2.TrimStart();
			int endBracket = Brackets.FindEndOfBracketGroups(remainderString2, 0);
			if (endBracket > -1)
			{
				pArrayBrackets = remainderString2.Substring(0, endBracket + 1);
			}
		}

		return true;
	}
}
