/*
 * Singleton that records the fields, constants, locals, methods and constructors found in Java
 * code, and rewrites references to them in a line. Fields, methods and constructors are stored in
 * per-class lists keyed by the tracker's current class name, sometimes extended with a nested
 * scope name. Locals go into one list pruned by declaration level. The convert methods take a line
 * by `ref` and let each recorded member rewrite its own references: the current class's members,
 * members of enclosing classes with a depth count, qualified references resolved through the
 * qualifier's type, and constructor calls. Registration must come before conversion, because
 * converters act only on names already recorded.
 */
using JavaToPythonLogicCS;
using System.Collections.Generic;
using LorriVik_for_Java_To_Python_Logic;

namespace JavaToPythonLogic
{
	// Registers fields, local variables, methods and constructors and converts references to them.

	internal sealed class MemberRegistry : MemberRegistryBase
	{
		private MemberRegistry()
		{
		}

		public void AddConstant(string name, string scopeName, string className)
		{
			// An empty name registers nothing, neither in the class info nor in `FieldsByClass`.
			if (name.Length == 0)
			{
				return;
			}
			string convertedName;
			// The out value is used whether or not `TryGetConstantName` reports success.
			ReservedWords.TryGetConstantName(name, out convertedName);
			ClassConversionCS classInfo = GetClassByKey(className, 0);
			if (classInfo != null)
			{
				classInfo.RegisterField(name, false, CodeOrigin.UserCode, false);
			}
			// The constant is stored as a non-private, final, static field whose type name is the
			// class name. It is keyed by the `className` argument, not by the tracker's current
			// class.
			MemberDataCS field = new MemberDataCS(name, true, scopeName, className, false, ClassInfoCS.None, convertedName, 0, true, true, "", "", className);
			if (FieldsByClass.TryGetValue(className, out List<MemberDataCS> fields))
			{
				fields.Add(field);
			}
			else
			{
				FieldsByClass.TryAdd(className, new List<MemberDataCS>()
					{ field
				});
			}
		}

		public MemberDataCS AddLocalVariable(string name, int declarationLevel, bool isFinal, string typeArguments, string arrayBrackets, string typeName)
		{
			// Untracked names are not registered, and the caller receives null instead of a
			// record.
			if (IsUntrackedName(name))
			{
				return null;
			}
			string pythonName = ReservedWords.GetLocalVariableName(name, isFinal);
			ClassInfoCS kind = ClassInfoCS.None;
			string convertedName = Options.Naming.LocalName(name, pythonName, kind != ClassInfoCS.None);
			if (kind != ClassInfoCS.None)
			{
				HandleSpecialKind(name, kind);
			}
			MemberDataCS variable = new MemberDataCS(name, false, "", "", false, kind, convertedName, declarationLevel, isFinal, false, typeArguments, arrayBrackets, typeName);
			if (IsUntrackedName(name))
			{
				StatementRecognizer.RemoveLocalsNamed(name, LocalVariables);
			}
			// Locals keep their declaration level; `RemoveLambdaParameters` and `TrimLocals` later
			// prune the list by it.
			LocalVariables.Add(variable);
			return variable;
		}

		public MemberDataCS AddField(string name, bool isPrivate, string scopeName, bool isFinal, bool isStatic, string typeArguments, string arrayBrackets, string typeName, bool isInNestedScope)
		{
			ClassInfoCS kind = ClassInfoCS.None;
			string pythonName = ReservedWords.GetFieldName(name, isFinal, isPrivate);
			string convertedName = Options.Naming.FieldName(name, pythonName, isPrivate, kind != ClassInfoCS.None);
			// The field records the current class as its owner, even when the list key below is
			// extended with the scope name.
			string scopeKey = JavaClassTracker.Instance.ClassName;
			MemberDataCS field = new MemberDataCS(name, true, scopeName, scopeKey, isPrivate, kind, convertedName, 0, isFinal, isStatic, typeArguments, arrayBrackets, typeName);
			if (isInNestedScope)
			{
				if (scopeKey.Length > 0)
				{
					// Example: current class `Outer` and scope `run` give the key `Outer.run`;
					// with no current class the key is just `run`.
					scopeKey = scopeKey + "." + scopeName;
				}
				else
				{
					scopeKey = scopeName;
				}
			}
			if (FieldsByClass.TryGetValue(scopeKey, out List<MemberDataCS> fields))
			{
				fields.Add(field);
			}
			else
			{
				FieldsByClass.TryAdd(scopeKey, new List<MemberDataCS>()
					{ field
				});
			}
			return field;
		}

