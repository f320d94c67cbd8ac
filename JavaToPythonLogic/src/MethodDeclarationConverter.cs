/*
 * Turns a Java method or constructor header into a Python-style signature. The header is rewritten
 * in a fixed order: strictfp, synchronized, the throws clause and other modifiers are stripped.
 * The parameter list is then converted, generic type parameters are moved before the parenthesis,
 * and the return type is replaced by an optional type hint. Parameters are split into type, type
 * arguments, array brackets and name, and with type conversion on, each name is registered as a
 * local variable that may be renamed.
 */
using JavaToPythonLogicCS;
using JavaToPythonLogic;
using System.Collections.Generic;

internal static class MethodDeclarationConverter
{
	public static void ConvertMethodDeclaration (ref string methodHeader, string className, bool keepModifiers, out bool isSynchronized, out string methodName, out ParsedType methodReturnTypeObj, bool convertTypes, ConversionContext context, out int parameterCount, bool isConstructor)
	{
		methodName = TypeNames.GetMethodName(methodHeader);
		methodReturnTypeObj = null;
		parameterCount = 0;

		// Constructors skip the strictfp and synchronized checks; isSynchronized is then always
		// false.
		if (! isConstructor && CodeText.IndexOfWord(methodHeader, "strictfp ", 0, true) > -1)
		{
			methodHeader = CodeText.ReplaceFirstCode(methodHeader, "strictfp ", "", false, true);
			ConversionMessages.AddMessage(MessageKind.Strictfp);
		}

		if (! isConstructor && CodeText.IndexOfWord(methodHeader, "synchronized", 0, true) > -1)
		{
			methodHeader = CodeText.ReplaceFirstCode(methodHeader, "synchronized ", "", false, true);
			isSynchronized = true;
			ConversionMessages.AddMessage(MessageKind.SynchronizedMethod);
		}
		else
		{
			isSynchronized = false;
		}

		// Everything from the throws keyword onward is dropped, so the clause must be the header's
		// last part.
		int throwsIndex = CodeText.IndexOfOutsideLiterals(methodHeader, Keywords.Throws, 0, true);
		if (throwsIndex > -1)
		{
			//remove the throws clause
			methodHeader = methodHeader.Substring(0, throwsIndex).TrimEnd();
			ConversionMessages.AddMessage(MessageKind.MethodThrowsClause);
		}

		//remove the modifiers
		string modifiers = TypeNames.GetOtherModifiers(methodHeader);
		if (modifiers.Length > 0)
		{
			// Removing the modifier together with its surrounding spaces leaves one space behind
			// and avoids a double gap.
			if (CodeText.IndexOfOutsideLiterals(methodHeader, " " + modifiers + " ", 0, true) > -1)
			{
				methodHeader = CodeText.ReplaceCode(methodHeader, " " + modifiers + " ", " ", false, true);
			}
			else
			{
				methodHeader = CodeText.ReplaceCode(methodHeader, modifiers, "", false, true);
			}
		}

		// startParen is taken before the generics move and is kept in step with later edits,
		// because the type parameters are inserted at this index.
		int startParen = methodHeader.IndexOf('(');
		int endParen;
		if (startParen > -1)
		{
			//convert the parameter list
			endParen = Brackets.FindClosingBracket(methodHeader, startParen);
			if (endParen > -1)
			{
				string convertedParams = MethodDeclarationConverter.ConvertParameters(Brackets.GetInnerText(methodHeader, startParen, endParen), convertTypes, false, -1, context);
				if (convertedParams.Length > 0)
				{
					methodHeader = StringHelper.ReplaceAt(methodHeader, startParen + 1, endParen - startParen - 1, convertedParams);
					// The count comes from the converted text, so a header with an empty parameter
					// list reports 0.
					parameterCount = CodeText.SplitOutsideBrackets(convertedParams, ',', false).Count;
				}
			}
		}

		//move the generic type parameters to just before the parameter list
		int lessThanIndex = methodHeader.IndexOf('<');
		// Moving happens only when the angle brackets come before the parameter list and only
		// modifiers precede them, as in "public <T> T get(...)". After the move it becomes "public
		// T get<T>(...)": the list is inserted at the parenthesis, removed from the front, and the
		// extra space is dropped.
		if (lessThanIndex > -1 && lessThanIndex < startParen)
		{
			int closeAngleIndex = Brackets.FindClosingAngle(methodHeader, lessThanIndex);
			if (closeAngleIndex > -1 && TypeNames.HasOnlyModifiers(methodHeader.Substring(0, lessThanIndex).Trim()))
			{
				// With no space before "<", for example at the start of the header, the space
				// after ">" is removed, and startParen moves back by one to match.
				if (methodHeader[closeAngleIndex + 1] == ' ')
				{
					if (lessThanIndex <= 0 || methodHeader[lessThanIndex - 1] != ' ')
					{
						//remove space
						methodHeader = methodHeader.Remove(closeAngleIndex + 1, 1);
						startParen--;
					}
				}

				string typeParameterList = methodHeader.Substring(lessThanIndex, 1 + closeAngleIndex - lessThanIndex);
				methodHeader = methodHeader.Insert(startParen, typeParameterList);
				methodHeader = methodHeader.Remove(lessThanIndex, typeParameterList.Length);
				if (methodHeader[lessThanIndex] == ' ')
				{
					methodHeader = methodHeader.Remove(lessThanIndex, 1);
				}

				if (lessThanIndex > 0 && methodHeader[lessThanIndex - 1] != ' ')
				{
					methodHeader = methodHeader.Insert(lessThanIndex, " ");
				}

				CodeText.CollapseSpaces(ref methodHeader);
			}
		}

		if (isConstructor && className.Length == 0)
		{
			ConversionMessages.AddMessage(MessageKind.ConstructorOutsideOfClass);
		}

		if (! keepModifiers)
		{
			MethodConversionHelper.RemoveModifiers(ref methodHeader);
		}

		if (! isConstructor)
		{
			//get the return type
			string returnType = TypeNames.GetReturnType(methodHeader);
			// An empty return type is treated as void: the word is removed and, with hints on, a
			// None return hint is appended.
			if (returnType.Length == 0)
			{
				if (Options.PythonOptions.IncludeTypeHints)
				{
					methodHeader = methodHeader + " -:> None";
				}
				methodHeader = CodeText.ReplaceFirstCode(methodHeader, Keywords.Void + " ", "", false, true);
			}
			else
			{
				// The parsed return type is handed back to the caller, while the header keeps only
				// the hint text.
				CodeParser.SplitDeclaredType(returnType, out string typeName, out string typeArgs, out string arrayBrackets);
				methodReturnTypeObj = new ParsedType(typeName, typeArgs, arrayBrackets);
				if (Options.PythonOptions.IncludeTypeHints)
				{
					methodHeader = methodHeader + " -:> " + Common.PythonTypeHint(typeName, typeArgs, arrayBrackets, context, false);
				}
				methodHeader = CodeText.ReplaceFirstCode(methodHeader, returnType + " ", "", false, true);
			}
			CodeText.CollapseSpaces(ref methodHeader);
		}
	}

