/*
 * Resolves an expression's value and return type by looking up members of a type through
 * MemberLookupHelper, writing results into the expression's Value, ReturnType and the last
 * identifier's Definition. ResolveExpression takes one of three paths. A lone element-access inner
 * expression on a class goes to an indexer lookup. A single identifier is looked up on the given
 * type, or on the first base class when none is given, and a collection of candidates is narrowed
 * to one member. An empty identifier list resolves a member named after the class, walking up the
 * base chain through GetBaseClass until a lookup succeeds.
 */
using System;
using System.Collections;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Refactoring.ExpressionEvaluator;

namespace ExpressionEvaluatorSupport
{
	/// <summary>
	/// Callback functions to resolve <see cref="IIdentifier"/> in expression.
	/// </summary>
	internal sealed class ExpressionResolver
	{
		#region Constants

		/// <summary>
		/// Compared case-insensitively with the last identifier; on a system class in a Visual
		/// Basic project that name is looked up as STR_CONSTRUCTOR_IDENTIFIER instead.
		/// </summary>
		private const string STR_INVALID_SYNTAX = "new";

        /// <remarks>
        /// Dummy constructor!
        /// </remarks>
        private const string STR_CONSTRUCTOR_IDENTIFIER = "#ctor";
		#endregion

		#region ResolveExpression