		public void AddMethod(string declaration, string name, string scopeName, bool isPrivate, bool isStatic, bool isInNestedScope, bool isDefault, bool isExcluded)
		{
			// A declaration ending in `]` is ignored entirely.
			if (declaration.EndsWith(']'))
			{
				return;
			}
			// The return type is read only when the declaration is not void.
			bool hasReturnValue = CodeText.IndexOfWord(declaration, Keywords.Void, 0, true) <= -1;
			string typeName = "";
			string typeArguments = "";
			string arrayBrackets = "";
			if (hasReturnValue)
			{
				string headerText = TypeNames.GetReturnType(declaration);
				if (headerText.Length > 0)
				{
					CodeParser.SplitDeclaredType(headerText, out typeName, out typeArguments, out arrayBrackets);
				}
			}
			string scopeKey = JavaClassTracker.Instance.ClassName;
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
			// These defaults stay when the declaration is empty: no parameters, and a null
			// parameter list.
			int parameterCount = 0;
			int minimumArgumentCount = 0;
			bool hasVarArgs = false;
			List<VariableDeclarationInfo> parameters = null;
			if (declaration.Length > 0)
			{
				ParseParameters(declaration, scopeName, false, out parameterCount, out minimumArgumentCount, out hasVarArgs, out parameters);
			}
			// These two flags are mutually exclusive: hasAbstract can only be true when
			// lacksFinal is false, and both are false when isPrivate, isStatic or isDefault is set.
			bool lacksFinal = !isStatic && !isPrivate && !isDefault && CodeText.IndexOfWord(declaration, Keywords.Final, 0, true) == -1;
			bool hasAbstract = !isStatic && !isPrivate && !isDefault && !lacksFinal && CodeText.IndexOfWord(declaration, Keywords.Abstract, 0, true) > -1;
			ClassInfoCS kind = ClassInfoCS.None;
			string pythonName = ReservedWords.GetMethodName(name, isPrivate);
			string convertedName = Options.Naming.MethodName(name, pythonName, isPrivate, kind != ClassInfoCS.None);
			CustomMemberDataCS method = new CustomMemberDataCS(name, scopeName, JavaClassTracker.Instance.ClassName, isPrivate, typeArguments, arrayBrackets, hasReturnValue, isStatic, parameterCount, minimumArgumentCount, parameters, hasVarArgs, typeName, kind, convertedName, lacksFinal, hasAbstract, isExcluded);
			// Overloads are marked before the method is added, so it is compared only with methods
			// registered earlier.
			OverloadMarker.MarkMethodOverloads(method, MethodsByClass, "");
			// `TryAdd` creates the list only when the key is new, so the indexer below always
			// finds one.
			MethodsByClass.TryAdd(scopeKey, new List<CustomMemberDataCS>());
			MethodsByClass[scopeKey].Add(method);
		}

