/*
 * Sets an expression's value to the System.Int32 type, searched from the namespace of the
 * expression's enclosing type as declared in the expression's file.
 */
namespace ExpressionEvaluation
{
	using System;
	using System.Windows.Forms;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;
	using TalreLio.CodeObjectModel.Reflection;

	sealed class Int32TypeResolver
	{
		const string Int32TypeName = "System.Int32";


		public Int32TypeResolver()
		{
		}


		internal static void AssignInt32Type(IExpression expression, bool caseSensitive)
		{
			IType parentType = expression.ParentType;

			// Declarations are keyed by file full name.
			ITypeDeclaration typeDeclaration = parentType.TypeDeclarations[expression.ProjectFile.FullName];

			expression.Value = typeDeclaration.NamespaceDeclaration.SearchType(Int32TypeName, true, caseSensitive, true);
		}
	}
}
