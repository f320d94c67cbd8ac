/*
 * Describes one Java field or local variable (name, modifiers, declared type node, owning class
 * and nesting level, optional rename) and rewrites its occurrences in a line of Java text.
 * References are handled in three scopes: Global for one given position, ClassLevel and Local for
 * whole-line scans. ReplaceAll finds each whole-word hit, lets MemberMatcher decide whether it
 * refers to this variable, and hands accepted hits to AdjustReference. AdjustReference adds a
 * class qualifier for static fields, converts the usage through the type node, adds outer-instance
 * or self prefixes and applies any rename. Unlike the method counterpart, the type node always
 * exists and no argument list is touched.
 */
using JavaToPythonLogic;
using System.Collections.Generic;
using LorriVik_for_Java_To_Python_Logic;

namespace JavaToPythonLogicCS
{
    internal sealed class MemberDataCS
    {
        public bool IsPrivate { get; }
        public bool IsClassMember { get; }
        public string Name { get; }
        public bool IsStatic { get; }
        public bool IsConstant { get; }
        public int DeclarationLevel { get; }
        /// <summary>
        /// Always set by the constructor, which is why AdjustReference and UpdateFileNode use it
        /// without a null check.
        /// </summary>
        public VariablePrivateInfo FileNode { get; private set; }
        public string FullClassName { get; private set; }
        public string ClassName { get; private set; }
        public int ClassLevel { get; private set; }
        public ClassInfoCS Kind { get; private set; }
        public string ReplacementName { get; private set; }
        public List<string> EnclosingClassNames { get; private set; } = new List<string>();

        public MemberDataCS(string name, bool isClassMember, string fullClassName, string className, bool isPrivate, ClassInfoCS kind, string replacementName, int declarationLevel, bool isConstant, bool isStatic, string typeArguments, string arrayBrackets, string typeName)
        {
            Name = name;
            IsStatic = isStatic;
            IsConstant = isConstant;
            DeclarationLevel = declarationLevel;
            IsClassMember = isClassMember;
            IsPrivate = isPrivate;
            // Captured from the tracker when the object is built, so it reflects whichever class
            // the tracker is on at that moment.
            ClassLevel = JavaClassTracker.Instance.ClassLevel;
            FullClassName = fullClassName;
            ClassName = className;
            Kind = kind;
            ReplacementName = replacementName;
            FileNode = new VariablePrivateInfo(typeName, typeArguments, arrayBrackets);
        }

        public MemberDataCS Clone
        {
            get
            {
                // Only EnclosingClassNames is rebuilt through CloneObjs.Clone; FileNode and the
                // strings stay shared with the original after MemberwiseClone.
                MemberDataCS obj = (MemberDataCS)MemberwiseClone();
                obj.EnclosingClassNames = CloneObjs.Clone<string>(EnclosingClassNames, null);
                return obj;
            }
        }

        public static MemberDataCS FoundAnonymousClass(MemberDataCS memberData, string fullClassName, int classLevel, string className, string enclosingClassName)
        {
            // The enclosing name is added to the copy's list, and the copy's class names and level
            // are overwritten to place it in the nested class.
            MemberDataCS clone = memberData.Clone;
            clone.EnclosingClassNames.Add(enclosingClassName);
            clone.FullClassName = fullClassName;
            clone.ClassName = className;
            clone.ClassLevel = classLevel;
            return clone;
        }

        public bool ReplaceGlobalReference(ref string line, string callerName, ref int position, bool isDeclarationLine, ConversionContext context)
        {
            // Unlike the method counterpart, there is no exclusion check, and the result is true
            // whenever MemberMatcher accepts the hit, since AdjustReference returns nothing.
            if (FullClassName.Length > 0 && MemberMatcher.IsFieldReference(line, Name, position, ReferenceScope.Global, IsStatic, ClassName, ClassLevel, EnclosingClassNames, out string qualifier, out int start, out int end, true, callerName, isDeclarationLine, CodeOrigin.UserCode, false))
            {
                AdjustReference(ref line, ref qualifier, false, 0, ref start, ref position, ref end, context, isDeclarationLine);
                return true;
            }
            return false;
        }

        public void ReplaceClassLevelReferences(ref string line, string callerName, bool isDeclarationLine, ConversionContext context)
        {
            if (CodeText.IndexOfWord(line, Name, 0, true) > -1)
            {
                ReplaceAll(ref line, ReferenceScope.ClassLevel, callerName, isDeclarationLine, false, 0, context);
            }
        }