		public void AddConstructor(string declaration, string name, bool isPrivate)
		{
			// An empty name registers nothing and leaves the class's constructor count unchanged.
			if (name.Length == 0)
			{
				return;
			}
			ParseParameters(declaration, name, true, out int parameterCount, out int minimumArgumentCount, out bool hasVarArgs, out List<VariableDeclarationInfo> parameters);
			string className = JavaClassTracker.Instance.ClassName;
			ClassConversionCS classInfo = GetClassByKey(className);
			if (classInfo != null)
			{
				classInfo.CountConstructor();
			}
			ConstructorHeader constructor = new ConstructorHeader(name, className, isPrivate, parameterCount, minimumArgumentCount, parameters);
			// As with methods, overloads are checked against constructors already registered,
			// before this one is added.
			OverloadMarker.MarkConstructorOverloads(constructor, ConstructorsByClass);
			if (ConstructorsByClass.TryGetValue(className, out List<ConstructorHeader> constructors))
			{
				constructors.Add(constructor);
			}
			else
			{
				ConstructorsByClass.TryAdd(className, new List<ConstructorHeader>()
					{ constructor
				});
			}
		}

		/// <summary>
		/// Leaves all outputs at 0, false and null when the declaration has no `(` or an empty
		/// list. The parameter list is created only when there is parameter text.
		/// </summary>
		public void ParseParameters(string declaration, string className, bool isConstructor, out int parameterCount, out int minimumArgumentCount, out bool hasVarArgs, out List<VariableDeclarationInfo> parameters)
		{
			parameterCount = 0;
			minimumArgumentCount = 0;
			hasVarArgs = false;
			parameters = null;
			int openParenIndex = declaration.IndexOf('(');
			if (openParenIndex > -1)
			{
				string parameterText = Brackets.GetContents(declaration, openParenIndex);
				if (isConstructor)
				{
					string simpleName = TypeAnalyzer.GetSimpleName(className, 0);
					ClassConversionCS classInfo = FindClass(simpleName);
					if (classInfo != null && classInfo.TakesOuterInstance)
					{
						string outerTypeName = JavaClassTracker.Instance.OuterClassTypeParameters;
						// For a class that takes an outer instance, an extra first parameter is
						// added. For example, `int x` becomes `Outer outerInstance, int x` with a
						// count of 2, and an empty list becomes a single `outerInstance`
						// parameter.
						parameterText = JavaClassTracker.Instance.OuterClassName + outerTypeName + " outerInstance" + (parameterText.Length > 0 ? ", " + parameterText : "");
					}
				}
				if (parameterText.Length > 0)
				{
					// Splitting only outside brackets keeps `Map<K, V> m, int n` as two parameters
					// instead of three.
					List<string> parts = CodeText.SplitOutsideBrackets(parameterText, ',', false);
					parameterCount = parts.Count;
					minimumArgumentCount = parameterCount;
					parameters = new List<VariableDeclarationInfo>();
					for (int index = 0; index < parameterCount; index++)
					{
						string parameter = parts[index].Trim();
						MethodDeclarationConverter.SeparateType(ref parameter, out string parameterName, out string arrayBrackets, out string typeArguments, out string typeName, out bool isVarArgs, out bool isFinal);
						if (isVarArgs)
						{
							hasVarArgs = true;
							// The minimum is the varargs parameter's index. For `(String fmt,
							// Object... args)` that gives count 2 and minimum 1; without varargs
							// the minimum equals the count.
							minimumArgumentCount = index;
						}
						parameters.Add(new VariableDeclarationInfo(parameterName, typeName, arrayBrackets, typeArguments, isVarArgs));
					}
				}
			}
		}

		public void RemoveLambdaParameters()
		{
			for (int index = 0; index < LocalVariables.Count; index++)
			{
				// Declaration level -1 marks the entries removed here.
				if (LocalVariables[index].DeclarationLevel == -1)
				{
					LocalVariables.RemoveAt(index);
					// After `RemoveAt` shifts the list left, stepping back makes sure the element
					// that moved into this slot is still checked.
					index--;
				}
			}
		}

		public void TrimLocals(int position)
		{
			Unconverted.TrimLocals(position, LocalVariables);
		}

