/*
 * Builds a field model from parsed parts: region, declaring type, modifiers, return type, name and
 * initializer expression. The compilation unit is looked up from the declaring type by project
 * file name.
 */
namespace CodeParsing
{
	using TalreLio.CodeObjectModel.Reflection;
	internal sealed class FieldMember : FieldMemberBase
	{
		public FieldMember(IRegion region, IProjectFile projectFile, IType declaringType, MemberModifiers memberModifiers, IReturnType returnType, string name, TalreLio.CodeObjectModel.Reflection.IExpression initializer)
		{
			RegionStore = region;
			parentType = declaringType;
			if (declaringType != null)
			{
				CompilationUnitStore = declaringType.TypeDeclarations[projectFile.FullName].Unit;
			}
			modifiers = memberModifiers;
			ReturnTypeStore = returnType;
			ProjectFileStore = projectFile;
			FullyQualifiedNameStore = name;
			initializerValue = initializer;
		}
	}
}
