using System;
using System.Collections.Generic;

namespace JavaToPythonLogic
{
	// Registers fields, local variables, methods and constructors and converts references to them.

	internal sealed class MemberRegistry : Copyright_LorriVik_g870
	{
		private MemberRegistry()
		{
		}

		public void AddConstant(string name, string scopeName, string className)
		{
			if (name.Length == 0)
			{
				return;
			}
			string convertedName;
			Copyright_LorriVik_g207.Copyright_LorriVik_g257(name, out convertedName);
			Copyright_LorriVik_g2118 classInfo = Copyright_LorriVik_g1361(className, 0);
			if (classInfo != null)
			{
				classInfo.Copyright_LorriVik_g1209(name, false, Copyright_LorriVik_g156.UserCode, false);
			}
			// Constants are filed under the given class name rather than the current class key, so
			// they can be registered for a class that is not open.
			Copyright_LorriVik_g2132 field = new Copyright_LorriVik_g2132(name, true, scopeName, className, false, Copyright_LorriVik_g2083.None, convertedName, 0, true, true, "", "", className);
			if (Copyright_LorriVik_g1343.TryGetValue(className, out List<Copyright_LorriVik_g2132> fields))
			{
				fields.Add(field);
			}
			else
			{
				Copyright_LorriVik_g1343.TryAdd(className, new List<Copyright_LorriVik_g2132>()
					{ field
				});
			}
		}

		public Copyright_LorriVik_g2132 AddLocalVariable(string name, int position, bool isFinal, string typeText, string initializerText, string ownerName)
		{
			// A name that already passes this check is rejected before any conversion is done.
			if (Copyright_LorriVik_g1381(name))
			{
				return null;
			}
			string pythonName = Copyright_LorriVik_g207.Copyright_LorriVik_g248(name, isFinal);
			// The kind is always None here, so the special-kind branch below never runs.
			Copyright_LorriVik_g2083 kind = Copyright_LorriVik_g2083.None;
			string convertedName = Options.Copyright_LorriVik_g268.Copyright_LorriVik_g306(name, pythonName, kind != Copyright_LorriVik_g2083.None);
			if (kind != Copyright_LorriVik_g2083.None)
			{
				HandleSpecialKind(name, kind);
			}
			Copyright_LorriVik_g2132 variable = new Copyright_LorriVik_g2132(name, false, "", "", false, kind, convertedName, position, isFinal, false, typeText, initializerText, ownerName);
			// The same check is repeated after the variable is built; if it now passes, the list
			// is processed before the new variable is added.
			if (Copyright_LorriVik_g1381(name))
			{
				Copyright_LorriVik_g405.Copyright_LorriVik_g431(name, Copyright_LorriVik_g1341);
			}
			Copyright_LorriVik_g1341.Add(variable);
			return variable;
		}

		public Copyright_LorriVik_g2132 AddField(string name, bool isPrivate, string scopeName, bool isFinal, bool isStatic, string typeText, string initializerText, string ownerName, bool isInNestedScope)
		{
			Copyright_LorriVik_g2083 kind = Copyright_LorriVik_g2083.None;
			string pythonName = Copyright_LorriVik_g207.Copyright_LorriVik_g249(name, isFinal, isPrivate);
			string convertedName = Options.Copyright_LorriVik_g268.Copyright_LorriVik_g307(name, pythonName, isPrivate, kind != Copyright_LorriVik_g2083.None);
			string scopeKey = JavaClassTracker.Instance.Copyright_LorriVik_g1179;
			Copyright_LorriVik_g2132 field = new Copyright_LorriVik_g2132(name, true, scopeName, scopeKey, isPrivate, kind, convertedName, 0, isFinal, isStatic, typeText, initializerText, ownerName);
			// Nested-scope fields are keyed as "Class.scope", or just the scope name when no class
			// is open, e.g. "Outer" and "run" give "Outer.run".
			if (isInNestedScope)
			{
				if (scopeKey.Length > 0)
				{
					scopeKey = scopeKey + "." + scopeName;
				}
				else
				{
					scopeKey = scopeName;
				}
			}
			if (Copyright_LorriVik_g1343.TryGetValue(scopeKey, out List<Copyright_LorriVik_g2132> fields))
			{
				fields.Add(field);
			}
			else
			{
				Copyright_LorriVik_g1343.TryAdd(scopeKey, new List<Copyright_LorriVik_g2132>()
					{ field
				});
			}
			return field;
		}

