/*
 * Models a parsed property whose accessor availability comes from an integer mode, which SetGetSet
 * can replace after construction. CanGet and CanSet both read that mode, and Owner simply stores
 * whatever object is assigned to it.
 */
namespace CodeParsing
{
	using TalreLio.CodeObjectModel.Reflection;
	internal sealed class PropertyMember : PropertyBase, IVirtualProperty, IProperty, IPropertyBase, IMember, IDecoration, System.IComparable, IClassContent, IReturnTypeContent, IDeclarationIdentifier, IScope, IRoutine, IParameters, ISelectAdapter, IImplementsIdentifiers, IInitExpression
	{
		/// <summary>
		/// Mode 1 means getter only, 2 setter only and 4 both; any other value, such as 0 or 3,
		/// makes CanGet and CanSet both false.
		/// </summary>
		private int getSetMode;

		private object owner;

		public PropertyMember(IProjectFile projectFile, IType declaringType, MemberModifiers memberModifiers, IReturnType returnType, string name, int hasGetOrSet)
		{
			parentType = declaringType;
			if (declaringType != null)
			{
				CompilationUnitStore = declaringType.TypeDeclarations[projectFile.FullName].Unit;
			}
			modifiers = memberModifiers;
			ReturnTypeStore = returnType;
			FullyQualifiedNameStore = name;
			getSetMode = hasGetOrSet;
		}

		public object Owner
		{
			get
			{
				return owner;
			}
			set
			{
				owner = value;
			}
		}

		public override bool CanGet
		{
			get
			{
				return getSetMode == 1 || getSetMode == 4;
			}
		}

		public override bool CanSet
		{
			get
			{
				return getSetMode == 2 || getSetMode == 4;
			}
		}

		public void SetGetSet(int hasGetOrSet)
		{
			getSetMode = hasGetOrSet;
		}
	}
}