        /// <summary>
        /// Ignored fields and enum constants are left as written. Static fields are qualified at
        /// class level only. Instance fields get a global member pass when private, then a
        /// class-level identifier pass, which is skipped for the pseudo-fields "this" and "super".
        /// </summary>
        public void ReplaceReferences(ref string line, string callerName, string enclosingClassName, int outerLevel, bool isDeclarationLine, ConversionContext context)
        {
            // Ignored fields and enum constants both return before any scan.
            if (MemberRegistry.Instance.IsIgnoredField(Name))
            {
                return;
            }

            if (MemberRegistry.Instance.IsEnumConstant(Name))
            {
                return;
            }

            if (IsStatic)
            {
                if (CodeText.IndexOfWord(line, Name, 0, true) > -1)
                {
                    ReplaceAll(ref line, ReferenceScope.ClassLevel, enclosingClassName, isDeclarationLine, false, outerLevel, context);
                }
            }
            else
            {
                // The name is searched again before the second pass because the first pass may
                // already have renamed or prefixed the occurrences it matched.
                if (IsPrivate && CodeText.IndexOfWord(line, Name, 0, true) > -1)
                {
                    ReplaceAll(ref line, ReferenceScope.Global, callerName, isDeclarationLine, false, 0, context);
                }
                if (Name != PythonKeywords.Self && Name != PythonKeywords.Super && CodeText.IndexOfWord(line, Name, 0, true) > -1)
                {
                    ReplaceAll(ref line, ReferenceScope.ClassLevel, enclosingClassName, isDeclarationLine, true, outerLevel, context);
                }
            }
        }

        public void ReplaceLocalReferences(ref string line, string callerName, bool isDeclarationLine, ConversionContext context)
        {
            // Local variables are scanned with no caller-specific class matching.
            if (CodeText.IndexOfWord(line, Name, 0, true) > -1)
            {
                ReplaceAll(ref line, ReferenceScope.Local, callerName, isDeclarationLine, false, 0, context);
            }
        }

        private void ReplaceAll(ref string line, ReferenceScope scope, string callerName, bool isDeclarationLine, bool useOuterInstance, int outerLevel, ConversionContext context)
        {
            int position = -1;
            // Local hits are checked only by IsLocalReference, and the reference span is just the
            // name. Example: Name "count" at 10 gives start 10 and end 15, with an empty
            // qualifier.
            if (scope == ReferenceScope.Local)
            {
                while ((position = CodeText.IndexOfWord(line, Name, position + 1, true)) > -1)
                {
                    if (AppCore.IsAborted)
                    {
                        return;
                    }

                    int localStart = position;
                    int localEnd = position + Name.Length;
                    string localQualifier = "";
                    if (MemberMatcher.IsLocalReference(line, Name, position, isDeclarationLine, false))
                    {
                        AdjustReference(ref line, ref localQualifier, useOuterInstance, outerLevel, ref localStart, ref position, ref localEnd, context, isDeclarationLine);
                    }
                }
                return;
            }

            while ((position = CodeText.IndexOfWord(line, Name, position + 1, true)) > -1)
            {
                if (AppCore.IsAborted)
                {
                    return;
                }

                // Class-level and global hits get their qualifier and span from MemberMatcher
                // instead.
                if (MemberMatcher.IsFieldReference(line, Name, position, scope, IsStatic, ClassName, ClassLevel, EnclosingClassNames, out string qualifier, out int start, out int end, false, callerName, isDeclarationLine, CodeOrigin.UserCode, false))
                {
                    AdjustReference(ref line, ref qualifier, useOuterInstance, outerLevel, ref start, ref position, ref end, context, isDeclarationLine);
                    // Same follow-up as for methods, but never for the names Self and Super, which
                    // must not be turned into field accesses.
                    if (qualifier.Length == 0 && scope == ReferenceScope.ClassLevel && Name != PythonKeywords.Self && Name != PythonKeywords.Super && position < line.Length && CodeText.MatchesAt(line, position, Name, false, true))
                    {
                        MemberRegistry.Instance.ConvertThisFieldReference(ref line, position, callerName, isDeclarationLine, context);
                    }
                }
            }
        }

