/*
 * Matches an identifier against the searched object using only the base IsSearchedIdentifier check
 * with a required definition, and performs no lookup of its own. Any exception is logged through
 * the handled exception service and reported as no match.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.Refactoring.Resolvers
{
    public sealed class MemberIdentifierResolver : IdentifierResolver
    {
        public MemberIdentifierResolver(INamespaceDeclaration namespaceDeclaration,
            IClassBase currentType, object searchedObject)
        {
            _currentType = currentType;
            _currentTypeNamespaceDeclaration = namespaceDeclaration;
            _searchedObject = searchedObject;
        }

        public override bool ResolveIdentifier(IIdentifier identifier)
        {
            try
            {
                return IsSearchedIdentifier(identifier, _searchedObject, true);
            }
            catch (Exception ex)
            {
                IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                service.LogExceptionHandler(ex);
            }
            return false;
        }
    }
}
