/*
 * Describes one user method (name, parameters, return type, owning class and nesting level,
 * optional Python rename) and rewrites occurrences of its name in a line of Java text.
 * ReplaceGlobalReference handles a single position, while ReplaceClassLevelReferences and
 * ReplaceReferences scan the whole line through ReplaceAll, which asks MemberMatcher whether each
 * word hit is a call of this method and passes accepted hits to AdjustReference. AdjustReference
 * edits the line in stages: class qualifier for static members, removal of explicit type
 * arguments, return-type usage conversion, outer-instance and self prefixes, argument conversion
 * and renaming, keeping start, position and end in step with every insertion. Clone and
 * FoundAnonymousClass produce copies re-homed in nested classes.
 */
using JavaToPythonLogic;
using System;
using System.Collections.Generic;
using LorriVik_for_Java_To_Python_Logic;

namespace JavaToPythonLogicCS
{
    internal sealed class CustomMemberDataCS
    {
        public bool IsOverridable { get; }
        public bool IsAbstract { get; }
        public string Prefix { get; }
        public bool IsPrivate { get; }
        public MemberInfoCS Member { get; }
        public IReadOnlyList<VariableDeclarationInfo> Params { get; private set; }
        public bool IsOverloaded { get; private set; }
        /// <summary>
        /// Return-type node, null for methods without a return value; AdjustReference skips all
        /// return-type handling in that case.
        /// </summary>
        public VariablePrivateInfo? FileNode { get; private set; }
        public string FullClassName { get; private set; }
        public string ClassName { get; private set; }
        /// <summary>
        /// Nesting level of the owning class, passed to MemberMatcher along with ClassName and
        /// EnclosingClassNames to decide whether a hit belongs to this method.
        /// </summary>
        public int ClassLevel { get; private set; }
        public ClassInfoCS Kind { get; private set; }
        public string ReplacementName { get; private set; }
        /// <summary>
        /// Starts empty; FoundAnonymousClass appends one enclosing class name to each copy it
        /// makes.
        /// </summary>
        public List<string> EnclosingClassNames { get; private set; } = new List<string>();

        /// <summary>
        /// The class level is read from the shared conversion context at construction, not passed
        /// in, so the object must be built while that context is on the owning class. A FileNode (the
        /// return type) is created only for methods with a return value.
        /// </summary>
        public CustomMemberDataCS(string name, string fullClassName, string className, bool isPrivate, string returnTypeArguments, string returnArrayBrackets, bool hasReturnValue, bool isStatic, int parameterCount, int minimumArgumentCount, IReadOnlyList<VariableDeclarationInfo> methodParams, bool isVarArgs, string returnTypeName, ClassInfoCS kind, string replacementName, bool isOverridable, bool isAbstract, bool isExcluded)
        {
            Params = methodParams;
            Member = new MemberInfoCS(name, hasReturnValue, false, false, parameterCount, minimumArgumentCount, isVarArgs, isStatic, isExcluded);
            Prefix = GlobalSettings.MemberPrefix.Trim();
            IsPrivate = isPrivate;
            // The level comes from the tracker's current state, not from a parameter.
            ClassLevel = JavaClassTracker.Instance.ClassLevel;
            FullClassName = fullClassName;
            ClassName = className;
            Kind = kind;
            ReplacementName = replacementName;
            IsOverridable = isOverridable;
            IsAbstract = isAbstract;
            if (Member.HasReturnValue)
            {
                // Methods without a return value keep FileNode null, which HasFileNode reports.
                FileNode = new VariablePrivateInfo(returnTypeName, returnTypeArguments, returnArrayBrackets);
            }
        }

        public CustomMemberDataCS Clone
        {
            get
            {
                // MemberwiseClone copies references, so Params and EnclosingClassNames are
                // replaced with the results of CloneObjs.Clone; Member, FileNode and the strings
                // stay shared with the original.
                CustomMemberDataCS obj = (CustomMemberDataCS)MemberwiseClone();
                obj.Params = CloneObjs.Clone<VariableDeclarationInfo>(Params, param => param.Clone);
                obj.EnclosingClassNames = CloneObjs.Clone<string>(EnclosingClassNames, null);
                return obj;
            }
        }

        public bool HasFileNode
        {
            get
            {
                return FileNode != null;
            }
        }

        public void MarkOverloaded()
        {
            IsOverloaded = true;
        }

        public static CustomMemberDataCS FoundAnonymousClass(CustomMemberDataCS memberData, string fullClassName, int classLevel, string className, string enclosingClassName)
        {
            // The enclosing name is added to the copy's list, and the class names and level are
            // overwritten on the copy, so the original's own fields keep their values.
            CustomMemberDataCS clone = memberData.Clone;
            clone.EnclosingClassNames.Add(enclosingClassName);
            clone.FullClassName = fullClassName;
            clone.ClassName = className;
            clone.ClassLevel = classLevel;
            return clone;
        }

