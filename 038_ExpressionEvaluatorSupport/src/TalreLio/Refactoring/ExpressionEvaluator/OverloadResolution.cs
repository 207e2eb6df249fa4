/*
 * Chooses the method, property or indexer overload that fits a call's argument list. Each public
 * entry point first filters candidates by argument count, then matches each evaluated argument
 * against the resolved parameter types. For methods this runs first by exact type and then, where
 * needed, through the argument type's base classes; properties are matched in one pass that
 * searches base types. Arguments are evaluated through ExpressionEvaluator and the parser service
 * before matching, so their Value is set when types are compared. When type matching rejects every
 * candidate, the method and property lookups fall back to the first count-filtered candidate; the
 * indexer lookup does not.
 */
using System;
using System.Collections;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using ExpressionEvaluatorSupport;

namespace TalreLio.Refactoring.ExpressionEvaluator
{
	public sealed class OverloadResolution
	{
		#region OverloadResolution
		public OverloadResolution()
		{
		}
		#endregion
		#region ApplicableFunctionMethod
		/// <summary>
		/// Returns null only when no method takes this many arguments. A null argument list counts
		/// as zero arguments.
		/// </summary>
		public static IMethod ApplicableFunctionMethod(MethodCollection methods, IExpression argumentListExpression)
		{
			int argumentCount = argumentListExpression != null ? argumentListExpression.InnerExpressions.Count : 0;
			MethodCollection applicableMethods = new MethodCollection();

			// A lone extension method is returned without any count or type check.
			if (methods != null)
				if (methods.Count == 1)
					if (methods[0].IsExtension)
						return methods[0];
			
			applicableMethods = ApplicableFunctionMethods(methods, argumentCount);

			if (applicableMethods.Count == 1)
				return applicableMethods[0];

			if(applicableMethods.Count == 0)
				return null;

			// Keeps the count-filtered set so that the later base-type pass and the final fallback
			// can both use it.
			methods = applicableMethods;

			applicableMethods = ApplicableFunctionMethods(applicableMethods, argumentListExpression, false);
			
			// If more than one overload matches exactly, those are checked again with base types.
			// If none matches exactly, every count-filtered overload is checked with base types
			// instead.
			if (applicableMethods.Count > 1)
				applicableMethods = ApplicableFunctionMethods(applicableMethods, argumentListExpression, true);
			else if (applicableMethods.Count == 0)
				applicableMethods = ApplicableFunctionMethods(methods, argumentListExpression, true);

			if (applicableMethods.Count > 0)
			{
				// Prefers the first survivor whose fully qualified name does not contain "My."
				// after its first character. A survivor that is null or has a null name is
				// returned directly, and if every survivor is skipped the first one is returned.
				for (int i = 0, count = applicableMethods.Count; i < count; i++)
				{
					IMethod method = applicableMethods[i];
					if (method != null)
						if (method.FullyQualifiedName != null)
							if (method.FullyQualifiedName.IndexOf("My.") > 0)
								if (method.FullyQualifiedName.IndexOf('.') > 0)
									continue;
					return method;
				}
				return applicableMethods[0];
			}

			// Type matching rejected every overload, so the first count-filtered overload is
			// returned rather than null.
			return methods[0];
		}
		#endregion

		#region ApplicableFunctionProperty
		/// <summary>
		/// Uses the same staging as the method lookup, but with one type pass that searches base
		/// types. The argument list is dereferenced, so it must not be null here.
		/// </summary>
		public static IProperty ApplicableFunctionProperty(PropertyCollection properties, IExpression argumentListExpression)
		{
			int argumentCount = argumentListExpression.InnerExpressions.Count;
			PropertyCollection applicableProperties = new PropertyCollection();
			applicableProperties = ApplicableFunctionProperties(properties, argumentCount);

			if (applicableProperties.Count == 1)
				return applicableProperties[0];

			// No property takes this many arguments, so the first of all the given properties is
			// returned anyway.
			if(applicableProperties.Count == 0)
				return properties[0];

			properties = applicableProperties;
			applicableProperties = ApplicableFunctionProperties(applicableProperties, argumentListExpression);

			if (applicableProperties.Count > 0)
				return applicableProperties[0];

			return properties[0];
		}
		#endregion

