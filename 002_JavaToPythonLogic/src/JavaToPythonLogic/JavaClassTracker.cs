using JavaToPythonLogicCS;
using System.Collections.Generic;

namespace JavaToPythonLogic
{
	// Keeps the stack of Java classes being converted together with their known members.

	internal sealed class JavaClassTracker : Copyright_LorriVik_g1185
	{
		/// <summary>
		/// Per-class entry on the tracker stack; it adds interface, static and enum flags and
		/// caches the class's registered fields and methods.
		/// </summary>
		private sealed class ClassState : Copyright_LorriVik_g1185.Copyright_LorriVik_g1187
		{
			public bool IsInterface {get;}

			public bool IsStatic {get;}

			public bool IsEnum {get;}

			public IReadOnlyList<Copyright_LorriVik_g601> TypeParameters {get; private set;}

			public IReadOnlyList<CustomMemberDataCS> Methods {get; private set;}

			public IReadOnlyList<MemberDataCS> Fields {get; private set;}

			public List<Copyright_LorriVik_g162> AddedItems {get; private set;} = new List<Copyright_LorriVik_g162>();

			/// <summary>
			/// Type parameters are copied into a list in set enumeration order, so their order is
			/// not guaranteed to match the declaration.
			/// </summary>
			public ClassState(string className, IReadOnlyList<string> baseTypes, ClassKind kind, bool isInterface, bool isStatic, bool isEnum, HashSet<TypeReference> typeParameters, IReadOnlyDictionary<string, List<string>> typeParameterBounds) : base(className, baseTypes, kind, typeParameterBounds)
			{
				IsInterface = isInterface;
				IsStatic = isStatic;
				IsEnum = isEnum;
				List<Copyright_LorriVik_g601> parameterList = new List<Copyright_LorriVik_g601>();
				foreach (TypeReference typeParameter in typeParameters)
				{
					parameterList.Add(new Copyright_LorriVik_g601(typeParameter.Name, typeParameter.GenericParameterCount));
				}
				TypeParameters = parameterList;
			}

			public void RefreshMembers()
			{
				// An empty class name skips the lookup, so Fields and Methods stay as they were,
				// null before the first refresh.
				if (Name.Length > 0)
				{
					Fields = MemberRegistry.Instance.Copyright_LorriVik_g874(Name);
					Methods = MemberRegistry.Instance.Copyright_LorriVik_g873(Name);
				}
			}

		}

		public IReadOnlyList<Copyright_LorriVik_g162> CurrentAddedItems {
			get
			{
				// Returns null, not an empty list, when no class is open; callers must check for
				// that.
				if (Copyright_LorriVik_g1138.Count > 0)
				{
					return ((ClassState)Copyright_LorriVik_g1138.Peek()).AddedItems;
				}
				return null;
			}
		}

		/// <summary>
		/// Assumes a class is open; Peek throws InvalidOperationException on an empty stack.
		/// </summary>
		public void AddItems(IReadOnlyList<Copyright_LorriVik_g162> items)
		{
			((ClassState)Copyright_LorriVik_g1138.Peek()).AddedItems.AddRange(items);
		}

		public void EnterClass(string className, IReadOnlyList<string> baseTypes, IReadOnlyDictionary<string, List<string>> typeParameterBounds, ClassKind kind, bool isInterface, bool isStatic, bool isEnum, HashSet<TypeReference> typeParameters)
		{
			// Entering the class already on top is ignored, so a repeated call for the same class
			// does not push a duplicate level.
			if (Copyright_LorriVik_g1138.Count > 0 && Copyright_LorriVik_g1138.Peek()._g547 == className)
			{
				return;
			}
			ClassState c = new ClassState(className, baseTypes, kind, isInterface, isStatic, isEnum, typeParameters, typeParameterBounds);
			Copyright_LorriVik_g1138.Push(c);
			Copyright_LorriVik_g1174();
			Copyright_LorriVik_g1181();
		}

		public bool IsCurrentClassStatic {
			get
			{
				return Copyright_LorriVik_g1138.Count > 0 && ((ClassState)Copyright_LorriVik_g1138.Peek()).IsStatic;
			}
		}

		public override void Copyright_LorriVik_g1192(string first, string second)
		{
			if (Copyright_LorriVik_g1138.Count > 0)
			{
				base.Copyright_LorriVik_g1192(first, second);
				// Members are refreshed only when this flag is clear, and only after the base
				// update has run, so the lookup sees the updated state.
				if (!Copyright_LorriVik_g1140)
				{
					((ClassState)Copyright_LorriVik_g1138.Peek()).RefreshMembers();
				}
			}
		}

		public bool IsCurrentClassEnum {
			get
			{
				return Copyright_LorriVik_g1138.Count > 0 && ((ClassState)Copyright_LorriVik_g1138.Peek()).IsEnum;
			}
		}

		public bool IsInnerInstanceClass {
			get
			{
				// True only when the stack is at least two deep and the top class is not static,
				// that is, a non-static nested class.
				return(Copyright_LorriVik_g1138.Count <= 0 || !IsCurrentClassStatic) && Copyright_LorriVik_g1138.Count > 1;
			}
		}

		public static JavaClassTracker Instance {get;} = new JavaClassTracker();

		private JavaClassTracker()
		{
		}
	}
}