        public void UpdateClassNames()
        {
            // Both names are read from the tracker's current class, so this is meaningful only
            // while the tracker is positioned on the owning class.
            FullClassName = JavaClassTracker.Instance.GetSimpleClassName();
            ClassName = JavaClassTracker.Instance.ClassName;
        }

        public bool ReplaceGlobalReference(ref string line, string callerName, ref int position, bool isDeclarationLine, ConversionContext context)
        {
            // Excluded members are never rewritten, in any of the replace paths.
            if (Member.IsExcluded)
            {
                return false;
            }

            // Tries exactly the one occurrence at position; it returns true only when the class
            // name is known, MemberMatcher accepts the hit as a global reference, and
            // AdjustReference succeeds. position is passed by reference and ends on the name
            // inside the edited line.
            if (FullClassName.Length > 0
                && MemberMatcher.IsMethodReference(line, Member.Name, position, ReferenceScope.Global, ClassName, ClassLevel, EnclosingClassNames, out string qualifier, out int start, out int end, out string typeArguments, true, callerName, Member, isDeclarationLine, CodeOrigin.UserCode, Params, IsOverloaded, false, false, false)
                && AdjustReference(ref line, Member.Name, ref qualifier, typeArguments, false, 0, ref start, ref position, ref end, context))
            {
                return true;
            }
            return false;
        }

        public void ReplaceClassLevelReferences(ref string line, string callerName, bool isDeclarationLine, ConversionContext context)
        {
            if (Member.IsExcluded)
            {
                return;
            }

            // The whole-word check skips the scan when the name does not appear in the line at
            // all.
            if (CodeText.IndexOfWord(line, Member.Name, 0, true) > -1)
            {
                ReplaceAll(ref line, ReferenceScope.ClassLevel, callerName, isDeclarationLine, false, 0, context);
            }
        }

        /// <summary>
        /// Static members are qualified at class level only. Instance members go through two
        /// passes: private ones are first matched as member accesses under callerName, then
        /// bare identifiers are matched at class level with outer-instance qualification.
        /// </summary>
        public void ReplaceReferences(ref string line, string callerName, string enclosingClassName, int outerLevel, bool isDeclarationLine, ConversionContext context)
        {
            if (Member.IsExcluded)
            {
                return;
            }

            // Method names that MemberRegistry lists as ignored are left untouched.
            if (MemberRegistry.Instance.IsIgnoredMethod(Member.Name))
            {
                return;
            }

            if (Member.IsStatic)
            {
                // Static methods get a single class-level pass with no outer-instance prefix.
                if (CodeText.IndexOfWord(line, Member.Name, 0, true) > -1)
                {
                    ReplaceAll(ref line, ReferenceScope.ClassLevel, enclosingClassName, isDeclarationLine, false, outerLevel, context);
                }
            }
            else
            {
                // The second check searches again because the first pass may already have renamed
                // or prefixed the occurrences it matched.
                if (IsPrivate && CodeText.IndexOfWord(line, Member.Name, 0, true) > -1)
                {
                    ReplaceAll(ref line, ReferenceScope.Global, callerName, isDeclarationLine, false, 0, context);
                }
                if (CodeText.IndexOfWord(line, Member.Name, 0, true) > -1)
                {
                    // useOuterInstance is true here, so unqualified hits can be prefixed with the
                    // outer-instance chain for outerLevel.
                    ReplaceAll(ref line, ReferenceScope.ClassLevel, enclosingClassName, isDeclarationLine, true, outerLevel, context);
                }
            }
        }

        private void ReplaceAll(ref string line, ReferenceScope scope, string callerName, bool isDeclarationLine, bool useOuterInstance, int outerLevel, ConversionContext context)
        {
            // Starting at -1 makes the first search begin at index 0. After an edit, position
            // points at the name inside the changed line, so the next search starts past any
            // inserted prefix.
            int position = -1;
            while ((position = CodeText.IndexOfWord(line, Member.Name, position + 1, true)) > -1)
            {
                // Checked at each hit, so a cancelled conversion returns with the line only partly
                // rewritten.
                if (AppCore.IsAborted)
                {
                    return;
                }

                if (MemberMatcher.IsMethodReference(line, Member.Name, position, scope, ClassName, ClassLevel, EnclosingClassNames, out string qualifier, out int start, out int end, out string typeArguments, false, callerName, Member, isDeclarationLine, CodeOrigin.UserCode, Params, IsOverloaded, false, false, false))
                {
                    AdjustReference(ref line, Member.Name, ref qualifier, typeArguments, useOuterInstance, outerLevel, ref start, ref position, ref end, context);
                    // When a class-level hit is still unqualified and the original name still sits
                    // at position (not renamed), MemberRegistry.ConvertThisFieldReference is given
                    // the chance to convert it.
                    if (qualifier.Length == 0 && scope == ReferenceScope.ClassLevel && position < line.Length && CodeText.MatchesAt(line, position, Member.Name, false, true))
                    {
                        MemberRegistry.Instance.ConvertThisFieldReference(ref line, position, callerName, isDeclarationLine, context);
                    }
                }
            }
        }

