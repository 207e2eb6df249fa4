/*
 * Binds each identifier in a sequence to a definition object, left to right, storing the result in
 * identifier.Definition as one object or as an ArrayList of ambiguous candidates. A type-like
 * identifier is tried against using aliases, then the type and namespace resolvers; other
 * identifiers are looked up inside the definition bound to an earlier identifier through
 * ResolveCandidates and ResolveDefinition, or from scope when no earlier definition exists. Errors
 * for each identifier are logged through the handled-exception service rather than thrown.
 */
#region Using directives

using System;
using System.Collections;
using System.Globalization;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Refactoring.Resolvers;

#endregion

namespace ExpressionEvaluatorSupport
{
	#region Identifiers

	internal sealed class IdentifierBinder
	{
		/// <summary>
		/// The format arguments are the inner message, the identifier name, and the start line and
		/// start column of the identifier's region, as filled in by the ParserException handler
		/// below.
		/// </summary>
		public const string EvaluationErrorFormat = "{0}, evaluating identifier '{1}' at {2}, {3}";

		internal static void ResolveIdentifiers(
			IProjectFile projectFile, IClassBase classBase, IdentifierCollection identifiers,
			bool reportUnderlines)
		{
			int count = identifiers.Count;
			// Without a type declaration for this project file there is no namespace context to
			// search, so no identifier in the collection is bound.
			ITypeDeclaration type = classBase.TypeDeclarations[projectFile.FullName];
			if (type == null)
			{
				return;
			}
			
			// Identifiers are bound in order because each later one is resolved against the
			// Definition already stored on the ones before it.
			for (int i = 0; i < count; i++)
			{
				IIdentifier identifier = identifiers[i];
				
				// Each identifier has its own try block, so an exception while binding one is
				// logged and the loop goes on with the next.
				try
				{
					if (identifier is ITypeIdentifier)
					{
						// Collects the type resolver's match and the namespace resolver's match
						// separately, so both are kept when each of them finds one.
						ArrayList typeResults = new ArrayList();
						if (type != null && type.Unit != null && type.Unit.NamespaceDeclarations != null && type.Unit.NamespaceDeclarations.Count > 0)
						{
							// Aliases are tried first in the unit's first namespace declaration,
							// then in the type's own declaration when that is a different one.
							INamespaceDeclaration tmpNamespace = type.Unit.NamespaceDeclarations[0];
							if (IdentifierResolver.TryResolveUsingAlias(tmpNamespace, identifier, reportUnderlines))
							{
								// This continue moves on to the next identifier once an alias
								// match has bound this one.
								continue;
							}
							else if (type.NamespaceDeclaration != null && tmpNamespace != type.NamespaceDeclaration)
							{
								if (IdentifierResolver.TryResolveUsingAlias(type.NamespaceDeclaration, identifier, reportUnderlines))
								{
									continue;
								}
							}
						}
						
						TypeIdentifierResolver tir =
							new TypeIdentifierResolver(type.NamespaceDeclaration, classBase, classBase);
						// The resolver writes its match into identifier.Definition. It is moved
						// into typeResults and cleared, so a leftover value is not taken as a
						// match from the namespace resolver below.
						bool isTypeResolved = tir.ResolveIdentifier(identifier);
						if (identifier.Definition !=  null)
						{
							typeResults.Add(identifier.Definition);
							identifier.Definition = null;
						}

						NamespaceIdentifierResolver gir =
							new NamespaceIdentifierResolver(type.NamespaceDeclaration,
						                             	 classBase, classBase.Namespace, reportUnderlines);
						bool isGlobalResolved = gir.ResolveIdentifier(identifier);
						if (identifier.Definition !=  null)
						{
							typeResults.Add(identifier.Definition);
							identifier.Definition = null;
						}

						if (typeResults != null)
						{
							// One match binds the identifier directly, and several leave an
							// ArrayList as its definition. With no match it falls through to the
							// lookup based on preceding definitions below.
							if (typeResults.Count == 1)
							{
								identifier.Definition =
									typeResults[ 0 ];
								continue;
							}
							else if (typeResults.Count > 1)
							{
								identifier.Definition = typeResults;
								// After a preceding identifier named global, the first namespace
								// among the candidates wins; e.g. for global.System, where both a
								// type and a namespace named System matched, the namespace is
								// kept.
								if (i > 0)
								{
									if ( identifiers[ i - 1 ].Name.Equals( "global" ) )
									{
										int typeResultsCount = typeResults.Count;
										for ( int j = 0; j < typeResultsCount; j++ )
										{
											if ( ( typeResults [ j ] is INamespace ) )
											{
												identifier.Definition = typeResults[ j ];
												break;
											}
										}
									}
								}
								continue;
							}
						}
					}
					
					// Scans backwards for the nearest preceding definition that is not a type
					// parameter. For a ClassBaseCollection, the scan takes its first
					// ITypeParameter element, otherwise its last element. When i is 0 the
					// definition stays null and the identifier is resolved from scope.
					object definition = null;
					for (int j = i - 1; j >= 0; j--)
					{
						definition = identifiers[j].Definition;
						
						if (definition is ClassBaseCollection)
						{
							int definitionCounter = ((ClassBaseCollection)definition).Count;
							for (int k = 0; k < definitionCounter; k++)
							{
								definition = ((ClassBaseCollection)definition)[k];
								
								if (definition is ITypeParameter)
								{
									break;
								}
							}
						}
						
						if (!(definition is ITypeParameter))
						{
							break;
						}
					}
					
					ResolveCandidates(type, classBase, definition, identifier, reportUnderlines);
				}
				catch (ParserException ex)
				{
					IHandledExceptionService exceptionService = ServiceManager.Services.GetService(typeof(IHandledExceptionService)) as IHandledExceptionService;
					
					// Wraps the parser error with the identifier name and its start position so
					// the logged message points at the source. The inner exception's stack trace
					// is preferred when there is one.
					ParserException wrapper =
						new ParserException(string.Format(CultureInfo.CurrentCulture, EvaluationErrorFormat,
						                                  ex.Message, identifier.Name,
						                                  ((IScope)identifier).Region.StartLine,
						                                  ((IScope)identifier).Region.StartColumn));
					
					wrapper.InnerCallStack = ex.InnerException != null ? ex.InnerException.StackTrace : ex.StackTrace;
					
					exceptionService.LogExceptionHandler(wrapper);
				}
				catch (Exception ex)
				{
					(ServiceManager.Services.GetService(typeof(IHandledExceptionService)) as IHandledExceptionService).LogExceptionHandler(ex);
				}
			}
		}
		
