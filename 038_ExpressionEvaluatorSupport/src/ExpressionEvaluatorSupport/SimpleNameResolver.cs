/*
 * Resolves an expression made of one simple name to what it denotes, trying one strategy after
 * another until one succeeds. The order is a nested-class member reached through an enclosing
 * member access, then a local variable, then a parameter or a setter's value, then a member of the
 * enclosing type, its imports or its outer types, then module members and types, and last of all
 * type or namespace candidates. Results go onto the identifier's Definition and the expression's
 * Value and ReturnType. Ambiguous outcomes are ArrayLists of ExpressionResult, which are applied
 * at once only when there is exactly one. Two static fields carry state across calls: the current
 * generic arguments and the last definition.
 */
using System;
using System.Collections;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Refactoring.ExpressionEvaluator;

namespace ExpressionEvaluatorSupport
{
	internal sealed class SimpleNameResolver
	{
		/// <summary>
		/// Generic type arguments taken from the identifier's single inner expression during
		/// Resolve. VisitMemberAccessGroupIdentifier reads them to filter method groups and to
		/// substitute type arguments. Resolve sets this to an empty collection, and it becomes null
		/// when the inner expression's value is not a ReturnTypeCollection.
		/// </summary>
		static ReturnTypeCollection identifierGenericArguments = null;

		/// <summary>
		/// Definition of the identifier from the most recent Resolve that got past validation. It
		/// is null before any resolution and after Reset.
		/// </summary>
		static object lastDefinition;

		#region Properties
		/// <summary>
		/// Returns whatever the last Resolve stored as Definition: a local variable, parameter,
		/// member, type, candidate ArrayList or null.
		/// </summary>
		internal static object GetLastDefinition()
		{
			return lastDefinition;
		}
		#endregion

		#region Declaration
		/// <summary>
		/// Strategies run in a fixed order and the first success returns, so earlier ones shadow
		/// later ones. For example, a local or parameter named like a field hides the field.
		/// Validation requires a non-null expression with non-null Identifiers, exactly one
		/// identifier and at most one inner expression; otherwise it throws ExpressionException.
		/// </summary>
		internal static void Resolve(IExpression e, bool caseSensitive)
		{
			// Cleared before validation because a validation failure throws outside the try block,
			// so the finally never runs. Without this, the previous call's definition would remain
			// visible.
			lastDefinition = null;
			if (e == null)
				throw new ExpressionException(e, "error: invalid simple name expression: expression is null");
			if (e.Identifiers == null)
				throw new ExpressionException(e, "error: invalid simple name expression: expression identifiers is null");
			if (e.InnerExpressions.Count > 1)
				throw new ExpressionException(e, "error: invalid simple name expression: expression inner expressions more than 1");
			if (e.Identifiers.Count != 1)
				throw new ExpressionException(e, "error: invalid simple name expression: expression identifiers more than 1");

			// Exactly one identifier is guaranteed above, so LastItem is that identifier.
			IIdentifier expression = e.Identifiers.LastItem;
			string name = expression.Name;
			IType type = e.ParentType;
			// The type declaration is keyed by the full name of the expression's file, so for a
			// type declared across several files the part in this file is used. It may be null,
			// which is checked before the module lookups.
			ITypeDeclaration typeDeclaration = type.TypeDeclarations[e.ProjectFile.FullName];
			IMember member = e.ParentMember;
			// A fresh empty collection stops generic arguments from a previous call leaking into
			// this call's method filtering.
			identifierGenericArguments = new ReturnTypeCollection();
			if (e.InnerExpressions.Count == 1)
			{
				// The single inner expression is evaluated first, and its value is expected to be
				// the list of explicit type arguments. Any other value leaves
				// identifierGenericArguments null.
				ExpressionEvaluator.Evaluate(e.InnerExpressions[0], caseSensitive);
				identifierGenericArguments = e.InnerExpressions[0].Value as ReturnTypeCollection;
				// When the name sits inside an invocation, non-empty type arguments are registered
				// with the parser service for that invocation. An already registered non-empty
				// list is kept, so the first registration wins.
				IExpression invokeExpression = e.FindByTypeFromParent(ExpressionType.Invocation);
				if ((invokeExpression != null) && (identifierGenericArguments != null))
				{
					if (identifierGenericArguments.Count > 0)
					{
						IParserService parser = ServiceManager.Services.GetService(typeof(IParserService)) as IParserService;
						if ((parser as IParserService).MethodGenericArguments[invokeExpression] == null || (parser as IParserService).MethodGenericArguments[invokeExpression].Count == 0)
							(parser as IParserService).MethodGenericArguments[invokeExpression] = identifierGenericArguments;
					}
				}
			}
			// The finally block records expression.Definition as lastDefinition on every return
			// path and when a strategy throws.
			try
			{
				if (VisitNestedClassIdentifier(e, expression, name, member, caseSensitive))
					return;
				// Inside an anonymous method its own locals and parameters are tried first. Then
				// member switches to the enclosing member so the same two lookups run in the outer
				// scope; a lambda parameter x therefore hides an outer x.
				if (member is IAnonymousMethod)
				{
					IAnonymousMethod anonymousMethod = member as IAnonymousMethod;
					if (TryResolveLocalVariable(e, expression, name, member, caseSensitive))
						return;
					if (TryResolveParameterOrProperty(e, expression, name, member, caseSensitive))
						return;
					member = anonymousMethod.ParentMember;
				}
				if (TryResolveLocalVariable(e, expression, name, member, caseSensitive))
					return;
				if (TryResolveParameterOrProperty(e, expression, name, member, caseSensitive))
					return;

				// The empty list becomes both definition and value before the remaining lookups.
				// Later steps either replace these or add candidates to the same list in place, so
				// a name nobody finds ends up with an empty list.
				ArrayList result = new ArrayList();
				expression.Definition =
				e.Value =
					result;

				if (VisitMemberAccessGroupIdentifier(e, result, typeDeclaration, expression, name, type, member, caseSensitive))
					return;

				// Module lookups need the namespace declaration of this file's part, so they are
				// skipped when that part is missing.
				if (typeDeclaration != null)
				{
					if (ModuleMemberIdentifierEvaluate(result, typeDeclaration, e, expression, name, caseSensitive))
					{
						SetIdentifiers(result);
						return;
					}
					if (ModuleTypeIdentifierEvaluate(result, typeDeclaration, e, expression, name, caseSensitive))
					{
						SetIdentifiers(result);
						return;
					}
				}

				// Last resort, which can add up to four candidates. SetIdentifiers then applies
				// one only when exactly one was found, so an ambiguous name keeps the whole list.
				CollectTypeCandidates(result, type, e, expression, caseSensitive);
				SetIdentifiers(result);
			}
			finally
			{
				// Covers returns from the early strategies too, which set Definition on the
				// identifier themselves.
				lastDefinition = expression.Definition;
			}
		}

