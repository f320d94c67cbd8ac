/*
 * Breaks Java variable and field declarations into their parts and rewrites them as Python-style
 * assignments. ParseDeclaration does the text parsing: modifiers, type, generics, array dims, each
 * declarator's name, its own dims and its initializer. ConvertLocalDeclaration and
 * ConvertFieldDeclaration both call it. When a declaration has several names, they first insert
 * one Java declaration per extra name into the line list after the current line. They then rewrite
 * the current line for the first name only and pick a default value when there is no initializer.
 * Both read Options.PythonOptions and record what they find in the shared MemberRegistry.Instance.
 */
using JavaToPythonLogicCS;
using JavaToPythonLogic;
internal static class DeclarationConverter
{
    /// <summary>
    /// Returns false when AppCore.IsAborted is seen or a declarator has no identifier; names may
    /// already hold earlier names by then. When the type carries no dims, nameDims gets one entry
    /// per name, so callers index it only when hasNameDims is true. The var path fills initializers
    /// but not nameDims.
    /// </summary>
    public static bool ParseDeclaration(string declaration, bool isField, out string modifiers, out string dims, out System.Collections.Generic.List<string> names, out bool hasInitializer, out System.Collections.Generic.List<string> initializers, out string generics, out bool isTransient, out System.Collections.Generic.List<string> nameDims, out bool hasNameDims, out string typeName, out bool isVar)
    {
        // Every out value is set before the first possible return, since C# requires it; a false
        // result still leaves them empty and usable.
        modifiers = "";
        dims = "";
        names = new System.Collections.Generic.List<string>();
        initializers = new System.Collections.Generic.List<string>();
        nameDims = new System.Collections.Generic.List<string>();
        hasNameDims = false;
        hasInitializer = false;
        generics = "";
        isTransient = false;
        typeName = "";
        isVar = false;
        int pos;
        System.Collections.Generic.List<string> fields;
        declaration = declaration.Trim();
        // Leading words up to the type are eaten one at a time. For example, "private static final
        // int x = 1;" ends with modifiers "private static final" and declaration "int x = 1;".
        if (isField)
        {
            while ((pos = CodeText.IndexOfOutsideLiterals(declaration, ' ', 0)) > -1)
            {
                if (AppCore.IsAborted)
                {
                    return false;
                }
                string word = declaration.Substring(0, pos);
                bool isModifier = false;

                if (word.IndexOf('<') == -1) // ignore something like "Map<String, V>"
                {
                    if (word == Keywords.Public || word == Keywords.Private || word == Keywords.Protected || word == Keywords.Static || word == Keywords.Final || word == "volatile")
                    {
                        isModifier = true;
                    }
                }
                if (isModifier)
                {
                    if (modifiers.Length == 0)
                    {
                        modifiers = word;
                    }
                    else
                    {
                        modifiers = modifiers + " " + word;
                    }

                    // Skips the word plus exactly one space; this relies on pos equalling
                    // word.Length.
                    declaration = declaration.Substring(word.Length + 1);
                }
                else
                {
                    // The transient flag is reported through isTransient, but the word itself is
                    // dropped and not added to modifiers.
                    if (word == "transient")
                    {
                        //ignore "transient" keyword used with Serialization
                        isTransient = true;
                        declaration = declaration.Substring(word.Length + 1);
                        continue;
                    }
                    break;
                }
            }
        }
        // This runs for locals and fields alike and picks up a leading "final". For example,
        // "final int i = 0" gives modifiers "final". For fields, the first loop has already taken
        // any final word.
        while ((pos = CodeText.IndexOfOutsideLiterals(declaration, ' ', 0)) > -1)
        {
            if (AppCore.IsAborted)
            {
                return false;
            }
            string keyword = declaration.Substring(0, pos);
            if (keyword == Keywords.Final)
            {
                if (modifiers.Length == 0)
                {
                    modifiers = keyword;
                }
                else
                {
                    modifiers = modifiers + " " + keyword;
                }
                declaration = declaration.Substring(keyword.Length + 1);
            }
            else
            {
                break;
            }
        }
        // After this, declarators holds only the text after the type, e.g. "a = 1, b" for "int a =
        // 1, b".
        Common.SplitDeclaration(declaration, out typeName, out generics, out dims, out string declarators);

        if (!isField && typeName == "var")
        {
            isVar = true;
        }
        // A var declaration is kept whole, so commas inside its initializer never split it into
        // extra names.
        if (isVar)
        {
            fields = new System.Collections.Generic.List<string>(new string[] { declarators });
        }
        else
        {
            fields = CodeText.SplitOutsideBrackets(declarators, ',', false);
        }

        for (int index = 0; index < fields.Count; index++)
        {
            string field = fields[index].Trim();
            string fieldName = Identifiers.GetIdentifier(field, 0);
            // A declarator that starts with no identifier aborts the whole parse.
            if (fieldName.Length == 0)
            {
                return false;
            }
            names.Add(fieldName);

            // rest is whatever follows the name: per-name brackets, then "= value".
            string rest = field.Trim().Substring(fieldName.Length);
            // When SplitTypeName succeeds, the initializer's type replaces "var" in typeName,
            // generics and dims. hasInitializer is true even when there is no "=".
            if (isVar && !isField)
            {
                if (CodeText.MatchesAt(rest, 0, '=', true))
                {
                    int eqPos = rest.IndexOf('=');
                    string value = rest.Substring(eqPos + 1).TrimStart().TrimEnd(';');
                    // For var, the type is inferred from the initializer when possible, otherwise
                    // it stays "var".
                    if (TypeAnalyzer.SplitTypeName(value, out string valueType, out string valueGenerics, out string valueDims, false, false))
                    {
                        typeName = valueType;
                        generics = valueGenerics;
                        dims = valueDims;
                    }
                    initializers.Add(value);
                }
                else
                {
                    initializers.Add("");
                }
                hasInitializer = true;
            }
            else
            {
                string dim = "";
                // Type-level dims win over per-name brackets. "int[] a" gives dim "[]" with no
                // nameDims entry, while "int a[][] = x" takes "[][]" from after the name into
                // nameDims.
                if (dims.Length > 0)
                {
                    dim = dims;
                }
                else if (CodeText.MatchesAt(rest, 0, '[', true))
                {
                    rest = rest.TrimStart();
                    int closePos = Brackets.FindEndOfBracketGroups(rest, 0);
                    if (closePos > -1)
                    {
                        dim = rest.Substring(0, closePos + 1); //dim may be > 1
                        rest = rest.Substring(closePos + 1);
                        nameDims.Add(dim);
                        hasNameDims = true;
                    }
                    else
                    {
                        nameDims.Add("");
                    }
                }
                else
                {
                    nameDims.Add("");
                }

                // Only declarators with an "=" produce a non-empty initializer; others get "" so
                // initializers stays aligned with names.
                if (CodeText.MatchesAt(rest, 0, '=', true))
                {
                    // Fills a diamond with the declared generics. For example, "List<String> a =
                    // new ArrayList<>()" becomes "new ArrayList<String>()".
                    if (generics.Length > 0)
                    {
                        rest = CodeText.ReplaceCode(rest, "<>", generics, false, true);
                        rest = CodeText.ReplaceCode(rest, "< >", generics, false, true);
                    }
                    int eqPos = rest.IndexOf('=');
                    if (dim.Length > 0)
                    {
                        // A bare brace initializer gets an explicit array creation in front of it.
                        // "int[] a = {1, 2}" becomes the New keyword, then "int[] {1, 2}", so
                        // later stages see a normal array creation.
                        if (CodeText.NextNonSpaceChar(rest, eqPos + 1) == '{')
                        {
                            int bracePos = rest.IndexOf('{', eqPos + 1);
                            rest = rest.Insert(bracePos, PythonKeywords.New + " " + typeName + generics + dim + " ");
                        }
                    }
                    else
                    {
                        char next = CodeText.NextNonSpaceChar(rest, eqPos + 1);
                        if (next == '[')
                        {
                            int bracketPos = rest.IndexOf('[');
                            int match = Brackets.FindClosingBracket(rest, bracketPos);
                            if (match > -1)
                            {
                                rest = StringHelper.ReplaceCharAt(rest, bracketPos, '[');
                                rest = StringHelper.ReplaceCharAt(rest, match, ']');
                            }
                        }
                    }

                    // The stored initializer is the text after the first '=', trimmed of leading
                    // space and trailing semicolons.
                    initializers.Add(rest.Substring(eqPos + 1).TrimStart().TrimEnd(';'));
                    hasInitializer = true;
                }
                else
                {
                    initializers.Add("");
                }
            }
        }
        return true;
    }