	public static string ConvertParameters (string parameterList, bool convertTypes, bool useMatchParamCount, int matchParamCount, ConversionContext context)
	{
		if (parameterList.Length > 0)
		{
			List<string> paramList = CodeText.SplitOutsideBrackets(parameterList, ',', false);
			string result = "";
			// Each parameter is converted on its own and re-joined with ", ".
			for (int i = 0; i < paramList.Count; i++)
			{
				if (i > 0)
				{
					result = result + ", ";
				}
				string parameter = paramList[i].Trim();
				if (SeparateType(ref parameter, out string paramName, out string paramArrayBrackets, out string paramTypeArgs, out string paramType, out bool isVarArg, out bool isFinal))
				{
					if (isFinal && ! JavaClassTracker.Instance.IsSourceInfoPass)
					{
						ConversionMessages.AddMessage(MessageKind.FinalParameter);
					}

					// Type arguments are dropped for a non-array java.lang.Class parameter, so the
					// hint is built from the bare type.
					if (paramTypeArgs.Length > 0 && paramType == "java.lang.Class" && paramArrayBrackets.Length == 0)
					{
						paramTypeArgs = "";
					}

					if (convertTypes)
					{
						// matchParamCount reaches the registry only when useMatchParamCount is
						// set; otherwise 0 is passed.
						MemberDataCS variable = MemberRegistry.Instance.AddLocalVariable(paramName, useMatchParamCount ? matchParamCount : 0, false, paramTypeArgs, paramArrayBrackets, paramType);
						if (variable != null && variable.ReplacementName.Length > 0)
						{
							paramName = variable.ReplacementName;
						}
					}
				}
				else
				{
					// A parameter without a readable name is copied whole as the name.
					paramName = parameter;
				}

				if (isVarArg)
				{
					// A varargs parameter becomes a Python star parameter, such as "*args".
					result = result + "*" + paramName.Trim();
				}
				else
				{
					result = result + paramName.Trim();
				}

				if (Options.PythonOptions.IncludeTypeHints)
				{
					result = result + ": " + Common.PythonTypeHint(paramType, paramTypeArgs, paramArrayBrackets, context, false);
				}
			}
			return result;
		}
		return "";
	}

