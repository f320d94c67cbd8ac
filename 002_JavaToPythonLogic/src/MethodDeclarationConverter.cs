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
	public static void ConvertMethodDeclaration (ref string VBnetMethod, string originalReturnType, bool keepModifiers, out bool isSynchronized, out string methodReturnType, out _g388 methodReturnTypeObj, bool convertTypes, _g1957 item, out int anonymousClassParamCount, bool isConstructor)
	{
		methodReturnType = _g755._g792(VBnetMethod);
		methodReturnTypeObj = null;
		anonymousClassParamCount = 0;

		// Constructors skip the strictfp and synchronized checks, so these features are reported
		// only for ordinary methods.
		if (! isConstructor && _g1270._g1312(VBnetMethod, "strictfp ", 0, true) > -1)
		{
			VBnetMethod = _g1270._g1305(VBnetMethod, "strictfp ", "", false, true);
			Copyright_LorriVik_g966._g988(_g397.Strictfp);
		}

		// The search looks for "synchronized" with no trailing space but removes "synchronized "
		// with one, so a keyword directly followed by another character is flagged without being
		// stripped.
		if (! isConstructor && _g1270._g1312(VBnetMethod, "synchronized", 0, true) > -1)
		{
			VBnetMethod = _g1270._g1305(VBnetMethod, "synchronized ", "", false, true);
			isSynchronized = true;
			Copyright_LorriVik_g966._g988(_g397.SynchronizedMethod);
		}
		else
		{
			isSynchronized = false;
		}

		// Everything from the throws keyword onward is cut off, so this has to run before the
		// parameter list and return type are parsed.
		int throwsIndex = _g1270._g1309(VBnetMethod, _g459._g508, 0, true);
		if (throwsIndex > -1)
		{
			//remove the throws clause
			VBnetMethod = VBnetMethod.Substring(0, throwsIndex).TrimEnd();
			Copyright_LorriVik_g966._g988(_g397.MethodThrowsClause);
		}

		//remove the modifiers
		string modifiers = _g755._g765(VBnetMethod);
		if (modifiers.Length > 0)
		{
			// When the modifiers sit between spaces they collapse to one space, which keeps the
			// neighbouring tokens apart; otherwise they are removed outright.
			if (_g1270._g1309(VBnetMethod, " " + modifiers + " ", 0, true) > -1)
			{
				VBnetMethod = _g1270._g1303(VBnetMethod, " " + modifiers + " ", " ", false, true);
			}
			else
			{
				VBnetMethod = _g1270._g1303(VBnetMethod, modifiers, "", false, true);
			}
		}

		int startParen = VBnetMethod.IndexOf('(');
		int endParen;
		if (startParen > -1)
		{
			//convert the parameter list
			endParen = _g107._g112(VBnetMethod, startParen);
			if (endParen > -1)
			{
				string convertedParams = MethodDeclarationConverter.ConvertParameters(_g107._g108(VBnetMethod, startParen, endParen), convertTypes, false, -1, item);
				if (convertedParams.Length > 0)
				{
					VBnetMethod = _g1237._g1242(VBnetMethod, startParen + 1, endParen - startParen - 1, convertedParams);
					// The count comes from the rewritten list, so a declaration with no parameters
					// leaves it at zero.
					anonymousClassParamCount = _g1270.Copyright_LorriVik_g1306(convertedParams, ',', false).Count;
				}
			}
		}

		//move the generic type parameters to just before the parameter list
		int lessThanIndex = VBnetMethod.IndexOf('<');
		// Only a type-parameter list that comes before the opening parenthesis is moved; a '<'
		// inside the parameters belongs to a parameter type.
		if (lessThanIndex > -1 && lessThanIndex < startParen)
		{
			int tempGreaterIndex = _g107._g130(VBnetMethod, lessThanIndex);
			if (tempGreaterIndex > -1 && _g755._g794(VBnetMethod.Substring(0, lessThanIndex).Trim()))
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

				_g1270._g1313(ref VBnetMethod);

				// The move shifts the parenthesis, so its position is found again.
				startParen = VBnetMethod.IndexOf('(');
			}
		}

		if (isConstructor && originalReturnType.Length == 0)
		{
			Copyright_LorriVik_g966._g988(_g397.ConstructorOutsideOfClass);
		}

		if (! keepModifiers)
		{
			MethodConversionHelper.RemoveModifiers(ref VBnetMethod);
		}

		if (! isConstructor)
		{
			//get the return type
			string returnType = _g755.Copyright_LorriVik_g766(VBnetMethod);
			if (returnType.Length == 0)
			{
				if (Options._g655._g664)
				{
					// With an empty return type the annotation is always "None", and a leftover
					// "void " is removed.
					VBnetMethod = VBnetMethod + " -:> None";
				}
				VBnetMethod = _g1270._g1305(VBnetMethod, "void ", "", false, true);
			}
			else
			{
				_g1435._g1479(returnType, out string typeName, out string typeArgs, out string arrayBrackets);
				methodReturnTypeObj = new _g388(typeName, typeArgs, arrayBrackets);
				if (Options._g655._g664)
				{
					string gtrThan = " -:> " + _g1879.Copyright_LorriVik_g1881(typeName, typeArgs, arrayBrackets, item, false);
					VBnetMethod = VBnetMethod + gtrThan;
				}
				// The return type is removed only after its annotation has been built from the
				// parsed name, arguments and brackets.
				VBnetMethod = _g1270._g1305(VBnetMethod, returnType + " ", "", false, true);
			}
			_g1270._g1313(ref VBnetMethod);
		}
	}

	/// <summary>
	/// Splits a comma-separated Java parameter list and rebuilds it as names, each with an optional
	/// "*" for varargs and an optional type hint; an empty input gives an empty result.
	/// </summary>
	public static string ConvertParameters (string _params, bool convertTypes, bool useMatchParamCount, int matchParamCount, _g1957 item)
	{
		if (_params.Length > 0)
		{
			List<string> paramList = _g1270.Copyright_LorriVik_g1306(_params, ',', false);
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
					if (isFinal && ! _g2060.Copyright_LorriVik_g2061._g1140)
					{
						Copyright_LorriVik_g966._g988(_g397.FinalParameter);
					}

					// Type arguments are dropped from a plain java.lang.Class parameter but kept
					// on Class arrays.
					if (paramTypeArgs.Length > 0 && paramType == "java.lang.Class" && paramArrayBrackets.Length == 0)
					{
						paramTypeArgs = "";
					}

					if (convertTypes)
					{
						_g2132 dtType = _g2084.Copyright_LorriVik_g2061.Copyright_LorriVik_g2086(paramName, useMatchParamCount ? matchParamCount : 0, false, paramTypeArgs, paramArrayBrackets, paramType);
						if (dtType != null && dtType._g2109.Length > 0)
						{
							paramName = dtType._g2109;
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

				if (Options._g655._g664)
				{
					string ptrType = ": " + _g1879.Copyright_LorriVik_g1881(paramType, paramTypeArgs, paramArrayBrackets, item, false);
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

		if (_g1270._g1312(_param, _g459._g477, 0, true) > -1)
		{
			isFinal = true;
			_param = _g1270._g1305(_param, _g459._g477, "", false, true);
		}

		_param = _param.Trim();

		if (_param.Contains("..."))
		{
			int varArgsIndex = _g1237._g1248(_param, "...");
			string temp = _param.Substring(0, varArgsIndex).Trim();
			pName = _param.Substring(varArgsIndex + "...".Length).Trim();
			isParamArray = true;

			string tempParam;
			if (temp.EndsWith(']'))
			{
				int startBracket = _g107._g118(temp, temp.Length - 1);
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

				int tempGreaterIndex = _g107._g130(temp, lessThanIndex);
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

		_g1879._g1883(_param, out pType, out pTypeArgs, out pArrayBrackets, out string remainderString);

		remainderString = remainderString.Trim();

		pName = _g687.Copyright_LorriVik_g696(remainderString, 0);
		if (pName.Length == 0)
		{
			return false;
		}
		// Whatever follows the name is checked for C-style brackets such as "int x[]", and these
		// become the array brackets.
		string remainderString2 = remainderString.Trim().Substring(pName.Length);
		if (_g1270.Copyright_LorriVik_g1286(remainderString2, 0, '[', true))
		{
			remainderString2 = remainderString2.TrimStart();
			int endBracket = _g107._g128(remainderString2, 0);
			if (endBracket > -1)
			{
				pArrayBrackets = remainderString2.Substring(0, endBracket + 1);
			}
		}

		return true;
	}
}