		/// <summary>
		/// Clears both static fields so no state from earlier resolutions survives.
		/// </summary>
		internal static void Reset()
		{
			identifierGenericArguments = null;
			lastDefinition = null;
		}

		#region VisitNestedClassIdentifier
		/// <summary>
		/// Walks up to the nearest Unknown ancestor and requires the shape Unknown, then a
		/// MemberAccess parent, then a Primary or Query grandparent. The grandparent's joined
		/// identifiers name a type, looked up first among the enclosing class's inner types and
		/// then through the namespace declaration. The simple name is then looked up as a member of
		/// that type. Returns false when the shape does not match or no member is found, letting
		/// Resolve continue.
		/// </summary>
		private static bool VisitNestedClassIdentifier(IExpression e, IIdentifier expression, string name, IMember member, bool caseSensitive)
		{
			IExpression parentExpression = e.Parent as IExpression;
			// The walk ends either at an Unknown expression or when a parent is not an
			// IExpression. In the second case parentExpression is null and the method returns
			// false.
			while (parentExpression != null)
			{
				if (parentExpression.ExpressionType == ExpressionType.Unknown)
					break;
				parentExpression = parentExpression.Parent as IExpression;
			}
			if (parentExpression != null)
			{
				if (parentExpression.ExpressionType == ExpressionType.Unknown)
				{
					parentExpression = parentExpression.Parent as IExpression;
					if (parentExpression != null)
					{
						if (parentExpression.ExpressionType == ExpressionType.MemberAccess)
						{
							parentExpression = parentExpression.Parent as IExpression;
							if (parentExpression != null)
							{
								if (parentExpression.ExpressionType == ExpressionType.Primary ||
									parentExpression.ExpressionType == ExpressionType.Query)
								{
									string parentExpressionName = ExpressionEvaluator.JointIdentifier(parentExpression.Identifiers);
									IType parentExpressionType = parentExpression.ParentType;
									IClassInterface classInterface = parentExpressionType as IClassInterface;
									// This file's part of the grandparent's type supplies the
									// namespace declaration for the second search.
									ITypeDeclaration parentExpressionTypeDeclaration = parentExpressionType.TypeDeclarations[parentExpression.ProjectFile.FullName];
									IType innerType = null;
									if (classInterface != null)
									{
										innerType = classInterface.SearchInnerType(parentExpressionName, caseSensitive);
										if (innerType != null)
										{
											object result = MemberLookupHelper.LookupMember(innerType, name, caseSensitive);
											if (result != null)
											{
												expression.Definition = result;
												e.Value = result;
												return true;
											}
										}
									}
									// Reached when the inner-type search finds no type or finds a
									// type without the member, so the namespace search acts as the
									// fallback.
									innerType = parentExpressionTypeDeclaration.NamespaceDeclaration.SearchType(parentExpressionName, true, caseSensitive, true);
									if (innerType != null)
									{
										object result = MemberLookupHelper.LookupMember(innerType, name, caseSensitive);
										if (result != null)
										{
											expression.Definition = result;
											e.Value = result;
											return true;
										}
									}
								}
							}
						}
					}
				}
			}
			return false;
		}
		#endregion

		#region CollectTypeCandidates
		/// <summary>
		/// Appends candidates without stopping at the first hit. It checks inner types of the type,
		/// inner types of the type's parent, a namespace of that name, and a namespace member type.
		/// Each hit becomes a separate ExpressionResult, so the list can hold several competing
		/// meanings for one name.
		/// </summary>
		internal static void CollectTypeCandidates(ArrayList result, IType type, IExpression expression, IIdentifier identifier, bool caseSensitive)
		{
			string identifierName = identifier.Name;
			// Adds the arity suffix used for generic type names. If the argument-list expression
			// has two inner expressions, "Dictionary" becomes "Dictionary`2". A non-null but empty
			// list appends "`0".
			if (expression.InnerExpressions != null)
				if (expression.InnerExpressions.Count == 1)
					if (expression.InnerExpressions[0] != null)
						if (expression.InnerExpressions[0].InnerExpressions != null)
							identifierName += "`" + (expression.InnerExpressions[0].InnerExpressions.Count).ToString();

			IClassInterface currentClass = type as IClassInterface;
			if (currentClass != null)
			{
				IType currentClassType = currentClass.SearchInnerType(identifierName, caseSensitive);
				if (currentClassType != null)
				{
					result.Add(new ExpressionResult(expression, identifier, currentClassType));
				}
			}
			// The type's parent is searched too, so a sibling nested type of the enclosing class
			// is found.
			if (type.Parent != null)
			{
				IClassInterface contextClass = type.Parent as IClassInterface;
				if (contextClass != null)
				{
					IType contextClassType = contextClass.SearchInnerType(identifierName, caseSensitive);
					if (contextClassType != null)
					{
						result.Add(new ExpressionResult(expression, identifier, contextClassType));
					}
				}
			}
			// from namespace
			ITypeDeclaration typeDeclaration = type.TypeDeclarations[expression.ProjectFile.FullName];
			// Without this file's part of the type, the namespace searches are skipped, but any
			// inner-type candidates already added stay in the list.
			if (typeDeclaration == null)
				return;
			INamespace found_namespace = typeDeclaration.NamespaceDeclaration.SearchNamespace(identifierName, caseSensitive);
			if (found_namespace != null)
			{
				result.Add(new ExpressionResult(expression, identifier, found_namespace));
			}

			// from using imports and namespace members
			IType foundNamespaceMemberType = typeDeclaration.NamespaceDeclaration.SearchNamespaceMember(identifierName, caseSensitive, false);
			if (foundNamespaceMemberType != null)
			{
				result.Add(new ExpressionResult(expression, identifier, foundNamespaceMemberType));
			}
		}
		#endregion

