/*
 * Derives a set of flags from a declared type: string, boxed primitive, enum, date kinds, and
 * list, map, collection or abstract list. Array elements and generic collection elements get their
 * own info in turn. The constructor first maps the type through conflicting type groups, or else
 * through the class registry and aliases. After that it sets the flags and then builds the
 * converter. ConvertUsage rewrites one usage of a variable in a code string. It steps through
 * element accesses with GetAccessedElement, replacing the current info with the element's info,
 * and sends the usage to the translator its flags pick. The code text and the start and end
 * indexes are shared by reference and updated after each rewrite.
 */
using JavaToPythonLogicCS;
using JavaToPythonLogic;
using System.Collections.Generic;

#nullable disable

namespace LorriVik_for_Java_To_Python_Logic;
				
/// <summary>
/// This class privately represents a variable's type details and converts the code that uses the variable.
/// </summary>
internal sealed class VariablePrivateInfo
{
    private readonly VariableTypeConverter TypeConverter;

    /// <summary>
    /// These flags are set once in the constructor, and only for non-array types.
    /// </summary>
    private readonly bool UsesObjectMethods, IsString, IsBoxedPrimitive;
    private readonly bool IsDateObject, IsCalendarObject, IsLocalDateTimeObject;

    private readonly IReadOnlyList<MethodConversion> MethodConversions;
    /// <summary>
    /// TypeArrayDimensions is the number of '[' in the brackets, so "[][]" gives 2.
    /// GenericParameterCount stays 0 when there are no generic parameters.
    /// </summary>
    private readonly int TypeArrayDimensions, GenericParameterCount;

    /// <summary>
    /// These are not readonly because SetCollectionFlags sets them, and a readonly field can only
    /// be assigned in a constructor, not in a separate method.
    /// </summary>
    private bool IsList, IsMap, IsCollection, IsAbstractList;

    /// <summary>
    /// This is set only by SetElementInfo, for a generic collection with a non-empty element
    /// parameter. Otherwise it stays null.
    /// </summary>
    private VariablePrivateInfo ElementInfo;

    // *********************************************

    /// <summary>
    /// Gets a value indicating whether this instance represents an `enum` type.
    /// </summary>
    public bool IsEnum { get; }

    /// <summary>
    /// Gets the type details as they were declared.
    /// </summary>
    public DeclaredTypeInfo DeclaredType { get; }

    /// <summary>
    /// For an `array`, gets the info of the `array's` element.
    /// </summary>
    public VariablePrivateInfo ArrayElementInfo { get; }