		#region ApplicableFunctionIndexers
		/// <summary>
		/// Replaces the caller's collection with indexers whose parameter count equals the argument
		/// count exactly and whose parameters pass the modifier check. The result may be empty.
		/// </summary>
		public static void ApplicableFunctionIndexers(ref IndexerCollection indexers, IExpression argumentListExpression)
		{
			int argumentCount = argumentListExpression.InnerExpressions.Count;
			IndexerCollection applicableIndexers = ApplicableFunctionIndexers(indexers, argumentCount);
			applicableIndexers = ApplicableFunctionIndexers(applicableIndexers, argumentListExpression);
			indexers = applicableIndexers;
		}
		#endregion

		/// <summary>
		/// Keeps methods whose parameter count admits argumentCount. For example, f(a, b, optional
		/// c) has two leading required parameters and three in all, so 2 or 3 arguments pass, while
		/// f(a, params b) passes any count of 1 or more through the params rule.
		/// </summary>
		private static MethodCollection ApplicableFunctionMethods(MethodCollection methods, int argumentCount)
		{
			MethodCollection applicableMethods = new MethodCollection();

			for (int i = methods.Count, m = 0; m < i; m++)
			{
				IMethod method = methods[m];
				int parameterCount = method.Parameters.Count;

				// An extension method's first parameter is the receiver rather than an argument.
				// It is left out of the count, and receiverOffset (1 here, else 0) shifts every
				// later index past it.
				if (method.IsExtension && parameterCount > 0)
					parameterCount--;

				// Only leading non-optional parameters count as required; counting stops at the
				// first optional one.
				int requiredParameterCount = 0;
				int receiverOffset = method.Parameters.Count - parameterCount;
				while (requiredParameterCount < parameterCount && !method.Parameters[requiredParameterCount + receiverOffset].IsOptional)
					requiredParameterCount++;

				if (argumentCount >= requiredParameterCount && argumentCount <= parameterCount)
					applicableMethods.Add(method);
				else if (parameterCount > 0)
					if (method.Parameters[parameterCount - 1 + receiverOffset].IsParams && argumentCount >= parameterCount - 1)
						applicableMethods.Add(method);
			}

			return applicableMethods;
		}

		/// <summary>
		/// Checks Parameters first and, failing that, DeclarationParameters. A property that passes
		/// either check is added once.
		/// </summary>
		private static PropertyCollection ApplicableFunctionProperties(PropertyCollection properties, int argumentCount)
		{
			PropertyCollection applicableProperties = new PropertyCollection();

			for (int i = properties.Count, m = 0; m < i; m++)
			{
				IProperty property = properties[m];
				if (ParameterEvaluation(property.Parameters, argumentCount))
					applicableProperties.Add(property);
				else if (ParameterEvaluation(property.DeclarationParameters, argumentCount))
					applicableProperties.Add(property);
			}
			return applicableProperties;
		}

		/// <summary>
		/// Applies the same count rule as for methods, with no extension receiver to skip.
		/// </summary>
		private static bool ParameterEvaluation(ParameterCollection parameters, int argumentCount)
		{
			int parameterCount = parameters.Count;

			int requiredParameterCount = 0;

			while (requiredParameterCount < parameterCount && !parameters[requiredParameterCount].IsOptional)
				requiredParameterCount++;
			
			int requiredParameterCount1 = requiredParameterCount;

			if (argumentCount >= requiredParameterCount1 && argumentCount <= parameterCount)
				return true;

			if (parameterCount > 0)
				if (parameters[parameterCount - 1].IsParams && argumentCount >= parameterCount - 1)
					return true;
			return false;
		}

