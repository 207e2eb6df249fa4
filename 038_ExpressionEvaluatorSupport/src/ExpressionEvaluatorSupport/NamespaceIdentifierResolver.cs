/*
 * Checks whether identifiers refer to a searched namespace. An identifier already bound to a
 * namespace declaration is compared directly. An unbound one is first looked up by name through
 * the parser service and then, as a fallback, searched from the current namespace declaration. The
 * _ignoreCase flag is passed to every lookup and every GetNamespace call. Namespaces are compared
 * through PhiToken.AreEqual.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace ExpressionEvaluatorSupport
{
	internal sealed class NamespaceIdentifierResolver : TalreLio.Refactoring.Resolvers.IdentifierResolver
	{
		private bool _ignoreCase;

		/// <summary>
		/// With no namespace declaration, lookups pass a null project and the search relative to
		/// the current declaration is skipped.
		/// </summary>
		public NamespaceIdentifierResolver(bool ignoreCase, object searchedObject)
		{
			_ignoreCase = ignoreCase;
			_searchedObject = searchedObject;
			return;
		}

		public NamespaceIdentifierResolver(INamespaceDeclaration namespaceDeclaration, IClassBase currentType, object searchedObject, bool ignoreCase)
		{
			_currentTypeNamespaceDeclaration = namespaceDeclaration;
			_currentType = currentType;
			_ignoreCase = ignoreCase;
			_searchedObject = searchedObject;
			return;
		}

		public override bool ResolveIdentifier(TalreLio.CodeObjectModel.Reflection.IIdentifier identifier)
		{
			try
			{
				// An identifier already bound to a namespace declaration needs no lookup; its
				// namespace is compared directly.
				INamespaceDeclaration iNamespaceDeclaration = identifier.Definition as INamespaceDeclaration;
				if (iNamespaceDeclaration != null)
				{
					return IsSameNamespace(iNamespaceDeclaration.GetNamespace(_ignoreCase), _searchedObject);
				}
				ResolveNamespaceDefinition(identifier);
				return IsSearchedIdentifier(identifier, _searchedObject, true);
			}
			catch (Exception ex)
			{
				((TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService))).LogExceptionHandler(ex);
			}

			return false;
		}

		public override bool ResolveIdentifierFromExpression(TalreLio.CodeObjectModel.Reflection.IIdentifier identifier, IExpression expression, bool isReadOnly)
		{
			identifier.Definition = null;
			if (expression == null)
			{
				return false;
			}
			// A Class-flagged type identifier is tried as a namespace first. If the lookup finds
			// nothing, the result is false because the definition stays null. The base resolution
			// runs only after a logged exception or for other identifiers.
			if (identifier is ITypeIdentifier && (identifier.Type & TalreLio.CodeObjectModel.Reflection.IdentifierType.Class) == TalreLio.CodeObjectModel.Reflection.IdentifierType.Class)
			{
				try
				{
					ResolveNamespaceDefinition(identifier);
					return IsSearchedIdentifier(identifier, _searchedObject, true);
				}
				catch (Exception ex)
				{
					((TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService))).LogExceptionHandler(ex);
				}
			}
			return base.ResolveIdentifierFromExpression(identifier, expression, isReadOnly);
		}

		private void ResolveNamespaceDefinition(TalreLio.CodeObjectModel.Reflection.IIdentifier identifier)
		{
			// An existing definition is never overwritten; only unbound identifiers are looked up.
			if (identifier.Definition == null)
			{
				IProject project = null;
				IParserService iParserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				if (_currentTypeNamespaceDeclaration != null)
				{
					project = _currentTypeNamespaceDeclaration.ProjectFile.Project;
				}
				ITypeIdentifier iTypeIdentifier = identifier as ITypeIdentifier;
				INamespace foundNamespace;
				// Type identifiers are looked up by their fully qualified name and other
				// identifiers by their simple name.
				if (iTypeIdentifier != null)
				{
					foundNamespace = iParserService.GetNamespace(iTypeIdentifier.FullyQualifiedName, project, _ignoreCase);
				}
				else
				{
					foundNamespace = iParserService.GetNamespace(identifier.Name, project, _ignoreCase);
				}
				// If the project-wide lookup fails, the name is searched relative to the current
				// namespace declaration.
				if (foundNamespace == null && _currentTypeNamespaceDeclaration != null)
				{
					foundNamespace = _currentTypeNamespaceDeclaration.SearchNamespace(iTypeIdentifier != null ? iTypeIdentifier.FullyQualifiedName : identifier.Name, _ignoreCase);
				}
				if (foundNamespace != null)
				{
					// On success the identifier is retyped as a Namespace, so later code treats it
					// as one.
					identifier.Type = TalreLio.CodeObjectModel.Reflection.IdentifierType.Namespace;
					identifier.Definition = foundNamespace;
				}
			}
		}

		private bool IsSameNamespace(object definition, object searchedObject)
		{
			// When the searched object is a declaration, the namespaces themselves are compared,
			// whether the definition is a namespace or another declaration. Any other definition
			// is compared with the searched object as is.
			INamespaceDeclaration iNamespaceDeclaration = searchedObject as INamespaceDeclaration;
			bool result;
			if (iNamespaceDeclaration != null)
			{
				INamespace iNamespace = definition as INamespace;
				if (iNamespace != null)
				{
					return PhiToken.AreEqual(iNamespaceDeclaration.GetNamespace(_ignoreCase), iNamespace);
				}
				INamespaceDeclaration iNamespaceDeclaration2 = definition as INamespaceDeclaration;
				if (iNamespaceDeclaration2 != null)
				{
					result = PhiToken.AreEqual(iNamespaceDeclaration.GetNamespace(_ignoreCase), iNamespaceDeclaration2.GetNamespace(_ignoreCase));
					return result;
				}
			}
			if (definition != null)
			{
				result = PhiToken.AreEqual(definition, searchedObject);
			}
			else
			{
				result = false;
			}
			return result;
		}

		protected override bool IsSearchedIdentifier(TalreLio.CodeObjectModel.Reflection.IIdentifier identifier, object searchedObject, bool checkDefinition)
		{
			bool result;
			// A null definition yields false either way, because IsSameNamespace also returns
			// false for null.
			if (checkDefinition && identifier.Definition == null)
			{
				result = false;
			}
			else
			{
				result = IsSameNamespace(identifier.Definition, searchedObject);
			}
			return result;
		}
	}
}
