/*
 * Resolves identifiers to namespaces and reports whether they name the searched namespace. An
 * identifier is looked up by name in the parser service for the current project, then in the
 * current namespace declaration. On success it gets ResolvedNamespace as its type and the
 * namespace as its definition. Matching compares namespaces, so a searched namespace declaration
 * matches any declaration or reference of the same namespace. Errors are logged and count as no
 * match.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Refactoring.Resolvers;

namespace ExpressionEvaluation
{
    internal sealed class NamespaceIdentifierResolver : IdentifierResolver
    {
        /// <summary>
        /// Passed to every namespace lookup and every GetNamespace call.
        /// </summary>
        private bool _isCaseSensitive;

        /// <summary>
        /// Without a namespace declaration the lookup has no project and no declaration fallback.
        /// </summary>
        public NamespaceIdentifierResolver(bool isCaseSensitive, object searchedObject)
        {
            _isCaseSensitive = isCaseSensitive;
            _searchedObject = searchedObject;
        }

        public NamespaceIdentifierResolver(INamespaceDeclaration namespaceDeclaration,
            IClassBase currentClass, object searchedObject, bool isCaseSensitive)
        {
            _currentTypeNamespaceDeclaration = namespaceDeclaration;
            _currentType = currentClass;
            _isCaseSensitive = isCaseSensitive;
            _searchedObject = searchedObject;
        }

        public override bool ResolveIdentifier(IIdentifier identifier)
        {
            try
            {
                // An identifier already bound to a namespace declaration is compared directly,
                // without any lookup.
                INamespaceDeclaration namespaceDeclaration = identifier.Definition as INamespaceDeclaration;
                if (namespaceDeclaration != null)
                {
                    return IsSameNamespace(namespaceDeclaration.GetNamespace(_isCaseSensitive), _searchedObject);
                }

                // If lookup fails the definition stays null, and the check below then returns
                // false.
                ResolveNamespaceIdentifier(identifier);
                return IsSearchedIdentifier(identifier, _searchedObject, true);
            }
            catch (Exception ex)
            {
                IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                service.LogExceptionHandler(ex);
            }
            return false;
        }

        public override bool ResolveIdentifierFromExpression(IIdentifier identifier, IExpression expression, bool isReadOnly)
        {
            // sets definition to null, because SearchTypeIdentifiersCommand
            // -> ResolveIdentifierCommand is not resolving an identifier
            // if the definiton is not null
            identifier.Definition = null;

            if (expression == null)
            {
                return false;
            }

            // Only type identifiers flagged as namespaces are handled here. Everything else falls
            // through to base resolution, and so does a namespace lookup that throws, once its
            // exception is logged.
            if (identifier is ITypeIdentifier)
            {
                // identifier type must be a namespace
                if ((identifier.Type & IdentifierType.Namespace) == IdentifierType.Namespace)
                {
                    try
                    {
                        ResolveNamespaceIdentifier(identifier);
                        return IsSearchedIdentifier(identifier, _searchedObject, true);
                    }
                    catch (Exception ex)
                    {
                        IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        service.LogExceptionHandler(ex);
                    }
                }
            }

            return base.ResolveIdentifierFromExpression(identifier, expression, isReadOnly);
        }

        private void ResolveNamespaceIdentifier(IIdentifier identifier)
        {
            // An existing definition is kept, so callers clear it first when they want a fresh
            // lookup.
            if (identifier.Definition != null)
            {
                return;
            }

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            INamespace foundNamespace = null;
            IProject currentProject = null;
            if (_currentTypeNamespaceDeclaration != null)
            {
                currentProject = _currentTypeNamespaceDeclaration.ProjectFile.Project;
            }

            ITypeIdentifier typeIdentifier = identifier as ITypeIdentifier;
            // Type identifiers use their fully qualified name and other identifiers their simple
            // name. currentProject is null when no declaration was given.
            string namespaceName = typeIdentifier != null ? typeIdentifier.FullyQualifiedName : identifier.Name;

            foundNamespace = parserService.GetNamespace(namespaceName, currentProject, _isCaseSensitive);
            if (foundNamespace == null && _currentTypeNamespaceDeclaration != null)
            {
                // searching namespace declaration
                foundNamespace = _currentTypeNamespaceDeclaration.SearchNamespace(namespaceName, _isCaseSensitive);
            }

            // Type is replaced outright with ResolvedNamespace, dropping any other flags, and the
            // namespace becomes the definition.
            if (foundNamespace != null)
            {
                // set definition
                identifier.Type = IdentifierType.ResolvedNamespace;
                identifier.Definition = foundNamespace;
            }
        }

        private bool IsSameNamespace(object definition, object searchedObject)
        {
            // With a searched declaration, both sides are reduced to namespaces before comparing,
            // so two separate declarations of the same namespace match.
            INamespaceDeclaration searchedDeclaration = searchedObject as INamespaceDeclaration;
            if (searchedDeclaration != null)
            {
                INamespace foundNamespace = definition as INamespace;
                if (foundNamespace != null)
                {
                    return Equals(searchedDeclaration.GetNamespace(_isCaseSensitive), foundNamespace);
                }

                INamespaceDeclaration foundDeclaration = definition as INamespaceDeclaration;
                if (foundDeclaration != null)
                {
                    return Equals(searchedDeclaration.GetNamespace(_isCaseSensitive), foundDeclaration.GetNamespace(_isCaseSensitive));
                }
            }

            // Any other case, including a definition of some other kind, falls back to plain
            // Equals. A null definition never matches.
            if (definition != null)
            {
                return Equals(definition, searchedObject);
            }
            return false;
        }

        protected override bool IsSearchedIdentifier(IIdentifier identifier, object searchedObject, bool checkDefinition)
        {
            // With checkDefinition false, a null definition still yields false via
            // IsSameNamespace.
            if (checkDefinition)
            {
                if (identifier.Definition == null)
                {
                    return false;
                }
            }
            return IsSameNamespace(identifier.Definition, searchedObject);
        }
    }
}