		public void ConvertFieldReferences(ref string line, string contextName, bool isDeclarationLine, ConversionContext context)
		{
			if (FieldsByClass.Count == 0)
			{
				return;
			}
			// Runs only when the current class has its own entry in `FieldsByClass`, even though
			// the loop then walks the wider visible list.
			if (FieldsByClass.ContainsKey(JavaClassTracker.Instance.ClassName))
			{
				// The fields the class inherits from user base classes follow its own, so they are
				// converted by their types too.
				foreach (MemberDataCS field in GetVisibleFields(JavaClassTracker.Instance.ClassName))
				{
					field.ReplaceClassLevelReferences(ref line, contextName, isDeclarationLine, context);
				}
			}
		}

		public void ConvertThisFieldReference(ref string line, int position, string contextName, bool isDeclarationLine, ConversionContext context)
		{
			if (FieldsByClass.Count == 0)
			{
				return;
			}
			if (FieldsByClass.TryGetValue(JavaClassTracker.Instance.ClassName, out List<MemberDataCS> fields))
			{
				foreach (MemberDataCS field in fields)
				{
					// Only a field literally named `this` in the current class's own list is
					// handled here.
					if (field.Name == "this")
					{
						// A `this.` prefix is inserted so the field's class-level rewrite can
						// match at this position. If the prefix is still there afterwards, it is
						// removed and the method returns. If it is gone, the loop exits and the
						// rewritten line is kept.
						line = line.Insert(position, "this.");
						field.ReplaceClassLevelReferences(ref line, contextName, isDeclarationLine, context);
						if (position >= line.Length || !CodeText.MatchesAt(line, position, "this.", false, true))
						{
							break;
						}
						line = line.Remove(position, "this.".Length);
						return;
					}
				}
			}
		}

		public void ConvertOuterClassFieldReferences(ref string line, string contextName, bool isDeclarationLine, ConversionContext context)
		{
			if (FieldsByClass.Count == 0)
			{
				return;
			}
			// A dot in the class path means the current class is nested; top-level classes skip
			// this step.
			if (JavaClassTracker.Instance.CurrentClassPath.IndexOf('.') > -1)
			{
				int depth = 0;

				foreach (string enclosingName in JavaClassTracker.Instance.EnclosingClassKeys)
				{
					// `depth` is raised before each lookup, so the first enclosing key is passed
					// depth 1, the next 2, and so on, even for keys with no fields.
					depth++;
					if (FieldsByClass.TryGetValue(enclosingName, out List<MemberDataCS> fields))
					{
						foreach (MemberDataCS field in fields)
						{
							field.ReplaceReferences(ref line, contextName, enclosingName, depth, isDeclarationLine, context);
						}
					}
				}
			}
		}

		public void ConvertLocalVariableReferences(ref string line, string contextName, bool isDeclarationLine, ConversionContext context)
		{
			// Every local is given a chance to rewrite the line, in registration order.
			foreach (MemberDataCS variable in LocalVariables)
			{
				variable.ReplaceLocalReferences(ref line, contextName, isDeclarationLine, context);
			}
		}