        /// <summary>
        /// The ref indexes must stay consistent with line after each edit: start is the beginning
        /// of the reference, position is the name and end is past it. The method returns false only
        /// when Params is set and no argument list follows the name; that return leaves any earlier
        /// edits in the line.
        /// </summary>
        private bool AdjustReference(ref string line, string name, ref string qualifier, string typeArguments, bool useOuterInstance, int outerLevel, ref int start, ref int position, ref int end, ConversionContext context)
        {
            // Example: line "x = foo()" with the name at 4 and ClassName "A" becomes "x =
            // A.foo()", position moves from 4 to 6 and end from 7 to 9.
            if (qualifier.Length == 0 && context != null && (context._isStaticMethod || context.IsInMethodBody) && Member.IsStatic && ClassName.Length > 0)
            {
                qualifier = ClassName;
                string classPrefix = ClassName + ".";
                line = line.Insert(position, classPrefix);
                position = position + classPrefix.Length;
                end = end + classPrefix.Length;
            }

            // Explicit type arguments are removed from the name here, and end shrinks by their
            // length. Java writes them before the name ("X.<T>name("); those are removed below.
            if (typeArguments.Length > 0 && line.IndexOf(name + typeArguments, StringComparison.Ordinal) > -1)
            {
                line = CodeText.ReplaceCode(line, name + typeArguments, name, false, true);
                end = end - typeArguments.Length;
            }

            // For a qualified static call, MethodConversionHelper may rewrite the qualifier, and
            // every index is passed by reference so it follows that edit.
            if (Member.IsStatic && qualifier.Length > 0)
            {
                MethodConversionHelper.AdjustStaticQualifier(ref line, ClassName, ref qualifier, ref start, ref position, ref end);
            }

            if (FileNode != null)
            {
                // Type arguments are inferred only when none were written, the method returns a
                // value and takes at least one argument.
                if (Member.HasReturnValue && typeArguments.Length == 0 && Member.MinimumArgumentCount > 0)
                {
                    typeArguments = GenericParameterFunctions.InferTypeArguments(line, position, end, Params);
                }

                string typeName = FileNode.TypeName;
                string genericParameters = FileNode.GenericParameters;
                string arrayBrackets = FileNode.ArrayBrackets;
                VariablePrivateInfo resolvedNode;
                // When ResolveGenerics substitutes type parameters, a new node is built from the
                // updated parts; otherwise the declared node is used unchanged.
                if (GenericParameterFunctions.ResolveGenerics(typeArguments, FileNode.DeclaredType, qualifier, ref typeName, ref genericParameters, ref arrayBrackets, false))
                {
                    resolvedNode = new VariablePrivateInfo(typeName, genericParameters, arrayBrackets);
                }
                else
                {
                    resolvedNode = FileNode;
                }

                // Applying the node may add or remove text before the name, so position shifts by
                // the same amount start moved.
                // The returned value is the whole call, so the node is applied to the text through
                // the closing parenthesis of the argument list.
                int previousStart = start;
                int callEnd = GetCallEnd(line, end);
                VariablePrivateInfo.ConvertUsage(resolvedNode, ref line, ref start, ref callEnd);
                position = position + (start - previousStart);
                end = end + (start - previousStart);
            }

            // Each later stage first checks that the name is still at position, because an earlier
            // edit may have moved or replaced it.
            if (position < line.Length && CodeText.MatchesAt(line, position, name, false, true))
            {
                // The prefix is Self, a dot and outerLevel copies of "outerInstance."; for
                // outerLevel 2 the qualifier becomes Self followed by
                // ".outerInstance.outerInstance". A hit already qualified by outerInstance is left
                // alone.
                if (useOuterInstance && qualifier != "outerInstance")
                {
                    string outerPrefix = PythonKeywords.Self + "." + CodeText.Repeat(outerLevel, "outerInstance.");
                    line = line.Insert(position, outerPrefix);
                    position = position + outerPrefix.Length;
                    end = end + outerPrefix.Length;
                    qualifier = outerPrefix.TrimEnd('.');
                }
            }

            if (Params != null && position < line.Length && CodeText.MatchesAt(line, position, name, false, true))
            {
                // FindArgumentListStart also overwrites typeArguments with any it finds between
                // the name and the parenthesis.
                int argumentStart = CodeParser.FindArgumentListStart(line, position, name, out typeArguments);
                if (argumentStart == -1)
                {
                    return false;
                }

                string argumentText = Brackets.GetContents(line, argumentStart);
                if (argumentText.Length > 0)
                {
                    string convertedArguments = MethodConversionHelper.ConvertCallArguments(argumentText, Member, Params, qualifier, typeArguments, out bool changed);
                    // The text between the parentheses is replaced only when
                    // MethodConversionHelper reports a change and the closing bracket is found.
                    if (changed)
                    {
                        int argumentEnd = Brackets.FindClosingBracket(line, argumentStart);
                        if (argumentEnd > -1)
                        {
                            line = StringHelper.ReplaceAt(line, argumentStart + 1, argumentEnd - argumentStart - 1, convertedArguments);
                        }
                    }
                }
            }

            if (position < line.Length && CodeText.MatchesAt(line, position, name, false, true))
            {
                string selfPrefix = "";
                // A rename replaces exactly name.Length characters and moves end by the length
                // difference; an unqualified instance call gets the self prefix whether or not it
                // is renamed.
                if (ReplacementName.Length > 0)
                {
                    if (qualifier.Length == 0 && !Member.IsStatic)
                    {
                        selfPrefix = PythonKeywords.Self;
                    }
                    line = StringHelper.ReplaceAt(line, position, name.Length, ReplacementName);
                    end = end + ReplacementName.Length - name.Length;
                }
                else if (qualifier.Length == 0 && !Member.IsStatic)
                {
                    selfPrefix = PythonKeywords.Self;
                }

                if (selfPrefix.Length > 0)
                {
                    line = line.Insert(position, selfPrefix + ".");
                    position = position + (selfPrefix + ".").Length;
                    end = end + (selfPrefix + ".").Length;
                }
            }

            if (typeArguments.Length > 0)
            {
                // The type arguments are removed only when found between start and end, so a
                // matching text elsewhere in the line is not touched.
                int typeArgumentsIndex = StringHelper.IndexOf(line, typeArguments, start);
                if (typeArgumentsIndex > -1 && typeArgumentsIndex < end)
                {
                    line = line.Remove(typeArgumentsIndex, typeArguments.Length);
                    end = end - typeArguments.Length;
                }
            }
            return true;
        }

