/*
 * Reports whether an identifier's existing definition is the searched member. It does no
 * resolution of its own and relies entirely on the base IsSearchedIdentifier, which requires a
 * definition.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.Refactoring.Resolvers
{
	public sealed class MemberIdentifierResolver : IdentifierResolver
	{
		public MemberIdentifierResolver(INamespaceDeclaration namespaceDeclaration, IClassBase currentType, object searchedObject)
		{
			_currentType = currentType;
			_currentTypeNamespaceDeclaration = namespaceDeclaration;
			_searchedObject = searchedObject;
			return;
		}

		public override bool ResolveIdentifier(TalreLio.CodeObjectModel.Reflection.IIdentifier identifier)
		{
			try
			{
				// The check runs with checkDefinition set, and any exception is logged and turned
				// into false.
				return IsSearchedIdentifier(identifier, _searchedObject, true);
			}
			catch (Exception ex)
			{
				((TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService))).LogExceptionHandler(ex);
			}

			return false;
		}
	}
}
