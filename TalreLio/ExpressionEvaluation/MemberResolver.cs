/*
 * Resolves a member name against a code-model type, and filters extension methods by the type of
 * their first parameter. FindMember gathers matches into a MemberLookupDictionary keyed by
 * declaring type. It searches the type itself and then each base type that CollectBaseClasses
 * finds, and each list holds only that one type's matches. RemoveFullyHiddenMember then drops
 * base-type matches that a derived match hides. The rest are returned as a bare member, an enum
 * member, or one typed collection when all items share a kind; other mixes give null. The parser
 * service refreshes base classes before the walk, so the hierarchy read is current.
 */
using System;
using System.Collections;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Refactoring.Utils;

namespace ExpressionEvaluation
{
	/// <summary>
	/// All members are static and no fields are shared. State passes only through the dictionaries
	/// and collections handed between methods, and through code-model objects the parser service
	/// updates.
	/// </summary>
	internal sealed class MemberResolver
	{
		/// <summary>
		/// gets extension methods
		/// </summary>
		/// <param name="type"></param>
		/// <param name="NameSpace"></param>
		/// <param name="name"></param>
		/// <param name="CaseSensitive"></param>
		/// <returns></returns>
		public static object FilterExtensionMethods(IType type, INamespaceDeclaration NameSpace, string name , bool CaseSensitive)
		{
			// The result is an empty collection when the namespace finds nothing or no method
			// fits, never null. With a null type, every method found by name is kept without any
			// first-parameter check.
			MethodCollection rv = new MethodCollection();
			// The namespace search supplies candidates by name only; the loop below narrows them
			// by the type of each method's first parameter.
			MethodCollection baseMethods = NameSpace.SearchExtensionMethod(name, CaseSensitive);
			if (baseMethods != null)
			{
				if (baseMethods.Count > 0)
				{
					
					int bc = baseMethods.Count;					
					for (int i = 0; i < bc; i++)
					{
						IMethod method = baseMethods[i];
						if (type != null)
						{
							// td is the declaration of the method's parent type in the method's
							// own project file, looked up by that file's full name. It stays null
							// when the parent has no declarations or the method has no file, and
							// FindType gets it as the context for resolving the parameter type.
							ITypeDeclaration td = null ;
							if (method.Parent.TypeDeclarations != null)
							{
								if (method.Parent.TypeDeclarations.Count > 0)
								{
									if (method.ProjectFile != null)
									{
										td = method.Parent.TypeDeclarations[method.ProjectFile.FullName];
									}
								}
							}

							if (method.Parameters != null)
							{
								if (method.Parameters.Count > 0)
								{
									// The first parameter is the extended type. Methods with no
									// parameters, or whose first parameter type cannot be
									// resolved, are skipped without being added.
									IParameter parameter = method.Parameters[0];
									IReturnType returnType = parameter.ReturnType;
									if (returnType != null)
									{
										IType mType = returnType.FindType(td, method, CaseSensitive, false);
										if (mType != null)
										{
											// type1 and type2 are null when the target or the
											// parameter type is not a class or interface; they
											// feed the inheritance test and the generic step
											// below.
											IClassInterface type1 = type as IClassInterface;
											IClassInterface type2 = mType as IClassInterface;

											// Example: target System.String and a first parameter
											// resolving to System.String match by full name and
											// the method is added. For a class Derived and a
											// parameter of its base class Base, the names differ
											// and IsInheritedFrom decides. The comparison ignores
											// case when CaseSensitive is false.
											if (string.Compare(mType.FullyQualifiedName, type.FullyQualifiedName, CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
											{                             
												rv.Add(method);
											}
											else
											{
												// The helper is disposed in finally, so it is
												// released even when the inheritance test throws.
												ClassHelper clstr_helper = new ClassHelper();
												try
												{
													if (clstr_helper.IsInheritedFrom(type1, type2))
													{
														rv.Add(method);
													}
												}
												finally
												{
													if (clstr_helper != null)
														clstr_helper.Dispose();
												}
											}
											// This generic step runs after the direct tests above.
											// A target type that declares type parameters of its
											// own skips to the next method here.
											if (type1 != null)
											{
												if (type1.TypeParameters != null)
												{
													if (type1.TypeParameters.Count != 0 )
													{
														continue;
													}
												}
												if (type2 != null)
												{
													if (type2.TypeParameters != null)
													{
														if (type2.TypeParameters.Count > 0 )
														{
															// For a generic first-parameter type,
															// CheckGenericInterfaces picks the base class named
															// like its display name, and the method is kept when
															// the target inherits from that base.
															IClassInterface classInterface = CheckGenericInterfaces(type2, CaseSensitive);
															if (classInterface != null)
															{
																ClassHelper helper = new ClassHelper();
																try
																{
																	if (helper.IsInheritedFrom(type1, classInterface))
																	{
																		rv.Add(method);
																	}
																}
																finally
																{
																	if (helper != null)
																		helper.Dispose();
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
						}
						else
						{
							// Without a target type the first-parameter filter is off.
							rv.Add(method);
						}
					}
				}
			}
			return rv;
		}
				
		/// <summary>
		/// find member in type
		/// </summary>
		/// <param name="type"></param>
		/// <param name="memberName"></param>
		/// <param name="CaseSensitive"></param>
		/// <returns></returns>
		public static object FindMember(IType type, string memberName ,bool CaseSensitive )
		{
			// Same as the five-argument overload with isTargetObjectType and searchOnlyInBaseType
			// both false.
			return  FindMember(type , memberName , false ,CaseSensitive , false);
		}

		/// <summary>
		/// find member in type
		/// </summary>
		/// <param name="type"></param>
		/// <param name="memberName"></param>
		/// <param name="isTargetObjectType"></param>
		/// <param name="CaseSensitive"></param>
		/// <returns></returns>
		public static object FindMember(IType type, string memberName ,bool isTargetObjectType,bool CaseSensitive )
		{
			// Same as the five-argument overload with searchOnlyInBaseType false.
			return  FindMember(type , memberName , isTargetObjectType ,CaseSensitive , false);
		}

		/// <summary>
		/// find member in type
		/// </summary>
		/// <param name="type"></param>
		/// <param name="memberName"></param>
		/// <param name="isTargetObjectType"></param>
		/// <param name="CaseSensitive"></param>
		/// <param name="searchOnlyInBaseType"></param>
		/// <returns></returns>
		public static object FindMember(IType type , string memberName , bool isTargetObjectType ,bool CaseSensitive , bool searchOnlyInBaseType  )
		{
			// rv maps each declaring type to an ArrayList of its members named memberName. A type
			// gets an entry only when it has at least one match. The return type is object, so
			// callers must test which of the shapes below came back.
			MemberLookupDictionary rv = new MemberLookupDictionary();
			if (type is IClassInterface)
			{
				// Refreshing base classes first makes the hierarchy walk in CollectBaseClasses
				// read current BaseClasses lists.
				IParserService parserService = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
				parserService.UpdateBaseClasses(type as IClassBase, CaseSensitive);
			}
			// project stays null for system classes and for types without declarations. It is
			// handed to GetMethodName and gates the C# new case below.
			IProject project = null;
			if (!(type is ISystemClass))
			{
				if (type.TypeDeclarations != null)
				{
					if (type.TypeDeclarations.Count > 0 )
					{
						project = type.TypeDeclarations.FirstDeclaration.ProjectFile.Project;
					}
				}
			}			
			// isTargetObjectType limits fields, methods and properties to static ones.
			// searchOnlyInBaseType limits the search to methods.
			InternalGetMemberInType(type , memberName , rv , project , isTargetObjectType , CaseSensitive , searchOnlyInBaseType);
			// No match anywhere in the hierarchy gives null.
			if (rv.Count == 0)
			{
				return null;
			}
			// Pruning can remove whole entries or empty their lists, so the counts are checked
			// again afterwards.
			RemoveFullyHiddenMember(rv , CaseSensitive);
			if (rv.Count == 0)
			{
				return null;
			}
			else if (rv.Count == 1 )
			{
				// With exactly one entry, MoveNext only positions the enumerator on it.
				IDictionaryEnumerator enumerator = rv.GetEnumerator();
				bool r = enumerator.MoveNext();
				ArrayList value  = (ArrayList)enumerator.Value;
				if (value.Count == 0)
				{
					return null;
				}
				else if (value.Count == 1)
				{
					// A single non-method is returned as the bare member. A single method falls
					// through, so it comes back inside a MethodCollection.
					if (!(value[0] is IMethod))
					{
						return value[0];
					}                   
				}
				else if (!(type is ISystemClass) && project != null)
				{
					// In a C# project, a lookup of the name new (in any case) with several matches
					// in one type returns that raw ArrayList. Other multi-match single entries
					// fall through to the typed passes.
					if (project.Language == ProjectLanguage.CSharp)
					{
						if (string.Equals(memberName, "new", StringComparison.OrdinalIgnoreCase))
						{
							return value;
						}
					}
				}
			}
			// For an enum, the first IEnumMember found is returned, even when items of other kinds
			// also matched.
			if (type is IEnum)
			{
				IEnumMember result;
				if (TryResolveEnum(rv ,out result) == true)
				{
					return result;
				}
			}
			// Each collection is filled only by its own pass. A pass that fails may leave its
			// collection partly filled, but that collection is then dropped.
			MethodCollection methods = new MethodCollection();
			PropertyCollection properties = new PropertyCollection();
			IndexerCollection indexers = new IndexerCollection();
			FieldCollection fields = new FieldCollection();	
			EventCollection events = new EventCollection();
			ConstantCollection constants = new ConstantCollection();
			OperatorCollection operators = new OperatorCollection();
			// Kinds are tried in this order, and the first pass that finds only its own kind
			// across all entries wins. Example: lists Derived:[M1] and Base:[M2] of methods give a
			// MethodCollection of M1 and M2, while a method mixed with a field fails every pass.
			// Lists emptied by pruning add nothing, so all-empty lists yield an empty
			// MethodCollection.
			if (TryToGetMethods(rv, methods) == true)
			{
				return methods;
			}
			if (TryToGetProperties(rv , properties ) == true)
			{
				return properties;
			}
			if (TryToGetIndexers(rv, indexers) == true)
			{
				return indexers;
			}
			if (TryToGetFields(rv, fields) == true)
			{
				return fields;
			}
			if (TryToGetEvents(rv, events) == true)
			{
				return events;
			}
			if (TryToGetConstants(rv, constants) == true)
			{
				return constants;
			}
			if (TryToGetOperators(rv, operators) == true)
			{
				return operators;			
			}
			// Reached only with mixed kinds. A null item, or one that is neither field nor
			// property, logs an ambiguity through the handled-exception service. A mix of only
			// fields and properties returns null without logging.
			IDictionaryEnumerator iterator = rv.GetEnumerator();
			while (iterator.MoveNext())
			{
				if (iterator.Value != null)
				{
					ArrayList list = (ArrayList)iterator.Value;
					int ic = list.Count;
					for (int i = 0; i < ic;i++)
					{
						object q = list[i];
						if (q == null || !(q is IField) && !(q is IProperty))
						{
							IHandledExceptionService hEx = (IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IHandledExceptionService));
							hEx.LogExceptionHandler(new ResolutionFailureException(type, memberName, "error: the member lookup ambiguous"));
							return null;
						}
					}
				}
			}
			return null;
		}
		#region TryToGetMethods

		/// <summary>
		/// try to get methods
		/// </summary>
		/// <param name="Dictionary"></param>
		/// <param name="methods"></param>
		/// <returns></returns>
		private static bool TryToGetMethods(MemberLookupDictionary Dictionary, MethodCollection methods)
		{
			// Succeeds only when every item in every non-null list is an IMethod, and the first
			// other item ends the pass with false. Empty lists add nothing and still allow true.
			IDictionaryEnumerator enumerator = Dictionary.GetEnumerator();
			while (enumerator.MoveNext())
			{
				if (enumerator.Value != null)
				{
					ArrayList Value = (ArrayList)enumerator.Value;
					int c = Value.Count;
					for (int i = 0; i < c; i++)
					{
						IMethod method = Value[i] as IMethod;
						if (method != null)
						{
							methods.Add(method);
						}
						else
						{
							return false;
						}
					}
				}
			}
			return true;
		}
		#endregion

		#region TryToGetProperties

		/// <summary>
		/// try to get properties
		/// </summary>
		/// <param name="Dictionary"></param>
		/// <param name="properties"></param>
		/// <returns></returns>
		private static bool TryToGetProperties(MemberLookupDictionary Dictionary , PropertyCollection properties)
		{
			// Same rule as TryToGetMethods, applied to IProperty.
			IDictionaryEnumerator enumerator = Dictionary.GetEnumerator();
			while (enumerator.MoveNext())
			{
				if (enumerator.Value != null)
				{
					ArrayList Value = (ArrayList)enumerator.Value;
					int c = Value.Count;
					for (int i = 0; i < c; i++)
					{
						IProperty property = Value[i] as IProperty;
						if (property != null)
						{
							properties.Add(property);
						}
						else
						{
							return false;
						}
					}
				}
			}
			return true;
		}
		#endregion

		#region TryToGetIndexers

		/// <summary>
		/// try to get indexers
		/// </summary>
		/// <param name="Dictionary"></param>
		/// <param name="indexers"></param>
		/// <returns></returns>
		private static bool TryToGetIndexers(MemberLookupDictionary Dictionary, IndexerCollection indexers)
		{
			// Same rule as TryToGetMethods, applied to IIndexer.
			IDictionaryEnumerator enumerator = Dictionary.GetEnumerator();
			while (enumerator.MoveNext())
			{
				if (enumerator.Value != null)
				{
					ArrayList Value = (ArrayList)enumerator.Value;
					int c = Value.Count;
					for (int i = 0; i < c; i++)
					{
						IIndexer indexer = Value[i] as IIndexer;
						if (indexer != null)
						{
							indexers.Add(indexer);
						}
						else
						{
							return false;
						}
					}
				}
			}
			return true;
		}
		#endregion

		#region TryToGetFields

		/// <summary>
		/// try to get fields
		/// </summary>
		/// <param name="Dictionary"></param>
		/// <param name="fields"></param>
		/// <returns></returns>
		private static bool TryToGetFields(MemberLookupDictionary Dictionary , FieldCollection fields)
		{
			// Same rule as TryToGetMethods, applied to IField.
			IDictionaryEnumerator enumerator = Dictionary.GetEnumerator();
			while (enumerator.MoveNext())
			{
				if (enumerator.Value != null)
				{
					ArrayList Value = (ArrayList)enumerator.Value;
					int c = Value.Count;
					for (int i = 0; i < c; i++)
					{
						IField field = Value[i] as IField;
						if (field != null)
						{
							fields.Add(field);
						}
						else
						{
							return false;
						}
					}
				}
			}
			return true;
		}
		#endregion

		#region TryToGetEvents

		/// <summary>
		/// try to get events
		/// </summary>
		/// <param name="Dictionary"></param>
		/// <param name="events"></param>
		/// <returns></returns>
		private static bool TryToGetEvents(MemberLookupDictionary Dictionary , EventCollection events)
		{
			// Same rule as TryToGetMethods, applied to IEvent.
			IDictionaryEnumerator enumerator = Dictionary.GetEnumerator();
			while (enumerator.MoveNext())
			{
				if (enumerator.Value != null)
				{
					ArrayList Value = (ArrayList)enumerator.Value;
					int c = Value.Count;
					for (int i = 0; i < c; i++)
					{
						IEvent member = Value[i] as IEvent;
						if (member != null)
						{
							events.Add(member);
						}
						else
						{
							return false;
						}
					}
				}
			}
			return true;
		}
		#endregion

		#region TryToGetConstants

		/// <summary>
		/// try to get constants
		/// </summary>
		/// <param name="Dictionary"></param>
		/// <param name="constants"></param>
		/// <returns></returns>
		private static bool TryToGetConstants(MemberLookupDictionary Dictionary, ConstantCollection constants)
		{
			// Same rule as TryToGetMethods, applied to IConstant.
			IDictionaryEnumerator enumerator = Dictionary.GetEnumerator();
			while (enumerator.MoveNext())
			{
				if (enumerator.Value != null)
				{
					ArrayList Value = (ArrayList)enumerator.Value;
					int c = Value.Count;
					for (int i = 0; i < c ;i++)
					{
						IConstant constant = Value[i] as IConstant;
						if (constant != null)
						{
							constants.Add(constant);
						}
						else
						{
							return false;
						}
					}
				}
			}
			return true;
		}
		#endregion

		#region TryToGetOperators
		/// <summary>
		/// try to get operators
		/// </summary>
		/// <param name="Dictionary"></param>
		/// <param name="operators"></param>
		/// <returns></returns>
		private static bool TryToGetOperators(MemberLookupDictionary Dictionary, OperatorCollection operators)
		{
			// Same rule as TryToGetMethods, applied to IOperator.
			IDictionaryEnumerator enumerator = Dictionary.GetEnumerator();
			while (enumerator.MoveNext())
			{
				if (enumerator.Value != null)
				{
					ArrayList Value = (ArrayList)enumerator.Value;
					int c = Value.Count;
					for (int i = 0; i < c; i++)
					{
						IOperator member = Value[i] as IOperator;
						if (member != null)
						{
							operators.Add(member);
						}
						else
						{
							return false;
						}
					}
				}
			}
			return true;		
		}
		#endregion

		#region TryResolveEnum
		/// <summary>
		/// try to resolve enum
		/// </summary>
		/// <param name="Dictionary"></param>
		/// <param name="referenceMember"></param>
		/// <returns></returns>
		private static bool TryResolveEnum(MemberLookupDictionary Dictionary , out IEnumMember referenceMember)
		{
			// Returns the first IEnumMember in enumeration order and ignores other items. The out
			// value is null when none is found.
			IDictionaryEnumerator enumerator = Dictionary.GetEnumerator();
			while (enumerator.MoveNext())
			{
				if (enumerator.Value != null)
				{
					ArrayList Value = (ArrayList)enumerator.Value;
					foreach (object member in Value)
					{
						IEnumMember retValue = member as IEnumMember;
						if (retValue != null)
						{
							referenceMember = retValue;
							return true;
						}
					}
				}
			}
			referenceMember = null;
			return false;
		}
		#endregion
		#region RemoveFullyHiddenMember

		/// <summary>
		/// remove fully hidden members
		/// </summary>
		/// <param name="Dictionary"></param>
		/// <param name="CaseSensitive"></param>
		private static void RemoveFullyHiddenMember(MemberLookupDictionary Dictionary , bool CaseSensitive)
		{
			// Only the first IMember met is acted on. Its parent's base types are collected, and
			// the method returns once that member is handled. For a constant, field, property,
			// event, type or enum member, each base-type entry is removed whole. For a method, the
			// base lists are cut down to methods, or to methods without a matching signature.
			IDictionaryEnumerator demerator = Dictionary.GetEnumerator();
			while (demerator.MoveNext())
			{
				if (demerator.Value != null)
				{
					ArrayList Value = (ArrayList)demerator.Value;
					IEnumerator ienmValue = Value.GetEnumerator();
					while (ienmValue.MoveNext())
					{
						if (ienmValue.Current != null)
						{
							IMember Member = ienmValue.Current as IMember;
							if (Member != null)
							{
								ClassBaseCollection baseTypes = new ClassBaseCollection();
								CollectBaseClasses(Member.Parent as IClassBase, baseTypes , CaseSensitive);

								if (Member is IConstant || Member is IField || Member is IProperty || Member is IEvent || Member is IType || Member is IEnumMember)
								{
									// Removing entries changes the dictionary being enumerated, so
									// the method returns instead of moving the outer enumerator
									// on.
									if (RemoveHiddenMembers(Dictionary, baseTypes, CaseSensitive))
									{
										demerator = Dictionary.GetEnumerator();
										return;
									}
								}
								else if (Member is IMethod)
								{
									// The || short-circuits, so RemoveOverrideMethod runs only
									// when RemoveHiddenMethod removed nothing. Example: Derived.M
									// with Base holding [field M, method M] loses only the field.
									// With Base holding just method M and CompareSignature true,
									// that method is removed and Base's list is left empty.
									if (RemoveHiddenMethod(Dictionary, baseTypes, CaseSensitive) || RemoveOverrideMethod((IMethod)Member, Dictionary, baseTypes, CaseSensitive))
									{
										ienmValue = Value.GetEnumerator();
									}
								}
								return;
							}
							// An item that is not an IMember but is an IType has its parent's
							// base-type entries removed. The item list is then restarted and the
							// loop carries on.
							IType type = ienmValue.Current as IType;
							if (type != null)
							{
								ClassBaseCollection baseTypes = new ClassBaseCollection();
								CollectBaseClasses(type.Parent as IClassBase, baseTypes , CaseSensitive);
								if (RemoveHiddenMembers(Dictionary, baseTypes , CaseSensitive))
								{
									ienmValue = Value.GetEnumerator();
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// remove hidden members
		/// </summary>
		/// <param name="Dictionary"></param>
		/// <param name="baseTypes"></param>
		/// <returns></returns>
		private static bool RemoveHiddenMembers(MemberLookupDictionary Dictionary, ClassBaseCollection baseTypes , bool CaseSensitive)
		{
			// Returns true when at least one base-type entry was removed. A null or empty base
			// list removes nothing.
			bool r = false;
			if (baseTypes != null)
			{
				if (baseTypes.Count > 0)
				{
					int btc = baseTypes.Count;
					for ( int c = 0 ; c < btc; c++)
					{
						IClassBase type = baseTypes[c];
						if (Dictionary.Contains(type))
						{
							Dictionary.Remove(type);
							r = true;
						}
					}
				}
			}
			return r;
		}

		/// <summary>
		/// remove hidden method
		/// </summary>
		/// <param name="Dictionary"></param>
		/// <param name="baseTypes"></param>
		/// <returns></returns>
		private static bool RemoveHiddenMethod(MemberLookupDictionary Dictionary , ClassBaseCollection baseTypes, bool CaseSensitive)
		{
			bool r = false;
			if (baseTypes != null)
			{
				if (baseTypes.Count > 0)
				{
					int btc = baseTypes.Count;
					for (int c = 0; c < btc; c++)
					{
						IClassBase type = baseTypes[c];
						// After each removal the enumerator restarts, since an ArrayList
						// enumerator fails once its list changes. Items already checked are simply
						// seen again. Example: [field F, method M, property P] becomes [M] after
						// two restarts.
						if (Dictionary.Contains(type))
						{
							ArrayList value = Dictionary[type] as ArrayList;
							IEnumerator enumerator = value.GetEnumerator();
							while (enumerator.MoveNext())
							{
								if (enumerator.Current != null)
								{
									if (!(enumerator.Current is IMethod))
									{
										value.Remove(enumerator.Current);
										r = true;
										enumerator = value.GetEnumerator();
									}
								}
							}
						}
					}
				}
			}
			return r;
		}

		/// <summary>
		/// remove override method
		/// </summary>
		/// <param name="method"></param>
		/// <param name="Dictionary"></param>
		/// <param name="baseTypes"></param>
		/// <returns></returns>
		private static bool RemoveOverrideMethod(IMethod method , MemberLookupDictionary Dictionary, ClassBaseCollection baseTypes, bool CaseSensitive)
		{
			bool r = false;
			if (baseTypes != null)
			{
				if (baseTypes.Count > 0)
				{
					int btc = baseTypes.Count;
					for (int c = 0; c < btc; c++)
					{
						IClassBase type = baseTypes[c];
						// Same restart pattern as RemoveHiddenMethod. Here a base method is
						// removed when its CompareSignature with the derived method is true, and
						// non-methods are left in place.
						if (Dictionary.Contains(type))
						{
							ArrayList value = Dictionary[type] as ArrayList;
							IEnumerator enumerator = value.GetEnumerator();
							while (enumerator.MoveNext())
							{
								if (enumerator.Current != null)
								{
									if (enumerator.Current is IMethod)
									{
										IMethod vmethod = enumerator.Current as IMethod;
										if (method.CompareSignature(vmethod))
										{
											value.Remove(vmethod);
											r = true;
											enumerator = value.GetEnumerator();
										}
									}
								}
							}
						}
					}
				}
			}
			return r;
		}

		/// <summary>
		/// get base types
		/// </summary>
		/// <param name="typeObject"></param>
		/// <param name="collection"></param>
		internal static void CollectBaseClasses(IClassBase typeObject, ClassBaseCollection collection , bool isCaseSensitive)
		{
			// A null type adds nothing.
			if (typeObject == null)
				return;

			IClassInterface _type = typeObject as IClassInterface;
			if ((object)_type != null)
			{
				if (_type.ClassType == ClassType.Class)
				{
					if (_type.BaseClasses != null)
					{
						if (_type.BaseClasses.Count == 0 && _type.FullyQualifiedName != "System.Object")
						{
							IParserService parserService = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
							// A class without bases, System.Object itself aside (HasBaseType would
							// recurse on it without end), gets System.Object added to its own
							// BaseClasses list. This changes the shared model object, so later
							// lookups see the added entry.
							_type.BaseClasses.Add(parserService.GetSystemClass("System.Object" , isCaseSensitive));
						}
					}
				}
				// Depth-first: each direct base is added, then its own bases, so an ancestor
				// reached by two paths appears more than once. A base that is the type itself is
				// skipped so self-reference cannot recurse forever.
				ClassCollection boclass = _type.BaseClasses;
				int boc = boclass.Count;
				for (int i = 0; i < boc; i++)
				{
					IClassInterface vinterface = boclass[i];
					if ((object)vinterface != (object)typeObject)
					{
						collection.Add(vinterface);
						CollectBaseClasses(vinterface , collection , isCaseSensitive);
					}
				}
				return;
			}
			else if (typeObject is ITypeParameter)
			{
				// A type parameter gets System.Object, an enum System.Enum and a delegate
				// System.Delegate. These system classes are added without walking their own bases
				// here.
				IParserService parserService = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
				collection.Add(parserService.GetSystemClass("System.Object", isCaseSensitive));
				return;
			}
			else if (typeObject is IEnum)
			{
				IParserService parserService = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
				collection.Add(parserService.GetSystemClass("System.Enum", isCaseSensitive));
				return;
			}
			else if (typeObject is IDelegate)
			{
				IParserService parserService = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
				collection.Add( parserService.GetSystemClass("System.Delegate" ,isCaseSensitive));
			}
              
		}
		#endregion
		#region  InternalGetMemberInType

		/// <summary>
		/// internal get member in type
		/// </summary>
		/// <param name="type"></param>
		/// <param name="memberName"></param>
		/// <param name="m"></param>
		/// <param name="project"></param>
		/// <param name="isObproject"></param>
		/// <param name="CaseSensitive"></param>
		/// <param name="searchOnlyInBaseType"></param>
		private static void InternalGetMemberInType(IType type, string memberName , MemberLookupDictionary m , IProject project , bool isObproject , bool CaseSensitive , bool searchOnlyInBaseType)
		{
			// The type itself is searched first, with a null context type for the visibility
			// checks, and then each collected base. Each base call collects its own bases again,
			// so ancestors are visited repeatedly. The m.Contains guard in
			// BaseInternalGetClassMemberInType keeps a class from getting a second entry.
			BaseInternalGetMemberInType(null, type, memberName, m, project, isObproject, CaseSensitive, searchOnlyInBaseType);
			ClassBaseCollection types = new ClassBaseCollection();
			CollectBaseClasses(type as IClassBase, types , CaseSensitive);
			if (types != null)
			{
				for (int i = 0 , ic = types.Count; i < ic ; i ++)
				{
					IClassBase baseType = types[i];
					InternalGetMemberInType(baseType , memberName , m , project , isObproject , CaseSensitive , searchOnlyInBaseType );
				}
			}
		}

		/// <summary>
		/// check generic interfaces
		/// </summary>
		/// <param name="testInterface"></param>
		/// <param name="CaseSensitive"></param>
		/// <returns></returns>
		private static IClassInterface CheckGenericInterfaces(IClassInterface testInterface , bool CaseSensitive )
		{
			// Refreshes testInterface's base classes, then returns the first direct base whose
			// Name equals testInterface's DisplayName. Returns null when the display name is null
			// or no base matches.
			string typename = testInterface.DisplayName;
			if (typename != null)
			{
				int @validateCode = typename.GetHashCode();

				IParserService parserService = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
				parserService.UpdateBaseClasses(testInterface, CaseSensitive);
				ClassCollection interfaces = testInterface.BaseClasses;
				if (interfaces != null)
				{
					for (int i = 0, ic = interfaces.Count; i < ic; i++)
					{
						IClassInterface tmp = interfaces[i];
						string iTypename = tmp.Name;
						if (iTypename != null)
						{
							// The hash of the name is compared first as a cheap filter, and only
							// names with an equal hash reach the full string comparison. The same
							// hash-then-compare pattern is used for every member kind in
							// BaseInternalGetClassMemberInType, which skips the hash when case is
							// ignored.
							if (iTypename.GetHashCode() == @validateCode)
							{
								// This comparison honours CaseSensitive, but only names that
								// passed the hash check above reach it, whatever the flag.
								if (string.Compare(iTypename, typename, CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
								{
									return tmp;
								}
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// base internal get member in type
		/// </summary>
		/// <param name="type"></param>
		/// <param name="typeObject"></param>
		/// <param name="memberName"></param>
		/// <param name="m"></param>
		/// <param name="project"></param>
		/// <param name="isObProject"></param>
		/// <param name="CaseSensitive"></param>
		/// <param name="searchOnlyInBaseType"></param>
		private static void BaseInternalGetMemberInType(IType type, IType typeObject, string memberName, MemberLookupDictionary m, IProject project, bool isObProject, bool CaseSensitive, bool searchOnlyInBaseType)
		{
			// Dispatches on the kind of typeObject; any other kind adds nothing. type is only the
			// context passed on to the visibility checks.
			IClassInterface testClass = typeObject as IClassInterface;
			if (testClass != null)
			{
				BaseInternalGetClassMemberInType(type, testClass, memberName, m, project, isObProject, CaseSensitive, searchOnlyInBaseType);
				return;
			}

			IEnum @enum = typeObject as IEnum;
			if (@enum != null)
			{
				BaseInternalGetEnumMemberInType(type, @enum, memberName, m, CaseSensitive);
				return;
			}

			IDelegate @delegate = typeObject as IDelegate;
			if (@delegate != null)
			{
				BaseInternalGetDelegateMemberInType(type, @delegate, memberName, m, CaseSensitive);
				return;
			}
		}

		/// <summary>
		/// base internal get class member in type
		/// </summary>
		/// <param name="type"></param>
		/// <param name="testClass"></param>
		/// <param name="memberName"></param>
		/// <param name="m"></param>
		/// <param name="project"></param>
		/// <param name="isObProject"></param>
		/// <param name="CaseSensitive"></param>
		/// <param name="searchOnlyInBaseType"></param>
		private static void BaseInternalGetClassMemberInType(IType type , IClassInterface testClass, string memberName, MemberLookupDictionary m, IProject project, bool isObProject, bool CaseSensitive, bool searchOnlyInBaseType)
		{

			// Skipping a class already in m stops the same class being searched twice when it is
			// reached through several inheritance paths. A null memberName adds nothing.
			if (m.Contains(testClass) || memberName == null)
			{
				return;
			}
			ArrayList member = new ArrayList();
			// name is the hash of memberName, used as the quick filter in the loops below when
			// CaseSensitive is true.
			int name = memberName.GetHashCode();

			// searchOnlyInBaseType turns off every kind but methods, in the starting type as well
			// as in its bases.
			if (!searchOnlyInBaseType)
			{
				ConstantCollection testClassConstants = testClass.Constants;
				int cc = testClassConstants.Count;
				for (int i = 0; i < cc; i++)
				{
					IConstant constant = testClassConstants[i];
					string tcName = constant.Name;
					if (tcName != null)
					{
						// When case is ignored the hash filter is skipped, since names that differ
						// only in case, such as Count and count, need not share a hash.
						if (!CaseSensitive || tcName.GetHashCode() == name)
						{
							if (string.Compare(tcName, memberName , CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase ) == 0)
							{
								if (ExpressionLookup.IsMemberVisible(type, constant))
								{
									int bf = member.Add(constant);
								}
							}
						}
					}
				}
			}

			if (!searchOnlyInBaseType)
			{
				FieldCollection testClassFields = testClass.Fields;
				int fvc = testClassFields.Count;
				for (int i = 0; i < fvc; i++)
				{
					IField field = testClassFields[i];
					// With isObProject set, only static fields qualify. Methods and properties
					// below keep the same rule, while constants, operators, events and indexers do
					// not.
					if (!isObProject || field.IsStatic)
					{
						string fName = field.Name;
						if (fName != null)
						{
							if (!CaseSensitive || fName.GetHashCode() == name)
							{
								if (string.Compare(fName, memberName , CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
								{
									if (ExpressionLookup.IsMemberVisible(type, field))
									{
										int br = member.Add(field);
									}
								}
							}
						}
					}
				}
			}

			MethodCollection methods = testClass.Methods;
            int tmc = methods.Count;
			for (int i = 0; i < tmc; i++)
			{
				IMethod method = methods[i];
				if (!isObProject || method.IsStatic)
				{
					// Method names come from GetMethodName with the project, which may be null,
					// rather than from the Name property.
					string name1 = method.GetMethodName(project);
					if (name1 != null)
					{
						if (!CaseSensitive || name1.GetHashCode() == name)
						{
							if (string.Compare(name1, memberName , CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
							{
								if (ExpressionLookup.IsMemberVisible(type, method))
								{
									int cd = member.Add(method);
								}
							}
						}
					}
				}
			}

			if (!searchOnlyInBaseType)
			{
				PropertyCollection properties = testClass.Properties;
				int pc = properties.Count;
				for (int i = 0; i < pc; i++)
				{
					IProperty property = properties[i];
					if (!isObProject || property.IsStatic)
					{
						string pName = property.Name;
						if (pName != null)
						{
							if (!CaseSensitive || pName.GetHashCode() == name)
							{
								if (string.Compare(pName, memberName , CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
								{
									if (ExpressionLookup.IsMemberVisible(type, property))
									{
										int cp = member.Add(property);
									}
								}
							}
						}
					}
				}
			}

			if (!searchOnlyInBaseType)
			{
				OperatorCollection operators = testClass.Operators;
				int oc = operators.Count;
				for (int i = 0; i < oc; i++)
				{
					IOperator op = operators[i];

					string name1 = op.Name;
					if (name1 != null)
					{
						if (!CaseSensitive || name1.GetHashCode() == name)
						{
							if (string.Compare(name1, memberName , CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase ) == 0)
							{
								if (ExpressionLookup.IsMemberVisible(type, op))
								{
									int da = member.Add(op);
								}
							}
						}
					}
				}
			}

			if (!searchOnlyInBaseType)
			{
				EventCollection events = testClass.Events;
				int ec = events.Count;
				for (int i = 0; i < ec; i++)
				{
					IEvent evt = events[i];
					string name1 = evt.Name;
					if (name1 != null)
					{
						if (!CaseSensitive || name1.GetHashCode() == name)
						{
							if (string.Compare(name1, memberName , CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase ) == 0)
							{
								if (ExpressionLookup.IsMemberVisible(type, evt))
								{
									int dl = member.Add(evt);
								}
							}
						}
					}
				}
			}

			if ( !searchOnlyInBaseType)
			{
				IndexerCollection indexers = testClass.Indexers;
				int ic = indexers.Count;
				for (int i = 0; i < ic; i++)
				{
					IIndexer indexer = indexers[i];
					// Indexers use an exact ordinal match with no hash filter, whatever
					// CaseSensitive says.
					if (string.Equals(indexer.Name, memberName))
					{
						if (ExpressionLookup.IsMemberVisible(type, indexer))
						{
							int ds = member.Add(indexer);
						}
					}
				}
			}

			// Only a non-empty list is stored, so each entry starts out holding at least one
			// match.
			if (member.Count > 0)
			{
				m.Add(testClass, member);
			}

		}

		/// <summary>
		/// base internal get enum member in type
		/// </summary>
		/// <param name="type"></param>
		/// <param name="typeObject"></param>
		/// <param name="memberName"></param>
		/// <param name="m"></param>
		/// <param name="CaseSensitive"></param>
		private static void BaseInternalGetEnumMemberInType(IType type , IEnum typeObject , string memberName , MemberLookupDictionary m  , bool CaseSensitive )
		{
			// Enum members are matched by name alone, with no visibility check and no hash filter.
			ArrayList member = new ArrayList();
			EnumMemberCollection testEnumMembers = typeObject.Members;
			int tmc = testEnumMembers.Count;
			for (int i = 0; i < tmc; i++)
			{
				IEnumMember mem = testEnumMembers[i];
				if (string.Compare(mem.Name, memberName ,CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
				{
					int s = member.Add(mem);
				}
			}
			if (member.Count > 0)
			{
				m.Add(typeObject, member);
			}
		}

		/// <summary>
		/// base internal get delegate member in type
		/// </summary>
		/// <param name="type"></param>
		/// <param name="typeObject"></param>
		/// <param name="memberName"></param>
		/// <param name="m"></param>
		/// <param name="CaseSensitive"></param>
		private static void BaseInternalGetDelegateMemberInType(IType type, IDelegate typeObject, string memberName, MemberLookupDictionary m, bool CaseSensitive)
		{
			ArrayList member = new ArrayList();
			// Only the delegate's invoke method can match, compared by its Name under the
			// CaseSensitive rule.
			if (string.Compare(typeObject.InvokeMethod.Name, memberName , CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
			{
				int o = member.Add(typeObject.InvokeMethod);
			}
			if (member.Count > 0)
			{
				m.Add(typeObject, member);
			}
		}
		#endregion
	}
}
