/*
 * Singleton that keeps a stack of the Java classes being converted, one entry per nested class,
 * extending a base tracker with interface, static and anonymous flags. `EnterClass` pushes an
 * entry and then refreshes the current and outer class keys, so every property that peeks at the
 * stack reflects the innermost class. `SetBaseClass` also reloads the top entry's visible fields
 * and methods from `MemberRegistry`, except on the source-info pass. Members added during
 * conversion are gathered per class entry through `AddItems` and `CurrentAddedItems`.
 */
using JavaToPythonLogicCS;
using System.Collections.Generic;

namespace JavaToPythonLogic
{
	// Keeps the stack of Java classes being converted together with their known members.

	internal sealed class JavaClassTracker : JavaClassTrackerBase
	{
		/// <summary>
		/// Per-class entry on the tracker stack; it adds interface, static and anonymous-class flags and
		/// caches the class's registered fields and methods.
		/// </summary>
		private sealed class ClassState : JavaClassTrackerBase.ClassEntry
		{
			public bool IsInterface {get;}

			public bool IsStatic {get;}

			public bool IsAnonymous {get;}

			public IReadOnlyList<InheritedType> InheritedTypes {get; private set;}

			public IReadOnlyList<CustomMemberDataCS> Methods {get; private set;}

			public IReadOnlyList<MemberDataCS> Fields {get; private set;}

			/// <summary>
			/// Each entry starts with its own empty list, so collected members stay with the class
			/// they were added for.
			/// </summary>
			public List<RegisteredMember> AddedItems {get; private set;} = new List<RegisteredMember>();

			/// <summary>
			/// Inherited types are copied into a list in set enumeration order, so their order is
			/// not guaranteed to match the declaration.
			/// </summary>
			public ClassState(string className, IReadOnlyList<string> typeParameterNames, ClassKind kind, bool isInterface, bool isStatic, bool isAnonymous, HashSet<TypeReference> inheritedTypes, IReadOnlyDictionary<string, List<string>> typeParameterBounds) : base(className, typeParameterNames, kind, typeParameterBounds)
			{
				IsInterface = isInterface;
				IsStatic = isStatic;
				IsAnonymous = isAnonymous;
				List<InheritedType> inheritedTypeList = new List<InheritedType>();
				foreach (TypeReference inheritedType in inheritedTypes)
				{
					inheritedTypeList.Add(new InheritedType(inheritedType.Name, inheritedType.GenericParameterCount));
				}
				InheritedTypes = inheritedTypeList;
			}

			public void RefreshMembers()
			{
				// With an empty key the caches keep their previous values, which are null until a
				// refresh with a non-empty key runs.
				if (Key.Length > 0)
				{
					Fields = MemberRegistry.Instance.GetVisibleFields(Key);
					Methods = MemberRegistry.Instance.GetVisibleMethods(Key);
				}
			}

		}

		public IReadOnlyList<RegisteredMember> CurrentAddedItems {
			get
			{
				if (OpenClasses.Count > 0)
				{
					return ((ClassState)OpenClasses.Peek()).AddedItems;
				}
				// Returns null rather than an empty list when no class is open, so callers must
				// check for null.
				return null;
			}
		}

		/// <summary>
		/// Unlike the properties, this does not check `Count`, so a class must already have been
		/// entered.
		/// </summary>
		public void AddItems(IReadOnlyList<RegisteredMember> items)
		{
			((ClassState)OpenClasses.Peek()).AddedItems.AddRange(items);
		}

		public void EnterClass(string className, IReadOnlyList<string> typeParameterNames, IReadOnlyDictionary<string, List<string>> typeParameterBounds, ClassKind kind, bool isInterface, bool isStatic, bool isAnonymous, HashSet<TypeReference> inheritedTypes)
		{
			// If the innermost open class already has this declared name, nothing is pushed and
			// the keys are left unchanged.
			if (OpenClasses.Count > 0 && OpenClasses.Peek().DeclaredName == className)
			{
				return;
			}
			OpenClasses.Push(new ClassState(className, typeParameterNames, kind, isInterface, isStatic, isAnonymous, inheritedTypes, typeParameterBounds));
			// The keys are updated after the push, so they are derived from the new top entry.
			UpdateCurrentClassKey();
			UpdateOuterClassKey();
		}

		public bool IsCurrentClassStatic {
			get
			{
				return OpenClasses.Count > 0 && ((ClassState)OpenClasses.Peek()).IsStatic;
			}
		}

		public override void SetBaseClass(string baseClassName, string baseTypeArguments)
		{
			if (OpenClasses.Count > 0)
			{
				base.SetBaseClass(baseClassName, baseTypeArguments);
				// On the source-info pass the registry's member lists are not fetched for the
				// class.
				if (!IsSourceInfoPass)
				{
					((ClassState)OpenClasses.Peek()).RefreshMembers();
				}
			}
		}

		public bool IsCurrentClassAnonymous {
			get
			{
				return OpenClasses.Count > 0 && ((ClassState)OpenClasses.Peek()).IsAnonymous;
			}
		}

		public bool IsInnerInstanceClass {
			get
			{
				// True for a non-static class nested at least one level deep. For `Outer` then a
				// non-static `Inner`, `Count` is 2, so it returns true.
				return OpenClasses.Count > 1 && !IsCurrentClassStatic;
			}
		}

		/// <summary>
		/// The only instance; the private constructor stops others from being created.
		/// </summary>
		public static JavaClassTracker Instance {get;} = new JavaClassTracker();

		private JavaClassTracker()
		{
		}
	}
}
