/*
 * Builds a method model from parsed parts and a parameter collection. The project file is used
 * only to find the compilation unit through the declaring type, and only when that type is
 * non-null.
 */
namespace CodeParsing
{
	using TalreLio.CodeObjectModel.Reflection;
	internal sealed class MethodMember : MethodDeclaration2
	{
		public MethodMember(IRegion region, IProjectFile projectFile, IType declaringType, MemberModifiers memberModifiers, IReturnType returnType, string name, ParameterCollection parameters)
		{
			RegionStore = region;
			parentType = declaringType;
			if (declaringType != null)
			{
				CompilationUnitStore = declaringType.TypeDeclarations[projectFile.FullName].Unit;
			}
			modifiers = memberModifiers;
			ReturnTypeStore = returnType;
			FullyQualifiedNameStore = name;
			Parameters = parameters;
		}
	}
}