    /// <summary>
    /// A failed parse leaves line unchanged and typeHint empty. On success, line becomes indent
    /// plus first name plus " = value", with no type and no semicolon, and the hint is returned
    /// separately.
    /// </summary>
    public static void ConvertLocalDeclaration(ref string line, System.Collections.Generic.List<string> lines, ref int lineIndex, ConversionContext context, out string typeHint)
    {
        typeHint = "";
        bool isFinal = false;
        // Example: "final int x = 0;" keeps final, because the value is a literal. "final int x =
        // f();" loses it and logs a message. The result is passed as isFinal to AddLocalVariable.
        if (CodeText.IndexOfWord(line, Keywords.Final, 0, true) > -1) //remove "final" keyword before variable or field
        {
            isFinal = true;
            int eqPos = CodeText.IndexOfOutsideLiterals(line, '=', 0);
            // Final is dropped (with a notice) when there is no value, or when there is one value
            // that is not a literal constant; a literal, or a declaration with several comma
            // parts, keeps it.
            if (eqPos > -1) //check if not assigned "final" constant, like "0", "true", "3.1"
            {
                string value = line.Substring(eqPos + 1).Trim().TrimEnd([';', ' ']);
                if (CodeText.SplitOutsideBrackets(value, ',', false).Count == 1 && !CodeParser.IsLiteral(value))
                {
                    isFinal = false;
                }
            }
            else
            {
                isFinal = false;
            }
            if (!isFinal)
            {
                line = CodeText.ReplaceFirstCode(line, Keywords.Final + " ", "", false, true);
                ConversionMessages.AddMessage(MessageKind.OriginalVariableMarkedFinal);
            }
        }

        if (ParseDeclaration(line, false, out string modifiers, out string dims, out System.Collections.Generic.List<string> names, out bool hasInitializer, out System.Collections.Generic.List<string> initializers, out string generics, out _, out System.Collections.Generic.List<string> nameDims, out bool hasNameDims, out string typeName, out _))
        {
            // Example: "int a = 1, b;" inserts "int b;" after the current line and advances
            // lineIndex past it, so the loop that walks lines converts it later. The current line
            // then handles only a. The loop count comes from splitting the whole line, and it
            // indexes names and initializers with the same i.
            if (names.Count > 1)
            {
                string typeText = typeName + generics + dims;
                System.Collections.Generic.List<string> parts = CodeText.SplitOutsideBrackets(line, ',', false);
                for (int i = 1; i < parts.Count; i++)
                {
                    lineIndex = lineIndex + 1;
                    if (initializers[i].Length > 0)
                    {
                        lines.Insert(lineIndex, CodeText.GetIndent(line) + modifiers + (modifiers.Length > 0 ? " " : "") + typeText + " " + names[i] + (hasNameDims ? nameDims[i] : "") + " = " + initializers[i] + ";");
                    }
                    else
                    {
                        lines.Insert(lineIndex, CodeText.GetIndent(line) + modifiers + (modifiers.Length > 0 ? " " : "") + typeText + " " + names[i] + (hasNameDims ? nameDims[i] : "") + ";");
                    }
                }
            }

            // The first declarator's own brackets, if any, decide whether it is treated as an
            // array; otherwise the type's dims do.
            string arrayDims;
            if (hasNameDims)
            {
                arrayDims = nameDims[0];
            }
            else
            {
                arrayDims = dims;
            }
            bool declareClass = typeName == "java.lang.Class" && generics.Length > 0 && arrayDims.Length == 0; // something like "Class<?> c = char[].class;"

            line = CodeText.GetIndent(line) + names[0];
            if (Options.PythonOptions.IncludeTypeHints)
            {
                typeHint = ": " + Common.PythonTypeHint(typeName, generics, dims, context, false);
            }
            else
            {
                typeHint = "";
            }

            // The value is chosen in this order: explicit initializer, null for arrays, a typeof
            // form for a generic Class, a constructed instance for types that
            // IsInstantiatedByDefault accepts, the type's default value when there are no
            // generics, and null otherwise.
            string val;
            if (hasInitializer && initializers[0].Length > 0)
            {
                val = initializers[0];
            }
            else if (arrayDims.Length > 0)
            {
                val = Keywords.NullValue;
            }
            else if (declareClass)
            {
                val = "typeof(" + GenericParameterFunctions.GetElementParameter(generics) + ")";
            }
            else if (WrapperConversions.IsInstantiatedByDefault(typeName))
            {
                val = "new " + typeName + "()";
            }
            else if (generics == "")
            {
                val = Common.DefaultValue(typeName);
            }
            else
            {
                val = Keywords.NullValue;
            }

            line = line + " = " + val;

            // The variable is scoped by the current block depth, BlockStack.Count, so later
            // lookups can tell nested declarations apart.
            MemberRegistry.Instance.AddLocalVariable(names[0], context.BlockStack.Count, isFinal, generics, arrayDims, typeName); // track variable data
        }
    }