		/// <summary>
		/// Keeps methods whose parameters accept the evaluated arguments by type, passing
		/// resolveExpression on as the base-type search flag. A null argument list means zero
		/// arguments and case-sensitive lookup.
		/// </summary>
		private static MethodCollection ApplicableFunctionMethods(MethodCollection methods, IExpression argumentListExpression, bool resolveExpression)
		{
			bool isCaseSensitive = argumentListExpression != null ? argumentListExpression.ProjectFile.Project.CaseSensitive : true;
			ExpressionCollection arguments = argumentListExpression != null ? argumentListExpression.InnerExpressions : null;
			int argumentCount = arguments != null ? arguments.Count : 0;

			// Evaluates each argument first so that its Value is set. An argument wrapping a
			// single inner expression of Unknown type is left unevaluated.
			if (arguments != null)
				for (int i = arguments.Count, m = 0; m < i; m++)
				{
					IExpression expression = arguments[m];
					if (expression.InnerExpressions != null)
						if (expression.InnerExpressions.Count == 1)
							if (expression.InnerExpressions[0].ExpressionType == ExpressionType.Unknown)
								continue;
					ResolveArgumentExpressionType(expression, isCaseSensitive);
				}

			MethodCollection applicableMethods = new MethodCollection();

			IMethod methodItem = null;
			IParameter parameterItem = null;
			ParameterCollection parameters = null;
			int methodCount = methods.Count;
			bool appliedMethod = false;

			// appliedMethod starts as false for each method and ends as set by whichever parameter
			// is checked last before the loop finishes or breaks.
			for (int p = 0; p < methodCount; p++)
			{
				methodItem = methods[p];
				parameters = methodItem.Parameters;
				appliedMethod = false;
				int parameterCount = parameters.Count;
				if (parameterCount > 0)
				{
					int j = 0;
					// For an extension method, parameter 0 is the receiver, so matching starts at
					// parameter 1 and pairs it with argument 0.
					if (methodItem.IsExtension)
						j = 1;

					for (; j < parameterCount; j++)
					{
						parameterItem = parameters[j];
						// Branch order for each parameter: an optional parameter past the last
						// argument passes. A params parameter passes and ends the check once at
						// least parameterCount - 1 arguments exist. Reaching argumentCount on a
						// non-extension method stops with whatever earlier parameters decided.
						// Otherwise the argument at this position is checked.
						if (parameterItem.IsOptional && argumentCount <= j)
						{
							appliedMethod = true;
						}
						else if (parameterItem.IsParams && parameterCount - 1 <= argumentCount)
						{
							appliedMethod = true;
							break;
						}
						else if (j == argumentCount && !methodItem.IsExtension)
						{
							break;
						}
						else
						{
							IExpression innerExpression = null;
							if (methodItem.IsExtension)
								innerExpression = arguments != null ? arguments[j - 1] : null;
							else
								innerExpression = arguments != null ? arguments[j] : null;

							// An out or ref parameter needs the same modifier on the argument.
							// Otherwise the overload is rejected; a Visual Basic call marks no
							// ByRef argument, so there that parameter is only skipped.
							if (innerExpression == null || ((!parameterItem.IsOut || HasFlag(innerExpression.ArgumentModifier, ParameterModifier.Out)) && (!parameterItem.IsRef || HasFlag(innerExpression.ArgumentModifier, ParameterModifier.Ref))))
							{
								// An argument with a value is checked by type, and a failing type
								// rejects the method at once.
								if (innerExpression != null && innerExpression.Value != null)
								{
									if (!(appliedMethod = IsApplicableParameter(parameterItem, innerExpression, isCaseSensitive, resolveExpression)))
										break;
								}
								else
								{
									// An argument without a value is matched as an anonymous
									// method when one is found inside it; otherwise it is accepted
									// without a type check.
									IExpression anonymousMethodExpression = ExpressionTypeFinder.FindAnonymousMethodExpression(innerExpression);
									if (anonymousMethodExpression != null)
									{
										if (!(appliedMethod = IsApplicableDelegateParameter(parameterItem, anonymousMethodExpression, isCaseSensitive)))
											break;
									}
									else
									{
										appliedMethod = true;
									}
								}
							}
							else if (argumentListExpression.ProjectFile.Project.Language != ProjectLanguage.VisualBasic)
							{
								appliedMethod = false;
								break;
							}
						}
					}
				}
				else if (argumentCount == 0)
				{
					appliedMethod = true;
				}

				if (appliedMethod)
					applicableMethods.Add(methodItem);
			}

			methodItem = null;
			parameterItem = null;
			parameters = null;

			return applicableMethods;
		}

