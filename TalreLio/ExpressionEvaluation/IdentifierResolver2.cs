/*
 * Resolves an identifier to a member of a given type or, when no type is passed, of the first base
 * class of the enclosing class. The results go into expression.Value, ReturnType and the last
 * identifier's Definition. Three shapes are handled in order: a single element access on the
 * enclosing class (indexer lookup), exactly one identifier (member lookup with Visual Basic
 * adjustments and narrowing of same-named members), and no identifiers at all (constructor lookup
 * up the base chain). Before base classes are read, the parser service refreshes them.
 */
using System;
using System.Collections;
using System.Globalization;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Refactoring.ExpressionEvaluator;

namespace ExpressionEvaluation
{
	internal sealed class IdentifierResolver2
	{
		/// <summary>
		/// Visual Basic writes constructor calls as "New", while system classes list their
		/// constructors under ConstructorName.
		/// </summary>
		private const string NewKeyword = "new";
		private const string ConstructorName = "#ctor";

		///<summary>
		/// Resolves an identifier against the given type or the base class of the parent type.
		/// </summary>
		///<param name="expression">The expression.</param>
		///<param name="type">The type to search, or null to search the base class.</param>
		///<param name="isCaseSensitive">true for case-sensitive evaluation; otherwise, false.</param>
		internal static void ResolveIdentifier(IExpression expression, IType type, bool isCaseSensitive)
		{
			IClassInterface parentClass = expression.ParentType as IClassInterface;
			ExpressionCollection innerExpressions = expression.InnerExpressions;

			// Indexer path: returns whether or not an indexer is found, so the identifier branches
			// never run for element access.
			if(parentClass != null && innerExpressions != null && innerExpressions.Count == 1 &&
			   innerExpressions[0].ExpressionType == ExpressionType.ElementAccess)
			{
				IIndexer indexer = IndexerResolver.FindIndexer(parentClass, innerExpressions[0], isCaseSensitive);

				if(indexer != null && indexer.Parent != null &&
				   indexer.Parent.TypeDeclarations != null && indexer.ReturnType != null)
				{
					// The indexer's return type is resolved in its declaring type's declaration
					// for the indexer's own file, not the caller's.
					ITypeDeclaration indexerDeclaration =
						indexer.Parent.TypeDeclarations[indexer.ProjectFile.FullName];

					expression.Value =
						indexer.ReturnType.FindType(indexerDeclaration, indexer, isCaseSensitive, true);
					expression.ReturnType = indexer.ReturnType;
				}

				return;
			}

			if(expression.Identifiers != null && expression.Identifiers.Count == 1)
			{
				IType searchType = type;

				// A null type means the base class is searched. UpdateBaseClasses must run first
				// so BaseClasses is current before it is read.
				if(type == null)
				{
					IParserService parserService = (IParserService)
						ServiceManager.Services.GetService(typeof(IParserService));

					parserService.UpdateBaseClasses(parentClass, isCaseSensitive);

					// Without any base class there is nothing to search.
					if(parentClass.BaseClasses == null || parentClass.BaseClasses.Count == 0)
						return;

					// Only the first listed base is searched here, whatever its kind.
					searchType = parentClass.BaseClasses[0];
				}

				string name = expression.Identifiers.LastItem.Name;

				// Example: "New" or "new" on a system class in Visual Basic becomes "#ctor".
				if(searchType is ISystemClass &&
				   name.ToLower(CultureInfo.InvariantCulture) == NewKeyword &&
				   expression.Unit.Project.Language == ProjectLanguage.VisualBasic)
					name = ConstructorName;

				object member = MemberResolver.FindMember(searchType, name, isCaseSensitive);

				// the backing field of an event carries the "Event" suffix
				if(member == null &&
				   expression.Unit.Project.Language == ProjectLanguage.VisualBasic &&
				   name.Length > "Event".Length && name.ToLower().EndsWith("event"))
				{
					// Example: "ClickEvent" misses, then "Click" is looked up instead.
					member = MemberResolver.FindMember(searchType,
						name.Substring(0, name.Length - "Event".Length), isCaseSensitive);
				}

				if(member == null)
					return;

				// An overload group is wrapped in a single ExpressionResult inside an ArrayList.
				// Both Value and Definition share that list.
				if(member is MethodCollection)
				{
					MethodCollection methods = member as MethodCollection;
					ArrayList results = new ArrayList(methods.Count);

					results.Add(new ExpressionResult(expression, expression.Identifiers.LastItem, methods, methods));

					IIdentifier lastIdentifier = expression.Identifiers.LastItem;
					expression.Value = results;
					lastIdentifier.Definition = results;
					return;
				}

				// Definition is set to the found member, which may still be a collection here.
				expression.Identifiers.LastItem.Definition = member;

				if(member is IType || member is MethodCollection ||
				   member is PropertyCollection || member is IndexerCollection)
				{
					expression.Value = member;
					return;
				}

				// Among same-named fields, constants, events or operators, the one declared in the
				// current file is preferred. If none matches, the first one that has a project file
				// is kept.
				if(member is FieldCollection || member is ConstantCollection ||
				   member is EventCollection || member is OperatorCollection)
				{
					// For each collection type, the first member with a project file is taken as a
					// fallback, and a member from this file ends the loop. Example: fields from
					// A.cs and B.cs while evaluating B.cs selects the B.cs field. Once member is
					// replaced by a single item, the later "as" casts yield null, so only one loop
					// does work.
					string fileName = expression.ProjectFile.FullName;

					FieldCollection fields = member as FieldCollection;

					if(fields != null)
					{
						for(int i = 0, count = fields.Count; i < count; ++i)
						{
							IField field = fields[i];

							if(field.ProjectFile != null && member == (object)fields)
								member = field;

							if(field.ProjectFile != null && field.ProjectFile.FullName == fileName)
							{
								member = field;
								break;
							}
						}
					}

					ConstantCollection constants = member as ConstantCollection;

					if(constants != null)
					{
						for(int i = 0, count = constants.Count; i < count; ++i)
						{
							IConstant constant = constants[i];

							if(constant.ProjectFile != null && member == (object)constants)
								member = constant;

							if(constant.ProjectFile != null && constant.ProjectFile.FullName == fileName)
							{
								member = constant;
								break;
							}
						}
					}

					EventCollection events = member as EventCollection;

					if(events != null)
					{
						for(int i = 0, count = events.Count; i < count; ++i)
						{
							IEvent eventMember = events[i];

							if(eventMember.ProjectFile != null && member == (object)events)
								member = eventMember;

							if(eventMember.ProjectFile != null && eventMember.ProjectFile.FullName == fileName)
							{
								member = eventMember;
								break;
							}
						}
					}

					OperatorCollection operators = member as OperatorCollection;

					if(operators != null)
					{
						for(int i = 0, count = operators.Count; i < count; ++i)
						{
							IOperator operatorMember = operators[i];

							if(operatorMember.ProjectFile != null && member == (object)operators)
								member = operatorMember;

							if(operatorMember.ProjectFile != null && operatorMember.ProjectFile.FullName == fileName)
							{
								member = operatorMember;
								break;
							}
						}
					}
				}

				// A single member's value is its return type, resolved in its declaring type's
				// declaration for the member's own project file. ProjectFile is read unchecked.
				if(member is IMember)
				{
					IMember resolvedMember = (IMember)member;
					IReturnType memberReturnType = resolvedMember.ReturnType;

					if(resolvedMember.Parent == null || resolvedMember.Parent.TypeDeclarations == null ||
					   memberReturnType == null)
						return;

					ITypeDeclaration memberDeclaration =
						resolvedMember.Parent.TypeDeclarations[resolvedMember.ProjectFile.FullName];

					expression.Value =
						memberReturnType.FindType(memberDeclaration, resolvedMember, isCaseSensitive, true);
					expression.ReturnType = memberReturnType;
					return;
				}

				// Only IMethod entries are kept; other list items are dropped.
				if(member is ArrayList)
				{
					ArrayList list = member as ArrayList;
					int count = list.Count;
					MethodCollection methods = new MethodCollection(count);

					for(int i = 0; i < count; ++i)
					{
						if(list[i] is IMethod)
							methods.Add(list[i] as IMethod);
					}

					expression.Value = methods;
				}

				return;
			}

			// No identifiers: the expression stands for a constructor call on the type or on a
			// base class.
			if(expression.Identifiers != null && expression.Identifiers.Count == 0)
			{
				if(expression.ProjectFile.Project.Language == ProjectLanguage.VisualBasic)
				{
					// Visual Basic takes the passed type itself, which is null when none was
					// given.
					expression.Value = type;
				}
				else
				{
					IClassInterface baseClass = type as IClassInterface;

					// Walks up class bases until a constructor is found. System classes list it as
					// "#ctor", source classes under the class name.
					if(type == null)
					{
						IParserService parserService = (IParserService)
							ServiceManager.Services.GetService(typeof(IParserService));

						parserService.UpdateBaseClasses(parentClass, isCaseSensitive);

						if(parentClass.BaseClasses == null || parentClass.BaseClasses.Count == 0)
							return;

						baseClass = GetBaseClass(parentClass);

						if(baseClass != null)
						{
							expression.Value = MemberResolver.FindMember(baseClass,
								baseClass is ISystemClass ? ConstructorName : baseClass.Name, isCaseSensitive);

							// Stops on a hit, when a class has no bases, or when no base is a
							// class.
							while(expression.Value == null && baseClass.BaseClasses.Count > 0)
							{
								baseClass = GetBaseClass(baseClass);

								if(baseClass == null)
									break;

								expression.Value = MemberResolver.FindMember(baseClass,
									baseClass is ISystemClass ? ConstructorName : baseClass.Name, isCaseSensitive);
							}
						}
					}
					else
					{
						expression.Value = MemberResolver.FindMember(baseClass, baseClass.Name, isCaseSensitive);
					}
				}
			}
		}

		///<summary>
		/// Gets the first base class that is a class.
		/// </summary>
		///<param name="classInterface">The class interface.</param>
		private static IClassInterface GetBaseClass(IClassInterface classInterface)
		{
			// If no base is a class, null is returned.
			ClassCollection baseClasses = classInterface.BaseClasses;
			// Linear scan. Example: bases [IFoo interface, Bar class] returns Bar.
			int count = baseClasses.Count;
			int index = 0;

			for(; index < count; ++index)
			{
				if(baseClasses[index].ClassType == ClassType.Class)
					break;
			}

			return index < count ? baseClasses[index] : null;
		}
	}
}