    /// <summary>
    /// Unlike the local path, this rewrites the line only for static fields. For instance fields,
    /// depending on section, it emits a self assignment into the class info, registers the field,
    /// or renames it. Its defaults differ from the local path: there is no Class case, and generic
    /// types fall through to DefaultValue instead of null.
    /// </summary>
    public static void ConvertFieldDeclaration(ref string line, string memberScope, ScanPass section, bool replaceName, System.Collections.Generic.List<string> lines, ref int lineIndex, ConversionContext context, out bool isTransient, out bool isInstanceField, out string typeHint)
    {
        typeHint = "";
        bool isStatic = CodeText.IndexOfWord(line, Keywords.Static, 0, true) > -1;
        isInstanceField = !isStatic;
        bool isFinal = CodeText.IndexOfWord(line, Keywords.Final, 0, true) > -1; // check if original field was marked final
        // isConstant needs static, final and any '=' in the line. For example, "static final int N
        // = 3;" is a constant, and "static final int N;" is not.
        bool isConstant = isStatic && isFinal && line.IndexOf('=') > -1; // a static field like "static final String s = new String("hi")";
        if (isStatic && isFinal)
        {
            // Puts the modifiers in "static final" order when the source wrote them as "final
            // static".
            line = CodeText.ReplaceFirstCode(line, Keywords.Final + " " + Keywords.Static, Keywords.Static + " " + Keywords.Final, false, true);
        }

        if (ParseDeclaration(line, true, out string modifiers, out string dims, out System.Collections.Generic.List<string> names, out bool hasInitializer, out System.Collections.Generic.List<string> initializers, out string generics, out isTransient, out System.Collections.Generic.List<string> nameDims, out bool hasNameDims, out string typeName, out _))
        {

            bool isPrivate = CodeText.IndexOfWord(line, Keywords.Private + " ", 0, true) > -1;
            if (names.Count > 1)
            {
                string typeText = typeName + generics + dims;
                System.Collections.Generic.List<string> parts = CodeText.SplitOutsideBrackets(line, ',', false);
                for (int i = 1; i < parts.Count; i++)
                {
                    lineIndex = lineIndex + 1;
                    if (initializers[i].Length > 0)
                    {
                        lines.Insert(lineIndex, CodeText.GetIndent(line) + modifiers + (modifiers.Length > 0 ? " " : "") + typeText + " " + names[i] + (hasNameDims ? nameDims[i] : "") + " = " + initializers[i] + ";");
                    }
                    else
                    {
                        lines.Insert(lineIndex, CodeText.GetIndent(line) + modifiers + (modifiers.Length > 0 ? " " : "") + typeText + " " + names[i] + (hasNameDims ? nameDims[i] : "") + ";");
                    }
                }
            }

            string arrayDims;
            if (hasNameDims)
            {
                arrayDims = nameDims[0];
            }
            else
            {
                arrayDims = dims;
            }

            // Static fields have their hint wrapped in ClassVar[...]. Instance fields get the
            // plain hint.
            if (Options.PythonOptions.IncludeTypeHints)
            {
                if (isStatic)
                {
                    typeHint = ": ClassVar[" + Common.PythonTypeHint(typeName, generics, dims, context, false) + "]";
                }
                else
                {
                    typeHint = ": " + Common.PythonTypeHint(typeName, generics, dims, context, false);
                }
            }
            else
            {
                typeHint = "";
            }

            string initVal;
            if (hasInitializer && initializers[0].Length > 0)
            {
                initVal = initializers[0];
            }
            else if (arrayDims.Length > 0)
            {
                initVal = Keywords.NullValue;
            }
            else if (WrapperConversions.IsInstantiatedByDefault(typeName))
            {
                initVal = "new " + typeName + "()";
            }
            else
            {
                initVal = Common.DefaultValue(typeName);
            }

            if (isStatic)
            {
                // A static field becomes a class-level assignment, keeping the trailing semicolon.
                line = CodeText.GetIndent(line) + names[0] + " = " + initVal + ";";
            }
            else
            {
                // Instance fields are emitted only in the FieldInitializers pass, as "self.name =
                // value;". They go to the current class info or, when there is none, to the static
                // field list. When hints are on, the hint rides along in a trailing comment.
                if (section == ScanPass.FieldInitializers)
                {
                    ClassConversionCS outputter = MemberRegistry.Instance.CurrentClassInfo;
                    if (typeHint.Length > 0)
                    {
                        if (outputter != null)
                        {
                            outputter.AddField(PythonKeywords.Self + "." + names[0] + " = " + initVal + "; //Dorbevo type hint: " + typeHint);
                        }
                        else
                        {
                            ClassConversionCS.AddStaticField(PythonKeywords.Self + "." + names[0] + " = " + initVal + "; //Dorbevo type hint: " + typeHint);
                        }
                    }
                    else if (outputter != null)
                    {
                        outputter.AddField(PythonKeywords.Self + "." + names[0] + " = " + initVal + ";");
                    }
                    else
                    {
                        ClassConversionCS.AddStaticField(PythonKeywords.Self + "." + names[0] + " = " + initVal + ";");
                    }
                }
            }
            // In the Members pass the field is recorded in the registry. Static fields are also
            // registered with the current class writer as user code, along with whether they are
            // arrays.
            if (section == ScanPass.Members)
            {
                MemberRegistry.Instance.AddField(names[0], isPrivate, memberScope, isConstant, isStatic, generics, arrayDims, typeName, replaceName);
                if (isStatic) // only if field was static we need to write original field
                {
                    ClassConversionCS writer = MemberRegistry.Instance.CurrentClassInfo;
                    if (writer != null)
                    {
                        writer.RegisterField(names[0], arrayDims.Length > 0, CodeOrigin.UserCode, isPrivate);
                    }
                }
            }
            else
            {
                // In the LocalDeclaration pass, a field name with a special converted kind is
                // handled, and its first occurrence in the line is swapped for the converted name
                // when replaceName is set.
                if (section == ScanPass.LocalDeclaration && MemberRegistry.Instance.TryGetConvertedLocalName(names[0], out var convertedName, out var kind) && kind != ClassInfoCS.None)
                {
                    MemberRegistry.Instance.HandleSpecialKind(names[0], kind);

                    if (replaceName)
                    {
                        line = CodeText.ReplaceFirstCode(line, names[0], convertedName, false, true);
                    }
                }
            }
        }
    }
}
