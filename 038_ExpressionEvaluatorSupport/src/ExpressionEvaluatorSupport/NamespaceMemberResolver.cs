/*
 * Resolves the target type of an "as" cast expression, storing it in Value as a class object. A
 * pre-resolved ReturnType short-circuits to FindType; otherwise the type name comes from the
 * identifiers in C# or from a string Value in other languages. That name is searched in the
 * enclosing namespace declaration, then once more after qualifying it through the parent class.
 */
using System;

using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Refactoring.ExpressionEvaluator;

namespace ExpressionEvaluatorSupport
{
	/// <summary>
	/// Callback functions to resolve "as" reference in expression.
	/// </summary>
	internal sealed class NamespaceMemberResolver
	{
		#region ResolveNamespaceMember

		/// <summary>
		/// Resolve an "as" refernce expression.
		/// </summary>
		/// <param name="expression">"as" reference expression to be resolved.</param>
		/// <param name="useCache">use cache?</param>
		internal static void ResolveNamespaceMember(IExpression expression, bool useCache)
		{
			if (expression.Value != null)
			{
				// A non-string Value is treated as a class and replaced by its fully qualified
				// name, so the non-C# branch below can read it as the type name.
				if (!(expression.Value is string))
				{
					expression.Value = ((IClassBase)expression.Value).FullyQualifiedName;
				}
			}
			IType type = expression.ParentType;
			// The declaration is chosen by the expression's own project file, so namespace
			// searches run in that file's context.
			ITypeDeclaration typeDecl = type.TypeDeclarations[expression.ProjectFile.FullName];

			//Return type already resolved
			if (expression.ReturnType != null)
			{
				IMember mem = expression.ParentMember;
				expression.Value = expression.ReturnType.FindType(typeDecl, mem, useCache, false);
				expression.Identifiers.LastItem.Definition = expression.Value;
				return;
			}
			string asTypeName = string.Empty;
			if (expression.ProjectFile.Project.Language.Equals(ProjectLanguage.CSharp))
			{
				// C# requires at least one identifier naming the type and exactly one inner
				// expression being cast; any other shape throws.
				if (expression.Identifiers.Count == 0 || expression.InnerExpressions.Count != 1)
				{
					throw new ExpressionException(expression, "error: invalid cast expression");
				}
				asTypeName = expression.Identifiers.ToFullyQualifiedName();
			}
			else
			{
				if (!(expression.Value is string))
				{
					throw new ExpressionException(expression, "error: invalid cast expression");
				}
				asTypeName = expression.Value as string;
			}
			IClassBase retType = null;

			INamespaceDeclaration namespaceDecl = typeDecl.NamespaceDeclaration;
			retType = namespaceDecl.SearchNamespaceMember(asTypeName, useCache, false);
			// When the plain name is not found, it is qualified relative to the parent class
			// through the unit and searched again; a second miss leaves Value null.
			if (retType == null)
			{
				if (type != null)
				{
					if (type is IClassInterface)
					{
						string fullyQualifiedTypeName = expression.Unit.GetFullQualifiedMemberName(type as IClassInterface, asTypeName);
						retType = namespaceDecl.SearchNamespaceMember(fullyQualifiedTypeName, useCache, false);
					}
				}
			}

			expression.Value = retType;
		}
		#endregion
	}
}