		public void AddMethod(string declaration, string name, string scopeName, bool isStatic, bool isAbstract, bool isInNestedScope, bool isDefault, bool isOverride)
		{
			// Declarations ending in ']' are skipped and register no method.
			if (declaration.EndsWith(']'))
			{
				return;
			}
			// The header is parsed only when the declaration does not contain this keyword.
			bool parseHeader = Copyright_LorriVik_g1270.Copyright_LorriVik_g1312(declaration, Copyright_LorriVik_g459.Copyright_LorriVik_g515, 0, true) <= -1;
			string headerPrefix = "";
			string returnType = "";
			string headerSuffix = "";
			if (parseHeader)
			{
				string headerText = Copyright_LorriVik_g755.Copyright_LorriVik_g766(declaration);
				if (headerText.Length > 0)
				{
					Copyright_LorriVik_g1435.Copyright_LorriVik_g1479(headerText, out headerPrefix, out returnType, out headerSuffix);
				}
			}
			string scopeKey = JavaClassTracker.Instance.Copyright_LorriVik_g1179;
			if (isInNestedScope)
			{
				if (scopeKey.Length > 0)
				{
					scopeKey = scopeKey + "." + scopeName;
				}
				else
				{
					scopeKey = scopeName;
				}
			}
			int parameterCount = 0;
			int minimumArgumentCount = 0;
			bool hasVarArgs = false;
			List<Copyright_LorriVik_g2055> parameters = null;
			if (declaration.Length > 0)
			{
				ParseParameters(declaration, scopeName, false, out parameterCount, out minimumArgumentCount, out hasVarArgs, out parameters);
			}
			// These two flags are mutually exclusive: hasKeyword can only be true when
			// lacksKeyword is false, and both are false for abstract, static or default methods.
			bool lacksKeyword = !isAbstract && !isStatic && !isDefault && Copyright_LorriVik_g1270.Copyright_LorriVik_g1312(declaration, Copyright_LorriVik_g459.Copyright_LorriVik_g477, 0, true) == -1;
			bool hasKeyword = !isAbstract && !isStatic && !isDefault && !lacksKeyword && Copyright_LorriVik_g1270.Copyright_LorriVik_g1312(declaration, Copyright_LorriVik_g459.Copyright_LorriVik_g460, 0, true) > -1;
			Copyright_LorriVik_g2083 kind = Copyright_LorriVik_g2083.None;
			string pythonName = Copyright_LorriVik_g207.Copyright_LorriVik_g251(name, isStatic);
			string convertedName = Options.Copyright_LorriVik_g268.Copyright_LorriVik_g305(name, pythonName, isStatic, kind != Copyright_LorriVik_g2083.None);
			Copyright_LorriVik_g2103 method = new Copyright_LorriVik_g2103(name, scopeName, JavaClassTracker.Instance.Copyright_LorriVik_g1179, isStatic, returnType, headerSuffix, parseHeader, isAbstract, parameterCount, minimumArgumentCount, parameters, hasVarArgs, headerPrefix, kind, convertedName, lacksKeyword, hasKeyword, isOverride);
			Copyright_LorriVik_g1115.Copyright_LorriVik_g1116(method, Copyright_LorriVik_g1344, "");
			// TryAdd creates the list only the first time this key is seen; later methods are
			// appended to the existing list.
			Copyright_LorriVik_g1344.TryAdd(scopeKey, new List<Copyright_LorriVik_g2103>());
			Copyright_LorriVik_g1344[scopeKey].Add(method);
		}