		public void ConvertQualifiedFieldReferences(ref string line, string contextName, bool isDeclarationLine, ConversionContext context)
		{
			int dotIndex = -1;
			// The scan resumes one character after `dotIndex`, so moving `dotIndex` after a
			// replacement keeps rewritten text from being scanned again.
			while ((dotIndex = CodeText.IndexOfOutsideLiterals(line, '.', dotIndex + 1)) > -1)
			{
				// Checked on each dot so a long line can be abandoned when the run is aborted.
				if (AppCore.IsAborted)
				{
					return;
				}
				int memberStart = dotIndex + 1;
				string memberName = Identifiers.GetIdentifier(line, memberStart);
				if (memberName.Length == 0)
				{
					continue;
				}
				string qualifier = CodeParser.GetPrecedingOperand(line, dotIndex, ExpressionBoundary.None);
				if (qualifier.Length == 0)
				{
					continue;
				}
				ParsedType qualifierType = Qualifiers.ResolveQualifierType(qualifier, out bool isStaticReference);
				// References whose qualifier resolves to the current class are skipped here; only
				// other classes with recorded fields are tried.
				if (qualifierType != null && qualifierType.TypeName != JavaClassTracker.Instance.ClassName && FieldsByClass.TryGetValue(qualifierType.TypeName, out List<MemberDataCS> fields))
				{
					foreach (MemberDataCS field in fields)
					{
						// A static reference such as a class-name qualifier only matches static
						// fields. The first field whose rewrite succeeds stops the search for this
						// dot.
						if ((isStaticReference && !field.IsStatic) || field.Name != memberName || !field.ReplaceGlobalReference(ref line, contextName, ref memberStart, isDeclarationLine, context))
						{
							continue;
						}
						// `memberStart` was moved by the rewrite, so scanning continues from where
						// the replacement left it.
						dotIndex = memberStart;
						break;
					}
				}
			}
		}

		public void ConvertMethodCalls(ref string line, string contextName, bool isDeclarationLine, ConversionContext context)
		{
			if (MethodsByClass.Count == 0)
			{
				return;
			}
			if (MethodsByClass.TryGetValue(JavaClassTracker.Instance.ClassName, out List<CustomMemberDataCS> methods))
			{
				foreach (CustomMemberDataCS method in methods)
				{
					// Methods registered as excluded are never rewritten.
					if (!method.Member.IsExcluded)
					{
						method.ReplaceClassLevelReferences(ref line, contextName, isDeclarationLine, context);
					}
				}
			}
		}

		public void ConvertOuterClassMethodCalls(ref string line, string contextName, bool isDeclarationLine, ConversionContext context)
		{
			if (MethodsByClass.Count == 0)
			{
				return;
			}
			if (JavaClassTracker.Instance.CurrentClassPath.IndexOf('.') > -1)
			{
				int depth = 0;

				foreach (string enclosingName in JavaClassTracker.Instance.EnclosingClassKeys)
				{
					depth++;
					if (MethodsByClass.TryGetValue(enclosingName, out List<CustomMemberDataCS> methods))
					{
						foreach (CustomMemberDataCS method in methods)
						{
							method.ReplaceReferences(ref line, contextName, enclosingName, depth, isDeclarationLine, context);
						}
					}
				}
			}
		}