        private void AdjustReference(ref string line, ref string qualifier, bool useOuterInstance, int outerLevel, ref int start, ref int position, ref int end, ConversionContext context, bool isDeclarationLine)
        {
            // Same static qualification as for methods: "n = total" with ClassName "A" becomes "n
            // = A.total", moving position from 4 to 6.
            if (qualifier.Length == 0 && context != null && (context._isStaticMethod || context.IsInMethodBody) && IsStatic && ClassName.Length > 0)
            {
                qualifier = ClassName;
                string classPrefix = ClassName + ".";
                line = line.Insert(position, classPrefix);
                position = position + classPrefix.Length;
                end = end + classPrefix.Length;
            }

            string typeName = FileNode.TypeName;
            string genericParameters = FileNode.GenericParameters;
            string arrayBrackets = FileNode.ArrayBrackets;
            VariablePrivateInfo resolvedNode;
            // Fields have no explicit type arguments at the use site, so an empty string is passed
            // and resolution relies on the declared type and the qualifier.
            if (GenericParameterFunctions.ResolveGenerics("", FileNode.DeclaredType, qualifier, ref typeName, ref genericParameters, ref arrayBrackets, false))
            {
                resolvedNode = new VariablePrivateInfo(typeName, genericParameters, arrayBrackets);
            }
            else
            {
                resolvedNode = FileNode;
            }

            // ConvertUsage is applied to the name's own span only; position follows the shift in
            // start, and end is updated by the call itself.
            int previousStart = start;
            VariablePrivateInfo.ConvertUsage(resolvedNode, ref line, ref start, ref end);
            position = position + (start - previousStart);

            // The static qualifier is adjusted only while the name is still at position after the
            // usage conversion.
            if (IsStatic && qualifier.Length > 0 && position < line.Length && CodeText.MatchesAt(line, position, Name, false, true))
            {
                MethodConversionHelper.AdjustStaticQualifier(ref line, ClassName, ref qualifier, ref start, ref position, ref end);
            }

            if (position < line.Length && CodeText.MatchesAt(line, position, Name, false, true))
            {
                // Without the Name check, a field itself called outerInstance at outerLevel 1
                // would gain a prefix and read Self.outerInstance.outerInstance.
                if (useOuterInstance && Name != "outerInstance" && qualifier != "outerInstance")
                {
                    string outerPrefix = PythonKeywords.Self + "." + CodeText.Repeat(outerLevel, "outerInstance.");
                    line = line.Insert(position, outerPrefix);
                    position = position + outerPrefix.Length;
                    end = end + outerPrefix.Length;
                    qualifier = outerPrefix.TrimEnd('.');
                }
            }

            // Constant fields, non-class members and qualified or static names get no "self.". A
            // rename still applies to them.
            if (Name != PythonKeywords.Self && Name != PythonKeywords.Super && position < line.Length && CodeText.MatchesAt(line, position, Name, false, true))
            {
                string selfPrefix = "";
                if (ReplacementName.Length > 0)
                {
                    if (IsClassMember && qualifier.Length == 0 && !IsStatic && !IsConstant)
                    {
                        selfPrefix = PythonKeywords.Self;
                    }
                    // The rename replaces exactly Name.Length characters at position, so a self
                    // prefix inserted next goes in front of the new name.
                    line = StringHelper.ReplaceAt(line, position, Name.Length, ReplacementName);
                }
                else if (IsClassMember && qualifier.Length == 0 && !IsStatic && !IsConstant)
                {
                    selfPrefix = PythonKeywords.Self;
                }

                if (selfPrefix.Length > 0)
                {
                    line = line.Insert(position, selfPrefix + ".");
                    // position is moved past the inserted prefix so it still points at the name.
                    position = position + (selfPrefix + ".").Length;
                }
            }
        }

        public void UpdateFileNode()
        {
            // Only non-negative alias indexes are looked up, and an empty stored declaration keeps
            // the current node.
            if (FileNode.DeclaredType != null && FileNode.DeclaredType.AliasIndex > -1)
            {
                string declarationText = TypeAliasRegistry.Instance.GetAliasTargetAt(FileNode.DeclaredType.AliasIndex);
                if (declarationText.Length > 0)
                {
                    CodeParser.SplitDeclaredType(declarationText, out string typeName, out string typeArguments, out string arrayBrackets);
                    FileNode = new VariablePrivateInfo(typeName, typeArguments, arrayBrackets);
                }
            }
        }
    }
}
