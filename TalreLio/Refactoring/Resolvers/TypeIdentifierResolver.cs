using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.Refactoring.Resolvers
{
    /// <summary>
    /// Resolves identifiers that name types using only the base type resolution.
    /// </summary>
    public sealed class TypeIdentifierResolver : IdentifierResolver
    {
        public TypeIdentifierResolver(INamespaceDeclaration namespaceDeclaration,
            IClassBase currentType, object searchedObject)
        {
            _currentType = currentType;
            _currentTypeNamespaceDeclaration = namespaceDeclaration;
            _searchedObject = searchedObject;
        }

        public override bool ResolveIdentifier(IIdentifier identifier)
        {
            // sets definition to null, because SearchTypeIdentifiersCommand
            // -> ResolveIdentifierCommand is not resolving an identifier
            // if the definiton is not null
            identifier.Definition = null;

            return ResolveTypeIdentifier(identifier);
        }
    }
}