		#region VisitLocalVariable
		/// <summary>
		/// A parameter whose GeneratedFrom is set counts as that local variable. Otherwise the
		/// variable is searched in the member, then in each enclosing anonymous method outward,
		/// then in the member containing the original anonymous method. Returns true as soon as a
		/// variable is found, even if its type cannot be resolved.
		/// </summary>
		internal static bool TryResolveLocalVariable(IExpression expression, IIdentifier identifier, string name, IMember member, bool caseSensitive)
		{
			ILocalVariable localVariable = null;
			IParameter parameter = ExpressionTypeFinder.GetParameterFromMember(name, expression, member, caseSensitive);
			if (parameter != null)
			{
				if (parameter.GeneratedFrom != null)
				{
					localVariable = parameter.GeneratedFrom;
				}
			}
			if (localVariable == null)
			{
				localVariable = ExpressionTypeFinder.GetLocalVariableFromMember(expression, name, member, caseSensitive);
			}
			// When a plain parameter matched, the anonymous-method walk is skipped and false is
			// returned, so TryResolveParameterOrProperty handles it next.
			if (parameter == null && localVariable == null)
			{
				IAnonymousMethod am = member as IAnonymousMethod;
				if (am != null)
				{
					localVariable = ExpressionTypeFinder.GetLocalVariableFromMember(expression, name, am, caseSensitive);
					if (localVariable == null)
					{
						while (am.ParentAnonymousMethod != null)
						{
							localVariable = ExpressionTypeFinder.GetLocalVariableFromMember(expression, name, am.ParentAnonymousMethod, caseSensitive);

							if (localVariable != null)
								break;

							am = am.ParentAnonymousMethod;
						}

						// After the chain of anonymous methods, the member that contains the
						// original anonymous method is the last scope tried.
						if (localVariable == null)
							localVariable = ExpressionTypeFinder.GetLocalVariableFromMember(expression, name, ((IAnonymousMethod)member).ParentMember, caseSensitive);
					}
				}
			}
			if (localVariable != null)
			{
				identifier.Definition = localVariable;
				// The variable's parent is its declaring member, and that member's parent is the
				// type. The type's declaration for the member's file gives FindType the context to
				// resolve the declared type name.
				IType localVariableType = localVariable.Parent.Parent;
				if (localVariableType != null)
					if (localVariableType.TypeDeclarations != null)
						if (localVariableType.TypeDeclarations.Count > 0)
						{
							ITypeDeclaration typeDeclaration = localVariableType.TypeDeclarations[localVariable.Parent.ProjectFile.FullName];
							if (localVariable.ReturnType != null)
							{
								// A null name or "var" marks an implicitly typed variable, whose
								// type has to be inferred from its initializer or source.
								if (localVariable.ReturnType.FullyQualifiedName == null || String.Equals(localVariable.ReturnType.FullyQualifiedName, "var"))
								{
									return var_VisitLocalVariable(typeDeclaration, localVariable, expression, identifier, name, member, caseSensitive);
								}
								else
								{
									expression.Value = localVariable.ReturnType.FindType(typeDeclaration, localVariable.Parent, caseSensitive, true);
									expression.ReturnType = localVariable.ReturnType;
								}
							}
						}
				// Reached whenever a variable was found. Definition is already set even if Value
				// could not be computed, and the name still stops resolving further.
				return true;
			}
			return false;
		}
		#endregion

