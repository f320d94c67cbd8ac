/*
 * Scans Java source line by line to fill the shared registries (JavaClassTracker, MemberRegistry,
 * KnownPackages, AnonymousClasses) with the types, members, imports and package it declares, doing
 * only the registry work that belongs to the given ScanPass. AcquireSourceInfo tracks type nesting
 * with a TypeBraceTracker and tracks method and lambda bodies with a separate brace count. Lines
 * inside those bodies are skipped, apart from brace counting and anonymous-class handling.
 * RegisterBaseInterfaceMembers runs in the BaseInterfaceMembers pass and copies members from a
 * base interface that is already in the registry, so it relies on RegisterClass calls made in the
 * TypesAndStaticMembers pass. IsFieldsOrStatementsOnly is a separate check that decides whether a
 * source holds loose fields or statements rather than type declarations.
 */
using JavaToPythonLogicCS;
using JavaToPythonLogic;
public static class SourceInfoPass {
	/// <summary>
	/// The pass argument chooses which registry updates happen, while brace and nesting tracking
	/// runs the same way in every pass. When insideClassMembers is true, the scan starts as if it
	/// were already inside a member body one brace deep, so lines are skipped until that brace
	/// closes.
	/// </summary>
	public static void AcquireSourceInfo(string source, ScanPass pass, bool insideClassMembers, string sourceName) {
		// Logging is read once, so the per-line logging and the timing written in the finally
		// block agree for the whole scan.
		bool loggingOn = Diagnostics.IsEnabled;
		int timer = System.Environment.TickCount;

		System.Collections.Generic.List<string> lines = CodeText.SplitLines(source);
		JavaClassTracker.Instance.BeginFile(true, sourceName);
		TypeBraceTracker typeBraces = new TypeBraceTracker();
		System.Collections.Generic.Dictionary<string, string> importedClasses = new System.Collections.Generic.Dictionary<string, string>();
		System.Collections.Generic.Dictionary<string, string> staticImportedClasses = new System.Collections.Generic.Dictionary<string, string>();
		// While this is true, the scan is inside a method or lambda body, and only braces and
		// anonymous classes on those lines are handled.
		bool classMembersPresent = insideClassMembers;
		bool priorMethodIsStatic = false;
		// Counts the braces still open in the current member body. For example, a method header
		// sets it to 0, a following "{" raises it to 1, and the matching "}" brings it back to 0,
		// which ends the body.
		int classMembersBraceCount;
		if (insideClassMembers) {
			classMembersBraceCount = 1;
		} else {
			classMembersBraceCount = 0;
		}
		// In the InheritedMembers pass, each class header pushes one list of implemented
		// interfaces. The list is popped and recorded when a type's brace depth returns to zero.
		System.Collections.Generic.Stack<System.Collections.Generic.List<string>> implementedInterfacesStack = new System.Collections.Generic.Stack<System.Collections.Generic.List<string>>();
		// Anonymous-class and known-package state is reset at the start, so nothing queued by an
		// earlier scan carries into this one.
		AnonymousClasses.Reset(); 
		// Holds the simple name of the enclosing interface, or empty otherwise. In the Members
		// pass it is the owning class name passed when interface methods are registered.
		string currentInterface = "";
		KnownPackages.Reset();
		try {
		for (int i = 0; i < lines.Count; i++) {
			// An abort returns straight away, but the finally block still clears CurrentLine and
			// logs the time.
			if (AppCore.IsAborted) {
				return;
			}
			// Each line has its own try, so an exception on one line is swallowed and the scan
			// carries on with the next line.
			try {
			string s = lines[i];
			// A line that is exactly "ignore" is skipped before CurrentLine is even set.
			if (s == "ignore") {
				continue;
			}
			ConversionState.CurrentLine = s;
			if (loggingOn) {
				Diagnostics.LogLine(s, $"AcquireSourceInfoPass({pass})", sourceName, false);
			}
			// Blank lines and lines starting with the source comment prefix carry no declarations.
			if (string.IsNullOrWhiteSpace(s) || CodeText.MatchesAt(s, 0, CommentHelper.SourceCommentPrefix, true, true)) {
				continue; 
			}
			// For an annotation type or module declaration, the lines after it are commented out
			// in the list and the line itself is skipped.
			if (TypeNames.IsAnnotationTypeOrModule(s, lines, i, out _)) {
				Unconverted.CommentOutFollowingLines(lines, i);
				continue; 
			}

			// Per-line scope state is reset before each statement is examined.
			ScopeResets.ResetLine(); 
			// Splits off any trailing comment, so the checks below see only the statement text.
			CommentHelper.ExtractComment(ref s, out _);  
			ConversionState.CurrentStatement = s;

			string statement = s.Trim();
			bool hasOverride = false;
			bool isFunctionalInterface = false;
			bool isAnnotationInterface;
			// A statement starting with "@@" has its annotations stripped first. hasOverride and
			// isFunctionalInterface carry on into method and interface registration. An annotation
			// interface, or a line left empty once annotations are removed, is skipped.
			if (StringHelper.StartsWithOrdinal(statement, "@@")) {
				ClassStructureHelper.StripAnnotations(ref s, false, false, out _, out hasOverride, out isAnnotationInterface, out isFunctionalInterface);
				if (isAnnotationInterface) {
					continue; 
				}
				statement = s.Trim();
				if (statement.Length == 0) {
					continue; 
				}
			}

 
			// In the FieldInitializers pass, a lone "{" that opens an initializer block is handed
			// to the current class and is not counted as a brace. In every other case it deepens
			// both the type tracker and, inside a body, the member count.
			if (statement == "{") {
				bool initializerWasCaptured = false;
				if (pass == ScanPass.FieldInitializers) {
					if (TypeNames.OpensInitializerBlock(lines, i, classMembersPresent || JavaClassTracker.Instance.CurrentClassKind == ClassKind.InterfaceType)) {
						initializerWasCaptured = true;
						ClassConversionCS classInfo = MemberRegistry.Instance.CurrentClassInfo;
						if (classInfo != null) {
							classInfo.AddInitializerBlock(lines, i);
						}
					}
				}

				if (!initializerWasCaptured) {
					typeBraces.OpenBrace();
					if (classMembersPresent) {
						classMembersBraceCount++;
					}
				}

				continue; 
			}

			// Any line starting with "}" closes one type brace. When the depth reaches zero, the
			// type ends: its interface list is recorded, the class is finished, and it is popped
			// from the tracker.
			if (statement.StartsWith('}')) {
				typeBraces.CloseBrace();
				if (typeBraces.Depth == 0) {
					if (pass == ScanPass.InheritedMembers &&implementedInterfacesStack.Count > 0) {
						System.Collections.Generic.List<string> implementedInterfaces = implementedInterfacesStack.Pop();
						MemberRegistry.Instance.RecordImplementedInterfaces(implementedInterfaces); 
					}
					if (pass == ScanPass.Members) {
						// At the end of a class that is not itself a generated anonymous class, the
						// queued generated classes are dropped.
						if (StringHelper.IndexOf(JavaClassTracker.Instance.GetSimpleClassName(), AnonymousClasses.GeneratedClassName) == -1) {
							AnonymousClasses.DropQueuedClasses();
						}
						ClassConversionCS classInfo = MemberRegistry.Instance.CurrentClassInfo;
						if (classInfo != null) {
							classInfo.EndClass(); 
						}
					}
					typeBraces.ExitType();
					JavaClassTracker.Instance.PopClass(); 
					// After the pop, currentInterface follows the enclosing type: its simple name
					// if that type is an interface, otherwise empty.
					if (JavaClassTracker.Instance.CurrentClassKind == ClassKind.InterfaceType) {
						currentInterface = JavaClassTracker.Instance.GetSimpleClassName();
					} else {
						currentInterface = "";
					}
				}
				// The same closing brace also lowers the member count. At zero the body is over,
				// and the static flag of the previous method is cleared.
				if (classMembersPresent) {
					classMembersBraceCount--;
					if (classMembersBraceCount == 0) {
						classMembersPresent = false;
						priorMethodIsStatic = false;
					}
				}
				continue; 
			}
 
			if (classMembersPresent) {
				// Only the last "{" outside literals is checked. "if (x) {" raises the count by
				// one, while "int[] a = {1, 2};" closes on the same line and leaves it unchanged.
				int nestedStart = CodeText.LastIndexOfOutsideLiterals(s, '{', -1);
				// An opening brace on a member line that is not closed on the same line increases
				// the depth.
				if (nestedStart > -1 && Brackets.FindClosingBracket(s, nestedStart) == -1) {
					classMembersBraceCount++;
				}
			}

			// Imported simple names are rewritten using the maps that earlier import lines of this
			// scan filled.
			MemberRegistry.Instance.ReplaceImportedNames(ref s, importedClasses);
			MemberRegistry.Instance.ReplaceImportedNames(ref s, staticImportedClasses);
			// A lone "static" followed by a block (a static initializer) outside members is skipped
			// to its closing brace.
			if (!classMembersPresent && s.Trim() == Keywords.Static && Unconverted.IsFollowedByBlock(s, lines, i)) {
			int blockEndLine = Unconverted.FindBlockEnd(lines, i);
			if (blockEndLine > -1) {
				i = blockEndLine;
			}
			continue;
			}

			// Inside an interface, every line that is not a nested type declaration is fully
			// handled here and then skipped with continue.
			if (JavaClassTracker.Instance.CurrentClassKind == ClassKind.InterfaceType) {
				DeclarationType interfaceLineType = TypeNames.GetDeclarationType(s, Unconverted.IsFollowedByBlock(s, lines, i), JavaClassTracker.Instance.GetSimpleClassName());
				if (!TypeNames.IsNestedTypeDeclaration(s, interfaceLineType, out _)) {
					if (TypeNames.IsInterfaceMember(s, "", out bool isMethod)) {
						// Because of short-circuiting, HandleInterfaceLine is called only for
						// non-method members. When it returns false, "default " is removed and the
						// lines that follow are commented out.
						if (!isMethod && !(MemberRegistry.Instance.CurrentClassInfo.HandleInterfaceLine(s, lines, i))) {
							s = CodeText.ReplaceFirstCode(s, Keywords.Default + " ", "", false, true);
							Unconverted.CommentOutFollowingLines(lines, i);
						}

						// Interface methods are registered as non-private and non-static, with the
						// interface as the owning class, while the tracker is inside that method.
						if (pass == ScanPass.Members) {
							string interfaceMethodName = TypeNames.GetMethodName(s);
							if (interfaceMethodName.Length > 0) {
								JavaClassTracker.Instance.EnterMethod(s);
								MemberRegistry.Instance.AddMethod(s, interfaceMethodName, currentInterface, false, false, false, hasOverride, JavaClassTracker.Instance.IsInitializerBlock);
								JavaClassTracker.Instance.ExitMethod();
							}
						}
					} else if (interfaceLineType == DeclarationType.FieldDeclaration) { 
						// A field such as "Runnable r = () ->" whose next code line starts with
						// "{" has that whole lambda block skipped by moving i to its end.
						if (StringHelper.EndsWithOrdinal(s, "->")) { 
							int fieldStmtLine = CodeParser.FindNextCodeLine(lines, i + 1); 
						if (fieldStmtLine > -1 && CodeText.MatchesAt(lines[fieldStmtLine], 0, '{', true)) {
								int nextLine = Unconverted.FindBlockEnd(lines, fieldStmtLine);
								if (nextLine > -1) {
									i = nextLine;
								}
							}
						}
					}
					continue;
				}
			}

			// Set when an anonymous class initializes a field outside member bodies. The
			// FieldDeclaration case then moves i past the class.
			bool isAnonymousClassField = false;
			// An anonymous class can span lines; anonymousClassEndLine is the last line of its
			// statement, and every path that skips it moves i there.
			if (AnonymousClasses.StartsAnonymousClass(s, lines, i, out string anonymousBaseType, out _, out _, out _, out int anonymousClassEndLine)) {
				// In the Members pass, a registered anonymous class inside a body is skipped
				// whole. Outside a body, the line is cut at "=" so the field converter sees a
				// plain declaration: "Runnable r = new Runnable() {" becomes "Runnable r;". In
				// other passes, or when registration fails, the class is skipped.
				if (pass == ScanPass.Members) {
					if (AnonymousClasses.RegisterScannedClass(s, classMembersPresent, priorMethodIsStatic, importedClasses, staticImportedClasses, anonymousBaseType, lines, i, anonymousClassEndLine)) {
						if (classMembersPresent) {
							i = anonymousClassEndLine;
							continue;
						} else {
							isAnonymousClassField = true;
							int equalsPos = s.IndexOf('=');
							if (equalsPos > -1) {
							s = s.Substring(0, equalsPos).TrimEnd() + ";";
							}
						}
					} else {
						i = anonymousClassEndLine;
						continue;
					}
				} else {
					i = anonymousClassEndLine;
					continue;
				}
			}

			// From here on, only lines outside member bodies remain, and these are the
			// declarations.
			if (classMembersPresent) {
				continue; 
			}
			// Lines that start with a bracket or a comma continue an earlier statement and declare
			// nothing.
			if (statement.StartsWith('(') || statement.StartsWith(')') || statement.StartsWith('{') || statement.StartsWith('}') || statement.StartsWith(',')) {
				continue; 
			}
			bool blockFollows = Unconverted.IsFollowedByBlock(s, lines, i);
			DeclarationType lineType;
			// A line ending in "->" and followed by a block starts a lambda body, so the lines that
			// follow are skipped like member bodies.
			if (blockFollows && StringHelper.EndsWithOrdinal(s, "->")) {
				lineType = DeclarationType.FieldDeclaration;
				classMembersPresent = true;
				classMembersBraceCount = 0;
			} else {
				lineType = TypeNames.GetDeclarationType(s, blockFollows, JavaClassTracker.Instance.GetSimpleClassName());
			}
			switch (lineType) {
				case DeclarationType.ConstructorMethodHeader:
				case DeclarationType.StandardMethodHeader:
				// The method is entered before registration and exited after it, so the tracker's
				// method context, including IsInitializerBlock, applies to this header.
				JavaClassTracker.Instance.EnterMethod(s);
				bool hasNoBody = TypeNames.HasNoBody(s);
				// A method is static when "static" occurs in its header and it has a body.
				bool isStaticMethod = !hasNoBody && CodeText.IndexOfWord(s, Keywords.Static, 0, true) > -1;
				if (pass == ScanPass.Members) {
					// Only a header that begins with "private" counts as private, so "static
					// private void f() {" does not.
					bool isPrivate = CodeText.MatchesAt(s, 0, Keywords.Private, true, true);
					string methodOrConstructorName = TypeNames.GetMethodName(s);
					string refClass = JavaClassTracker.Instance.GetSimpleClassName();
					if (methodOrConstructorName.Length > 0) {
							if (lineType == DeclarationType.ConstructorMethodHeader) {
								MemberRegistry.Instance.AddConstructor(s, refClass, isPrivate);
							} else {
								MemberRegistry.Instance.AddMethod(s, methodOrConstructorName, refClass, isPrivate, isStaticMethod, false, hasOverride, JavaClassTracker.Instance.IsInitializerBlock);
							}
						}
				} else if(pass == ScanPass.TypesAndStaticMembers) {
					if (isStaticMethod) {
						ClassConversionCS classInfo = MemberRegistry.Instance.CurrentClassInfo;
						if (classInfo != null) {
							string returnType = TypeNames.GetReturnType(s);
							string parameterList = TypeNames.GetParameterList(s);
							int numParams = 0;
							if (parameterList.Length > 0) {
								numParams = CodeText.SplitOutsideBrackets(parameterList, ',', false).Count;
							}
							classInfo.RegisterMethod(TypeNames.GetMethodName(s), returnType.Length > 0, numParams, numParams, returnType.EndsWith(']'), CodeOrigin.UserCode, CodeText.MatchesAt(s, 0, Keywords.Private, true, true), JavaClassTracker.Instance.IsInitializerBlock);
						}
					}
				}
				// Headers without a body (abstract, native, ending in ";") open no member body, so
				// the brace count is not reset for them.
				if (!hasNoBody) {
					classMembersPresent = true;
					priorMethodIsStatic = isStaticMethod; 
					classMembersBraceCount = 0;
				}
				JavaClassTracker.Instance.ExitMethod();
				break;
			// A record header is commented out, along with its whole block when a body follows.
			case DeclarationType.RecordHeader:
				if (blockFollows) {
					Unconverted.CommentOutBlock(ref s, lines, i); 
				} else {
					s = CommentHelper.CommentOut(s); 
				}
				break;
		// A class header is pushed onto the tracker and deepens the type braces in every pass. The
		// rest of the work depends on the pass.
		case DeclarationType.ClassHeader:
		{
			string className = TypeNames.GetClassName(s);
			TypeNames.GetTypeParameters(s, out System.Collections.Generic.List<string> classGenerics, out System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> whereConstraints);
			typeBraces.EnterType();
			if (pass == ScanPass.TypesAndStaticMembers) {
				ClassConversionCS classInfo = MemberRegistry.Instance.CurrentClassInfo;
				if (classInfo != null) {
					classInfo.AddNestedType(className);
				}
			}
			JavaClassTracker.Instance.PushClass(className, classGenerics, whereConstraints, ClassKind.ClassType);
			// Every class pushes a list in this pass, even one with no implements clause, so its
			// closing brace has a list to pop.
			if (pass == ScanPass.InheritedMembers) { 
						implementedInterfacesStack.Push(new System.Collections.Generic.List<string>());
					}
					// A header with no readable class name gets no base or interface handling.
					if (className.Length > 0) {
				string baseClassStmt = "";
				string derivedClassGenerics = "";
				int extendsClassPos = -1;
				// The loop skips any "extends" inside angle brackets. In "class A<T extends B>
				// extends C<T>", the first match is a type bound and is skipped, and the second
				// supplies C and its generic part.
				while ((extendsClassPos = CodeText.IndexOfWord(s, Keywords.Extends, extendsClassPos + 1, true)) > -1) {
					if (!Brackets.IsInsideBrackets(s, extendsClassPos, BracketType.Angle)) {
						CodeParser.SplitGenericType(CodeParser.GetFollowingOperand(s.Substring(extendsClassPos + Keywords.Extends.Length).Trim(), -1, ExpressionBoundary.None), out baseClassStmt, out derivedClassGenerics);
						break;
					}
				}
				System.Collections.Generic.List<string> baseGenerics = new System.Collections.Generic.List<string>();
				// Only the first "implements" is looked at, and it is ignored if it lies inside
				// angle brackets.
				int implementsClassPos = CodeText.IndexOfWord(s, Keywords.Implements, 0, true);
				if (Brackets.IsInsideBrackets(s, implementsClassPos, BracketType.Angle)) {
					implementsClassPos = -1;
				}
				if (implementsClassPos > -1) {
					// The list is split at commas outside brackets, so "implements Comparable<A>,
					// Runnable" yields two entries.
					System.Collections.Generic.List<string> implementsIntfs = CodeText.SplitOutsideBrackets(s.Substring(implementsClassPos + Keywords.Implements.Length).Trim(), ',', false);
						for (int k = 0; k < implementsIntfs.Count; k++) {
							baseGenerics.Add(implementsIntfs[k].Trim());
							if (pass == ScanPass.InheritedMembers) {
								string implementsIntf = Identifiers.GetQualifiedIdentifier(implementsIntfs[k].Trim(), 0);
							implementedInterfacesStack.Peek().Add(implementsIntf); 
							}
						}
					}
					JavaClassTracker.Instance.SetBaseClass(baseClassStmt, derivedClassGenerics);

					// The number of generic parameters on the base type is passed along, so the
					// base class is resolved by both name and arity.
					int generic = GenericParameterFunctions.CountParameters(derivedClassGenerics);
					JavaClassTracker.Instance.ResolveBaseClass(baseClassStmt, generic);
					JavaClassTracker.Instance.SetImplementedTypes(baseGenerics);

					// This pass creates and registers the class record and adds the type to the
					// known types of the current package.
					if (pass == ScanPass.TypesAndStaticMembers) {
						bool isStatic = CodeText.IndexOfWord(s, Keywords.Static, 0, true) > -1;
						ClassConversionCS current = new ClassConversionCS(className, JavaClassTracker.Instance.ClassName, ClassKind.ClassType,
							            JavaClassTracker.Instance.CurrentTypeParameterNames, isStatic, false, false);
						MemberRegistry.Instance.RegisterClass(className, current);
						KnownPackages.AddDeclaredType(JavaClassTracker.Instance.PackageName, className);

						// A nested class that is not static (an inner class) is registered in its
						// parent's inner-class list.
						if (JavaClassTracker.Instance.ClassLevel > 1 && CodeText.IndexOfWord(s, Keywords.Static, 0, true) == -1) {
						ClassConversionCS parentClass = MemberRegistry.Instance.GetClassByKey(JavaClassTracker.Instance.OuterClassKey);
						if (parentClass != null) {
							parentClass.InnerClasses.Add(className);
						}
					}
				} else if (pass == ScanPass.BaseClasses) {
					ClassConversionCS classInfo = MemberRegistry.Instance.CurrentClassInfo;
					if (classInfo != null) {
						classInfo.SetBaseType(s, baseClassStmt, derivedClassGenerics);
						if (baseClassStmt.Length > 0) {
							classInfo.MarkHasBaseClass();
						}
					}
				} else if (pass == ScanPass.InheritedMembers) {
						if (baseClassStmt.Length > 0) {
							try {
							// Exceptions thrown while copying base members are ignored, and the
							// header counts as processed.
							TypeNames.CopyBaseClassMembers(MemberRegistry.Instance.CurrentClassInfo);
							} catch {
						}
					}
				} else if (pass == ScanPass.Members) {
						// Nested non-static classes get an implicit outer-instance member so
						// that references to the enclosing instance can be resolved.
						bool isTopLevel = JavaClassTracker.Instance.ClassLevel == 1;
						// Every class gets a self field and, when it has a base class, a super
						// field. A nested class that is not static also gets "outerInstance",
						// typed with the outer class and its type parameters.
						bool isStatic = CodeText.IndexOfWord(s, Keywords.Static, 0, true) > -1;
						if (!isTopLevel && !isStatic) {
							string outerClass = JavaClassTracker.Instance.OuterClassName;
							MemberRegistry.Instance.AddField("outerInstance", true, className, false, false, JavaClassTracker.Instance.OuterClassTypeParameters, "", outerClass, false);
						}
						MemberRegistry.Instance.AddField(PythonKeywords.Self, true, className, false, false, "", "", className, false);
						if (baseClassStmt.Length > 0) {
							MemberRegistry.Instance.AddField(PythonKeywords.Super, true, className, false, false, "", "", baseClassStmt, false);
						}
					}
				}
				break;
		}
			// An interface name that cannot be read still deepens the type braces, but nothing is
			// registered or pushed for it.
			case DeclarationType.InterfaceHeader: {
				currentInterface = TypeNames.GetInterfaceName(s);
				typeBraces.EnterType();
				if (currentInterface.Length > 0) {
					if (pass == ScanPass.TypesAndStaticMembers) {
				ClassConversionCS classInfo = MemberRegistry.Instance.CurrentClassInfo;
						if (classInfo != null) {
							classInfo.AddNestedType(currentInterface);
						}
					}

					TypeNames.GetTypeParameters(s, out System.Collections.Generic.List<string> interfaceGenerics, out System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> whereConstraints);
					JavaClassTracker.Instance.PushClass(currentInterface, interfaceGenerics, whereConstraints, ClassKind.InterfaceType);
					if (pass == ScanPass.TypesAndStaticMembers) {
						// The functional-interface flag is set only when the annotation was
						// present and the header has no "extends".
						MemberRegistry.Instance.RegisterClass(currentInterface, new ClassConversionCS(currentInterface, JavaClassTracker.Instance.ClassName, ClassKind.InterfaceType,
							JavaClassTracker.Instance.CurrentTypeParameterNames, false, isFunctionalInterface && CodeText.IndexOfWord(s, Keywords.Extends, 0, true) == -1, false));
						KnownPackages.AddDeclaredType(JavaClassTracker.Instance.PackageName, currentInterface);
					} else if (pass == ScanPass.BaseClasses) {
						MemberRegistry.Instance.RecordExtendedInterfaces(s); 
					} else if (pass == ScanPass.BaseInterfaceMembers) {
						System.Collections.Generic.List<string> interfaceList = null;
						int extendsIndex = CodeText.IndexOfWord(s, Keywords.Extends, 0, true);
						if (extendsIndex > -1 && !(Brackets.IsInsideBrackets(s, extendsIndex, BracketType.Angle))) {
							interfaceList = CodeText.SplitOutsideBrackets(s.Substring(extendsIndex + Keywords.Extends.Length).Trim(), ',', false);
					}
					if (interfaceList != null) {
							foreach (string intfc in interfaceList) {
								string intfcTrimmed = intfc.Trim();
								if (intfcTrimmed.Length > 0) {
									string baseIntfc;
									string baseGenerics;
									CodeParser.SplitGenericType(intfcTrimmed, out baseIntfc, out baseGenerics);
									string baseIntfcWithoutGenerics = CodeParser.GetSimpleTypeName(baseIntfc);
									try {
									RegisterBaseInterfaceMembers(baseIntfc, baseIntfcWithoutGenerics, baseGenerics);
									} catch {
									}
								}
							}
						}
					}
				}
				break;
									}
			case DeclarationType.EnumHeader: {
				// The enum body is read here, from its header to the end of its block. i then
				// jumps to that end, so no body line reaches the main loop, and this happens in
				// every pass.
				int nextStatementLine = Unconverted.FindBlockEnd(lines, i);
				if (pass == ScanPass.TypesAndStaticMembers || pass == ScanPass.Members) {
						string enumName = TypeNames.GetEnumName(s);
						if (enumName.Length > 0) {
							string enumNamespace = JavaClassTracker.Instance.ClassName;
							string fullyQualifiedEnumName;
							// When the tracker's ClassName is "Outer" and the enum is "Color", the
							// qualified name becomes "Outer.Color". With no enclosing name it
							// stays "Color".
							if (enumNamespace.Length > 0) {
								fullyQualifiedEnumName = enumNamespace + "." + enumName;
							} else {
								fullyQualifiedEnumName = enumName;
							}

						ClassConversionCS enumInfo = null;
						if (pass == ScanPass.TypesAndStaticMembers) {
							MemberRegistry.Instance.AddEnumName(enumName);
							KnownPackages.AddDeclaredType(JavaClassTracker.Instance.PackageName, enumName);
						}

						if (nextStatementLine > -1) {
							bool enumHasStaticBlock = false;
							bool enumStaticMembersPresent = false;
							bool staticBlockSeen = false;
							for (int j = i + 1; j < nextStatementLine; j++) {
								string enumConstantLine = lines[j].TrimEnd();
								// Blank lines, marker comments and lines starting with a brace are
								// passed over.
								if (string.IsNullOrWhiteSpace(enumConstantLine) || CodeText.MatchesAt(enumConstantLine, 0, CommentHelper.Marker, true, true) || CodeText.MatchesAt(enumConstantLine, 0, '{', true) ||
									CodeText.MatchesAt(enumConstantLine, 0, '}', true)) {
									continue; 
								}
								CommentHelper.ExtractComment(ref enumConstantLine, out _);
								bool enumBlockFollows = Unconverted.IsFollowedByBlock(enumConstantLine, lines, j);
								DeclarationType enumConstantLineType = TypeNames.GetDeclarationType(enumConstantLine, enumBlockFollows, "");
								if (TypeNames.IsTypeHeader(enumConstantLineType)) {
									// Type declarations nested inside the enum are commented out
									// together with their blocks.
									Unconverted.CommentOutBlock(ref enumConstantLine, lines, j);
								} else {
									ClassStructureHelper.StripAnnotations(ref enumConstantLine, false, true, out _, out _, out _, out _);
								// A lone "static" (a static initializer block) in the enum counts as a
								// static member.
								if (pass == ScanPass.TypesAndStaticMembers && !staticBlockSeen && enumConstantLine.Trim() == Keywords.Static) {
									staticBlockSeen = true;
									enumHasStaticBlock = true;
									continue;
								} else if (enumConstantLineType == DeclarationType.EnumConstant) {
									if (pass == ScanPass.Members) {
										// A constant line is split at commas outside brackets, so
										// "RED(1), GREEN(2);" gives "RED(1)" and "GREEN(2)". The
										// identifier at the start of each is registered as a
										// constant of this enum.
										System.Collections.Generic.List<string> separateEnumConstants = CodeText.SplitOutsideBrackets(enumConstantLine, ',', false);
										for (int p = 0; p < separateEnumConstants.Count; p++) {
											string separateEnumConstant = separateEnumConstants[p].Trim().TrimEnd(';', ' ');
											if (separateEnumConstant.Length > 0) {
												string varName = Identifiers.GetQualifiedIdentifier(separateEnumConstant, 0);
												if (varName.Length > 0) {
													MemberRegistry.Instance.AddConstant(varName, enumName, fullyQualifiedEnumName);
												}
											}
										}
									}
								} else if (enumConstantLineType == DeclarationType.StandardMethodHeader || enumConstantLineType == DeclarationType.ConstructorMethodHeader) {
									// In the TypesAndStaticMembers pass, any method, constructor
									// or field seen in the enum body sets
									// enumStaticMembersPresent. Method bodies are skipped to their
									// end, so their inner lines are never read as enum members.
									bool enumMethodHasNoBody = TypeNames.HasNoBody(enumConstantLine);
									if (pass == ScanPass.TypesAndStaticMembers) {
										enumStaticMembersPresent = true;
									}
									if (!enumMethodHasNoBody) {
										// skip all other defs in method header line(s)
										int nextLine = Unconverted.FindBlockEnd(lines, j);
										if (nextLine > -1) {
											j = nextLine;
										}
									}
								} else if (enumConstantLineType == DeclarationType.FieldDeclaration) {
									if (pass == ScanPass.TypesAndStaticMembers) { 
										enumStaticMembersPresent = true; 
									}
								}
							}
						}
						if (pass == ScanPass.TypesAndStaticMembers) {
							// The last argument is true when the enum has a static block or any
							// method, constructor or field.
							enumInfo = new ClassConversionCS(enumName, fullyQualifiedEnumName, ClassKind.EnumType, null, false, false, enumHasStaticBlock || enumStaticMembersPresent);
							MemberRegistry.Instance.RegisterClass(enumName, enumInfo);
						}
					}
				}
			}
				if (nextStatementLine > -1) {
					i = nextStatementLine;
				}
				break;
			}
			case DeclarationType.FieldDeclaration:
			// Field conversion runs on a copy of the line index, so i itself does not move here.
			if (pass == ScanPass.Members || pass == ScanPass.FieldInitializers) { 
					int fldStmtLines = i;
					DeclarationConverter.ConvertFieldDeclaration(ref s, JavaClassTracker.Instance.GetSimpleClassName(), pass, false, lines, ref fldStmtLines, null, out _, out _, out _);
			}
			if (isAnonymousClassField) {
				i = anonymousClassEndLine;
			}
				break;

		case DeclarationType.ImportStatement:

			// Static imports are left to the main pass; a wildcard import records a whole package.
			if (CodeText.IndexOfWord(s, Keywords.Static, 0, true) <= -1) {
				if (s.Contains(".*")) {
					s = CodeText.ReplaceCode(s, ".*", "", false, true);
					KnownPackages.AddImportedPackage(Identifiers.GetIdentifierBefore(s.TrimEnd(';'), -1));
				} else if (s.IndexOf('.') > -1) {
					TypeNames.RecordImport(s, importedClasses, staticImportedClasses, out _);
				}
		}
				break;
			case DeclarationType.PackageStatement: {
				string package = TypeNames.GetPackageName(s);
				JavaClassTracker.Instance.SetPackageName(package);

				// Both import maps are cleared at each package statement, so imports seen before
				// it do not apply to the lines that follow.
				importedClasses.Clear();
				staticImportedClasses.Clear();
				break;
			}
			}
			} catch {
			}
		}
		}
		finally {
			// Runs even on abort or exception, clearing CurrentLine and logging the elapsed ticks
			// under "ASIP".
			ConversionState.CurrentLine = "";
			if (loggingOn)	{
				Diagnostics.LogTime(sourceName, System.Environment.TickCount - timer, "ASIP");
			}
		}
	}