    /// <summary>
    /// Gets a value indicating whether this instance represents a `list` or a collection with elements.
    /// </summary>
    public bool IsContainer { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this instance represents a collection whose element info is known.
    /// </summary>
    public bool IsGenericCollection { get; private set; }

    /// <summary>
    /// Gets the `array` brackets of the type, such as `[][]`.
    /// </summary>
    public string ArrayBrackets { get; } = "";

    /// <summary>
    /// Gets the type of the `var` represented by this instance.
    /// </summary>
    public string TypeName { get; private set; } = "";

    /// <summary>
    /// <para>
    /// Gets @this instance's generic parameter(s) as text.
    /// </para>
    /// <para>
    /// Example result:    `&lt;String, Integer&gt;`
    /// </para>
    /// </summary>
    public string GenericParameters { get; private set; } = "";

    // *********************************************
    
    /// <summary>
    /// Initializes a new instance of the <see cref="VariablePrivateInfo"/> class.
    /// </summary>
    /// <param name="typeName">The declared type.</param>
    /// <param name="genericParameters">The declared generic parameters.</param>
    /// <param name="arrayBrackets">The declared `array` brackets.</param>
    public VariablePrivateInfo(string typeName, string genericParameters, string arrayBrackets)
    {
        // With no type name, every flag stays false and DeclaredType, TypeConverter and
        // MethodConversions stay null.
        if (typeName == null || typeName.Length == 0)
            return;

        DeclaredType = new DeclaredTypeInfo(typeName, genericParameters);

        // A list type written without generics is treated as holding Object, so it goes through
        // the generic collection path like a typed list.
        if (genericParameters.Length == 0 && TypeNames.IsListType(typeName))
            genericParameters = "<Object>";

        // For a type in a conflicting group, only the non-empty outputs are stored. An empty
        // output leaves that property at its empty default, not at the declared value.
        bool hasConflictingTypes = IdentifierTypeGroups.TryGetConvertedType(typeName, genericParameters,
            out string outputType, out string outputGenericParameters);

        if (hasConflictingTypes)
        {
            if (outputType.Length > 0)
                TypeName = outputType;

            if (outputGenericParameters.Length > 0)
                GenericParameters = outputGenericParameters;
        }
        else
        {
            TypeName = typeName;
            GenericParameters = genericParameters;
        }
            
        if (GenericParameters.Length > 0)
            GenericParameterCount = GenericParameterFunctions.CountParameters(GenericParameters);

        if (arrayBrackets.Length > 0)
        {
            // For example, "[][]" gives 2. Later, a full index must have this many indexers before
            // the element info is returned.
            TypeArrayDimensions = CodeText.CountOccurrences(arrayBrackets, '[');
            ArrayBrackets = arrayBrackets;
        }

        ClassConversionCS classDefinition = null;

        // The class lookup and alias resolution run only for types outside the conflicting groups.
        // For those types classDefinition stays null, so baseType is null too.
        if (!hasConflictingTypes)
            ResolveClass(out classDefinition);

        TypeReference baseType = classDefinition?.BaseType;

        // ***************** <> We determine various logical facts about the object <> *****************
        if (ArrayBrackets.Length == 0)
        {
            // The facts below are worked out only for non-array types. An array's element facts
            // live in ArrayElementInfo instead.
            BuiltInType builtInType;

            // A user class or a generic type never counts as built-in, so neither can become a
            // string or a boxed primitive here.
            if (classDefinition != null)
                builtInType = BuiltInType.None;
            else if (GenericParameters.Length > 0)
                builtInType = BuiltInType.None;
            else
                builtInType = TypeAnalyzer.GetBuiltInType(TypeName);

            // Array types never reach this line, so their MethodConversions stays null, which
            // ConvertUsage checks.
            MethodConversions = MethodConversionMap.GetConversions(TypeName, GenericParameters, baseType);

            if (classDefinition != null && classDefinition.Kind == ClassKind.EnumType)
                IsEnum = true;

            if (builtInType != BuiltInType.None)
                IsBoxedPrimitive = BoxedTypes.IsBoxedType(TypeName);

            // The order matters. A string is never flagged for object methods, but a boxed type
            // is. Any other non-primitive type that is not a defined user class is flagged as
            // well, while a user class is not.
            if (builtInType == BuiltInType.String)
                IsString = true;
            else if (BoxedTypes.IsBoxedType(TypeName))
                UsesObjectMethods = true;
            else if (!TypeAnalyzer.IsPrimitive(builtInType) && !MemberRegistry.Instance.IsDefinedClass(TypeName))
                UsesObjectMethods = true;

            // Both the qualified and the simple name are accepted.
            if (TypeName == "java.util.Date" || TypeName == "Date")
                IsDateObject = true;
            else if (TypeName == "java.time.LocalDateTime" || TypeName == "LocalDateTime")
                IsLocalDateTimeObject = true;
            else if (TypeName == "java.util.Calendar" || TypeName == "Calendar")
                IsCalendarObject = true;
            else if (builtInType == BuiltInType.None)
            {
                // The type's own name sets a collection flag first. For a type whose name does not
                // start with "java.", its base chain and its interfaces can add more flags.
                SetCollectionFlags(TypeName);

                if (!StringHelper.StartsWithOrdinal(TypeName, "java."))
                    AddInheritedCollectionFlags(baseType, TypeName, GenericParameterCount, classDefinition != null);

                // Element info is built only on this branch, so dates, built-ins and arrays have
                // no ElementInfo.
                SetElementInfo();
            }
        }

        // *************** Done determining logical facts about the object ***************

        TypeConverter = new VariableTypeConverter(TypeName, GenericParameters, ArrayBrackets);

        // The element keeps the same TypeName but uses the local genericParameters, which may be
        // the "<Object>" default and not the converted GenericParameters. It has no brackets, so
        // an int[][] variable gets a plain int element.
        if (ArrayBrackets.Length > 0)
            ArrayElementInfo = new VariablePrivateInfo(TypeName, genericParameters, "");

        // SetElementInfo may already have set this to true. It is set again here from both flags,
        // so a list counts as a container even when its element is unknown.
        IsContainer = IsGenericCollection || IsList;
    }

    /// <summary>
    /// Gets a value indicating whether @this instance is an `array`, a `string` or a container.
    /// </summary>
    public bool IsIndexable => ArrayBrackets.Length > 0 || IsString || IsContainer;

    #region Early construction methods
    
    // *********

    /// <summary>
    /// Looks up the user's class of @this type, or else follows a type alias.
    /// </summary>
    private void ResolveClass(out ClassConversionCS classDefinition)
    {
        // On a match, the registered full name replaces TypeName and alias resolution is skipped.
        if (MemberRegistry.Instance.TryGetClass(TypeName, GenericParameterCount, out classDefinition))
        {
            TypeName = classDefinition.FullName;
            return;
        }

        ResolveAlias();
    }

    // *********

    /// <summary>
    /// Replaces @this type with the type that its alias stands for.
    /// </summary>
    private void ResolveAlias()
    {
        string aliasTarget = TypeAliasRegistry.Instance.GetAliasTarget(TypeName);

        if (aliasTarget.Length > 0)
        {
            CodeParser.SplitDeclaredType(aliasTarget, out string aliasType, out string aliasGenericParameters, out _);

            // The alias is applied when it has no generic parameters, or when its element
            // parameter is not the current type name. The alias's array brackets are always
            // dropped.
            if (aliasGenericParameters.Length <= 0 ||
                TypeName != GenericParameterFunctions.GetElementParameter(aliasGenericParameters))
            {
                TypeName = aliasType;

                if (aliasGenericParameters.Length > 0)
                    GenericParameters = aliasGenericParameters;
            }
        }
    }

    // *********

    /// <summary>
    /// Sets the collection flags from the base classes and the interfaces of a user's class.
    /// </summary>
    private void AddInheritedCollectionFlags(TypeReference baseType, string typeName, int genericParameterCount,
        bool isDefinedClass)
    {
        // The walk starts at the base type. Its name sets flags, and if it is a registered class
        // whose name does not start with "java.", all of that class's interfaces add flags too.
        // The walk then repeats for that class's own base. It stops at a null base, at a "java."
        // base, or at an unregistered base.
        if (baseType != null)
        {
            SetCollectionFlags(baseType.Name);

            if (!StringHelper.StartsWithOrdinal(baseType.Name, "java.") &&
                MemberRegistry.Instance.TryGetClass(baseType.Name, baseType.GenericParameterCount, out ClassConversionCS baseClass))
            {
                HashSet<TypeReference> baseInterfaces = new HashSet<TypeReference>();
                MemberRegistry.Instance.CollectAllInterfaces(baseClass.FullName, baseClass.GenericParameterCount,
                    baseInterfaces);

                foreach (TypeReference baseInterface in baseInterfaces)
                    SetCollectionFlags(baseInterface.Name);

                // An abort stops the walk between levels, so the flags stay as set so far.
                if (AppCore.IsAborted)
                    return;

                AddInheritedCollectionFlags(baseClass.BaseType, baseClass.FullName, baseClass.GenericParameterCount, true);
            }
        }

        // Each recursive level passes true here, so every registered class on the chain also adds
        // the interfaces it implements. At the first level this holds only when the type itself is
        // a registered class.
        if (isDefinedClass)
        {
            HashSet<TypeReference> interfaces = new HashSet<TypeReference>();
            MemberRegistry.Instance.CollectImplementedInterfaces(typeName, genericParameterCount, interfaces);

            foreach (TypeReference implementedInterface in interfaces)
                SetCollectionFlags(implementedInterface.Name);
        }
    }

    // *********

    /// <summary>
    /// Sets the flag of the collection kind that the given type belongs to.
    /// </summary>
    private void SetCollectionFlags(string typeName)
    {
        // Each call sets at most one flag and returns on the first match. Repeated calls across a
        // hierarchy can set several flags, and ConvertUsage then acts on the first one in its
        // else-if order, starting with IsList.
        if (TypeNames.IsListType(typeName))
        {
            IsList = true;
            return;
        }

        if (Common.IsMapType(typeName))
        {
            IsMap = true;
            return;
        }

        if (typeName == "java.util.Collection" || typeName == "Collection")
        {
            IsCollection = true;
            return;
        }

        if (typeName == "java.util.AbstractList" || typeName == "AbstractList")
            IsAbstractList = true;
    }

    // *********

    /// <summary>
    /// Gets a value indicating whether the element of @this collection is an `enum`.
    /// </summary>
    public bool IsElementEnum => ElementInfo != null && ElementInfo.IsEnum;

    // *********

    /// <summary>
    /// For a collection with generic parameters, creates the info of its element.
    /// </summary>
    private void SetElementInfo()
    {
        // Without generic parameters the element type is unknown, so IsGenericCollection stays
        // false.
        if (GenericParameters.Length > 0)
        {
            IsGenericCollection = CodeParser.IsElementContainer(TypeName);

            if (IsGenericCollection)
            {
                string elementDeclaration = GenericParameterFunctions.GetElementParameter(GenericParameters);

                // An empty element parameter undoes the collection flag, and ElementInfo stays
                // null.
                if (elementDeclaration.Length == 0)
                {
                    IsGenericCollection = false;
                    return;
                }

                IsContainer = true;

                CodeParser.SplitDeclaredType(elementDeclaration, out string elementType, out string elementGenericParameters,
                    out string elementArrayBrackets);
                // This recursion builds nested generic types level by level, so each element info
                // can hold its own ElementInfo.
                ElementInfo = new VariablePrivateInfo(elementType, elementGenericParameters, elementArrayBrackets);
            }
        }
    }

    #endregion

    // *********************************************

    /// <summary>
    /// Gets the info of the element that the code at <paramref name="end"/> accesses by an indexer or `.get()`,
    /// and appends the access to <paramref name="accessText"/>.
    /// </summary>
    private VariablePrivateInfo GetAccessedElement(ref string code, ref string accessText, ref int end,
        out ElementAccessKind accessKind)
    {
        accessKind = ElementAccessKind.None;

        if (ArrayBrackets.Length > 0)
        {
            // The check skips spaces, and IndexOf then finds that same bracket.
            if (end < code.Length && CodeText.NextNonSpaceChar(code, end) == '[')
            {
                int openBracket = code.IndexOf('[', end);
                char nextChar = CodeText.NextNonSpaceChar(code, openBracket + 1);

                // A bracket that is empty or starts with ',' or '[' is not an index, so no element
                // is returned.
                if (nextChar != ']' && nextChar != ',' && nextChar != '[')
                {
                    // For example, for int[][] m, "m[i][j]" gives indexerCount 2, a full index
                    // that returns the int element. "m[i]" gives 1, a partial index.
                    int indexersEnd = Brackets.FindEndOfIndexers(code, openBracket, TypeArrayDimensions,
                        out int indexerCount);

                    if (indexersEnd > -1)
                    {
                        end = indexersEnd + 1;

                        // Only a full index down to the element type returns the element info; a
                        // partial index turns length into __len__() and returns null.
                        if (indexerCount == TypeArrayDimensions)
                        {
                            accessText = accessText + code.Substring(openBracket, 1 + indexersEnd - openBracket);

                            if (ArrayElementInfo != null)
                            {
                                accessKind = ElementAccessKind.ArrayObjectType;
                                return ArrayElementInfo;
                            }

                            return null;
                        }

                        CallTranslator.ReplaceGetter(ref code, end, "length", "__len__()");
                        return null;
                    }
                }
            }
        }
        else if (IsGenericCollection)
        {
            // A generic collection whose element is unknown gives no element info, so ConvertUsage
            // stops stepping.
            if (ElementInfo == null)
                return null;

            if (end < code.Length)
            {
                if (CodeText.NextNonSpaceChar(code, end) == '[')
                {
                    int openBracket = code.IndexOf('[', end);
                    int closeBracket = Brackets.FindClosingBracket(code, openBracket);

                    if (closeBracket > -1)
                    {
                        // For example, with accessText "list" and ".get(i)" at end, accessText
                        // becomes "list.get(i)". The end index then moves past the closing bracket
                        // or parenthesis.
                        accessText = accessText + code.Substring(end, 1 + closeBracket - end);
                        end = closeBracket + 1;
                        accessKind = ElementAccessKind.CollectionElement;
                        return ElementInfo;
                    }
                }
                else if (CodeText.MatchesAt(code, end, ".get(", true, true))
                {
                    int openParenthesis = code.IndexOf('(', end);
                    int closeParenthesis = Brackets.FindClosingBracket(code, openParenthesis);

                    if (closeParenthesis > -1)
                    {
                        accessText = accessText + code.Substring(end, 1 + closeParenthesis - end);
                        end = closeParenthesis + 1;
                        accessKind = ElementAccessKind.CollectionElement;
                        return ElementInfo;
                    }
                }
            }
        }

        return null;
    }

    // *********************************************

    /// <summary>
    /// Converts the usage of a variable between <paramref name="start"/> and <paramref name="end"/>
    /// according to the variable's type, following element accesses.
    /// </summary>
    public static void ConvertUsage(VariablePrivateInfo info, ref string code, ref int start, ref int end)
    {
        // A variable of unknown type (built from an empty type name) has no converter.
        if (info == null || info.TypeConverter == null)
            return;

        // When the usage is wrapped in parentheses, the range is widened by one on each side. The
        // finally block narrows it again on every exit, the early returns included.
        bool isParenthesized = CodeParser.IsEnclosedInParentheses(code, start, end);

        if (isParenthesized)
        {
            end = end + 1;
            start = start - 1;
        }

        try
        {
            // This is taken before any rewrite. It is used to find the variable again after an
            // inner conversion and as the text placed inside len(...).
            string variableText = code.Substring(start, end - start);

            if (AppCore.IsAborted)
                return;

            // A nested expression inside the range is converted first. Its end index is inclusive,
            // so 1 is added. If the variable text is then found at a new place, the range moves
            // there and conversion ends. If it is not found at all, the range stays as it was and
            // conversion also ends.
            if (NestedExpressions.TryFindInner(code, start, end, out int innerStart, out int innerEnd))
            {
                int innerEndExclusive = innerEnd + 1;
                ConvertUsage(info, ref code, ref innerStart, ref innerEndExclusive);
                int newStart = CodeText.FindNearest(code, variableText, start, true);

                if (newStart != start)
                {
                    if (newStart > -1)
                    {
                        start = newStart;
                        end = start + variableText.Length;
                    }

                    return;
                }
            }

            bool isFirstPass = true;

            // The first pass converts the variable itself. Each later pass runs only for an array
            // or a generic collection: it steps into the element that follows and appends the
            // access to variableText. The loop ends when no access follows.
            while (isFirstPass || (info.IsGenericCollection || info.ArrayBrackets.Length > 0))
            {
                if (isFirstPass)
                    isFirstPass = false;
                else
                {
                    info = info.GetAccessedElement(ref code, ref variableText, ref end, out _);

                    if (info == null)
                        return;
                }

                info.TypeConverter.ConvertAdjacentOperand(ref code, ref start, ref end);

                if (info.ArrayBrackets.Length > 0)
                {
                    // At the end of the code, continue leads to an element lookup that finds
                    // nothing, so the loop ends there.
                    if (end >= code.Length)
                        continue;

                    // For example, "arr.length" becomes "len(arr)". The start index moves past
                    // "len(" so that the range still covers arr.
                    if (CodeText.MatchesAt(code, end, ".length", false, true))
                    {
                        code = StringHelper.ReplaceAt(code, start, variableText.Length + ".length".Length,
                            "len(" + variableText + ")");
                        start = start + "len(".Length;
                        end = start + variableText.Length;
                        return;
                    }

                    if (CallTranslator.RenameMethod(ref code, end, "clone", "copy", 0))
                        return;

                    // The remaining steps handle ".length" after a partial index of a
                    // multi-dimensional array, and only when an index follows the variable.
                    if (info.TypeArrayDimensions <= 1 || !code.Contains(".length"))
                        continue;

                    if (!code.Contains("].length") || CodeText.NextNonSpaceChar(code, end) != '[')
                        continue;

                    int openBracket = code.IndexOf('[', end);
                    int bracketsEnd = Brackets.FindEndOfBracketGroups(code, openBracket);

                    // Nothing is rewritten unless the bracket groups are followed by ".length" and
                    // there are fewer of them than the array has dimensions. For example, for
                    // int[][] m, "m[i].length" has 1 group, fewer than 2, and becomes "len(m[i])".
                    if (bracketsEnd <= -1 || bracketsEnd + 1 >= code.Length ||
                        !CodeText.MatchesAt(code, bracketsEnd + 1, ".length", false, true) ||
                        Brackets.CountBracketGroups(code.Substring(openBracket, 1 + bracketsEnd - openBracket),
                            BracketType.Square) >= info.TypeArrayDimensions)
                    {
                        continue;
                    }

                    code = StringHelper.ReplaceAt(code, start, 1 + bracketsEnd + ".length".Length - start,
                        "len(" + code.Substring(start, 1 + bracketsEnd - start) + ")");
                    start = StringHelper.IndexOf(code, variableText, start);
                    end = start + variableText.Length;
                    return;
                }

                // A successful conversion from the method table ends the usage, so the
                // type-specific translators below do not run.
                if (info.MethodConversions != null && MethodCallConverter.TryConvert(ref code, info.MethodConversions,
                        variableText, ref start, ref end, out _))
                {
                    return;
                }

                if (info.UsesObjectMethods)
                    ObjectMethodConverter.Convert(ref code, variableText, ref start, ref end);

                if (info.IsString)
                {
                    JavaToPythonMethodTranslator.TranslateStringMethods(ref code, variableText, ref start, ref end);

                    // A string indexed with something other than a quoted key is treated as a
                    // char. A char converter handles the operand next to "s[i]", and if that
                    // shifts the start, the end shifts by the same amount.
                    if (end < code.Length && CodeText.MatchesAt(code, end, '[', true))
                    {
                        int openBracket = code.IndexOf('[', end);

                        if (openBracket + 1 < code.Length && code[openBracket + 1] != '"')
                        {
                            int closeBracket = Brackets.FindClosingBracket(code, openBracket);

                            if (closeBracket > -1)
                            {
                                int indexerEnd = closeBracket + 1;
                                int previousStart = start;
                                new VariableTypeConverter("char", "", "").ConvertAdjacentOperand(ref code, ref start,
                                    ref indexerEnd);

                                if (previousStart != start)
                                    end = end + (start - previousStart);
                            }
                        }
                    }
                }
                else if (info.IsBoxedPrimitive)
                    JavaToPythonMethodTranslator.TranslateWrapperValueMethods(ref code, variableText, ref start, ref end);

                if (info.IsList)
                {
                    // After the list methods are translated, the single argument of a following
                    // append call is converted by the element's converter, so the value suits the
                    // element type.
                    JavaToPythonMethodTranslator.TranslateListMethods(ref code, variableText, ref start, ref end);

                    if (end < code.Length && CodeText.MatchesAt(code, end, ".append(", false, true))
                    {
                        int openParenthesis = code.IndexOf('(', end);
                        int closeParenthesis = Brackets.FindClosingBracket(code, openParenthesis);

                        if (closeParenthesis > -1)
                        {
                            string argument = Brackets.GetContents(code, openParenthesis, closeParenthesis);

                            // The argument is converted only when it is non-empty, there is
                            // exactly one top-level argument and the element type is known.
                            if (argument.Length > 0 &&
                                CodeText.SplitOutsideBrackets(argument, ',', false).Count == 1 &&
                                info.ElementInfo != null)
                            {
                                string convertedArgument = argument;

                                if (info.ElementInfo.TypeConverter.TryConvertValue(ref convertedArgument, false))
                                {
                                    code = StringHelper.ReplaceAt(code, openParenthesis + 1,
                                        closeParenthesis - openParenthesis - 1, convertedArgument);
                                }
                            }
                        }
                    }
                    else if (end < code.Length && CodeText.MatchesAt(code, end, ".insert(", false, true))
                    {
                        int openParenthesis = code.IndexOf('(', end);
                        int closeParenthesis = Brackets.FindClosingBracket(code, openParenthesis);

                        if (closeParenthesis > -1)
                        {
                            string arguments = Brackets.GetContents(code, openParenthesis, closeParenthesis);

                            if (arguments.Length > 0)
                            {
                                List<string> argumentList = CodeText.SplitOutsideBrackets(arguments, ',', false);

                                // Only an insert call with exactly two arguments is handled. The
                                // second argument is the one converted, and the two are joined
                                // again as "index, value" with their spaces trimmed.
                                if (argumentList.Count == 2 && info.ElementInfo != null)
                                {
                                    string convertedArgument = argumentList[1].Trim();

                                    if (convertedArgument.Length > 0 &&
                                        info.ElementInfo.TypeConverter.TryConvertValue(ref convertedArgument, false))
                                    {
                                        code = StringHelper.ReplaceAt(code, openParenthesis + 1,
                                            closeParenthesis - openParenthesis - 1,
                                            argumentList[0].Trim() + ", " + convertedArgument);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (info.IsMap)
                    JavaToPythonMethodTranslator.TranslateMapMethods(ref code, variableText, ref start, ref end);
                else if (info.IsCollection)
                    JavaToPythonMethodTranslator.TranslateCommonCollectionMethods(ref code, variableText, ref start, ref end);
                else if (info.IsAbstractList)
                    JavaToPythonMethodTranslator.TranslateAbstractListMethods(ref code, variableText, start, end);
                else if (info.IsDateObject)
                    JavaToPythonMethodTranslator.TranslateDateGetters(ref code, variableText, ref start, ref end);
                else if (info.IsCalendarObject)
                    JavaToPythonMethodTranslator.TranslateCalendarMethods(ref code, variableText, ref start, ref end);
                else if (info.IsLocalDateTimeObject)
                    JavaToPythonMethodTranslator.TranslateLocalDateTimeMethods(ref code, variableText, ref start, ref end);
            }
        }
        finally
        {
            // This undoes the widening for parenthesized usages, so the caller gets a range around
            // the variable without its parentheses.
            if (isParenthesized)
            {
                start = start + 1;
                end = end - 1;
            }
        }
    }
}