		/// <summary>
		/// Evaluates every argument up front, then keeps each property whose Parameters, or failing
		/// that DeclarationParameters, accept them, always searching base types.
		/// </summary>
		private static PropertyCollection ApplicableFunctionProperties(PropertyCollection properties, IExpression argumentListExpression)
		{
			PropertyCollection applicableProperties = new PropertyCollection();
			int propertyCount = properties.Count;
			bool isCaseSensitive = argumentListExpression.ProjectFile.Project.CaseSensitive;
			ExpressionCollection arguments = argumentListExpression.InnerExpressions;

			ResolveArgumentExpressionTypes(arguments, isCaseSensitive);

			for (int i = 0; i < propertyCount; i++)
			{
				IProperty property = properties[i];
				if (ParameterEvaluation(property.Parameters, arguments, isCaseSensitive))
					applicableProperties.Add(property);
				else if (ParameterEvaluation(property.DeclarationParameters, arguments, isCaseSensitive))
					applicableProperties.Add(property);
			}

			return applicableProperties;
		}

		/// <summary>
		/// Matches arguments to parameters by position. A required parameter with no argument
		/// fails the match.
		/// </summary>
		private static bool ParameterEvaluation(ParameterCollection parameters, ExpressionCollection arguments, bool isCaseSensitive)
		{
			int argumentCount = arguments.Count;
			IExpression argument = null;
			IParameter parameter = null;
			bool hasAppliedParameter = false;

			int parameterCount = parameters.Count;

			if (parameterCount > 0)
			{
				for (int p = 0; p < parameterCount; p++)
				{
					parameter = parameters[p];
					argument = p < argumentCount ? arguments[p] : null;
					if (parameter.IsOptional && argumentCount <= p)
					{
						hasAppliedParameter = true;
					}
					else if (parameter.IsParams && parameterCount - 1 <= argumentCount)
					{
						hasAppliedParameter = true;
						break;
					}
					else if (argument == null)
					{
						hasAppliedParameter = false;
						break;
					}
					else
					{
						// A matching out or ref modifier accepts the argument without a type
						// check. Otherwise an argument with a value is type-checked including base
						// types, and one without a value is accepted.
						if (parameter.IsOut && HasFlag(argument.ArgumentModifier, ParameterModifier.Out) ||
							parameter.IsRef && HasFlag(argument.ArgumentModifier, ParameterModifier.Ref))
							hasAppliedParameter = true;
						else if (argument.Value != null)
						{
							if (!(hasAppliedParameter = IsApplicableParameter(parameter, argument, isCaseSensitive, true)))
								break;
						}
						else
						{
							hasAppliedParameter = true;
						}
					}
				}
			}
			else if (argumentCount == 0)
			{
				hasAppliedParameter = true;
			}

			argument = null;
			parameter = null;

			return hasAppliedParameter;
		}

		/// <summary>
		/// Accepts exact parameter counts only, so optional and params parameters get no leeway
		/// here.
		/// </summary>
		private static IndexerCollection ApplicableFunctionIndexers(IndexerCollection indexers, int argumentCount)
		{
			IndexerCollection applicableIndexers = new IndexerCollection();

			for (int i = indexers.Count, m = 0; m < i; m++)
			{
				IIndexer indexer = indexers[m];
				if (indexer.Parameters.Count == argumentCount)
					applicableIndexers.Add(indexer);
			}

			return applicableIndexers;
		}