		#region VisitParameter
		/// <summary>
		/// Parameter lookup follows the same scope walk as local variables. An implicitly typed
		/// anonymous-method parameter gets its type from the anonymous method's parent expression.
		/// Otherwise the declared type is used. With no parameter, a parameterless C# property
		/// whose setter region contains the expression resolves the name "value" to the property
		/// type.
		/// </summary>
		internal static bool TryResolveParameterOrProperty(IExpression expression, IIdentifier identifier, string name, IMember member, bool caseSensitive)
		{
			IParameter parameter = ExpressionTypeFinder.GetParameterFromMember(name, expression, member, caseSensitive);
			if (parameter == null)
			{
				IAnonymousMethod am = member as IAnonymousMethod;
				if (am != null)
				{
					while (am.ParentAnonymousMethod != null)
					{
						parameter = ExpressionTypeFinder.GetParameterFromMember(name, expression, am.ParentAnonymousMethod, caseSensitive);

						if (parameter != null)
							break;

						am = am.ParentAnonymousMethod;
					}

					if (parameter == null)
						parameter = ExpressionTypeFinder.GetParameterFromMember(name, expression, ((IAnonymousMethod)member).ParentMember, caseSensitive);
				}
			}
			if (parameter != null)
			{
				identifier.Definition = parameter;
				IType parameterType = parameter.Parent.Parent;
				if (parameterType != null)
					if (parameterType.TypeDeclarations != null)
						if (parameterType.TypeDeclarations.Count > 0)
						{
							ITypeDeclaration typeDeclaration = parameterType.TypeDeclarations[parameter.Parent.ProjectFile.FullName];
							if (parameter.ReturnType != null)
							{
								IAnonymousMethod am = member as IAnonymousMethod;
								if (am != null)
								{
									if (parameter.ReturnType.FullyQualifiedName == null || String.Equals(parameter.ReturnType.FullyQualifiedName, "var"))
									{
										IExpression qe = am.ParentExpression;
										ExpressionEvaluator.Evaluate(qe, caseSensitive);
										IReturnType qeType = qe.ReturnType;
										if (qeType != null)
										{
											if (qeType.GenericArguments != null)
											{
												// For example, if the parent expression's type is
												// Func<Customer, bool> and this parameter is at
												// index 0, FindDelegateReturnType returns that Func
												// type and generic argument 0, Customer, becomes the
												// parameter's type.
												int parameterIndex = am.Parameters.IndexOf(parameter);
												IReturnType delegateReturnType = FindDelegateReturnType(typeDeclaration, member, qeType, caseSensitive);
												if (parameterIndex >= 0 && delegateReturnType != null)
												{
													if (parameterIndex >= 0 && delegateReturnType != null)
													{
														if (parameterIndex < delegateReturnType.GenericArguments.Count)
														{
															qeType = delegateReturnType.GenericArguments[parameterIndex];
															if (qeType != null)
															{
																expression.Value = qeType.FindType(typeDeclaration, am, caseSensitive, true);
																expression.ReturnType = qeType;
																return true;
															}
														}
													}

													// Used when the index is past the delegate's generic
													// arguments or that argument is null. It then takes
													// the declared type of the same-index parameter of
													// the delegate value's Invoke method.
													if (qeType != null && qe.Value is IDelegate)
													{
														IMethod invokeMethod = ((IDelegate)qe.Value).InvokeMethod;
														if (invokeMethod != null)
														{
															if (invokeMethod.Parameters != null)
															{
																if (parameterIndex < invokeMethod.Parameters.Count)
																{
																	qeType = invokeMethod.Parameters[parameterIndex].ReturnType;
																	if (qeType != null)
																	{
																		expression.Value = qeType.FindType(typeDeclaration, invokeMethod, caseSensitive, true);
																		expression.ReturnType = qeType;
																		return true;
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
								// The declared parameter type, resolved in the context of the
								// parameter's member. This covers explicitly typed parameters and
								// every inference path that found nothing.
								expression.Value = parameter.ReturnType.FindType(typeDeclaration, parameter.Parent, caseSensitive, true);
								expression.ReturnType = parameter.ReturnType;
							}
						}
				return true;
			}
			// Reached only when no parameter matched. Indexer-like properties with parameters are
			// excluded, and the expression must lie inside the setter region.
			IProperty property = member as IProperty;
			if (property != null)
			{
				if (expression.Unit.Project.Language == ProjectLanguage.CSharp)
				{
					if (property.Parameters == null || property.Parameters.Count == 0)
					{
						if (expression.Region != null)
						{
							if (property.SetterRegion != null)
							{
								if (property.SetterRegion.IsInsideRegion(expression.Region))
								{
									// Both checks must pass, so the name has to be "value" without
									// surrounding whitespace.
									if (identifier.Name.Trim() == "value")
									{
										if (String.Compare(identifier.Name, "value", StringComparison.OrdinalIgnoreCase) == 0)
										{
											ITypeDeclaration t = property.Parent.TypeDeclarations[property.ProjectFile.FullName];
											if (property.ReturnType != null)
											{
												expression.Value = property.ReturnType.FindType(t, property, caseSensitive, true);
												expression.ReturnType = property.ReturnType;
												return true;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Depth-first search for a delegate type. A type that resolves to an IDelegate, or to a
		/// system class whose ClassType is Delegate, is returned as is. Otherwise its generic
		/// arguments are searched left to right and the first hit is returned, so
		/// Wrapper&lt;Func&lt;A,B&gt;&gt; yields Func&lt;A,B&gt;. Returns null when nothing
		/// matches.
		/// </summary>
		private static IReturnType FindDelegateReturnType(ITypeDeclaration typeDeclaration, IMember member, IReturnType returnType, bool caseSensitive)
		{
			if (returnType != null)
			{
				IType type = returnType.FindType(typeDeclaration, member, caseSensitive, false);
				if (type is IDelegate)
				{
					return returnType;
				}
				if (type is ISystemClass)
					if (((ISystemClass)type).ClassType == ClassType.Delegate)
						return returnType;
				if (returnType.GenericArguments != null)
				{
					int count = returnType.GenericArguments.Count;
					for (int i = 0; i < count; i++)
					{
						IReturnType result = FindDelegateReturnType(typeDeclaration, member, returnType.GenericArguments[i], caseSensitive);
						if (result != null)
							return result;
					}
				}
			}
			return null;
		}
		#endregion

		#region VisitMemberAccessGroup
		/// <summary>
		/// Looks the name up as a member of the enclosing type. For C# it then tries types from the
		/// imports in list order, and next the outer types walking up the Parent chain. Collection
		/// results are then narrowed to one definition. A single member leaves Definition set to
		/// the member and Value set to its resolved return type; any other definition is used for
		/// both.
		/// </summary>
		private static bool VisitMemberAccessGroupIdentifier(IExpression e, ArrayList result, ITypeDeclaration typeDeclaration, IIdentifier expression, string name, IType type, IMember member, bool caseSensitive)
		{
			object definition = MemberLookupHelper.LookupMember(type, name, caseSensitive);
			if (definition == null)
			{
				if (e.ProjectFile.Project.Language.Equals(ProjectLanguage.CSharp))
				{
					if (typeDeclaration != null)
					{
						// Only consulted when the enclosing type itself has no such member. The
						// first imported type that has it wins.
						ClassBaseCollection usingImports = typeDeclaration.NamespaceDeclaration.GetTypesFromImports();
						if (usingImports != null)
						{
							if (usingImports.Count > 0)
							{
								for (int i = usingImports.Count, j = 0; j < i; j++)
								{
									definition = MemberLookupHelper.LookupMember(usingImports[j], name, caseSensitive);
									if (definition != null)
										break;
								}
							}
						}
					}
				}
			}
			// A field that is the current member is discarded, so a field's name used inside its
			// own declaration does not resolve to itself; the outer types are searched instead.
			if (definition != null)
				if (definition == member)
					if (definition is IField)
						definition = null;
			if (definition == null)
			{
				IClassBase iClassBase = type as IClassBase;
				if (iClassBase != null)
				{
					// Climbs through enclosing types until the outermost one, whose Parent is
					// null, and stops at the first outer type that has the member.
					while (iClassBase.Parent != null)
					{
						IType parentType = iClassBase.Parent;
						if (parentType != null)
						{
							definition = MemberLookupHelper.LookupMember(parentType, name, caseSensitive);

							if (definition != null)
								break;
							else
							{
								iClassBase = (IClassBase)parentType;
								if (iClassBase == null)
									break;
							}
						}
					}
				}
			}
			if (definition != null)
			{
				// Method groups are expanded into ExpressionResult lists only for J# projects. In
				// other languages, or for an empty group, the collection continues unchanged to
				// the checks below.
				if (definition is MethodCollection)
				{
					MethodCollection methodCollection = definition as MethodCollection;
					if (e.ProjectFile != null)
					{
						if (e.ProjectFile.Project.Language.Equals(ProjectLanguage.JSharp))
						{
							if (methodCollection.Count > 0)
							{
								ArrayList array = new ArrayList(methodCollection.Count);
								for (int i = methodCollection.Count, j = 0; j < i; j++)
								{
									IMethod method = methodCollection[j];
									// Methods with fewer type parameters than supplied type
									// arguments are skipped. For example, two explicit arguments
									// skip a method declaring one type parameter.
									if (identifierGenericArguments != null)
									{
										if (method.TypeParameters != null)
										{
											if (identifierGenericArguments.Count > method.TypeParameters.Count)
											{
												continue;
											}
										}
									}
									if (method != null)
									{
										// A constructor in the group makes the name resolve to the
										// declaring type, returning immediately without building
										// the list.
										if (method.IsConstructor)
										{
											expression.Definition = method.Parent;
											e.Value = method.Parent;
											return true;
										}
									}
									IReturnType returnType = method.ReturnType;
									if (returnType != null)
									{
										// Substitutes the explicit type arguments into the
										// method's return type so each result carries a concrete
										// type.
										returnType = returnType.UpdateWithGenericArguments(method.Parent as IClassInterface, method, typeDeclaration, null, identifierGenericArguments, caseSensitive);
									}
									ExpressionResult expressionResult = new ExpressionResult(
												e,
												e.Identifiers.LastItem,
												method,
												method,
												returnType);

									array.Add(expressionResult);
								}
								expression.Definition =
								e.Value =
									array;
								return true;
							}
						}
					}
				}
				else
				{
					if (definition is PropertyCollection)
					{
						// An overloaded property group is reduced to its first element. An empty
						// group still returns true, leaving Resolve's empty list as the
						// definition.
						PropertyCollection collection = (PropertyCollection)definition;
						if (collection.Count > 0)
						{
							expression.Definition = collection[0];
							e.Value = expression.Definition;
						}
						return true;
					}
					if (definition is IndexerCollection)
					{
						IndexerCollection collection = (IndexerCollection)definition;
						if (collection.Count > 0)
						{
							expression.Definition = collection[0];
							e.Value = expression.Definition;
						}
						return true;
					}
					if (definition is FieldCollection ||
						definition is ConstantCollection ||
						definition is EventCollection ||
						definition is OperatorCollection)
					{
						// Each loop picks the element declared in the expression's own file. When
						// none matches, definition stays the collection.
						string eFileName = e.ProjectFile.FullName;

						// select the correct element of collection - used for partial classes
						FieldCollection fieldCollection = definition as FieldCollection;
						if (fieldCollection != null)
						{
							for (int i = fieldCollection.Count, j = 0; j < i; j++)
							{
								IField field = fieldCollection[j];
								if (field.ProjectFile != null)
								{
									if (field.ProjectFile.FullName == eFileName)
									{
										definition = field;
										break;
									}
								}
							}
						}
						ConstantCollection constantCollection = definition as ConstantCollection;
						if (constantCollection != null)
						{
							for (int i = constantCollection.Count, j = 0; j < i; j++)
							{
								IConstant field = constantCollection[j];
								if (field.ProjectFile != null)
								{
									if (field.ProjectFile.FullName == eFileName)
									{
										definition = field;
										break;
									}
								}
							}
						}
						EventCollection eventCollection = definition as EventCollection;
						if (eventCollection != null)
						{
							for (int i = eventCollection.Count, j = 0; j < i; j++)
							{
								IEvent field = eventCollection[j];
								if (field.ProjectFile != null)
								{
									if (field.ProjectFile.FullName == eFileName)
									{
										definition = field;
										break;
									}
								}
							}
						}
						OperatorCollection operatorCollection = definition as OperatorCollection;
						if (operatorCollection != null)
						{
							for (int i = operatorCollection.Count, j = 0; j < i; j++)
							{
								IOperator field = operatorCollection[j];
								if (field.ProjectFile != null)
								{
									if (field.ProjectFile.FullName == eFileName)
									{
										definition = field;
										break;
									}
								}
							}
						}
					}
				}
				// For example, a field declared as int yields the field as Definition and the
				// resolved int type as Value.
				if (definition is IMember)
				{
					IMember member1 = (IMember)definition;
					expression.Definition = member1;
					if (member1.Parent != null)
						if (member1.Parent.TypeDeclarations != null)
						{
							ITypeDeclaration typeDeclaration1 = member1.Parent.TypeDeclarations[member1.ProjectFile.FullName];

							if (member1.ReturnType != null)
							{
								e.Value = member1.ReturnType.FindType(typeDeclaration1, member1, caseSensitive, true);
								e.ReturnType = member1.ReturnType;
							}
						}
				}
				else
				{
					expression.Definition = definition;
					e.Value = definition;
				}
				return true;
			}
			return false;
		}
		#endregion

		#region Module identifier evaluators

		#region ModuleMemberIdentifierEvaluate
		/// <summary>
		/// Searches module members through this file's namespace declaration. A hit adds one
		/// ExpressionResult whose Value is the member's return type, resolved in the context of the
		/// file that declares the member.
		/// </summary>
		private static bool ModuleMemberIdentifierEvaluate(ArrayList result, ITypeDeclaration typeDeclaration, IExpression expression, IIdentifier identifier, string identifierName, bool caseSensitive)
		{
			IMember foundedModuleMember = typeDeclaration.NamespaceDeclaration.SearchModuleMember(identifierName, caseSensitive, false);
			if (foundedModuleMember != null)
			{
				ExpressionResult expressionResult = new ExpressionResult(expression, identifier, foundedModuleMember);
				ITypeDeclaration ownerTypeDeclaration = foundedModuleMember.Parent.TypeDeclarations[foundedModuleMember.ProjectFile.FullName];
				expressionResult.Value = foundedModuleMember.ReturnType.FindType(ownerTypeDeclaration, foundedModuleMember, caseSensitive, true);
				expressionResult.ReturnType = foundedModuleMember.ReturnType;

				result.Add(expressionResult);
				return true;
			}
			return false;
		}
		#endregion

		#region ModuleTypeIdentifierEvaluate
		/// <summary>
		/// Uses the same arity suffix as CollectTypeCandidates, so a module type found under a name
		/// with two type arguments must be named with "`2".
		/// </summary>
		private static bool ModuleTypeIdentifierEvaluate(ArrayList result, ITypeDeclaration typeDeclaration, IExpression expression, IIdentifier identifier, string identifierName, bool caseSensitive)
		{
			if (expression.InnerExpressions != null)
				if (expression.InnerExpressions.Count == 1)
					if (expression.InnerExpressions[0] != null)
						if (expression.InnerExpressions[0].InnerExpressions != null)
							identifierName += "`" + (expression.InnerExpressions[0].InnerExpressions.Count).ToString();
			IType foundedModuleType = typeDeclaration.NamespaceDeclaration.SearchModuleType(identifierName, caseSensitive, false);
			if (foundedModuleType != null)
			{
				ExpressionResult expressionResult = new ExpressionResult(expression, identifier, foundedModuleType);
				result.Add(expressionResult);
				return true;
			}
			return false;
		}
		#endregion

		#endregion

		#region SetIdentifiers
		/// <summary>
		/// Applies a candidate only when it is unambiguous. Zero or several candidates leave the
		/// list as the definition for callers to choose from.
		/// </summary>
		private static void SetIdentifiers(ArrayList result)
		{
			if (result.Count == 1)
				((ExpressionResult)result[0]).Set();
		}
		#endregion

		#region local variable result builders

		#region var_VisitLocalVariable
		/// <summary>
		/// Infers an implicitly typed variable's type from three sources in order: its initializer,
		/// whose value and return type are copied; the query source of an IVariable, which gives
		/// the element type; and, failing both, its declared type.
		/// </summary>
		private static bool var_VisitLocalVariable(ITypeDeclaration typeDeclaration, ILocalVariable localVariable, IExpression e, IIdentifier identifier, string identifierName, IMember member, bool caseSensitive)
		{
			IExpression qe = localVariable.InitExpression;
			if (qe != null)
			{
				ExpressionEvaluator.Evaluate(qe, caseSensitive);
				e.Value = qe.Value;
				e.ReturnType = qe.ReturnType;
				return true;
			}

			IVariable fev = localVariable as IVariable;
			if (fev != null)
			{
				IExpression qe2 = fev.QueryExpression;
				if (qe2 != null)
				{
					ExpressionEvaluator.Evaluate(qe2, caseSensitive);
					IType qET = qe2.Value as IType;
					IReturnType qeType = qe2.ReturnType;

					// A source that evaluates to a candidate list is resolved by applying its
					// first candidate. That candidate's value is used as a type or, for a member,
					// as the member's resolved return type.
					ArrayList qelist = qe2.Value as ArrayList;
					if (qelist != null)
					{
						if (qelist.Count > 0)
						{
							ExpressionResult result = qelist[0] as ExpressionResult;
							result.Set();
							qET = result.Value as IType;
							if (qET == null)
							{
								IMember member1 = result.Value as IMember;
								if (member1 != null)
									if (member1.ReturnType != null)
										if (member1.ProjectFile != null)
											if (member1.Parent != null)
												if (member1.Parent.TypeDeclarations != null)
													if (member1.Parent.TypeDeclarations.Count > 0)
													{
														ITypeDeclaration tmp_type_declaration = null;
														tmp_type_declaration = member1.Parent.TypeDeclarations[member1.ProjectFile.FullName];
														if (tmp_type_declaration != null)
															qET = member1.ReturnType.FindType(tmp_type_declaration, member1, caseSensitive, false);
													}
							}
							qeType = result.ReturnType;
						}
					}

					// Element type rules. IEnumerable`1 gives its single generic argument, and
					// non-generic IEnumerable gives System.Object. An array drops one dimension;
					// for example int[] has ArrayCount 1, so the element gets zero dimensions and
					// resolves to int. Any other type goes through the GetEnumerator lookup.
					if (qET != null)
					{
						if (String.Equals(qET.FullyQualifiedName, "System.Collections.Generic.IEnumerable`1"))
						{
							if (qeType != null)
							{
								if (qeType.GenericArguments != null)
								{
									if (qeType.GenericArguments.Count > 0)
									{
										e.ReturnType = qeType.GenericArguments[0];
										if (e.ReturnType != null)
										{
											e.Value = e.ReturnType.FindType(typeDeclaration, member, caseSensitive, false);
										}
									}
								}
							}
						}
						else
							if (String.Equals(qET.FullyQualifiedName, "System.Collections.IEnumerable"))
						{
							IParserService parser = ServiceManager.Services.GetService(typeof(IParserService)) as IParserService;
							e.Value = parser.GetSystemClass("System.Object", true);
						}
						else
							if (qeType != null)
							{
								if (qeType.ArrayCount > 0)
								{
									e.Value = qET;
									e.ReturnType = (IReturnType)qeType.Clone();
									e.ReturnType.SetArrayDimensions(new int[e.ReturnType.ArrayCount - 1]);
									e.Value = e.ReturnType.FindType(typeDeclaration, member, caseSensitive, false);
								}
								else
								{
									LocalVariableGetEnumerator(typeDeclaration, e, qeType, member, caseSensitive);
								}
							}
					}
					// Returns true once a query source exists, even when no element type could be
					// derived and Value stays as evaluated.
					return true;
				}
			}
			// No initializer and no query source, so the declared type is resolved as it stands.
			e.Value = localVariable.ReturnType.FindType(typeDeclaration, localVariable.Parent, caseSensitive, true);
			e.ReturnType = localVariable.ReturnType;
			return true;
		}
		#endregion

		#region LocalVariableGetEnumerator
		/// <summary>
		/// Derives the element type through the source type's GetEnumerator methods, producing one
		/// ExpressionResult for each one whose return type has a Current property. The element type
		/// is the source's only generic argument when there is exactly one. Otherwise the position
		/// comes from GetEnumeratorCurrentPropertyGenericArgumentsPosition, or else base types are
		/// tried recursively.
		/// </summary>
		private static void LocalVariableGetEnumerator(ITypeDeclaration typeDeclaration, IExpression e, IReturnType returnType, IMember member, bool caseSensitive)
		{
			if (returnType != null)
			{
				IType type = returnType.FindType(typeDeclaration, member, caseSensitive, false);
				if (type != null)
				{
					object enumeratorObject = MemberLookupHelper.LookupMember(type, "GetEnumerator", caseSensitive);
					if (enumeratorObject != null)
					{
						MethodCollection enumeratorObjectMethod = enumeratorObject as MethodCollection;
						if (enumeratorObjectMethod != null)
						{
							if (enumeratorObjectMethod.Count > 0)
							{
								int count = enumeratorObjectMethod.Count;
								ArrayList result = new ArrayList(count);
								for (int i = 0; i < count; i++)
								{
									IMethod method = enumeratorObjectMethod[i];
									if (method.ReturnType != null)
									{
										object methodReturnType = method.ReturnType.FindType(typeDeclaration, member, caseSensitive, false);
										if (methodReturnType != null)
										{
											IType methodReturnTypeType = methodReturnType as IType;
											if (methodReturnTypeType != null)
											{
												object currentObject = MemberLookupHelper.LookupMember(methodReturnTypeType, "Current", caseSensitive);
												if (currentObject != null && currentObject is IProperty)
												{
													IReturnType resultReturnType = null;
													// For example, a source typed as a generic list of
													// Customer has one generic argument, so Customer is
													// the element type without any position lookup.
													if (returnType.GenericArguments != null && returnType.GenericArguments.Count == 1)
													{
														resultReturnType = returnType.GenericArguments[0];
													}
													else
													{
														int index = GetEnumeratorCurrentPropertyGenericArgumentsPosition(method, type as IClassInterface, caseSensitive);
														if (index >= 0 && returnType.GenericArguments.Count > index)
														{
															resultReturnType = returnType.GenericArguments[index];
														}
														else
														{
															IClassInterface contextClassInterface = type as IClassInterface;
															if (contextClassInterface != null)
															{
																ReturnTypeCollection currentClassBaseTypes = contextClassInterface.BaseTypes;
																if (currentClassBaseTypes != null)
																{
																	TypeDeclarationListDictionary currentClassTypeDeclarations = contextClassInterface.TypeDeclarations;
																	if (currentClassTypeDeclarations != null)
																	{
																		for (int k = currentClassBaseTypes.Count, l = 0; l < k; l++)
																		{
																			IReturnType baseClass = currentClassBaseTypes[l];
																			// Each base type is tried in order and the first one
																			// that sets e.Value ends the whole lookup. The
																			// partial result list of this level is then
																			// discarded.
																			LocalVariableGetEnumerator(typeDeclaration, e, baseClass, member, caseSensitive);
																			if (e.Value != null)
																				return;
																		}
																	}
																}
															}
														}
													}
													if (resultReturnType != null)
													{
														methodReturnType = resultReturnType.FindType(typeDeclaration, method, caseSensitive, false);
													}
													ExpressionResult expressionResult = new ExpressionResult(
												e,
												e.Identifiers.LastItem,
												methodReturnType,
												methodReturnType,
												resultReturnType);

													result.Add(expressionResult);
												}
											}
										}
									}
								}
								// Overwrites e.Value with the list even when no method qualified,
								// which leaves an empty list.
								e.Value = result;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Finds which of iType's own type parameters is the element type of an enumerable base.
		/// The first pass takes the first direct base type that resolves and has one generic
		/// argument, matching that argument by name or by its GenericParameterPosition. The second
		/// pass recurses into each base class and maps the returned position through that base's
		/// generic arguments back to iType's parameters by name. Returns -1 when nothing maps.
		/// </summary>
		private static int GetEnumeratorCurrentPropertyGenericArgumentsPosition(IMethod enumeratorObjectMethodGetEnumerator, IClassInterface iType, bool caseSensitive)
		{
			if (iType != null)
			{
				IClassInterface systemCollectionsGenericIEnumerableType = (ServiceManager.Services.GetService(typeof(IParserService)) as IParserService).GetSystemClass("System.Collections.Generic.IEnumerable`1", true);
				ClassBaseCollection iTypeGenericParameters = iType.TypeParameters;
				ReturnTypeCollection iTypeBaseTypes = iType.BaseTypes;
				if (iTypeBaseTypes != null)
				{
					TypeDeclarationListDictionary iTypeTypeDeclaratons = iType.TypeDeclarations;
					if (iTypeTypeDeclaratons != null)
					{
						int iTypeTypeDeclaratonsCount = iTypeTypeDeclaratons.Count;
						int iTypeBaseTypesCount = iTypeBaseTypes.Count;
						for (int loop1 = 0; loop1 < iTypeBaseTypesCount; loop1++)
						{
							IReturnType iTypeBaseType = iTypeBaseTypes[loop1];
							IType iTypeBaseIType = null;
							for (int loop2 = 0; loop2 < iTypeTypeDeclaratonsCount; loop2++)
							{
								// Each of iType's declarations is tried in turn as the resolution
								// context, stopping early when the base type resolves to
								// IEnumerable`1.
								iTypeBaseIType = iTypeBaseType.FindType(iTypeTypeDeclaratons[loop2], enumeratorObjectMethodGetEnumerator, caseSensitive, false);
								if (iTypeBaseIType != null)
									if (iTypeBaseIType == systemCollectionsGenericIEnumerableType)
										break;
							}
							if (iTypeBaseIType != null)
							{
								if (iTypeBaseType.GenericArguments != null)
								{
									if (iTypeBaseType.GenericArguments.Count == 1)
									{
										IReturnType iTypeBaseTypeGenericArgument = iTypeBaseType.GenericArguments[0];
										if (iTypeBaseTypeGenericArgument != null)
										{
											// A position of -1 means the argument is not
											// recognised as a type parameter, so it is matched by
											// name. For example, with class Bag<TKey, TItem> whose
											// enumerable base takes TItem, the result is 1.
											if (iTypeBaseTypeGenericArgument.GenericParameterPosition == -1 && iTypeGenericParameters != null)
											{
												for (int loop3 = iTypeGenericParameters.Count, loop4 = 0; loop4 < loop3; loop4++)
												{
													if (String.Compare(iTypeGenericParameters[loop4].Name, iTypeBaseTypeGenericArgument.Name, (caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase)) == 0)
													{
														return loop4;
													}
												}
											}
										}
										// The argument's own position is returned, which can still
										// be -1 when no name matched.
										return iTypeBaseTypeGenericArgument.GenericParameterPosition;
									}
								}
							}
						}
						for (int loop1 = 0; loop1 < iTypeBaseTypesCount; loop1++)
						{
							IReturnType iTypeBaseType = iTypeBaseTypes[loop1];
							IClassInterface iTypeBaseTypeIType = null;
							for (int loop2 = 0; loop2 < iTypeTypeDeclaratonsCount; loop2++)
							{
								iTypeBaseTypeIType = iTypeBaseType.FindType(iTypeTypeDeclaratons[loop2], enumeratorObjectMethodGetEnumerator, caseSensitive, false) as IClassInterface;
								if (iTypeBaseTypeIType != null)
									break;
							}
							if (iTypeBaseTypeIType != null)
							{
								// Example: class MyList<TItem> derives from Collection<TItem>,
								// which is enumerable over its T. The recursion returns 0,
								// argument 0 of the base is TItem, and TItem is parameter 0 of
								// MyList, so 0 is returned.
								int result = GetEnumeratorCurrentPropertyGenericArgumentsPosition(enumeratorObjectMethodGetEnumerator, iTypeBaseTypeIType, caseSensitive);
								if (result >= 0)
								{
									if (iTypeBaseType.GenericArguments != null)
									{
										string argument0name = iTypeBaseType.GenericArguments[result].Name;
										for (int loop3 = iTypeGenericParameters.Count, loop4 = 0; loop4 < loop3; loop4++)
										{
											if (String.Compare(argument0name, iTypeGenericParameters[loop4].Name, (caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase)) == 0)
											{
												return loop4;
											}
										}
										// Falls back to the base type's position when no parameter
										// of iType has the argument's name.
										return result;
									}
								}
							}
						}
					}
				}
			}
			return -1;
		}
		#endregion

		#endregion

		#endregion
	}
}
