/*
 * Decides whether an identifier inside an expression refers to the searched object by evaluating
 * the surrounding expression and then comparing the identifier with that object. Type identifiers
 * flagged as Struct or Class skip evaluation and go to the base ResolveTypeIdentifier. Otherwise
 * the code climbs the parent expressions to a stopping node, and the stopping rule depends on
 * whether the searched object, treated as a method, is a constructor. Any exception is logged and
 * the result is false.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Refactoring.ExpressionEvaluator;
using TalreLio.Refactoring.Resolvers;

namespace ExpressionEvaluatorSupport
{
	internal sealed class ExpressionIdentifierResolver : IdentifierResolver
	{
		/// <summary>
		/// Stores the search context in the base resolver fields that IsSearchedIdentifier and
		/// ResolveTypeIdentifier read.
		/// </summary>
		public ExpressionIdentifierResolver(INamespaceDeclaration namespaceDeclaration, IClassBase currentType, object searchedObject)
		{
			_currentType = currentType;
			_currentTypeNamespaceDeclaration = namespaceDeclaration;
			_searchedObject = searchedObject;
			return;
		}

		public override bool ResolveIdentifier(TalreLio.CodeObjectModel.Reflection.IIdentifier identifier)
		{
			// A bare identifier never matches here; a match can only come through
			// ResolveIdentifierFromExpression.
			return false;
		}

		public override bool ResolveIdentifierFromExpression(TalreLio.CodeObjectModel.Reflection.IIdentifier identifier, IExpression expression)
		{
			// Clearing the definition first means that every early return or caught exception
			// leaves the identifier unbound.
			identifier.Definition = null;
			try
			{
				if (expression == null)
				{
					return false;
				}
				// The flags are tested with a mask, so a type identifier carrying Struct or Class
				// alongside other flags still takes this path.
				if (identifier is ITypeIdentifier && ((identifier.Type & TalreLio.CodeObjectModel.Reflection.IdentifierType.Struct) == TalreLio.CodeObjectModel.Reflection.IdentifierType.Struct || (identifier.Type & TalreLio.CodeObjectModel.Reflection.IdentifierType.Class) == TalreLio.CodeObjectModel.Reflection.IdentifierType.Class))
				{
					bool typeIdentifier = ResolveTypeIdentifier(identifier);
					return typeIdentifier;
				}
				bool caseSensitive = expression.ProjectFile.Project.CaseSensitive;
				IExpression iExpression = expression.Parent as IExpression;
				IExpression iExpression2 = null;
				if (iExpression == null)
				{
					// An expression with no expression parent is evaluated on its own.
					ExpressionEvaluator.Evaluate(expression, caseSensitive);
				}
				else
				{
					iExpression2 = iExpression.Parent as IExpression;
					// For a constructor, climbing stops just below a creation, member-initializer
					// or collection-initializer node; if no such node exists, the topmost
					// expression is evaluated.
					if (((IMethod)_searchedObject).IsConstructor)
					{
						while (iExpression2 != null && (!iExpression2.ExpressionType.Equals(TalreLio.CodeObjectModel.Reflection.ExpressionType.Creation) && !iExpression2.ExpressionType.Equals(TalreLio.CodeObjectModel.Reflection.ExpressionType.MemberInitializer) && !iExpression2.ExpressionType.Equals(TalreLio.CodeObjectModel.Reflection.ExpressionType.CollectionInitializer)))
						{
							iExpression = iExpression2;
							iExpression2 = iExpression.Parent as IExpression;
						}
					}
					else
					{
						// For other methods, climbing stops just below a parenthesized or
						// initializer node instead.
						while (iExpression2 != null && (!iExpression2.ExpressionType.Equals(TalreLio.CodeObjectModel.Reflection.ExpressionType.Parenthesized) && !iExpression2.ExpressionType.Equals(TalreLio.CodeObjectModel.Reflection.ExpressionType.MemberInitializer) && !iExpression2.ExpressionType.Equals(TalreLio.CodeObjectModel.Reflection.ExpressionType.CollectionInitializer)))
						{
							iExpression = iExpression2;
							iExpression2 = iExpression.Parent as IExpression;
						}
					}
					ExpressionEvaluator.Evaluate(iExpression, caseSensitive);
				}
				// When climbing stopped at a parenthesized node, that whole node is compared with
				// the searched object instead of the bare identifier.
				if (iExpression2 != null && iExpression2.ExpressionType.Equals(TalreLio.CodeObjectModel.Reflection.ExpressionType.Parenthesized))
				{
					return IsSearchedIdentifier(iExpression2, identifier, _searchedObject, true);
				}
				return IsSearchedIdentifier(identifier, _searchedObject, true);
			}
			catch (Exception ex)
			{
				((TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService))).LogExceptionHandler(ex);
			}
			// Reached only after an exception was logged.
			return false;
		}
	}
}
