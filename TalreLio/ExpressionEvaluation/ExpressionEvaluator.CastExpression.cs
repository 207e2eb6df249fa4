/*
 * Resolves the type named in a cast and stores it in expression.Value, which first holds the
 * type's name or class and ends up holding the resolved type or null. When the expression already
 * has a return type, that type is resolved through FindType in the context of the current file's
 * declaration. Otherwise a type name is taken from the identifiers (IL projects) or from Value,
 * searched in the enclosing namespace, and then searched again with the name qualified against the
 * enclosing class.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace ExpressionEvaluation
{
	internal sealed class CastExpressionResolver
	{
		///<summary>
		/// Evaluates the cast expression.
		/// </summary>
		///<param name="expression">The parsed cast expression.</param>
		///<param name="isCaseSensitive">true for case-sensitive evaluation; otherwise, false.</param>
		internal static void ResolveCastType(IExpression expression, bool isCaseSensitive)
		{
			// A class placed in Value is turned into its fully qualified name, so the name branch
			// below can read Value as a string.
			if(expression.Value != null && !(expression.Value is string))
				expression.Value = ((IClassBase)expression.Value).FullyQualifiedName;
			
			IType parentType = expression.ParentType;
			// TypeDeclarations is indexed by file path, so this picks the enclosing type's
			// declaration in the file being evaluated.
			ITypeDeclaration typeDeclaration =
				parentType.TypeDeclarations[expression.ProjectFile.FullName];
			
			if(expression.ReturnType != null)
			{
				IMember parentMember = expression.ParentMember;
				
				expression.Value =
					expression.ReturnType.FindType(typeDeclaration, parentMember, isCaseSensitive, false);
				
				expression.Identifiers.LastItem.Definition = expression.Value;
			}
			else
			{
				string typeName = string.Empty;

				if(expression.ProjectFile.Project.Language == ProjectLanguage.IL)
				{
					// An IL cast must name at least one identifier and wrap exactly one operand
					// expression; any other shape is rejected.
					if(expression.Identifiers.Count == 0 || expression.InnerExpressions.Count != 1)
						throw new ExpressionException(expression, "error: invalid cast expression");
					
					typeName = expression.Identifiers.ToString();
				}
				else
				{
					if(!(expression.Value is string))
						throw new ExpressionException(expression, "error: invalid cast expression");
					
					typeName = expression.Value as string;
				}
				
				IClassBase typeValue = null;
				
				INamespaceDeclaration parentNamespace = typeDeclaration.NamespaceDeclaration;
				
				typeValue = parentNamespace.SearchNamespaceMember(
					typeName, isCaseSensitive, false);

				// Fallback for names that only resolve when qualified against the enclosing class,
				// such as a type nested in it.
				if(typeValue == null && parentType != null &&
				   parentType is IClassInterface)
				{
					string fullQualifiedTypeName = expression.Unit.GetFullQualifiedMemberName(
						parentType as IClassInterface, typeName);

					typeValue = parentNamespace.SearchNamespaceMember(
						fullQualifiedTypeName, isCaseSensitive, false);
				}
				
				// Value is null when both searches miss.
				expression.Value = typeValue;
			}
		}
	}
}