	/// <summary>
	/// Splits one parameter declaration into type, type arguments, array brackets and name,
	/// stripping annotations and final first. It returns false only when a non-varargs parameter
	/// has no identifier after its type.
	/// </summary>
	public static bool SeparateType (ref string parameter, out string pName, out string pArrayBrackets, out string pTypeArgs, out string pType, out bool isVarArgs, out bool isFinal)
	{
		pTypeArgs = "";

		isVarArgs = false;
		isFinal = false;

		MethodConversionHelper.ExtractAnnotations(ref parameter, out _, out _, out _);

		if (CodeText.IndexOfWord(parameter, Keywords.Final, 0, true) > -1)
		{
			isFinal = true;
			parameter = CodeText.ReplaceFirstCode(parameter, Keywords.Final, "", false, true);
		}

		parameter = parameter.Trim();

		// For varargs, the "..." adds one array level; "String... args" gives type String,
		// brackets "[]" and name args, and any brackets written before "..." are added after that
		// level.
		if (parameter.Contains("..."))
		{
			int varArgsIndex = StringHelper.IndexOf(parameter, "...");
			string typeText = parameter.Substring(0, varArgsIndex).Trim();
			pName = parameter.Substring(varArgsIndex + "...".Length).Trim();
			isVarArgs = true;

			string elementType;
			if (typeText.EndsWith(']'))
			{
				int startBracket = Brackets.FindStartOfBracketGroups(typeText, typeText.Length - 1);
				string declaredBrackets = typeText.Substring(startBracket);

				elementType = typeText.Substring(0, startBracket).TrimEnd();
				pArrayBrackets = "[]" + declaredBrackets;
			}
			else
			{
				pArrayBrackets = "[]";
				elementType = typeText;
			}
			// The type is taken from typeText, so brackets written before "..." stay in the type name
			// whenever type arguments are present.
			int lessThanIndex = typeText.IndexOf('<');
			if (lessThanIndex > -1)
			{
				pType = typeText.Substring(0, lessThanIndex).TrimEnd();

				int closeAngleIndex = Brackets.FindClosingAngle(typeText, lessThanIndex);
				if (closeAngleIndex > -1)
				{
					pTypeArgs = typeText.Substring(lessThanIndex, 1 + closeAngleIndex - lessThanIndex);
				}
			}
			else
			{
				pType = elementType;
			}

			return true;
		}

		Common.SplitDeclaration(parameter, out pType, out pTypeArgs, out pArrayBrackets, out string remainderString);

		remainderString = remainderString.Trim();

		pName = Identifiers.GetIdentifier(remainderString, 0);
		if (pName.Length == 0)
		{
			return false;
		}
		string afterName = remainderString.Trim().Substring(pName.Length);
		// Brackets written after the name, as in "int a[]", replace the brackets taken from the
		// type part.
		if (CodeText.MatchesAt(afterName, 0, '[', true))
		{
			afterName = afterName.TrimStart();
			int endBracket = Brackets.FindEndOfBracketGroups(afterName, 0);
			if (endBracket > -1)
			{
				pArrayBrackets = afterName.Substring(0, endBracket + 1);
			}
		}

		return true;
	}
}