		public void AddConstructor(string declaration, string name, bool isPrivate)
		{
			if (name.Length == 0)
			{
				return;
			}
			// Parameters are parsed before the constructor is filed under the current class, and a
			// nameless constructor is never registered.
			ParseParameters(declaration, name, true, out int parameterCount, out int minimumArgumentCount, out bool hasVarArgs, out List<Copyright_LorriVik_g2055> parameters);
			string className = JavaClassTracker.Instance.Copyright_LorriVik_g1179;
			Copyright_LorriVik_g2118 classInfo = Copyright_LorriVik_g1361(className);
			if (classInfo != null)
			{
				classInfo.Copyright_LorriVik_g2124();
			}
			ConstructorHeader constructor = new ConstructorHeader(name, className, isPrivate, parameterCount, minimumArgumentCount, parameters);
			Copyright_LorriVik_g1115.Copyright_LorriVik_g1117(constructor, Copyright_LorriVik_g1345);
			if (Copyright_LorriVik_g1345.TryGetValue(className, out List<ConstructorHeader> constructors))
			{
				constructors.Add(constructor);
			}
			else
			{
				Copyright_LorriVik_g1345.TryAdd(className, new List<ConstructorHeader>()
					{ constructor
				});
			}
		}

		public void ParseParameters(string declaration, string className, bool isConstructor, out int parameterCount, out int minimumArgumentCount, out bool hasVarArgs, out List<Copyright_LorriVik_g2055> parameters)
		{
			parameterCount = 0;
			minimumArgumentCount = 0;
			hasVarArgs = false;
			parameters = null;
			int openParenIndex = declaration.IndexOf('(');
			if (openParenIndex > -1)
			{
				string parameterText = Copyright_LorriVik_g107.Copyright_LorriVik_g109(declaration, openParenIndex);
				if (isConstructor)
				{
					string simpleName = Copyright_LorriVik_g1669.Copyright_LorriVik_g1767(className, 0);
					Copyright_LorriVik_g2118 classInfo = Copyright_LorriVik_g1360(simpleName);
					if (classInfo != null && classInfo.Copyright_LorriVik_g1215)
					{
						string outerTypeName = JavaClassTracker.Instance.Copyright_LorriVik_g1199;
						// For classes that need it, an outer-instance parameter is put first, so
						// parameter and minimum counts include it, e.g. "(int x)" becomes two
						// parameters.
						parameterText = JavaClassTracker.Instance.Copyright_LorriVik_g1173 + outerTypeName + " outerInstance" + (parameterText.Length > 0 ? ", " + parameterText : "");
					}
				}
				if (parameterText.Length > 0)
				{
					List<string> parts = Copyright_LorriVik_g1270.Copyright_LorriVik_g1306(parameterText, ',', false);
					parameterCount = parts.Count;
					// Every parameter is required until a varargs one is seen; the minimum count
					// is then that parameter's index, e.g. "(a, b, c...)" gives 3 and 2.
					minimumArgumentCount = parameterCount;
					parameters = new List<Copyright_LorriVik_g2055>();
					for (int index = 0; index < parameterCount; index++)
					{
						string parameter = parts[index].Trim();
						Copyright_LorriVik_g2001.Copyright_LorriVik_g2004(ref parameter, out string parameterName, out string typeName, out string genericTypeName, out string annotations, out bool isVarArgs, out bool isFinal);
						if (isVarArgs)
						{
							hasVarArgs = true;
							minimumArgumentCount = index;
						}
						parameters.Add(new Copyright_LorriVik_g2055(parameterName, annotations, typeName, genericTypeName, isVarArgs));
					}
				}
			}
		}

		public void RemoveUnusedLocals()
		{
			// The index is stepped back after each removal so the element moved into the freed
			// slot is still checked.
			for (int index = 0; index < Copyright_LorriVik_g1341.Count; index++)
			{
				if (Copyright_LorriVik_g1341[index].Copyright_LorriVik_g2135 == -1)
				{
					Copyright_LorriVik_g1341.RemoveAt(index);
					index--;
				}
			}
		}

		public void TrimLocals(int position)
		{
			Copyright_LorriVik_g443.Copyright_LorriVik_g444(position, Copyright_LorriVik_g1341);
		}

