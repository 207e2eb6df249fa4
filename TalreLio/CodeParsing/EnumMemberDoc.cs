/*
 * Builds an enum member from parsed pieces: it fills the inherited stores, sets the modifiers to
 * public, read-only and static, and keeps only non-empty attribute sections, parenting them to
 * this member.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	/// <summary>
	/// Represents a single element required for an enum item
	/// </summary>
	internal sealed class EnumMemberDoc : FieldDocBase
	{
		public EnumMemberDoc(ICompilationUnit compilationUnit, IRegion region, IEnum parent, AttributeSectionCollection attributes, string name, IReturnType returnType)
		{
			RegionStore = region;
			FullyQualifiedNameStore = name;
			parentType = parent;
			CompilationUnitStore = compilationUnit;
			// A null compilation unit throws here, because its project file is read.
			ProjectFileStore = compilationUnit.ProjectFile;
			ReturnTypeStore = returnType;

			// implicitly public readonly static
			Modifiers = MemberModifiers.Public | MemberModifiers.ReadOnly | MemberModifiers.Static;

			if (attributes != null)
			{
				// An empty collection is left unset.
				if (attributes.Count > 0)
				{
					this.attributeSections = attributes;
					if (this.Attributes != null)
						this.Attributes.SetParent(this);
				}
			}
		}
	}
}
