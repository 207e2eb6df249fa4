/*
 * Resolves the member named by a single-identifier expression inside an object initializer by
 * finding the type being initialized and looking the name up on that type. The type comes either
 * from evaluating the grandparent creation expression or, for nested initializers, from
 * recursively resolving the nearest enclosing assignment and using its return type. On success the
 * member becomes both the identifier's definition and the expression's value, and its return type
 * becomes the expression's.
 */
namespace ExpressionEvaluation
{
	using System;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Refactoring.ExpressionEvaluator;

	sealed class InitializerResolver
	{
		internal static void ResolveInitializerMember(IExpression expression, bool ignoreCase)
		{
			// Only a single bare name can denote an initializer member, so anything else throws.
			if (expression.Identifiers.Count != 1) {
		throw new ExpressionException(expression, "error: invalid member initializer expression: expression identifiers more than 1");
		}

			IType parentType = expression.ParentType;
			ITypeDeclaration typeDeclaration = parentType.TypeDeclarations[expression.ProjectFile.FullName];
			IMember parentMember = expression.ParentMember;
			IIdentifier identifier = expression.Identifiers.LastItem;
			String memberName = identifier.Name;
			IExpression parent = expression.Parent as IExpression;
			if (parent != null) {
			IType initializedType        = null;
			if (parent.ExpressionType == ExpressionType.Creation) {
			IExpression creation      = parent.Parent as IExpression;
			if (creation != null) {
			if (creation.ExpressionType == ExpressionType.Creation && creation.ReturnType != null)
			{
							CreationExpression.Evaluate(creation, ignoreCase);

							initializedType = creation.Value as IType;
					}
					else
					{
					// Otherwise the outer assignment is resolved first, and its return type names
					// the type being initialized.
					creation = FindEnclosingInitializer(creation);

					if (creation != null)
					{
						ResolveInitializerMember(creation, ignoreCase);

						IReturnType returnType = creation.ReturnType;
						if (returnType != null)
						{
							initializedType = returnType.FindType(typeDeclaration, parentMember, ignoreCase, false);
						}
					}
					}
				}

				// A missing type or unmatched name leaves the expression unresolved without an
				// error.
				if (initializedType != null)
				{
					IMember member = MemberResolver.FindMember(initializedType, memberName, ignoreCase) as IMember;
					if (member != null) {
			identifier.Definition = expression.Value = member;
			expression.ReturnType=member.ReturnType;
			}
				}
				}
			}
		}

		static IExpression FindEnclosingInitializer(IExpression expression)
		{
			var current = expression.Parent as IExpression;
			for (; current != null && current.ExpressionType != ExpressionType.Assignment; current = current.Parent as
		IExpression) {
			}
			// This is null when no assignment ancestor exists.
			return current;
		}
	}
}