		public void ConvertFieldReferences(ref string line, string contextName, bool option, Copyright_LorriVik_g1957 context)
		{
			// Only fields registered under the current class key are rewritten here; qualified and
			// outer-class references are handled separately.
			if (Copyright_LorriVik_g1343.Count == 0)
			{
				return;
			}
			if (Copyright_LorriVik_g1343.TryGetValue(JavaClassTracker.Instance.Copyright_LorriVik_g1179, out List<Copyright_LorriVik_g2132> fields))
			{
				foreach (Copyright_LorriVik_g2132 field in fields)
				{
					field.Copyright_LorriVik_g2092(ref line, contextName, option, context);
				}
			}
		}

		public void ConvertThisFieldReference(ref string line, int position, string contextName, bool option, Copyright_LorriVik_g1957 context)
		{
			if (Copyright_LorriVik_g1343.Count == 0)
			{
				return;
			}
			if (Copyright_LorriVik_g1343.TryGetValue(JavaClassTracker.Instance.Copyright_LorriVik_g1179, out List<Copyright_LorriVik_g2132> fields))
			{
				foreach (Copyright_LorriVik_g2132 field in fields)
				{
					// "this." is inserted temporarily so the field converter sees a qualified
					// reference. It is removed again only if the text is still at that position;
					// otherwise the converted text stays.
					if (field.Copyright_LorriVik_g375 == "this")
					{
						line = line.Insert(position, "this.");
						field.Copyright_LorriVik_g2092(ref line, contextName, option, context);
						if (position >= line.Length || !Copyright_LorriVik_g1270.Copyright_LorriVik_g1286(line, position, "this.", false, true))
						{
							break;
						}
						line = line.Remove(position, "this.".Length);
						return;
					}
				}
			}
		}

		public void ConvertOuterClassFieldReferences(ref string line, string contextName, bool option, Copyright_LorriVik_g1957 context)
		{
			if (Copyright_LorriVik_g1343.Count == 0)
			{
				return;
			}
			// This runs only when the current name contains a dot, which marks a nested class. The
			// depth counts from 1 for each enclosing name visited.
			if (JavaClassTracker.Instance.Copyright_LorriVik_g1171.IndexOf('.') > -1)
			{
				int depth = 0;

				foreach (string enclosingName in JavaClassTracker.Instance.Copyright_LorriVik_g1178)
				{
					depth++;
					if (Copyright_LorriVik_g1343.TryGetValue(enclosingName, out List<Copyright_LorriVik_g2132> fields))
					{
						foreach (Copyright_LorriVik_g2132 field in fields)
						{
							field.Copyright_LorriVik_g2094(ref line, contextName, enclosingName, depth, option, context);
						}
					}
				}
			}
		}

		public void ConvertLocalVariableReferences(ref string line, string contextName, bool option, Copyright_LorriVik_g1957 context)
		{
			foreach (Copyright_LorriVik_g2132 variable in Copyright_LorriVik_g1341)
			{
				variable.Copyright_LorriVik_g2095(ref line, contextName, option, context);
			}
		}

		public void ConvertQualifiedFieldReferences(ref string line, string contextName, bool option, Copyright_LorriVik_g1957 context)
		{
			int dotIndex = -1;
			// After a successful rewrite, the scan continues from the returned member position so
			// newly inserted text is not scanned again.
			while ((dotIndex = Copyright_LorriVik_g1270.Copyright_LorriVik_g1309(line, '.', dotIndex + 1)) > -1)
			{
				// Stops part-way when this global flag is set, leaving the line partly converted.
				if (AppCore.Copyright_LorriVik_g43)
				{
					return;
				}
				int memberStart = dotIndex + 1;
				string memberName = Copyright_LorriVik_g687.Copyright_LorriVik_g696(line, memberStart);
				if (memberName.Length == 0)
				{
					continue;
				}
				string qualifier = Copyright_LorriVik_g1435.Copyright_LorriVik_g1500(line, dotIndex, Copyright_LorriVik_g1433.None);
				if (qualifier.Length == 0)
				{
					continue;
				}
				Copyright_LorriVik_g388 qualifierType = Copyright_LorriVik_g934.Copyright_LorriVik_g945(qualifier, out bool isStaticReference);
				// Qualifiers that resolve to the current class are skipped, because unqualified
				// references in that class are converted elsewhere.
				if (qualifierType != null && !(qualifierType.Copyright_LorriVik_g367 == JavaClassTracker.Instance.Copyright_LorriVik_g1179) && Copyright_LorriVik_g1343.TryGetValue(qualifierType.Copyright_LorriVik_g367, out List<Copyright_LorriVik_g2132> fields))
				{
					foreach (Copyright_LorriVik_g2132 field in fields)
					{
						// A static qualifier only matches fields with this flag; the first field
						// that converts ends the search for this dot.
						if ((isStaticReference && !field.Copyright_LorriVik_g379) || !(field.Copyright_LorriVik_g375 == memberName) || !field.Copyright_LorriVik_g2137(ref line, contextName, ref memberStart, option, context))
						{
							continue;
						}
						dotIndex = memberStart;
						break;
					}
				}
			}
		}