		/// <summary>
		/// For a ClassBaseCollection, tries each element in order and stops at the first one that
		/// ResolveDefinition reports as resolved. Any other holder, including null, is passed on as
		/// it is.
		/// </summary>
		internal static void ResolveCandidates(
			ITypeDeclaration type, IClassBase classBase, object definitionHolder, IIdentifier identifier,
			bool reportUnderlines)
		{
			if (definitionHolder is ClassBaseCollection)
			{
				ClassBaseCollection definitionCollection = (ClassBaseCollection)definitionHolder;
				int count = definitionCollection.Count;
				
				for (int i = 0; i < count; i++)
				{
					if (ResolveDefinition(type, classBase, definitionCollection[i], identifier,
					                      reportUnderlines))
					{
						break;
					}
				}
				
				return;
			}
			
			ResolveDefinition(type, classBase, definitionHolder, identifier,
			                  reportUnderlines);
		}   
		
		/// <summary>
		/// Returns true when it bound the identifier or handed it to scope lookup, and false so
		/// that ResolveCandidates tries the next candidate. A null definition means there is no
		/// qualifier, so the identifier is looked up from classBase's scope.
		/// </summary>
		private static bool ResolveDefinition(
			ITypeDeclaration type, IClassBase classBase, object definition, IIdentifier identifier,
			bool reportUnderlines)
		{
			if (definition == null)
			{
				ResolveFromScope(type, classBase, identifier, reportUnderlines);
				return true;
			}

			string identifierName = identifier.Name;

			if (definition is ArrayList)
			{
				// Resolves each ambiguous candidate recursively, moving each Definition it
				// produces into identifierResult and clearing it. One result binds directly,
				// several are stored as a new ArrayList, and none returns false.
				ArrayList identifierResult = new ArrayList();
				
				int tmpCount = ((ArrayList)definition).Count;
				for (int i = 0; i < tmpCount; i++)
				{
					ResolveCandidates(type, classBase,
					                  ((ArrayList)definition)[i],
					                  identifier, reportUnderlines);
					
					if (identifier.Definition !=  null)
					{
						identifierResult.Add(identifier.Definition);
						identifier.Definition = null;
					}
				}
				
				if (identifierResult != null)
				{
					if (identifierResult.Count == 1)
					{
						identifier.Definition =
							identifierResult[ 0 ];
						return true;
					}
					else if (identifierResult.Count > 1)
					{
						identifier.Definition = identifierResult;
						return true;
					}
				}
				
				return false;
			}
			
			if (definition is INamespace)
			{
				// Builds the qualified name, e.g. namespace System with identifier IO gives
				// System.IO, and searches for a type before a namespace of that name.
				string searchName =
					((INamespace)definition).FullyQualifiedName + "." + identifierName;
				
				object result;
				result =
					type.NamespaceDeclaration.SearchType(searchName, false, reportUnderlines, false);
				if (result !=  null)
				{
					identifier.Definition = result;
					return true;
				}
				
				result =
					type.NamespaceDeclaration.SearchNamespace(searchName, reportUnderlines);
				
				if (result !=  null)
				{
					identifier.Definition = result;
					return true;
				}
			}

			if (definition is IType)
			{
				object result =
					MemberLookupHelper.LookupMember((IType)definition, identifierName, reportUnderlines);
				
				if (result !=  null)
				{
					identifier.Definition = result;
					return true;
				}
			}

			// For a property, field or local variable, the member is looked up on its declared
			// return type, which is first found through the type declaration of the file where the
			// value is declared.
			if ((definition is IPropertyBase) ||
			    (definition is ILocalVariable) ||
			    (definition is IField))
			{
				IProjectFile projectFile = null;
				if (definition is IPropertyBase)
				{
					projectFile = ((IMember)definition).ProjectFile;
				}
				else if (definition is ILocalVariable)
				{
					// A local variable's project file comes from the member that contains it.
					projectFile = ((IMemberChild)definition).Parent.ProjectFile;
				}
				else if (definition is IField)
				{
					projectFile = ((IMember)definition).ProjectFile;
				}

				IReturnType rt = ((IReturnTypeContent)definition).ReturnType;
				string fullyQualifiedName = ((IClassContent)rt).FullyQualifiedName;
				ITypeDeclaration tmpTypeDeclaration =
					classBase.TypeDeclarations[projectFile.FullName];
				
				// When classBase has no declaration for that file, the declaring type's table is
				// used instead: the member's parent for properties and fields, and the parent's
				// parent for locals.
				if (tmpTypeDeclaration == null)
				{
					if (definition is IPropertyBase || definition is IField)
					{
						 tmpTypeDeclaration =
						 	((IMember)definition).Parent.TypeDeclarations[
						 		projectFile.FullName];
					}
					else
					{
						 tmpTypeDeclaration =
						 	((IMemberChild)definition).Parent.Parent.TypeDeclarations[
						 		projectFile.FullName];
					}
				}

				IType returnType =
							rt.FindType(tmpTypeDeclaration, definition as IMember, reportUnderlines, true);
				
				if (returnType != null)
				{
					object innerResult =
						MemberLookupHelper.LookupMember(returnType, identifierName, reportUnderlines);
					
					if (innerResult !=  null)
					{
						identifier.Definition = innerResult;
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Searches outward from the given type in this order: its own members, the members of each
		/// enclosing type, its inner types, then module members, namespaces and namespace members
		/// of the type's namespace declaration.
		/// </summary>
		internal static void ResolveFromScope(ITypeDeclaration type, IType definition, IIdentifier identifier, bool reportUnderlines)
		{
			if (definition == null)
			{
				((IHandledExceptionService)ServiceManager.Services.
					GetService(typeof(IHandledExceptionService))).
						LogExceptionHandler(
							new IdentifierErrorException(
								identifier, "error: identifier type absent"));
				

				return ;
			}
			string identifierName = identifier.Name;
			object result = MemberLookupHelper.LookupMember(definition, identifierName, reportUnderlines);
			if (result == null)
			{
				IClassBase definitionClassLike = definition as IClassBase;
				// Walks the enclosing types one level at a time until a member is found or a type
				// has no parent.
				while (definitionClassLike != null && ((IType)definitionClassLike).Parent != null)
				{
					IType parentType = ((IType)definitionClassLike).Parent;

					if (parentType != null)
					{
						result = MemberLookupHelper.LookupMember(parentType, identifierName, reportUnderlines);
						if (result != null)
						{
							break;
						}

						// Moves one nesting level outward. The cast fails if the enclosing type is
						// not an IClassBase.
						definitionClassLike = (IClassBase)parentType;
					}
				}
			}

			if (result !=  null)
			{
				identifier.Definition = result;
				return;
			}
			
			if (definition is IClassInterface)
			{
				IClassBase innerClass =
					((IClassInterface)definition).SearchInnerType(identifierName, reportUnderlines);
				if (innerClass !=  null)
				{
					identifier.Definition = innerClass;
				}
			}

			result =
				type.NamespaceDeclaration.SearchModuleMember(
					identifierName, reportUnderlines, false);
			// A module-member hit binds the identifier only when it is an IMember.
			if (result !=  null && result is IMember)
			{
				identifier.Definition = (IMember)result;
				return;
			}
			
			result =
				type.NamespaceDeclaration.SearchNamespace(identifierName, reportUnderlines);
			if (result !=  null)
			{
				identifier.Definition = result;
				return;
			}

			
			result =
				type.NamespaceDeclaration.SearchNamespaceMember(identifierName, reportUnderlines, false);
			if (result !=  null)
			{
				identifier.Definition = result;
				return;
			}
		}

		/// <summary>
		/// Returns the type that declares the member containing the identifier. It returns null
		/// when there is no parent, and for a parent that is not a member it also logs an error.
		/// </summary>
		internal static IType GetOwningType(IIdentifier identifier)
		{
			if (identifier.Parent == null)
			{
				return null;
			}

			if (identifier.Parent is IMember)
			{
				return (identifier.Parent as IMember).Parent;
			}

			((IHandledExceptionService)ServiceManager.Services.
				GetService(typeof(IHandledExceptionService))).
					LogExceptionHandler(
						new IdentifierErrorException(
							identifier, "error: identifier type not found"));

			return null;
		}
	}

	#endregion
}