        /// <summary>
        /// The index just past the argument list that follows the name ending at end (explicit type
        /// arguments and spaces skipped), or end when no complete argument list follows.
        /// </summary>
        private static int GetCallEnd(string line, int end)
        {
            // Example: for "foo<T> (a, b)" with end 3, the '<' sends open past the '>' to 6, the
            // space is skipped to the '(' at 7, its closing bracket is at 12, and 13 is returned.
            // A '<' with no later '>' makes IndexOf return -1, so open becomes 0 and end is
            // returned.
            int open = end;
            if (open < line.Length && line[open] == '<')
            {
                open = line.IndexOf('>', open) + 1;
                if (open == 0)
                {
                    return end;
                }
            }

            while (open < line.Length && line[open] == ' ')
            {
                open++;
            }

            if (open >= line.Length || line[open] != '(')
            {
                return end;
            }

            int close = Brackets.FindClosingBracket(line, open);
            return close == -1 ? end : close + 1;
        }

        public void ResetParams()
        {
            // Null or empty parameter lists are left as they are; otherwise ResolveAlias is called
            // on each parameter in order.
            if (Params == null || Params.Count == 0)
            {
                return;
            }

            for (int i = 0; i < Params.Count; i++)
            {
                Params[i].ResolveAlias();
            }
        }

        /// <summary>
        /// Reloads the return type from TypeAliasRegistry when it has an alias index, and keeps the
        /// old node when nothing is stored. Does nothing when FileNode is null.
        /// </summary>
        public void UpdateFileNode()
        {
            if (FileNode != null && FileNode.DeclaredType != null && FileNode.DeclaredType.AliasIndex > -1)
            {
                string declarationText = TypeAliasRegistry.Instance.GetAliasTargetAt(FileNode.DeclaredType.AliasIndex);
                if (declarationText.Length > 0)
                {
                    // The stored declaration text is split into the same three parts the
                    // constructor takes for the return type.
                    CodeParser.SplitDeclaredType(declarationText, out string typeName, out string typeArguments, out string arrayBrackets);
                    FileNode = new VariablePrivateInfo(typeName, typeArguments, arrayBrackets);
                }
            }
        }
    }
}