		public void ConvertMethodCalls(ref string line, string contextName, bool option, Copyright_LorriVik_g1957 context)
		{
			if (Copyright_LorriVik_g1344.Count == 0)
			{
				return;
			}
			if (Copyright_LorriVik_g1344.TryGetValue(JavaClassTracker.Instance.Copyright_LorriVik_g1179, out List<Copyright_LorriVik_g2103> methods))
			{
				foreach (Copyright_LorriVik_g2103 method in methods)
				{
					// Methods with this flag are left out of unqualified call conversion.
					if (!method.Copyright_LorriVik_g163.Copyright_LorriVik_g377)
					{
						method.Copyright_LorriVik_g2097(ref line, contextName, option, context);
					}
				}
			}
		}

		public void ConvertOuterClassMethodCalls(ref string line, string contextName, bool option, Copyright_LorriVik_g1957 context)
		{
			if (Copyright_LorriVik_g1344.Count == 0)
			{
				return;
			}
			if (JavaClassTracker.Instance.Copyright_LorriVik_g1171.IndexOf('.') > -1)
			{
				int depth = 0;

				foreach (string enclosingName in JavaClassTracker.Instance.Copyright_LorriVik_g1178)
				{
					depth++;
					if (Copyright_LorriVik_g1344.TryGetValue(enclosingName, out List<Copyright_LorriVik_g2103> methods))
					{
						foreach (Copyright_LorriVik_g2103 method in methods)
						{
							method.Copyright_LorriVik_g2098(ref line, contextName, enclosingName, depth, option, context);
						}
					}
				}
			}
		}

