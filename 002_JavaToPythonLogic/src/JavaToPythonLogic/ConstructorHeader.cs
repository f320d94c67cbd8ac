using System.Collections.Generic;

namespace JavaToPythonLogic
{
	// Holds a constructor header and converts calls to that constructor.

	internal sealed class ConstructorHeader
	{
		private readonly string ownerClassName;

		private bool isMarked;

		public IReadOnlyList<Copyright_LorriVik_g2055> Parameters {get;}

		public bool IsPrivate {get;}

		public Copyright_LorriVik_g374 Header {get;}

		public ConstructorHeader(string name, string ownerClassName, bool isPrivate, int parameterCount, int minimumArgumentCount, IReadOnlyList<Copyright_LorriVik_g2055> parameters)
		{
			Parameters = parameters;
			Header = new Copyright_LorriVik_g374(name, false, true, false, parameterCount, minimumArgumentCount, false, false, false);
			IsPrivate = isPrivate;
			this.ownerClassName = ownerClassName;
		}

		public void Mark()
		{
			isMarked = true;
		}

		/// <summary>
		/// The match must succeed before arguments are rewritten; a false result lets the caller
		/// try the next overload.
		/// </summary>
		public bool ConvertThisCall(ref string line, int position, bool option)
		{
			string signature;
			int start, end;
			return Copyright_LorriVik_g934.Copyright_LorriVik_g941(line, Copyright_LorriVik_g459.Copyright_LorriVik_g506, position, out signature, out start, out end, option, Header, Parameters, isMarked, false) && ConvertArguments(ref line, Copyright_LorriVik_g459.Copyright_LorriVik_g506, signature, position);
		}

		public bool ConvertSuperCall(ref string line, string className, bool option, int position)
		{
			string signature;
			int start, end;
			// A super call is only matched against constructors whose owner is the given class, so
			// an unrelated class with the same constructor name is skipped.
			return ownerClassName == className && Copyright_LorriVik_g934.Copyright_LorriVik_g941(line, Copyright_LorriVik_g459.Copyright_LorriVik_g504, position, out signature, out start, out end, option, Header, Parameters, isMarked, false) && ConvertArguments(ref line, Copyright_LorriVik_g459.Copyright_LorriVik_g504, signature, position);
		}

		public bool ConvertNewCall(ref string line, string className, int position, bool option)
		{
			// Matching and argument conversion both start at the class name's position, not at the
			// given start position.
			int namePosition = Copyright_LorriVik_g1237.Copyright_LorriVik_g1248(line, className, position);
			string signature;
			int start, end;
			return Copyright_LorriVik_g934.Copyright_LorriVik_g941(line, className, namePosition, out signature, out start, out end, option, Header, Parameters, isMarked, false) && ConvertArguments(ref line, className, signature, namePosition);
		}

		private bool ConvertArguments(ref string line, string keyword, string signature, int position)
		{
			// With no parameter list, a position past the end, or no keyword at that position, the
			// line is left as it is but true is still returned.
			if (Parameters != null && position < line.Length && Copyright_LorriVik_g1270.Copyright_LorriVik_g1286(line, position, keyword, false, true))
			{
				int openParenIndex = Copyright_LorriVik_g1435.Copyright_LorriVik_g1477(line, position, keyword, out string fullFunctionSignature);
				if (openParenIndex == -1)
				{
					return false;
				}
				string argumentText = Copyright_LorriVik_g107.Copyright_LorriVik_g109(line, openParenIndex);
				// An empty argument list is not rewritten.
				if (argumentText.Length > 0)
				{
					string convertedArguments = Copyright_LorriVik_g2005.Copyright_LorriVik_g2006(argumentText, Header, Parameters, signature, fullFunctionSignature, out bool changed);
					if (changed)
					{
						int closeParenIndex = Copyright_LorriVik_g107.Copyright_LorriVik_g112(line, openParenIndex);
						// If no closing parenthesis is found, the converted arguments are dropped
						// and the line keeps its original text.
						if (closeParenIndex > -1)
						{
							// Only the text between the parentheses is replaced, e.g. open 10,
							// close 20 replaces the 9 characters from 11 to 19.
							line = Copyright_LorriVik_g1237.Copyright_LorriVik_g1242(line, openParenIndex + 1, closeParenIndex - openParenIndex - 1, convertedArguments);
						}
					}
				}
			}
			return true;
		}

	}
}
