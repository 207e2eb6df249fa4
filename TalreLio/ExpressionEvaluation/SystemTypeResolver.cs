/*
 * Gives an expression the System.Type type as its value, found by a search started from the
 * namespace declaration that encloses the expression's parent type in the expression's file.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace ExpressionEvaluation
{
	internal sealed class SystemTypeResolver
	{
		private const string TypeName = "System.Type";

		internal static void ResolveSystemType( IExpression expression, bool ignoreCase )
		{
			IType type = expression.ParentType;
			ITypeDeclaration typedecl = type.TypeDeclarations[expression.ProjectFile.FullName];
			expression.Value = typedecl.NamespaceDeclaration.SearchType( TypeName, true, ignoreCase, true );
		}
	}
}