		/// <summary>
		/// Resolve an <see cref="IIdentifier"/> expression.
		/// </summary>
		/// <param name="expression">Identifier expression to be resolved.</param>
		/// <param name="type">Type.</param>
		/// <param name="useCache">use cache?</param>
		internal static void ResolveExpression(IExpression expression, IType type, bool useCache)
		{
			// cls is null when the parent type is not an IClassInterface, and then the indexer
			// path is skipped entirely.
			IClassInterface cls = expression.ParentType as IClassInterface;
			ExpressionCollection innerExpressions = expression.InnerExpressions;
			//Resolve Indexer
			if (cls != null)
			{
				if (innerExpressions != null && innerExpressions.Count == 1)
				{
					// The indexer path returns here whether or not an indexer was found, so an
					// element access never falls through to identifier lookup.
					if (innerExpressions[0].ExpressionType.Equals(ExpressionType.ElementAccess))
					{
                        IIndexer indexer = IndexerLookup.FindApplicableIndexer(cls,
                            innerExpressions[0], useCache);
						if (indexer != null &&
							indexer.Parent != null &&
							indexer.Parent.TypeDeclarations != null &&
							indexer.ReturnType != null)
						{
							// The type declaration is picked by the indexer's own project file, so
							// the return type is bound in the scope of the file that declares the
							// indexer.
							ITypeDeclaration typeDecl = indexer.Parent.TypeDeclarations[indexer.ProjectFile.FullName];
							expression.Value = indexer.ReturnType.FindType(typeDecl, indexer, useCache, true);
							expression.ReturnType = indexer.ReturnType;
						}
						return;
					}
				}
			}
			//Resolve single identifier
			if (expression.Identifiers != null)
			{
				if (expression.Identifiers.Count == 1)
				{
					// With no type given, the lookup target is the first entry of the parent
					// class's base list after the parser service refreshes it; an empty list ends
					// resolution with nothing set.
					IType baseClass = type;
					if (type == null)
					{
						IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
						parserService.UpdateBaseClasses(cls, useCache);
						if (cls.BaseClasses != null) {
							if (cls.BaseClasses.Count == 0)
							{
								return;
							}
						}
						baseClass = cls.BaseClasses[0];
					}
					
					string identifier = expression.Identifiers.LastItem.Name;

					// The mapping applies only to system classes in Visual Basic, so "New" or
					// "NEW" both become "#ctor" there, while elsewhere "new" is looked up as
					// written.
					if (baseClass is ISystemClass) {
                        if (identifier.ToLower().Equals(STR_INVALID_SYNTAX))
                        {
							if (expression.Unit.Project.Language.Equals(ProjectLanguage.VisualBasic))
                            {
                                identifier = STR_CONSTRUCTOR_IDENTIFIER;
                            }
						}
					}

					object definition = MemberLookupHelper.LookupMember(baseClass,
                        identifier, useCache);
					// A failed Visual Basic lookup retries without an "Event" suffix, e.g.
					// "ClickEvent" is retried as "Click"; the length check ensures a non-empty
					// name remains after trimming.
					if (definition == null)
					{
						//in VB automatically generated Event-Methods are not contained in ClassContent property
						if (expression.Unit.Project.Language.Equals(ProjectLanguage.VisualBasic))
						{
							if (identifier.Length > "Event".Length)
							{
								if (identifier.ToLower().EndsWith("event"))
								{
									definition = MemberLookupHelper.LookupMember(baseClass, identifier.Substring(0, identifier.Length - "Event".Length), useCache);
								}
							}
						}
					}

					if (definition == null)
					{
						return;
					}

					// A method group is wrapped in a single ExpressionResult inside an ArrayList,
					// and that same list becomes both Value and the last identifier's Definition.
					if (definition is MethodCollection)
					{
						MethodCollection mc = definition as MethodCollection;
						ArrayList mcAList = new ArrayList(mc.Count);

						ExpressionResult result = new ExpressionResult(expression, expression.Identifiers.LastItem, mc, mc);
						mcAList.Add(result);
                        IIdentifier lastIdentifier = expression.Identifiers.LastItem;
                        expression.Value = mcAList;
                        lastIdentifier.Definition = mcAList;
						return;
					}
					// Definition gets the raw lookup result before any narrowing below, so it can
					// keep a whole collection while Value ends up as a single member's return
					// type.
					expression.Identifiers.LastItem.Definition = definition;
                    // Types and property or indexer collections become the value directly, without
                    // picking a single member.
                    if (definition is IType ||
                        definition is MethodCollection ||
                        definition is PropertyCollection ||
                        definition is IndexerCollection)
					{
						expression.Value = definition;
						return;
					}
					if (definition is FieldCollection ||
                        definition is ConstantCollection ||
                        definition is EventCollection ||
                        definition is OperatorCollection)
					{
						string projectFileName = expression.ProjectFile.FullName;
						FieldCollection fc = definition as FieldCollection;
						//Prefer the member declared in the same source file as the invocation.
						if (fc != null)
						{
							// The loops keep the first member whose project file matches the
							// calling file; if none matches, the first member that has a project
							// file is kept.
							for (int i = fc.Count, j = 0; j < i; j++)
							{
								IField field = fc[j];
								if (field.ProjectFile != null)
								{
									// definition still equals the collection only until the first
									// member with a project file is seen, so this records that
									// member as the fallback without overwriting it on later
									// iterations.
									if (definition == (object)fc) definition = field;
									if (field.ProjectFile.FullName.Equals(projectFileName))
									{
										definition = field;
										break;
									}
								}
							}
						}
						// Each later block casts the possibly already narrowed definition, so once
						// an earlier loop has picked a member, the remaining casts yield null and
						// their loops are skipped.
						ConstantCollection cc = definition as ConstantCollection;
						if (cc != null)
						{
							for (int i = cc.Count, j = 0; j < i; j++)
							{
								IConstant constant = cc[j];
								if (constant.ProjectFile != null)
								{
									if (definition == (object)cc) definition = constant;
									if (constant.ProjectFile.FullName.Equals(projectFileName))
									{
										definition = constant;
										break;
									}
								}
							}
						}
						EventCollection ec = definition as EventCollection;
						if (ec != null)
						{
							for (int i = ec.Count, j = 0; j < i; j++)
							{
								IEvent event2 = ec[j];
								if (event2.ProjectFile != null)
								{
									if (definition == (object)ec) definition = event2;
									if (event2.ProjectFile.FullName.Equals(projectFileName))
									{
										definition = event2;
										break;
									}
								}
							}
						}
						OperatorCollection oc = definition as OperatorCollection;
						if (oc != null)
						{
							for (int i = oc.Count, j = 0; j < i; j++)
							{
								IOperator opr = oc[j];
								if (opr.ProjectFile != null)
								{
									if (definition == (object)oc) definition = opr;
									if (opr.ProjectFile.FullName.Equals(projectFileName))
									{
										definition = opr;
										break;
									}
								}
							}
						}
					}

					// A narrowed member's value is its return type resolved in the scope of its
					// declaring file, as in the indexer path.
					if (definition is IMember)
					{
						IMember member = (IMember)definition;
						if (member.Parent != null &&
							member.Parent.TypeDeclarations != null &&
							member.ReturnType != null)
						{
							ITypeDeclaration typeDecl = member.Parent.TypeDeclarations[member.ProjectFile.FullName];
							expression.Value = member.ReturnType.FindType(typeDecl, member, useCache, true);
							expression.ReturnType = member.ReturnType;
						}
						return;
					}
					// Only IMethod entries of an ArrayList result are gathered into the
					// MethodCollection; any other entries are dropped.
					if (definition is ArrayList)
					{
						ArrayList resultContainers = definition as ArrayList;
						int count = resultContainers.Count;
						MethodCollection methodCollection = new MethodCollection(count);
						for (int i = 0; i < count; i++)
						{
							if (resultContainers[i] is IMethod)
							{
								methodCollection.Add(resultContainers[i] as IMethod);
							}
						}
						expression.Value = methodCollection;
						return;
					}
					return;
				}
			}

			// An empty identifier list is resolved by looking up a member named after the class,
			// or "#ctor" on system classes; Visual Basic instead stores the given type itself as
			// the value.
			if (expression.Identifiers != null && expression.Identifiers.Count == 0)
			{
                if (expression.ProjectFile.Project.Language.Equals(ProjectLanguage.VisualBasic))
				{
					expression.Value = (object)type;
					return;
				}

				IClassInterface baseCls = type as IClassInterface;
				if (type == null) {
					IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
					parserService.UpdateBaseClasses(cls, useCache);
					if (cls.BaseClasses != null) {
						if (cls.BaseClasses.Count == 0)
						{
							return;
						}
					}

					baseCls = GetBaseClass(cls);
					if (baseCls != null)
					{
						// Lookup starts at the first class-type base and climbs one level per
						// iteration while nothing is found and the current base has bases, e.g.
						// for C : B : A it tries B, then A.
						expression.Value = MemberLookupHelper.LookupMember(baseCls,
							(baseCls is ISystemClass) ? STR_CONSTRUCTOR_IDENTIFIER : baseCls.Name, useCache);
						while (expression.Value == null && baseCls.BaseClasses.Count > 0)
						{
							baseCls = GetBaseClass(baseCls);
							expression.Value = MemberLookupHelper.LookupMember(baseCls,
								(baseCls is ISystemClass) ? STR_CONSTRUCTOR_IDENTIFIER : baseCls.Name, useCache);
						}
					}
				} else {
					// With a type given there is no base walk: only that type's member named after
					// itself is tried.
					expression.Value = MemberLookupHelper.LookupMember(baseCls, baseCls.Name, useCache);
				}
			}
		}
		#endregion

		#region GetBaseClass
		/// <summary>
		/// Get class (or interface) from base classes.
		/// </summary>
		/// <param name="clsIntf">base class</param>
		/// <returns>class (or interface)</returns>
		private static IClassInterface GetBaseClass(IClassInterface clsIntf)
		{
			// Returns the first base whose ClassType is Class, e.g. bases [I1, C1] with I1 an
			// interface gives C1.
			ClassCollection bases = ((IClassBase)clsIntf).BaseClasses;
			int count = bases.Count;
			int i = 0;
			for (; i < count; i++)
			{
				if (bases[i].ClassType.Equals(ClassType.Class))
				{
					break;
				}
			}
			// When no base is a class, the last entry is returned.
			return bases[i < count ? i : count - 1];
		}
		#endregion
	}
}
