/*
 * Resolves an identifier as a type through the base ResolveTypeIdentifier, using the stored search
 * context.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Refactoring.Resolvers
{
	public sealed class TypeIdentifierResolver : IdentifierResolver
	{
		public TypeIdentifierResolver(INamespaceDeclaration namespaceDeclaration, IClassBase currentType, object searchedObject)
		{
			_currentType = currentType;
			_currentTypeNamespaceDeclaration = namespaceDeclaration;
			_searchedObject = searchedObject;
			return;
		}

		public override bool ResolveIdentifier(TalreLio.CodeObjectModel.Reflection.IIdentifier identifier)
		{
			// Clearing the definition forces a fresh type resolution instead of reusing an earlier
			// binding.
			identifier.Definition = null;
			return ResolveTypeIdentifier(identifier);
		}
	}
}
