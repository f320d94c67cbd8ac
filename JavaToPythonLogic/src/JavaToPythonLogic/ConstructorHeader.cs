/*
 * Holds one constructor's parsed parameters and header record, and rewrites the argument lists of
 * `this(...)`, `super(...)` and `new` calls that match it. Each public convert method first asks
 * `Qualifiers.MatchesConstructorCall` whether the call at the given position fits this header.
 * Only when it does, `ConvertArguments` swaps the text between the call's parentheses for the
 * converted arguments. The overload flag set by `MarkOverloaded` is read on every match, so it
 * only affects calls converted after it is set.
 */
using System.Collections.Generic;
using LorriVik_for_Java_To_Python_Logic;

namespace JavaToPythonLogic
{
	// Holds a constructor header and converts calls to that constructor.

	internal sealed class ConstructorHeader
	{
		private readonly string ownerClassName;

		private bool isOverloaded;

		public IReadOnlyList<VariableDeclarationInfo> Parameters {get;}

		public bool IsPrivate {get;}

		public MemberInfoCS Header {get;}

		public ConstructorHeader(string name, string ownerClassName, bool isPrivate, int parameterCount, int minimumArgumentCount, IReadOnlyList<VariableDeclarationInfo> parameters)
		{
			Parameters = parameters;
			// The flag after the two counts is computed as `minimumArgumentCount <
			// parameterCount`. For `(String fmt, Object... args)`, `ParseParameters` gives 2 and
			// 1, so it is true; without varargs both counts are equal and it is false.
			Header = new MemberInfoCS(name, false, true, false, parameterCount, minimumArgumentCount, minimumArgumentCount < parameterCount, false, false);
			IsPrivate = isPrivate;
			this.ownerClassName = ownerClassName;
		}

		public void MarkOverloaded()
		{
			isOverloaded = true;
		}

		public bool ConvertThisCall(ref string line, int position, bool isDeclarationLine)
		{
			// The `&&` means arguments are rewritten only after a successful match. A false result
			// lets the caller try the next overload.
			return Qualifiers.MatchesConstructorCall(line, Keywords.This, position, out string qualifier, out _, out _, isDeclarationLine, Header, Parameters, isOverloaded, false) && ConvertArguments(ref line, Keywords.This, qualifier, position);
		}

		public bool ConvertSuperCall(ref string line, string className, bool isDeclarationLine, int position)
		{
			// The owner check limits `super` calls to constructors registered under the class name
			// the caller passes in, which `MemberRegistry` takes from the base class key.
			return ownerClassName == className && Qualifiers.MatchesConstructorCall(line, Keywords.Super, position, out string qualifier, out _, out _, isDeclarationLine, Header, Parameters, isOverloaded, false) && ConvertArguments(ref line, Keywords.Super, qualifier, position);
		}

		public bool ConvertNewCall(ref string line, string className, int position, bool isDeclarationLine)
		{
			// The class name is searched for from `position` on, and the index found, not
			// `position`, is used for both the match and the rewrite.
			int namePosition = StringHelper.IndexOf(line, className, position);
			return Qualifiers.MatchesConstructorCall(line, className, namePosition, out string qualifier, out _, out _, isDeclarationLine, Header, Parameters, isOverloaded, false) && ConvertArguments(ref line, className, qualifier, namePosition);
		}

		/// <summary>
		/// Returns false only when the argument list's opening parenthesis is not found. A matched
		/// call with no parameters, empty arguments or no change still returns true, so the caller
		/// stops trying other overloads.
		/// </summary>
		private bool ConvertArguments(ref string line, string keyword, string qualifier, int position)
		{
			if (Parameters != null && position < line.Length && CodeText.MatchesAt(line, position, keyword, false, true))
			{
				int openParenIndex = CodeParser.FindArgumentListStart(line, position, keyword, out string typeArguments);
				if (openParenIndex == -1)
				{
					return false;
				}
				string argumentText = Brackets.GetContents(line, openParenIndex);
				if (argumentText.Length > 0)
				{
					string convertedArguments = MethodConversionHelper.ConvertCallArguments(argumentText, Header, Parameters, qualifier, typeArguments, out bool changed);
					if (changed)
					{
						int closeParenIndex = Brackets.FindClosingBracket(line, openParenIndex);
						if (closeParenIndex > -1)
						{
							// Only the text strictly inside the parentheses is replaced. With `(`
							// at 10 and `)` at 15, the four characters from 11 to 14 are swapped.
							line = StringHelper.ReplaceAt(line, openParenIndex + 1, closeParenIndex - openParenIndex - 1, convertedArguments);
						}
					}
				}
			}
			return true;
		}

	}
}