		/// <summary>
		/// An indexer is kept if an out/ref modifier matches, a params parameter is reached, or a
		/// plain by-value parameter is reached.
		/// </summary>
		private static IndexerCollection ApplicableFunctionIndexers(IndexerCollection indexers, IExpression argumentListExpression)
		{
			IndexerCollection applicableIndexers = new IndexerCollection();
			int indexerCount = indexers.Count;
			int argumentCount = argumentListExpression.InnerExpressions.Count;

			for (int k = 0; k < indexerCount; k++)
			{
				IIndexer indexer = indexers[k];
				bool appliedIndexer = false;
				int parameterCount = indexer.Parameters.Count;

				if (parameterCount > 0)
				{
					for (int m = 0; m < parameterCount; m++)
					{
						IParameter parameter = indexer.Parameters[m];
						// Indexing arguments by parameter position relies on the count filter
						// having run first, which makes both counts equal.
						IExpression argument = argumentListExpression.InnerExpressions[m];

						if (parameter.IsOut && HasFlag(argument.ArgumentModifier, ParameterModifier.Out) ||
							parameter.IsRef && HasFlag(argument.ArgumentModifier, ParameterModifier.Ref))
						{
							appliedIndexer = true;
						}
						else if (parameter.IsParams && parameterCount - 1 <= argumentCount)
						{
							appliedIndexer = true;
							break;
						}
						else if (!parameter.IsOut && !parameter.IsRef)
						{
							appliedIndexer = true;
						}

					}					
				}

				if (appliedIndexer)
					applicableIndexers.Add(indexer);
			}

			return applicableIndexers;
		}

		/// <summary>
		/// True only when every bit of e2 is set in e, and always false when e is None. For
		/// example, e = Out with e2 = Out gives true, while e = Ref with e2 = Out gives false.
		/// </summary>
		private static bool HasFlag(ParameterModifier e , ParameterModifier e2)
		{
			if (e.Equals(ParameterModifier.None)) 
				return false;

			return (e & e2) == e2;
		}

		/// <summary>
		/// True when argumentType equals type, or, with searchBaseTypes, when any class reached
		/// recursively through BaseClasses equals it. Only IClassInterface arguments have their
		/// bases searched.
		/// </summary>
		private static bool IsApplicableType(IClassBase type, IClassBase argumentType, bool searchBaseTypes)
		{
			if (type == null || argumentType == null)
				return false;

			if (type.Equals(argumentType))
				return true;

			IClassInterface argumentClass = argumentType as IClassInterface;
			if (argumentClass == null)
				return false;

			if (searchBaseTypes)
			{
				ClassCollection argumentClassBases = argumentClass.BaseClasses;
				for (int k = argumentClassBases.Count, i = 0; i < k; i++)
					if (IsApplicableType(type, argumentClassBases[i], searchBaseTypes))
						return true;
			}
			return false;
		}

		/// <summary>
		/// Evaluates one argument and, when it yields a value, refreshes that value's base classes
		/// through the parser service, since IsApplicableType walks BaseClasses.
		/// </summary>
		private static void ResolveArgumentExpressionType(IExpression expression, bool isCaseSensitive)
		{
			if (expression == null)
				return;

			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

			ExpressionEvaluator.Evaluate(expression, isCaseSensitive);
            if (expression.Value != null)
				parserService.UpdateBaseClasses(expression.Value as IClassInterface, isCaseSensitive);

            parserService = null;
		}

		/// <summary>
		/// Works like ResolveArgumentExpressionType over a whole collection, without skipping
		/// arguments of Unknown type.
		/// </summary>
		private static void ResolveArgumentExpressionTypes(ExpressionCollection expressions, bool isCaseSensitive)
		{
			if (expressions == null)
				return;

			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			IExpression expression = null;
			for (int i = expressions.Count, k = 0; k < i; k++)
			{
				expression = expressions[k];
				ExpressionEvaluator.Evaluate(expression, isCaseSensitive);
				if (expression.Value != null)
					parserService.UpdateBaseClasses(expression.Value as IClassInterface, isCaseSensitive);
			}

			parserService = null;
		}

