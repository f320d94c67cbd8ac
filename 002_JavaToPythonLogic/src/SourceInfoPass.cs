/// <summary>
/// Runs one scan pass over the source lines and records type data for that pass; each pass records
/// a different kind of information, so callers run it several times with different pass values.
/// </summary>
public static class SourceInfoPass {
	public static void AcquireSourceInfo(string source, _g0 pass, bool insideClassMembers, string sourceName) {
		bool topLevelCommentsOn = _g517._g528;
		int timer = System.Environment.TickCount;

		System.Collections.Generic.List<string> lines = _g1270._g1285(source);
		_g2060.Copyright_LorriVik_g2061.Copyright_LorriVik_g1191(true, sourceName);
		_g433 braceStmt = new _g433();
		System.Collections.Generic.Dictionary<string, string> importedClasses = new System.Collections.Generic.Dictionary<string, string>();
		System.Collections.Generic.Dictionary<string, string> staticImportedClasses = new System.Collections.Generic.Dictionary<string, string>();
		// When the scan starts inside a class body, one opening brace is already counted, so the
		// first matching closing brace ends the member body.
		bool classMembersPresent = insideClassMembers;
		bool priorMethodIsStandard = false;
		int classMembersBraceCount;
		if (insideClassMembers) {
			classMembersBraceCount = 1;
		} else {
			classMembersBraceCount = 0;
		}
		System.Collections.Generic.Stack<System.Collections.Generic.List<string>> accessStorageElementsStack = new System.Collections.Generic.Stack<System.Collections.Generic.List<string>>();
		_g573._g134(); 
		string currentInterface = "";
		Copyright_LorriVik_g586._g134();
		try {
		for (int i = 0; i < lines.Count; i++) {
			// Stops as soon as the global cancel flag is set; the finally block still clears the
			// current line and reports the timing.
			if (AppCore._g43) {
				return;
			}
			// A line that throws is skipped by the empty catch below, so one bad line does not end
			// the whole pass.
			try {
			string s = lines[i];
			// Lines replaced by the literal marker "ignore" were already consumed by an earlier
			// multi-line statement.
			if (s == "ignore") {
				continue;
			}
			ConversionState.CurrentLine = s;
			if (topLevelCommentsOn) {
				_g517._g532(s, $"AcquireSourceInfoPass({pass.ToString()})", sourceName, false);
			}
			if (string.IsNullOrWhiteSpace(s) || _g1270.Copyright_LorriVik_g1286(s, 0, _g140._g143, true, true)) {
				continue; 
			}
			int endLine;
			// Matched lines from i through the statement end are marked by the call below, so the
			// loop skips them on later iterations.
			if (_g755.Copyright_LorriVik_g801(s, lines, i, out endLine)) {
				_g443._g447(lines, i);
				continue; 
			}

			_g133.Copyright_LorriVik_g136(); 
			string blockStart;
			// Splits off any trailing block start, so the checks below see only the statement
			// text.
			_g140._g149(ref s, out blockStart);  
			ConversionState.CurrentStatement = s;

			string noBlockStart = s.Trim();
			bool returnsArray = false;
			bool isNullable = false;
			bool isType;
			// Annotation-style prefixes are stripped first; if the line held only the annotation
			// or a type marker, nothing is left to scan.
			if (_g1237._g1244(noBlockStart, "@@")) {
				_g738.Copyright_LorriVik_g746(ref s, false, false, out _, out returnsArray, out isType, out isNullable);
				if (isType) {
					continue; 
				}
				noBlockStart = s.Trim();
				if (noBlockStart.Length == 0) {
					continue; 
				}
			}

 
			// In the FieldInitializers pass, a lone brace can open an initializer block that the
			// class info captures; such a brace is not counted as nesting.
			if (noBlockStart == "{") {
				bool initializerWasCaptured = false;
				if (pass == _g0.FieldInitializers) {
					if (_g755._g780(lines, i, classMembersPresent || _g2060.Copyright_LorriVik_g2061._g1163 == _g160.InterfaceType)) {
						initializerWasCaptured = true;
						_g2118 classInfoT = _g2084.Copyright_LorriVik_g2061._g1358;
						if (classInfoT != null) {
							classInfoT._g2125(lines, i);
						}
					}
				}

				if (!initializerWasCaptured) {
					braceStmt._g439();
					if (classMembersPresent) {
						classMembersBraceCount++;
					}
				}

				continue; 
			}

			System.Collections.Generic.List<string> accessStorageElements;
			// A closing brace at depth zero ends the current type, so per-type state is finalized
			// here and the scope is popped to the enclosing type.
			if (noBlockStart.StartsWith('}')) {
				braceStmt._g440();
				if (braceStmt._g442 == 0) {
					// The entry pushed for this class when its header was seen is popped here, so
					// pushes and pops stay paired across nested classes.
					if (pass == _g0.Copyright_LorriVik_g556 &&accessStorageElementsStack.Count > 0) {
						accessStorageElements = accessStorageElementsStack.Pop();
						_g2084.Copyright_LorriVik_g2061._g889(accessStorageElements); 
					}
					if (pass == _g0.Members) {
						// Anonymous inner classes are left out of the pop below, which keeps its
						// push/pop pairs matched.
						if (_g1237._g1248(_g2060.Copyright_LorriVik_g2061._g1170(), $"AnonymousInnerClass") == -1) {
							_g573._g577();
						}
						_g2118 classInfoU = _g2084.Copyright_LorriVik_g2061._g1358;
						if (classInfoU != null) {
							classInfoU._g1225(); 
						}
					}
					braceStmt._g438();
					_g2060.Copyright_LorriVik_g2061._g1165(); 
					// After popping the scope, the current interface name follows whatever type
					// now encloses the scan.
					if (_g2060.Copyright_LorriVik_g2061._g1163 == _g160.InterfaceType) {
						currentInterface = _g2060.Copyright_LorriVik_g2061._g1170();
					} else {
						currentInterface = "";
					}
				}
				// Members end when the brace count returns to zero, and then the next line is
				// treated as a declaration again.
				if (classMembersPresent) {
					classMembersBraceCount--;
					if (classMembersBraceCount == 0) {
						classMembersPresent = false;
						priorMethodIsStandard = false;
					}
				}
				continue; 
			}
 
			if (classMembersPresent) {
				int nestedStart = _g1270._g1314(s, '{', -1);
				// An opening brace on a member line increases depth only when the second call
				// returns -1 for that position.
				if (nestedStart > -1 && _g107._g112(s, nestedStart) == -1) {
					classMembersBraceCount++;
				}
			}

			// Imported short names in the line are rewritten with the recorded mappings; both maps
			// are cleared at each package statement.
			_g2084.Copyright_LorriVik_g2061._g878(ref s, importedClasses);
			_g2084.Copyright_LorriVik_g2061._g878(ref s, staticImportedClasses);
			// A bare parameter-list token outside members starts a multi-line construct, so the
			// loop jumps to the line where its next statement begins.
			if (!classMembersPresent && s.Trim() == _g459._g379 && _g443._g448(s, lines, i)) {
			int interfaceStmtLines = _g443._g449(lines, i);
			if (interfaceStmtLines > -1) {
				i = interfaceStmtLines;
			}
			continue;
			}

			if (_g2060.Copyright_LorriVik_g2061._g1163 == _g160.InterfaceType) {
				_g752 lineType0 = _g755._g770(s, _g443._g448(s, lines, i), _g2060.Copyright_LorriVik_g2061._g1170());
				if (!_g755._g799(s, lineType0, out _)) {
					if (_g755._g777(s, "", out bool isMethod)) {
						// An interface line that is not a method has the keyword below removed and
						// is marked consumed, unless the class info has already handled it.
						if (!isMethod && !(_g2084.Copyright_LorriVik_g2061._g1358.Copyright_LorriVik_g1226(s, lines, i))) {
							s = _g1270._g1305(s, _g459._g469 + " ", "", false, true);
							_g443._g447(lines, i);
						}

						if (pass == _g0.Members) {
							string interfaceMethodName = _g755._g792(s);
							if (interfaceMethodName.Length > 0) {
								_g2060.Copyright_LorriVik_g2061._g1183(s);
								_g2084.Copyright_LorriVik_g2061._g2088(s, interfaceMethodName, currentInterface, false, false, false, returnsArray, _g2060.Copyright_LorriVik_g2061._g1154);
								_g2060.Copyright_LorriVik_g2061._g1147();
							}
						}
					} else if (lineType0 == _g752.FieldDeclaration) { 
						// A lambda-valued interface field with a block body is jumped over
						// completely, so its body is not scanned as declarations.
						if (_g1237.Copyright_LorriVik_g1246(s, "->")) { 
							int fieldStmtLine = _g1435._g1490(lines, i + 1); 
						if (fieldStmtLine > -1 && _g1270.Copyright_LorriVik_g1286(lines[fieldStmtLine], 0, '{', true)) {
								int nextLine = _g443._g449(lines, fieldStmtLine);
								if (nextLine > -1) {
									i = nextLine;
								}
							}
						}
					}
					continue;
				}
			}

			bool arrayStart = false;
			string modifiersAndType;
			string varAssignment;
			// Array declarations can span lines; arrayEnd is their last line, and every path that
			// skips the array moves i to it.
			if (_g573._g578(s, lines, i, out modifiersAndType, out varAssignment, out _, out _, out int arrayEnd)) {
				if (pass == _g0.Members) {
					if (_g573._g580(s, classMembersPresent, priorMethodIsStandard, importedClasses, staticImportedClasses, modifiersAndType, lines, i, arrayEnd)) {
						if (classMembersPresent) {
							i = arrayEnd;
							continue;
						} else {
							arrayStart = true;
							int equalsPos = s.IndexOf('=');
							if (equalsPos > -1) {
							s = s.Substring(0, equalsPos).TrimEnd() + ";";
							}
						}
					} else {
						i = arrayEnd;
						continue;
					}
				} else {
					i = arrayEnd;
					continue;
				}
			}

			// Lines inside method or initializer bodies carry no declaration data for this scan.
			if (classMembersPresent) {
				continue; 
			}
			if (noBlockStart.StartsWith('(') || noBlockStart.StartsWith(')') || noBlockStart.StartsWith('{') || noBlockStart.StartsWith('}') || noBlockStart.StartsWith(',')) {
				continue; 
			}
			bool isInterfaceLine = _g443._g448(s, lines, i);
			_g752 lineType;
			// An interface-context line containing "->" starts a lambda body, so the lines that
			// follow are skipped like member bodies.
			if (isInterfaceLine && _g1237.Copyright_LorriVik_g1246(s, "->")) {
				lineType = _g752.FieldDeclaration;
				classMembersPresent = true;
				classMembersBraceCount = 0;
			} else {
				lineType = _g755._g770(s, isInterfaceLine, _g2060.Copyright_LorriVik_g2061._g1170());
			}
			switch (lineType) {
				case _g752.ConstructorMethodHeader:
				case _g752.StandardMethodHeader:
				_g2060.Copyright_LorriVik_g2061._g1183(s);
				bool configDbInitializer = _g755._g775(s);
				// A method counts as standard when the parameter-list token occurs in its header
				// and it is not an initializer.
				bool standardMethodHeader = !configDbInitializer && _g1270._g1312(s, _g459._g379, 0, true) > -1;
				if (pass == _g0.Members) {
					bool parentClassIsInterface = _g1270.Copyright_LorriVik_g1286(s, 0, _g459._g495, true, true);
					string methodOrConstructorName = _g755._g792(s);
					string refClass = _g2060.Copyright_LorriVik_g2061._g1170();
					if (methodOrConstructorName.Length > 0) {
							if (lineType == _g752.ConstructorMethodHeader) {
								_g2084.Copyright_LorriVik_g2061._g2089(s, refClass, parentClassIsInterface);
							} else {
								_g2084.Copyright_LorriVik_g2061._g2088(s, methodOrConstructorName, refClass, parentClassIsInterface, standardMethodHeader, false, returnsArray, _g2060.Copyright_LorriVik_g2061._g1154);
							}
						}
				} else if(pass == _g0.TypesAndStaticMembers) {
					if (standardMethodHeader) {
						_g2118 classInfo = _g2084.Copyright_LorriVik_g2061._g1358;
						if (classInfo != null) {
							string stmt = _g755.Copyright_LorriVik_g766(s);
							string listOfParamTypes = _g755._g789(s);
							// Both the minimum and the maximum parameter count are set to this
							// value, so "a, b" registers a method with exactly 2 parameters.
							int numParams = 0;
							if (listOfParamTypes.Length == 0) {
								numParams = 0;
							} else {
								numParams = _g1270.Copyright_LorriVik_g1306(listOfParamTypes, ',', false).Count;
							}
							classInfo._g1207(_g755._g792(s), stmt.Length > 0, numParams, numParams, stmt.EndsWith(']'), Copyright_LorriVik_g156.UserCode, _g1270.Copyright_LorriVik_g1286(s, 0, _g459._g495, true, true), _g2060.Copyright_LorriVik_g2061._g1154);
						}
					}
				}
				// Initializers do not open a member body here, so the brace count is not reset for
				// them.
				if (!configDbInitializer) {
					classMembersPresent = true;
					priorMethodIsStandard = standardMethodHeader; 
					classMembersBraceCount = 0;
				}
				_g2060.Copyright_LorriVik_g2061._g1147();
				break;
			case _g752.RecordHeader:
				if (isInterfaceLine) {
					_g443.Copyright_LorriVik_g446(ref s, lines, i); 
				} else {
					s = _g140.Copyright_LorriVik_g151(s); 
				}
				break;
		case _g752.ClassHeader:
		{
			string className = _g755.Copyright_LorriVik_g781(s);
			_g755._g805(s, out System.Collections.Generic.List<string> classGenerics, out System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> whereConstraints);
			// Opens a new type scope; each type header is meant to close at its matching brace at
			// depth zero.
			braceStmt._g437();
			if (pass == _g0.TypesAndStaticMembers) {
				_g2118 classInfo = _g2084.Copyright_LorriVik_g2061._g1358;
				if (classInfo != null) {
					classInfo._g1220(className);
				}
			}
			_g2060.Copyright_LorriVik_g2061.Copyright_LorriVik_g1201(className, classGenerics, whereConstraints, _g160.ClassType);
			// Each class pushes its own list, so the implemented interfaces it collects are
			// attached to that class when its closing brace pops the list.
			if (pass == _g0.Copyright_LorriVik_g556) { 
						accessStorageElementsStack.Push(new System.Collections.Generic.List<string>());
					}
					if (className.Length > 0) {
				string baseClassStmt = "";
				string derivedClassGenerics = "";
				int extendsClassPos = -1;
				// Only an extends keyword outside angle brackets counts; one inside a generic
				// bound such as <T extends X> is skipped.
				while ((extendsClassPos = _g1270._g1312(s, _g459._g474, extendsClassPos + 1, true)) > -1) {
					if (!_g107._g119(s, extendsClassPos, _g105.Angle)) {
						_g1435._g1478(_g1435.Copyright_LorriVik_g1501(s.Substring(extendsClassPos + _g459._g474.Length).Trim(), -1, _g1433.None), out baseClassStmt, out derivedClassGenerics);
						break;
					}
				}
				System.Collections.Generic.List<string> baseGenerics = new System.Collections.Generic.List<string>();
				int implementsClassPos = _g1270._g1312(s, _g459._g484, 0, true);
				// An implements keyword found inside angle brackets belongs to a generic argument
				// and is ignored.
				if (_g107._g119(s, implementsClassPos, _g105.Angle)) {
					implementsClassPos = -1;
				}
				if (implementsClassPos > -1) {
					System.Collections.Generic.List<string> implementsIntfs = _g1270.Copyright_LorriVik_g1306(s.Substring(implementsClassPos + _g459._g484.Length).Trim(), ',', false);
						for (int k = 0; k < implementsIntfs.Count; k++) {
							baseGenerics.Add(implementsIntfs[k].Trim());
							if (pass == _g0.Copyright_LorriVik_g556) {
								string implementsIntf = _g687._g697(implementsIntfs[k].Trim(), 0);
							accessStorageElementsStack.Peek().Add(implementsIntf); 
							}
						}
					}
					_g2060.Copyright_LorriVik_g2061._g1192(baseClassStmt, derivedClassGenerics);

					int generic = _g669._g678(derivedClassGenerics);
					_g2060.Copyright_LorriVik_g2061._g1202(baseClassStmt, generic);
					_g2060.Copyright_LorriVik_g2061._g1200(baseGenerics);

					if (pass == _g0.TypesAndStaticMembers) {
						bool thereAreParams = _g1270._g1312(s, _g459._g379, 0, true) > -1;
						_g2118 current = new _g2118(className, _g2060.Copyright_LorriVik_g2061._g1179, _g160.ClassType,
							            _g2060.Copyright_LorriVik_g2061._g1160, thereAreParams, false, false);
						_g2084.Copyright_LorriVik_g2061._g1359(className, current);
						Copyright_LorriVik_g586._g598(_g2060.Copyright_LorriVik_g2061.Copyright_LorriVik_g1176, className);

						// A nested class, where scope depth is more than one and no parameter-list
						// token appears, is registered in its parent's inner-class list.
						if (_g2060.Copyright_LorriVik_g2061._g1162 > 1 && _g1270._g1312(s, _g459._g379, 0, true) == -1) {
						_g2118 parentClass = _g2084.Copyright_LorriVik_g2061.Copyright_LorriVik_g1361(_g2060.Copyright_LorriVik_g2061._g1180);
						if (parentClass != null) {
							parentClass.Copyright_LorriVik_g1216.Add(className);
						}
					}
				} else if (pass == _g0.BaseClasses) {
					_g2118 classInf = _g2084.Copyright_LorriVik_g2061._g1358;
					if (classInf != null) {
						classInf._g1227(s, baseClassStmt, derivedClassGenerics);
						if (baseClassStmt.Length > 0) {
							classInf._g1223();
						}
					}
				} else if (pass == _g0.Copyright_LorriVik_g556) {
						if (baseClassStmt.Length > 0) {
							try {
							_g755._g802(_g2084.Copyright_LorriVik_g2061._g1358);
							} catch {
						}
					}
				} else if (pass == _g0.Members) {
						// Nested non-interface classes get an implicit outer-instance member so
						// that references to the enclosing instance can be resolved.
						bool isSuperClass = _g2060.Copyright_LorriVik_g2061._g1162 == 1;
						bool isInterface = _g1270._g1312(s, _g459._g379, 0, true) > -1;
						if (!isSuperClass && !isInterface) {
							string outerClass = _g2060.Copyright_LorriVik_g2061._g1173;
							_g2084.Copyright_LorriVik_g2061._g2087("outerInstance", true, className, false, false, _g2060.Copyright_LorriVik_g2061._g1199, "", outerClass, false);
						}
						_g2084.Copyright_LorriVik_g2061._g2087(_g890._g929, true, className, false, false, "", "", className, false);
						if (baseClassStmt.Length > 0) {
							_g2084.Copyright_LorriVik_g2061._g2087(_g890._g930, true, className, false, false, "", "", baseClassStmt, false);
						}
					}
				}
				break;
		}
			case _g752.InterfaceHeader: {
				currentInterface = _g755._g783(s, out bool thereAreParamsInInterface);
				braceStmt._g437();
				if (currentInterface.Length > 0) {
					if (pass == _g0.TypesAndStaticMembers) {
				_g2118 classInfo = _g2084.Copyright_LorriVik_g2061._g1358;
						if (classInfo != null) {
							classInfo._g1220(currentInterface);
						}
					}

					_g755._g805(s, out System.Collections.Generic.List<string> interfaceGenerics, out System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> whereConstraints);
					_g2060.Copyright_LorriVik_g2061.Copyright_LorriVik_g1201(currentInterface, interfaceGenerics, whereConstraints, _g160.InterfaceType);
					if (pass == _g0.TypesAndStaticMembers) {
						_g2084.Copyright_LorriVik_g2061._g1359(currentInterface, new _g2118(currentInterface, _g2060.Copyright_LorriVik_g2061._g1179, _g160.InterfaceType,
							_g2060.Copyright_LorriVik_g2061._g1160, false, isNullable && _g1270._g1312(s, _g459._g474, 0, true) == -1, false));
						Copyright_LorriVik_g586._g598(_g2060.Copyright_LorriVik_g2061.Copyright_LorriVik_g1176, currentInterface);
					} else if (pass == _g0.BaseClasses) {
						_g2084.Copyright_LorriVik_g2061.Copyright_LorriVik_g886(s); 
					} else if (pass == _g0.BaseInterfaceMembers) {
						System.Collections.Generic.List<string> interfaceList = null;
						int implementsInterfaces = _g1270._g1312(s, _g459._g474, 0, true);
						// For interfaces, extends lists the base interfaces; each one's members
						// are copied into the current interface.
						if (implementsInterfaces > -1 && !(_g107._g119(s, implementsInterfaces, _g105.Angle))) {
							interfaceList = _g1270.Copyright_LorriVik_g1306(s.Substring(implementsInterfaces + _g459._g474.Length).Trim(), ',', false);
					}
					if (interfaceList != null) {
							foreach (string intfc in interfaceList) {
								string intfcTrimmed = intfc.Trim();
								if (intfcTrimmed.Length > 0) {
									string baseIntfc;
									string baseGenerics;
									_g1435._g1478(intfcTrimmed, out baseIntfc, out baseGenerics);
									string baseIntfcWithoutGenerics = _g1435.Copyright_LorriVik_g1486(baseIntfc);
									// A base interface that fails to resolve is ignored, so the
									// other bases are still registered.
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
			case _g752.EnumHeader: {
				// The enum body is scanned from i+1 up to the next statement line, and then i
				// jumps there, so enum lines are not parsed again.
				int nextStatementLine = _g443._g449(lines, i);
				if (pass == _g0.TypesAndStaticMembers || pass == _g0.Members) {
						string enumName = _g755._g782(s);
						if (enumName.Length > 0) {
							string enumNamespace = _g2060.Copyright_LorriVik_g2061._g1179;
							string fullyQualifiedEnumName;
							if (enumNamespace.Length > 0) {
								fullyQualifiedEnumName = enumNamespace + "." + enumName;
							} else {
								fullyQualifiedEnumName = enumName;
							}

						_g2118 enumInfo = null;
						if (pass == _g0.TypesAndStaticMembers) {
							_g2084.Copyright_LorriVik_g2061.Copyright_LorriVik_g876(enumName);
							Copyright_LorriVik_g586._g598(_g2060.Copyright_LorriVik_g2061.Copyright_LorriVik_g1176, enumName);
						}

						if (nextStatementLine > -1) {
							bool enumConstantLinesStart = false;
							bool enumStaticMembersPresent = false;
							bool enumHasMembersAssignedDuringSearch = false;
							for (int j = i + 1; j < nextStatementLine; j++) {
								string enumConstantLine = lines[j].TrimEnd();
								if (string.IsNullOrWhiteSpace(enumConstantLine) || _g1270.Copyright_LorriVik_g1286(enumConstantLine, 0, _g140._g142, true, true) || _g1270.Copyright_LorriVik_g1286(enumConstantLine, 0, '{', true) ||
									_g1270.Copyright_LorriVik_g1286(enumConstantLine, 0, '}', true)) {
									continue; 
								}
								string enumConstantPreBlockStart;
								_g140._g149(ref enumConstantLine, out enumConstantPreBlockStart);
								bool enumConstantInInterface = _g443._g448(enumConstantLine, lines, j);
								_g752 enumConstantLineType = _g755._g770(enumConstantLine, enumConstantInInterface, "");
								// Most of the enum body is scanned only in the
								// TypesAndStaticMembers and Members passes.
								if (_g755._g800(enumConstantLineType)) {
									_g443.Copyright_LorriVik_g446(ref s, lines, i);
								} else {
									_g738.Copyright_LorriVik_g746(ref enumConstantLine, false, true, out _, out _, out _, out _);
								// A bare parameter-list token inside the enum means constants with
								// arguments follow, which counts as static members being present.
								if (pass == _g0.TypesAndStaticMembers && !enumHasMembersAssignedDuringSearch && enumConstantLine.Trim() == _g459._g379) {
									enumHasMembersAssignedDuringSearch = true;
									enumConstantLinesStart = true;
									continue;
								} else if (enumConstantLineType == _g752.EnumConstant) {
									if (pass == _g0.Members) {
										// One line can hold several constants, such as "A, B, C;";
										// each name is recorded without the trailing semicolon.
										System.Collections.Generic.List<string> separateEnumConstants = _g1270.Copyright_LorriVik_g1306(enumConstantLine, ',', false);
										for (int p = 0; p < separateEnumConstants.Count; p++) {
											string separateEnumConstant = separateEnumConstants[p].Trim().TrimEnd(';', ' ');
											if (separateEnumConstant.Length > 0) {
												string varName = _g687._g697(separateEnumConstant, 0);
												if (varName.Length > 0) {
													_g2084.Copyright_LorriVik_g2061._g2085(varName, enumName, fullyQualifiedEnumName);
												}
											}
										}
									}
								} else if (enumConstantLineType == _g752.StandardMethodHeader || enumConstantLineType == _g752.ConstructorMethodHeader) {
									bool configDbInitializer1 = _g755._g775(enumConstantLine);
									if (pass == _g0.TypesAndStaticMembers) {
										enumStaticMembersPresent = true;
									}
									if (!configDbInitializer1) {
										// skip all other defs in method header line(s)
										int nextLine = _g443._g449(lines, j);
										if (nextLine > -1) {
											j = nextLine;
										}
									}
								} else if (enumConstantLineType == _g752.FieldDeclaration) {
									if (pass == _g0.TypesAndStaticMembers) { 
										enumStaticMembersPresent = true; 
									}
								}
							}
						}
						if (pass == _g0.TypesAndStaticMembers) {
							bool enumStaticMembersPresent1 = enumConstantLinesStart || enumStaticMembersPresent;
							enumInfo = new _g2118(enumName, fullyQualifiedEnumName, _g160.EnumType, null, false, false, enumStaticMembersPresent1);
							_g2084.Copyright_LorriVik_g2061._g1359(enumName, enumInfo);
						}
					}
				}
			}
				if (nextStatementLine > -1) {
					i = nextStatementLine;
				}
				break;
			}
			case _g752.FieldDeclaration:
			if (pass == _g0.Members || pass == _g0.FieldInitializers) { 
					int fldStmtLines = i;
					_g2142._g2145(ref s, _g2060.Copyright_LorriVik_g2061._g1170(), pass, false, lines, ref fldStmtLines, null, out _, out _, out _);
			}
			if (arrayStart) {
				i = arrayEnd;
			}
				break;

		case _g752.ImportStatement:

			// Only lines without the parameter-list token are treated as imports; wildcard imports
			// record a whole package.
			if (_g1270._g1312(s, _g459._g379, 0, true) <= -1) {
				if (s.Contains(".*")) {
					s = _g1270._g1303(s, ".*", "", false, true);
					Copyright_LorriVik_g586.Copyright_LorriVik_g596(_g687._g694(s.TrimEnd(';'), -1));
				} else if (s.IndexOf('.') > -1) {
					_g755._g798(s, importedClasses, staticImportedClasses, out _);
				}
		}
				break;
			case _g752.PackageStatement: {
				string package = _g755.Copyright_LorriVik_g791(s);
				_g2060.Copyright_LorriVik_g2061._g1167(package);

				// Imported name mappings are per file, so a new package statement starts empty
				// maps.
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
			ConversionState.CurrentLine = "";
			if (topLevelCommentsOn)	{
				_g517.Copyright_LorriVik_g531(sourceName, System.Environment.TickCount - timer, "ASIP");
			}
		}
	}

	/// <summary>
	/// Copies a base interface's members into the current interface; it does nothing if the current
	/// type is not an interface or is its own base.
	/// </summary>
	private static void RegisterBaseInterfaceMembers(string baseInterface, string baseInterfaceWithoutGenerics, string baseGenerics) {
		_g2118 classInfo = _g2084.Copyright_LorriVik_g2061._g1358;
		if (classInfo == null || classInfo._g1142 != _g160.InterfaceType) {
			return;
		}
		if (classInfo._g547 == baseInterfaceWithoutGenerics) {
			return;
		}

		int generics = _g669._g678(baseGenerics);
		_g2118 baseIntface = _g2084.Copyright_LorriVik_g2061._g1360(baseInterface, generics);
		if (baseIntface == null) {
			return;
		}

		string @namespace = _g2060.Copyright_LorriVik_g2061.Copyright_LorriVik_g1176;
		string refClass = _g2060.Copyright_LorriVik_g2061._g1173;
		
		_g2084.Copyright_LorriVik_g2061._g888(baseIntface._g1205, null, classInfo._g547, classInfo._g395, refClass, @namespace);
	}






	/// <summary>
	/// Returns true when the source looks like loose fields or statements, not type declarations; a
	/// bracket line, a parameter-list token or volatile makes it false.
	/// </summary>
	public static bool IsFieldsOrStatementsOnly(string source) {
		System.Collections.Generic.List<string> lines = _g1270._g1285(source);
		for (int i = 0; i < lines.Count; i++) {
			string trimmed = lines[i].Trim();
			// Lines of one character or less, such as lone braces, are ignored.
			if (trimmed.Length > 1) {
				if (trimmed[0] == '[') {
					return false;
				}
				if (!_g1237._g1244(trimmed, _g140._g142)) {
					if (_g755.Copyright_LorriVik_g786(trimmed)) {
						return false;
					}
					if (_g755._g779(trimmed)) {
						return true;
					}
					if (_g1237._g1244(trimmed, "var ")) {
						return true;
					}
					_g140._g149(ref trimmed, out _);  
					_g752 lineType = _g755._g770(trimmed, _g443._g448(trimmed, lines, i), "");
					if (lineType == _g752.FieldDeclaration) {
						if (_g1270._g1312(trimmed, _g459._g379, 0, true) > -1) {
							return false;
						}
						if (_g1270._g1312(trimmed, "volatile", 0, true) > -1) {
							return false;
						}
					} else if(lineType != _g752.EnumConstant) {
						return false;
					}
				}
			}
		}
		return true;
	}
}