		public void ConvertConstructorCalls(ref string line, bool isDeclarationLine, ConversionContext context)
		{
			if (ConstructorsByClass.Count > 0)
			{
				// Only the first `this(` in the line is examined. The current class's constructors
				// are tried in registration order until one converts it.
				int thisIndex = CodeText.IndexOfWord(line, "this(", 0, true);
				if (thisIndex > -1)
				{
					if (ConstructorsByClass.TryGetValue(JavaClassTracker.Instance.ClassName, out List<ConstructorHeader> constructors))
					{
						foreach (ConstructorHeader constructor in constructors)
						{
							if (constructor.ConvertThisCall(ref line, thisIndex, isDeclarationLine))
							{
								break;
							}
						}
					}
				}
			}
			if (line.IndexOf('(') > -1)
			{
				// Only constructors registered under the base class key are candidates for
				// `super(`.
				if (ConstructorsByClass.TryGetValue(JavaClassTracker.Instance.BaseClassKey, out List<ConstructorHeader> baseConstructors))
				{
					int superIndex = CodeText.IndexOfWord(line, "super(", 0, true);
					if (superIndex > -1)
					{
						foreach (ConstructorHeader baseConstructor in baseConstructors)
						{
							if (baseConstructor.ConvertSuperCall(ref line, JavaClassTracker.Instance.BaseClassKey, isDeclarationLine, superIndex))
							{
								break;
							}
						}
					}
				}
			}
			int position = -1;
			// Every `new` in the line is examined, each one independently.
			while ((position = CodeText.IndexOfWord(line, Keywords.New, position + 1, true)) > -1)
			{
				if (AppCore.IsAborted)
				{
					return;
				}
				int typeStart = position + Keywords.New.Length;
				string typeText = Identifiers.GetQualifiedIdentifier(line, typeStart);
				if (typeText.Length <= 0)
				{
					continue;
				}
				string simpleTypeName = null;

				foreach (string className in ConstructorsByClass.Keys)
				{
					// A class key counts as a candidate when it ends with the written type, so
					// `new Foo` can reach the key `Outer.Foo`.
					if (StringHelper.EndsWithOrdinal(className, typeText))
					{
						bool? typeMatches = null;
						bool converted = false;
						foreach (ConstructorHeader constructor in ConstructorsByClass[className])
						{
							// A private constructor is used only inside its own class.
							if (constructor.IsPrivate && className != JavaClassTracker.Instance.ClassName)
							{
								continue;
							}
							if (simpleTypeName == null)
							{
								// The simple type name is computed once per `new` occurrence, and
								// only when a candidate needs it.
								simpleTypeName = CodeParser.GetSimpleTypeName(typeText);
							}
							if (simpleTypeName != constructor.Header.Name)
							{
								continue;
							}
							if (!typeMatches.HasValue)
							{
								// `IsSameType` runs at most once per class key. If it fails, the
								// rest of that class's constructors are skipped.
								typeMatches = TypeAnalyzer.IsSameType(typeText, className);
							}
							if (!typeMatches.Value)
							{
								break;
							}
							if (constructor.ConvertNewCall(ref line, simpleTypeName, typeStart, isDeclarationLine))
							{
								converted = true;
								break;
							}
						}
						if (converted)
						{
							// Once a constructor converts this `new`, no further class keys are
							// tried for it.
							break;
						}
					}
				}
			}
		}

		public void ConvertQualifiedMethodCalls(ref string line, string contextName, bool isDeclarationLine, ConversionContext context)
		{
			int dotIndex = -1;
			while ((dotIndex = CodeText.IndexOfOutsideLiterals(line, '.', dotIndex + 1)) > -1)
			{
				if (AppCore.IsAborted)
				{
					return;
				}
				int memberStart = dotIndex + 1;
				string memberName = Identifiers.GetIdentifier(line, memberStart);
				if (memberName.Length == 0)
				{
					continue;
				}
				string qualifier = CodeParser.GetPrecedingOperand(line, dotIndex, ExpressionBoundary.None);
				if (qualifier.Length == 0)
				{
					continue;
				}
				ParsedType qualifierType = Qualifiers.ResolveQualifierType(qualifier, out bool isStaticReference);
				// Works like the qualified field scan, but against recorded methods, and again
				// skips the current class.
				if (qualifierType != null && qualifierType.TypeName != JavaClassTracker.Instance.ClassName && MethodsByClass.TryGetValue(qualifierType.TypeName, out List<CustomMemberDataCS> methods))
				{
					foreach (CustomMemberDataCS method in methods)
					{
						// A static reference only matches static methods. The first method whose
						// rewrite succeeds moves the scan position to where that rewrite left
						// `memberStart`.
						if ((isStaticReference && !method.Member.IsStatic) || method.Member.Name != memberName || !method.ReplaceGlobalReference(ref line, contextName, ref memberStart, isDeclarationLine, context))
						{
							continue;
						}
						dotIndex = memberStart;
						break;
					}
				}
			}
		}

		public void HandleSpecialKind(string name, ClassInfoCS kind)
		{
		}

		public bool IsSpecialClass(string className)
		{
			ClassConversionCS classInfo = FindClass(className, 0);
			// True only when the class is found and is marked as a complex enum.
			return classInfo != null && classInfo.IsComplexEnum;
		}

		public static MemberRegistry Instance {get;} = new MemberRegistry();
	}
}