		/// <summary>
		/// An anonymous-method argument fits when the parameter's type has one more generic
		/// argument than the anonymous method has parameters, so two parameters need three generic
		/// arguments. The types themselves are not compared.
		/// </summary>
		private static bool IsApplicableDelegateParameter
			(IParameter parameter, IExpression argument, bool isCaseSensitive)
		{
			IAnonymousMethod argumentMethod = argument.AnonymousMethod;
			if (argumentMethod != null)
			{
				int argumentMethodParameterCount = argumentMethod.Parameters.Count;
				if (parameter.ReturnType.GenericArguments.Count == argumentMethodParameterCount + 1)
					return true;
			}
			return false;
		}

		private static bool IsApplicableParameter(IParameter parameter, IExpression argument, bool isCaseSensitive, bool searchBaseTypes)
		{
			IMember parent = (IMember) parameter.Parent;
			IClassBase parentClass = parent.Parent as IClassBase;

			IType type = null;
			// Type lookups run in the declaration of the member's class for the member's own file.
			ITypeDeclaration declaration = parentClass.TypeDeclarations[parent.ProjectFile.FullName];
			// parentClass is reused: from here on it holds the parameter's resolved type, not the
			// member's class.
			parentClass = parameter.ReturnType.FindType(declaration, parameter.Parent, isCaseSensitive, true) as IClassBase;
			MethodCollection methods = argument.Value as MethodCollection;

			// A method-group value takes its type from its first method: the declaring class for a
			// constructor, otherwise the resolved return type.
			if (methods != null)
			{
				IMethod method = methods[0];
				if (method.IsConstructor)
					type = method.Parent;
				else 
					type = method.ReturnType.FindType(declaration, method, isCaseSensitive, true) as IClassBase;
			}
			else if (argument.Value is IType)
			{
				type = argument.Value as IType;
			}
			else
			{
				// A list of ExpressionResult values passes as soon as any class or method entry in
				// it matches. Otherwise type keeps whatever the last method entry set.
				ArrayList resultList = argument.Value as ArrayList;

				if (resultList != null)
				{
					for (int i = resultList.Count, k = 0; k < i; k++)
					{
						ExpressionResult rItem = resultList[k] as ExpressionResult;

						if (rItem != null)
						{
							if (rItem.Value is IClassBase)
								if (IsApplicableType(parentClass, rItem.Value as IClassBase, searchBaseTypes))
									return true;

							IMethod rMethod = rItem.Value as IMethod;
							if (rMethod != null)
							{
								if (rMethod.IsConstructor)
									type = rMethod.Parent;
								else 
									type = rMethod.ReturnType.FindType(declaration, rMethod, isCaseSensitive, true) as IClassBase;

								if (IsApplicableType(parentClass, type as IClassBase, searchBaseTypes))
									return true;
							}
						}
					}
				}
			}

			bool isApplicableType = IsApplicableType(parentClass, type as IClassBase, searchBaseTypes);

			// When the argument's type is a type parameter, the argument's ReturnType is resolved
			// again in its own parent type's declaration for its file, and a result found there
			// decides the match.
			if (!isApplicableType && type is ITypeParameter)
			{
				IReturnType methodReturnType = argument.ReturnType;
				if (methodReturnType != null)
				{
					IMember parentMember = argument.ParentMember;
					IType parentType = argument.ParentType;

					if (parentMember != null && parentType != null)
						if (parentType.TypeDeclarations != null)
							if (parentType.TypeDeclarations.Count > 0)
							{
								declaration = parentType.TypeDeclarations[parentMember.ProjectFile.FullName];
								if (declaration != null)
								{
									type = methodReturnType.FindType(declaration, parentMember, isCaseSensitive, false);
									
									if (type != null)
										return IsApplicableType(parentClass, type as IClassBase, searchBaseTypes);
								}
							}
				}
				
			}

			return isApplicableType;
		}
	}
}