		public void ConvertConstructorCalls(ref string line, bool option, Copyright_LorriVik_g1957 context)
		{
			int position;
			if (Copyright_LorriVik_g1345.Count > 0)
			{
				// A "this(" call is tried against the current class's constructors in order; the
				// first one that matches and converts wins.
				int thisIndex = Copyright_LorriVik_g1270.Copyright_LorriVik_g1312(line, "this(", 0, true);
				if (thisIndex > -1)
				{
					if (Copyright_LorriVik_g1345.TryGetValue(JavaClassTracker.Instance.Copyright_LorriVik_g1179, out List<ConstructorHeader> constructors))
					{
						foreach (ConstructorHeader constructor in constructors)
						{
							if (constructor.ConvertThisCall(ref line, thisIndex, option))
							{
								break;
							}
						}
					}
				}
			}
			if (line.IndexOf('(') > -1)
			{
				// A "super(" call is matched against the constructors of the class named by this
				// tracker property.
				if (Copyright_LorriVik_g1345.TryGetValue(JavaClassTracker.Instance.Copyright_LorriVik_g1195, out List<ConstructorHeader> baseConstructors))
				{
					int superIndex = Copyright_LorriVik_g1270.Copyright_LorriVik_g1312(line, "super(", 0, true);
					if (superIndex > -1)
					{
						foreach (ConstructorHeader baseConstructor in baseConstructors)
						{
							if (baseConstructor.ConvertSuperCall(ref line, JavaClassTracker.Instance.Copyright_LorriVik_g1195, option, superIndex))
							{
								break;
							}
						}
					}
				}
			}
			position = -1;
			while ((position = Copyright_LorriVik_g1270.Copyright_LorriVik_g1312(line, Copyright_LorriVik_g459.Copyright_LorriVik_g488, position + 1, true)) > -1)
			{
				if (AppCore.Copyright_LorriVik_g43)
				{
					return;
				}
				int typeStart = position + Copyright_LorriVik_g459.Copyright_LorriVik_g488.Length;
				string typeText = Copyright_LorriVik_g687.Copyright_LorriVik_g697(line, typeStart);
				if (typeText.Length <= 0)
				{
					continue;
				}
				string simpleTypeName = null;

				foreach (string className in Copyright_LorriVik_g1345.Keys)
				{
					if (Copyright_LorriVik_g1237.Copyright_LorriVik_g1246(className, typeText))
					{
						bool? typeMatches = null;
						bool converted = false;
						foreach (ConstructorHeader constructor in Copyright_LorriVik_g1345[className])
						{
							// Private constructors are only used from inside their own class.
							if (constructor.IsPrivate && className != JavaClassTracker.Instance.Copyright_LorriVik_g1179)
							{
								continue;
							}
							if (simpleTypeName == null)
							{
								simpleTypeName = Copyright_LorriVik_g1435.Copyright_LorriVik_g1486(typeText);
							}
							if (simpleTypeName != constructor.Header.Copyright_LorriVik_g375)
							{
								continue;
							}
							// The type check is done once per class and cached; if it fails, the
							// remaining constructors of that class are skipped.
							if (!typeMatches.HasValue)
							{
								typeMatches = Copyright_LorriVik_g1669.Copyright_LorriVik_g1772(typeText, className);
							}
							if (!typeMatches.Value)
							{
								break;
							}
							if (constructor.ConvertNewCall(ref line, simpleTypeName, typeStart, option))
							{
								converted = true;
								break;
							}
						}
						// After one successful conversion, no other class is tried for this
						// position.
						if (converted)
						{
							break;
						}
					}
				}
			}
		}

		public void ConvertQualifiedMethodCalls(ref string line, string contextName, bool option, Copyright_LorriVik_g1957 context)
		{
			int dotIndex = -1;
			while ((dotIndex = Copyright_LorriVik_g1270.Copyright_LorriVik_g1309(line, '.', dotIndex + 1)) > -1)
			{
				if (AppCore.Copyright_LorriVik_g43)
				{
					return;
				}
				int memberStart = dotIndex + 1;
				string memberName = Copyright_LorriVik_g687.Copyright_LorriVik_g696(line, memberStart);
				if (memberName.Length == 0)
				{
					continue;
				}
				string qualifier = Copyright_LorriVik_g1435.Copyright_LorriVik_g1500(line, dotIndex, Copyright_LorriVik_g1433.None);
				if (qualifier.Length == 0)
				{
					continue;
				}
				Copyright_LorriVik_g388 qualifierType = Copyright_LorriVik_g934.Copyright_LorriVik_g945(qualifier, out bool isStaticReference);
				if (qualifierType != null && !(qualifierType.Copyright_LorriVik_g367 == JavaClassTracker.Instance.Copyright_LorriVik_g1179) && Copyright_LorriVik_g1344.TryGetValue(qualifierType.Copyright_LorriVik_g367, out List<Copyright_LorriVik_g2103> methods))
				{
					foreach (Copyright_LorriVik_g2103 method in methods)
					{
						// Same matching rule as for qualified fields, but using the method's
						// header name and static flag.
						if ((isStaticReference && !method.Copyright_LorriVik_g163.Copyright_LorriVik_g379) || !(method.Copyright_LorriVik_g163.Copyright_LorriVik_g375 == memberName) || !method.Copyright_LorriVik_g2114(ref line, contextName, ref memberStart, option, context))
						{
							continue;
						}
						dotIndex = memberStart;
						break;
					}
				}
			}
		}

		public void HandleSpecialKind(string name, Copyright_LorriVik_g2083 kind)
		{
		}

		public bool IsSpecialClass(string className)
		{
			Copyright_LorriVik_g2118 classInfo = Copyright_LorriVik_g1360(className, 0);
			return classInfo != null && classInfo.Copyright_LorriVik_g2121;
		}

		public static MemberRegistry Instance {get;} = new MemberRegistry();
	}
}
