/*
 * Resolver whose direct resolution always answers no match. It only stores the namespace
 * declaration, current type and searched object for the base class.
 */
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Refactoring.Resolvers;

namespace ExpressionEvaluation
{
    internal sealed class NullIdentifierResolver : IdentifierResolver
    {
        public NullIdentifierResolver(INamespaceDeclaration namespaceDeclaration,
            IClassBase currentType, object searchedObject)
        {
            _currentType = currentType;
            _currentTypeNamespaceDeclaration = namespaceDeclaration;
            _searchedObject = searchedObject;
        }

        public override bool ResolveIdentifier(IIdentifier identifier)
        {
            return false;
        }
    }
}
