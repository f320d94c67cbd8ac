using System.Collections.Generic;

namespace JavaToPythonLogicCS
{
    /// <summary>
    /// What the source-info pre-scan learns about one user type (class, interface or enum): its
    /// names, kind, type parameters, base class, nested types and the static members registered
    /// on it. ClassConversionCS adds the per-class conversion state on top.
    /// </summary>
    /// <remarks>
    /// The constructor takes its arguments as SourceInfoPass passes them: (simple name, registry
    /// key such as "Outer.Inner", kind, type-parameter names or null, header contains "static",
    /// interface without "extends" flag).
    /// </remarks>
    internal class CommentStateCS
    {
        public string Name { get; }
        public string FullName { get; }
        public ClassKind Kind { get; }
        public IReadOnlyList<string> TypeParameters { get; }
        public bool IsStatic { get; }
        public bool IsFunctionalInterface { get; }
        public TypeReference BaseType { get; private set; }
        public bool HasBaseClass { get; private set; }
        public string HeaderLine { get; private set; } = "";
        public bool IsComplete { get; private set; }

        /// <summary>
        /// The static members registered on the type, handed on to derived interfaces.
        /// </summary>
        public List<RegisteredMember> Members { get; } = new List<RegisteredMember>();

        /// <summary>
        /// Simple names of the non-static nested classes (they take the outer instance).
        /// </summary>
        public List<string> InnerClasses { get; } = new List<string>();

        /// <summary>
        /// Simple names of every type declared inside this one.
        /// </summary>
        public List<string> NestedTypes { get; } = new List<string>();

        public CommentStateCS(string name, string fullName, ClassKind kind, IReadOnlyList<string> typeParameters, bool isStatic, bool isFunctionalInterface)
        {
            Name = name ?? "";
            FullName = fullName == null || fullName.Length == 0 ? Name : fullName;
            Kind = kind;
            TypeParameters = typeParameters ?? new List<string>();
            IsStatic = isStatic;
            IsFunctionalInterface = isFunctionalInterface;
        }

        public int GenericParameterCount
        {
            get
            {
                return TypeParameters.Count;
            }
        }

        /// <summary>
        /// A non-static class nested in another one: its constructors take the outer instance
        /// first. The registry key of a nested class is dotted ("Outer.Inner").
        /// </summary>
        public bool TakesOuterInstance
        {
            get
            {
                return Kind == ClassKind.ClassType && !IsStatic && FullName.IndexOf('.') > -1;
            }
        }

        /// <summary>
        /// True once the class has a constructor of its own (ClassConversionCS counts them).
        /// </summary>
        public bool HasConstructor
        {
            get
            {
                return this is ClassConversionCS classInfo && classInfo.ConstructorCount > 0;
            }
        }

        public void RegisterMethod(string name, bool hasReturnType, int minimumParameterCount, int maximumParameterCount, bool returnsArray, CodeOrigin origin, bool isPrivate, bool isExcluded)
        {
            if (name == null || name.Length == 0)
            {
                return;
            }

            MemberInfoCS member = new MemberInfoCS(name, hasReturnType, false, false, maximumParameterCount, minimumParameterCount, false, true, isExcluded);
            Members.Add(new RegisteredMember(member, false, returnsArray, origin, isPrivate));
        }

        public void RegisterField(string name, bool isArray, CodeOrigin origin, bool isPrivate)
        {
            if (name == null || name.Length == 0)
            {
                return;
            }

            foreach (RegisteredMember existing in Members)
            {
                if (existing.IsField && existing.Member.Name == name)
                {
                    return;
                }
            }

            MemberInfoCS member = new MemberInfoCS(name, false, false, false, 0, 0, false, true, false);
            Members.Add(new RegisteredMember(member, true, isArray, origin, isPrivate));
        }

        public void AddNestedType(string name)
        {
            if (name != null && name.Length > 0 && name != Name && !NestedTypes.Contains(name))
            {
                NestedTypes.Add(name);
            }
        }

        public void MarkHasBaseClass()
        {
            HasBaseClass = true;
        }

        /// <summary>
        /// Records the header line and the base class as written (name and type arguments).
        /// </summary>
        public void SetBaseType(string headerLine, string baseName, string baseTypeArguments)
        {
            HeaderLine = headerLine ?? "";
            if (baseName == null || baseName.Length == 0)
            {
                BaseType = null;
                return;
            }

            string simpleName = baseName.Substring(baseName.LastIndexOf('.') + 1);
            BaseType = new TypeReference(simpleName, baseName, baseName, baseTypeArguments ?? "");
        }

        /// <summary>
        /// Called at the closing brace of the type in the members pass.
        /// </summary>
        public void EndClass()
        {
            IsComplete = true;
        }

        /// <summary>
        /// An interface line that is not a method: a constant is registered as a static field of
        /// the interface. It returns false, so the caller's own handling of the line still runs.
        /// </summary>
        public bool HandleInterfaceLine(string line, List<string> lines, int lineIndex)
        {
            if (Kind != ClassKind.InterfaceType || line == null)
            {
                return false;
            }

            string text = line.Trim();
            int equalsIndex = text.IndexOf('=');
            if (equalsIndex <= 0 || text.IndexOf('(') > -1 && text.IndexOf('(') < equalsIndex)
            {
                return false;
            }

            string declaration = text.Substring(0, equalsIndex).TrimEnd();
            int nameStart = declaration.Length;
            while (nameStart > 0 && (char.IsLetterOrDigit(declaration[nameStart - 1]) || declaration[nameStart - 1] == '_' || declaration[nameStart - 1] == '$'))
            {
                nameStart--;
            }

            string fieldName = declaration.Substring(nameStart);
            if (fieldName.Length == 0 || nameStart == 0)
            {
                return false;
            }

            RegisterField(fieldName, declaration.IndexOf('[') > -1, CodeOrigin.UserCode, false);
            return false;
        }
    }
}