	/// <summary>
	/// Nothing happens unless the current class is an interface. An interface that names itself as
	/// its base is ignored, and a base not found by name and generic count is skipped. Otherwise
	/// the base members are inherited into the current interface, using the outer class name and
	/// the package as context.
	/// </summary>
	private static void RegisterBaseInterfaceMembers(string baseInterface, string baseInterfaceWithoutGenerics, string baseGenerics) {
		ClassConversionCS classInfo = MemberRegistry.Instance.CurrentClassInfo;
		if (classInfo == null || classInfo.Kind != ClassKind.InterfaceType) {
			return;
		}
		if (classInfo.Name == baseInterfaceWithoutGenerics) {
			return;
		}

		int generics = GenericParameterFunctions.CountParameters(baseGenerics);
		ClassConversionCS baseIntface = MemberRegistry.Instance.FindClass(baseInterface, generics);
		if (baseIntface == null) {
			return;
		}

		string @namespace = JavaClassTracker.Instance.PackageName;
		string refClass = JavaClassTracker.Instance.OuterClassName;
		
		MemberRegistry.Instance.InheritInterfaceMembers(baseIntface.Members, null, classInfo.Name, classInfo.GenericParameterCount, refClass, @namespace);
	}






	/// <summary>
	/// Returns true when the source looks like loose fields or statements, not type declarations; a
	/// bracket line, a field declared static or volatile makes it false.
	/// </summary>
	public static bool IsFieldsOrStatementsOnly(string source) {
		// The first decisive line settles the result. Lines of one character or less, such as "}",
		// and marker comments are passed over, and a source with no decisive line returns true.
		// Type headers are checked before statements, so a package, import or type header always
		// returns false. For example, "int x = 1;" is a field and scanning goes on, "static int
		// x;" returns false, and any line that is neither a field nor an enum constant returns
		// false.
		System.Collections.Generic.List<string> lines = CodeText.SplitLines(source);
		for (int i = 0; i < lines.Count; i++) {
			string trimmed = lines[i].Trim();
			if (trimmed.Length > 1) {
				if (trimmed[0] == '[') {
					return false;
				}
				if (!StringHelper.StartsWithOrdinal(trimmed, CommentHelper.Marker)) {
					if (TypeNames.IsPackageImportOrTypeHeader(trimmed)) {
						return false;
					}
					if (TypeNames.IsStatement(trimmed)) {
						return true;
					}
					if (StringHelper.StartsWithOrdinal(trimmed, "var ")) {
						return true;
					}
					CommentHelper.ExtractComment(ref trimmed, out _);  
					DeclarationType lineType = TypeNames.GetDeclarationType(trimmed, Unconverted.IsFollowedByBlock(trimmed, lines, i), "");
					if (lineType == DeclarationType.FieldDeclaration) {
						if (CodeText.IndexOfWord(trimmed, Keywords.Static, 0, true) > -1) {
							return false;
						}
						if (CodeText.IndexOfWord(trimmed, "volatile", 0, true) > -1) {
							return false;
						}
					} else if(lineType != DeclarationType.EnumConstant) {
						return false;
					}
				}
			}
		}
		return true;
	}
}
