/*
 * Builds a constant field model that holds one literal value and links it to the compilation unit
 * the declaring type records for the given project file. Const and Enum are always added to the
 * passed modifiers.
 */
namespace CodeParsing
{
	using TalreLio.CodeObjectModel.Reflection;
	internal sealed class ConstantField : FieldBase
	{
		public ConstantField(IProjectFile projectFile, IType declaringType, MemberModifiers memberModifiers, IReturnType returnType, string name, TalreLio.CodeObjectModel.Reflection.ILiteral literal)
		{
			parentType = declaringType;
			if (declaringType != null)
			{
				CompilationUnitStore = declaringType.TypeDeclarations[projectFile.FullName].Unit;
			}
			modifiers = memberModifiers | TalreLio.CodeObjectModel.Reflection.MemberModifiers.Const | TalreLio.CodeObjectModel.Reflection.MemberModifiers.Enum;
			ReturnTypeStore = returnType;
			ProjectFileStore = projectFile;
			FullyQualifiedNameStore = name;
			Literals.Add(literal);
		}
	}
}
