/*
 * A resolver that keeps the search context like the others but never reports any identifier as a
 * match.
 */
using TalreLio.Refactoring.Resolvers;

namespace ExpressionEvaluatorSupport
{
    internal sealed class NullIdentifierResolver : IdentifierResolver
	{
		public NullIdentifierResolver(TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration namespaceDeclaration, TalreLio.CodeObjectModel.Reflection.IClassBase currentType, object searchedObject)
		{
			_currentType = currentType;
			_currentTypeNamespaceDeclaration = namespaceDeclaration;
			_searchedObject = searchedObject;
			return;
		}

		/// <summary>
		/// Always false, regardless of the identifier.
		/// </summary>
		public override bool ResolveIdentifier(TalreLio.CodeObjectModel.Reflection.IIdentifier identifier)
		{
			return false;
		}
	}
}
