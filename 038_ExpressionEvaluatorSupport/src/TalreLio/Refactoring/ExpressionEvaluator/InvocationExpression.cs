using System;
using System.Collections;
using ExpressionEvaluatorSupport;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.Refactoring.ExpressionEvaluator
{
	/// <summary>
	/// Evaluates an invocation expression.
	/// </summary>
	public sealed class InvocationExpression
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InvocationExpression"/> class.
		/// </summary>
		public InvocationExpression()
		{
		}

		/// <summary>
		/// Holds the invocation expressions currently being evaluated. Static state means
		/// evaluation is not reentrant across threads; Reset clears it together with the last
		/// evaluated method and parameters.
		/// </summary>
		private static Stack evaluationStack = new Stack();

		private static IMethod evaluatedMethod;
		/// <summary>
		/// Gets the evaluated method.
		/// </summary>
		/// <value>The evaluated method.</value>
		public static IMethod EvaluatedMethod
		{
			get { return evaluatedMethod; }
		}

		private static ParameterCollection evaluatedParameters;
		/// <summary>
		/// Gets the evaluated parameters.
		/// </summary>
		/// <returns>The evaluated parameters.</returns>
		internal static ParameterCollection GetEvaluatedParameters()
		{
			return evaluatedParameters;
		}

		/// <summary>
		/// Evaluates the specified expression.
		/// </summary>
		/// <param name="expression">The expression.</param>
		/// <param name="isCaseSensitive">If true use case sensitive string comparisons.</param>
		public static void Evaluate(IExpression expression, bool isCaseSensitive)
		{
			// prevent recursive evaluation in extension methods
			IExpression lastExpression = (evaluationStack != null && evaluationStack.Count > 0) ? evaluationStack.Peek() as IExpression : null;
			// Only the top of the stack is checked, so this stops an expression from evaluating
			// itself directly (as extension method handling can cause), not a longer cycle.
			if (lastExpression != null && lastExpression == expression)
			{
				return;
			}

			// Pushed before the try so that every path through the try, including the early
			// returns, reaches the Pop in finally.
			evaluationStack.Push(expression);

			try
			{
				// Cleared on every evaluation so that callers reading EvaluatedMethod or
				// GetEvaluatedParameters never see a result left from an earlier expression.
				evaluatedMethod = null;
				evaluatedParameters = null;

				// An invocation always has two inner expressions: index 0 is the caller and index
				// 1 is the argument list.
				ExpressionCollection invocationExpressions = expression.InnerExpressions;

				// caller
				IExpression callerExpression = invocationExpressions[0];

				// call arguments
				IExpression argumentExpressions = invocationExpressions[1];

				// The caller must be evaluated first; its Value decides whether this is a method,
				// property, delegate, indexer or a set of alternatives.
				PrimaryExpressionEvaluator.Evaluate(callerExpression, isCaseSensitive);

				// get caller value -> indicates what this expression is referencing
				object caller = callerExpression.Value;
				// get return type from caller expression
				IReturnType callerReturnType = callerExpression.ReturnType;

				// The caller produced several ExpressionResults (for example a class method and a
				// parameter with the same name); each must be tried in turn, with Set before use
				// and Restore afterwards, so state from one candidate never leaks into the next.
				if (caller is ArrayList)
				{
					// we might have multiple method candidates now because we could have evaluated a normal as well
					// as a class level identifier from a parameter (e.g. our class has method foo and our parameter 
					// Name = foo => we get all methods from our class where the IExpression corresponds to our parameter
					// type information)
					MethodCollection methodCandidates = GetMethodCandidates((ArrayList)caller, argumentExpressions);
					if (methodCandidates != null && methodCandidates.Count > 0)
					{
						// find most applicable method based on caller's argument expressions
						IMethod method = OverloadResolution.ApplicableFunctionMethod(methodCandidates,
							argumentExpressions);
						if (method != null)
						{
							// we know the result index of the most applicable method now
							// -> find preevaluated result and use this instead of a full blown evaluation
							int resultIndex = GetResultIndex(method, (ArrayList)caller);
							if (resultIndex >= 0)
							{
								ExpressionResult result = ((ArrayList)caller)[resultIndex] as ExpressionResult;
								result.Set();

								// A successful fast path returns at once; the finally block still
								// pops this expression from the evaluation stack.
								if (TryEvaluateMethod(result, expression, callerExpression, result.Value, argumentExpressions, isCaseSensitive))
								{
									return;
								}
							}
						}
					}

					// no unique candidate found -> we need to do a full blown evaluation...
					ArrayList validResults = new ArrayList();
					// Full evaluation: every candidate is handled, and those that succeed are
					// gathered into validResults for a second overload pass.
					for (int i = 0, count = ((ArrayList)caller).Count; i < count; i++)
					{
						ExpressionResult result = ((ArrayList)caller)[i] as ExpressionResult;
						result.Set();
						try
						{
							if (result != null)
							{
								if (HandleCaller(result, expression, callerExpression, argumentExpressions, result.Value, result.ReturnType, isCaseSensitive))
								{
									// A candidate that itself resolved to several results
									// contributes all of them; otherwise a single new result wraps
									// the value just written to the expression.
									if (expression.Value != null && expression.Value is ArrayList)
									{
										validResults.AddRange((ArrayList)expression.Value);
									}
									else
									{
										ExpressionResult newResult = new ExpressionResult(expression, result.Identifier, result.Definition, expression.Value, expression.ReturnType);
										validResults.Add(newResult);
									}
								}
							}
						}
						finally
						{
							result.Restore();
						}
					}

					if (validResults != null)
					{
						if (validResults.Count > 0)
						{
							// Overload resolution is run again over the collected methods; with no
							// single winner, the whole list is left on the expression so later
							// steps can still choose.
							ExpressionResult sameResult = FindExpressionResult(validResults, argumentExpressions);
							if (sameResult != null)
							{
								sameResult.Set();

								// prevent ToString results whose values are in ExpressionResults
								expression.Value = sameResult.Value;
								expression.ReturnType = sameResult.ReturnType;
								return;
							}

							// no unique method found
							// set evaluation result to all found methods
							expression.Value = validResults;
							return;
						}
					}
				}

				// evaluate caller with its result
				HandleCaller(null, expression, callerExpression, argumentExpressions, caller, callerReturnType, isCaseSensitive);
			}
			finally
			{
				// remove from evaluation stack
				if (evaluationStack.Count > 0)
				{
					evaluationStack.Pop();
				}
			}
		}

		internal static void Reset()
		{
			evaluationStack.Clear();
			evaluatedMethod = null;
			evaluatedParameters = null;
		}

		/// <summary>
		/// Returns the result whose Definition is the method chosen by overload resolution, or null
		/// when none applies. Results without an IMethod definition are ignored.
		/// </summary>
		private static ExpressionResult FindExpressionResult(ArrayList results, IExpression argumentExpressions)
		{
			if (results != null)
			{
				MethodCollection methodCandidates = new MethodCollection();
				int count = results.Count;
				for (int i = 0; i < count; i++)
				{
					ExpressionResult result = (ExpressionResult)results[i];
					if (result.Definition is IMethod)
					{
						methodCandidates.Add(result.Definition as IMethod);
					}
				}

				if (methodCandidates != null)
				{
					IMethod found = OverloadResolution.ApplicableFunctionMethod(methodCandidates,
						argumentExpressions);
					if (found != null)
					{
						// get result with this method

						for (int i = 0; i < count; i++)
						{
							ExpressionResult result = (ExpressionResult)results[i];
							if (result.Definition == found)
							{
								return result;
							}
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Handles the specified expression.
		/// </summary>
		/// <param name="result">The result evaluated from the caller expression.</param>
		/// <param name="expression">The expression.</param>
		/// <param name="callExpression">The caller expression.</param>
		/// <param name="value">The value.</param>
		/// <param name="argumentExpressions">Expressions of call arguments.</param>
		/// <param name="isCaseSensitive">If true use case sensitive string comparisons.</param>
		/// <returns>True if evaluated; otherwise false.</returns>
		internal static bool TryEvaluateMethod(ExpressionResult result, IExpression expression, IExpression callExpression, object value, IExpression argumentExpressions, bool isCaseSensitive)
		{
			return TryEvaluateMethod(result, expression, callExpression, value, argumentExpressions, isCaseSensitive, true);
		}

		/// <summary>
		/// Handles the specified expression.
		/// </summary>
		/// <param name="result">The result evaluated from the caller expression.</param>
		/// <param name="expression">The expression.</param>
		/// <param name="callExpression">The caller expression.</param>
		/// <param name="value">The value.</param>
		/// <param name="argumentExpressions">Expressions of call arguments.</param>
		/// <param name="isCaseSensitive">If true use case sensitive string comparisons.</param>
		/// <param name="isNonStaticMemberAccessAllowed">If false non static class member accesses are not allowed which
		/// is needed for extension methods.</param>
		/// <returns>True if evaluated; otherwise false.</returns>
		internal static bool TryEvaluateMethod(ExpressionResult result, IExpression expression, IExpression callExpression, object value, IExpression argumentExpressions, bool isCaseSensitive, bool isNonStaticMemberAccessAllowed)
		{
			IMethod foundMethod = null;

			MethodCollection methodCollection;
			// A MethodCollection goes through overload resolution; a single IMethod is used as it
			// stands. Any other value leaves foundMethod null and the method returns false.
			if ((methodCollection = value as MethodCollection) != null)
			{
				foundMethod = OverloadResolution.ApplicableFunctionMethod(methodCollection, argumentExpressions);
			}
			else if (foundMethod == null)
			{
				foundMethod = value as IMethod;
			}

			if (foundMethod != null)
			{
				if (result != null)
				{
					// For a single method the result already holds the right definition; for a
					// collection it is narrowed to the chosen overload.
					if (value is IMethod)
					{
						result.Set();
					}
					else
					{
						result.Set(foundMethod, foundMethod);
					}
				}
				evaluatedMethod = foundMethod;
				evaluatedParameters = foundMethod.Parameters;
				if (result != null)
				{
					if (result.Parameters != null)
					{
						// Parameters carried by the result take priority over the method's
						// declared parameters.
						evaluatedParameters = result.Parameters;
					}
				}

				// extension method special handling -> fake 'this' arg from static class
				bool isExtensionMethodFaked = false;
				// When an extension method is called with fewer arguments than it declares, the
				// receiver is missing from the argument list. For a parenthesized receiver, such
				// as (x).Ext(a), the inner expression is inserted as argument 0 so generic
				// inference sees all parameters; for example 1 argument against 2 parameters.
				if (foundMethod.IsExtension)
				{
					if (argumentExpressions.InnerExpressions != null)
					{
						if (foundMethod.Parameters != null)
						{
							if (argumentExpressions.InnerExpressions.Count < foundMethod.Parameters.Count)
							{
								// first expression represents caller
								if (callExpression != null)
								{
									if (callExpression.ExpressionType == ExpressionType.MemberAccess)
									{
										if (callExpression.InnerExpressions != null)
										{
											if (callExpression.InnerExpressions.Count > 0)
											{
												callExpression = callExpression.InnerExpressions[0];
											}
										}
									}
								}
								if (callExpression != null)
								{
									if (callExpression.ExpressionType == ExpressionType.Parenthesized)
									{
										callExpression = callExpression.InnerExpressions[0];
										argumentExpressions.InnerExpressions.Insert(callExpression, 0);
										isExtensionMethodFaked = true;
									}
								}
							}
						}
					}
				}

				// Inference records generic arguments per expression in the parser service, read
				// back below through MethodGenericArguments.
				MethodGenericInferrer.InferMethodGenericArguments(foundMethod, argumentExpressions, isCaseSensitive);

				IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

				if (isExtensionMethodFaked)
				{
					// The inserted receiver is removed straight after inference so the argument
					// list is left as the source has it.
					argumentExpressions.InnerExpressions.Remove(0);
				}

				// return type handling
				// check if we're evaluating a system class
				if (foundMethod.Parent is ISystemClass)
				{
					// handle system stuff
					ITypeDeclaration declaration = foundMethod.Parent.TypeDeclarations[foundMethod.ProjectFile.FullName];
					IReturnType rt = (result != null && result.ReturnType != null) ? result.ReturnType : foundMethod.ReturnType;
					// System classes call FindType with false for the last flag, while project
					// classes below pass true.
					value = rt.FindType(declaration, foundMethod, isCaseSensitive, false);
					expression.Value = value;
					expression.ReturnType = rt.UpdateWithGenericArguments
					(
						foundMethod.Parent as IClassInterface,
						foundMethod,
						declaration,
						null,
						parser.MethodGenericArguments[expression],
						isCaseSensitive
					);
				}
				else if (!foundMethod.IsConstructor)
				{
					IExpression targetVariableExpression = null;
					if (callExpression != null)
					{
						if (callExpression.InnerExpressions != null)
						{
							if (callExpression.InnerExpressions.Count > 0)
							{
								targetVariableExpression = callExpression.InnerExpressions[0];
							}
						}
					}
					if (targetVariableExpression != null)
					{
						if (targetVariableExpression.ExpressionType.Equals(ExpressionType.SimpleName))
						{
							if (targetVariableExpression.Identifiers != null)
							{
								if (targetVariableExpression.Identifiers.Count > 0)
								{
									IIdentifier targetVariableIdentifier = targetVariableExpression.Identifiers[0];
									if (targetVariableIdentifier != null)
									{
										// The target identifier may still point at the whole
										// overload set; it is narrowed to the chosen method so
										// later lookups see the exact overload.
										if (targetVariableIdentifier.Definition == methodCollection)
										{
											targetVariableIdentifier.Definition = foundMethod;
										}
									}
									if (targetVariableIdentifier != null)
									{
										if (value is IMethod)
										{
											if (targetVariableIdentifier.Definition == null)
											{
												targetVariableIdentifier.Definition = foundMethod;
											}
										}
									}
								}
							}
						}
					}

					// normal method return
					ITypeDeclaration declaration = foundMethod.Parent.TypeDeclarations[foundMethod.ProjectFile.FullName];
					IReturnType rt = (result != null && result.ReturnType != null) ? result.ReturnType : foundMethod.ReturnType;
					value = rt.FindType(declaration, foundMethod, isCaseSensitive, true);
					expression.Value = value;
					expression.ReturnType = rt.UpdateWithGenericArguments
					(
						foundMethod.Parent as IClassInterface,
						foundMethod,
						declaration,
						null,
						parser.MethodGenericArguments[expression],
						isCaseSensitive
					);
				}
				else if (foundMethod.IsConstructor)
				{
					// our return "type" is the constructor itself
					// (e.g. new A().Method() - the caller gets evaluated to the constructor of A, which
					// we can use as additional information if there are multiple overloads of Method)
					expression.Value = foundMethod;
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Walks down the first inner expression chain and returns the generic argument at the
		/// given position. It stops early on a name match; otherwise the last argument found at
		/// that position is returned, or null.
		/// </summary>
		private static IReturnType GetUsedGenericArgument(IExpression expression, int genericParameterPosition, string genericParameterName)
		{
			IReturnType argument = null;

			IExpression current = expression;
			while (current.InnerExpressions != null && current.InnerExpressions.Count > 0)
			{
				current = current.InnerExpressions[0];
				IReturnType returnType = current.ReturnType;
				if (returnType != null)
				{
					ReturnTypeCollection genericArguments = returnType.GenericArguments;

					if (genericArguments != null)
					{
						if (genericArguments.Count > genericParameterPosition)
						{
							argument = genericArguments[genericParameterPosition];
							if (string.Equals(argument.FullyQualifiedName, genericParameterName))
							{
								break;
							}
						}
					}
				}
			}

			return argument;
		}

		internal static void ResolveGenericReturnType(IExpression callExpression, IMember member, bool isCaseSensitive, out IClassBase returnValue, out IReturnType returnType)
		{
			returnType = null;
			returnValue = null;

			IReturnType memberType = member.ReturnType;

			if (memberType != null)
			{
				string genericParameterName = memberType.FullyQualifiedName;
				int genericParameterPosition = memberType.GenericParameterPosition;
				if (genericParameterPosition >= 0)
				{
					returnType = GetUsedGenericArgument(callExpression, genericParameterPosition, genericParameterName);
					if (returnType != null)
					{
						ITypeDeclaration declaration = callExpression.ParentType.TypeDeclarations[callExpression.ProjectFile.FullName];
						returnValue = returnType.FindType(declaration, member, isCaseSensitive, false);
					}
				}
			}
		}

		/// <summary>
		/// Performs property evaluation.
		/// </summary>
		/// <param name="expression">The expression.</param>
		/// <param name="properties">The properties.</param>
		/// <param name="argumentExpressions">Expressions of call arguments.</param>
		/// <param name="isCaseSensitive">If true use case sensitive string comparisons.</param>
		/// <returns>True if evaluated; otherwise false.</returns>
		private static bool HandleProperty(IExpression expression, PropertyCollection properties,
			IExpression argumentExpressions, bool isCaseSensitive)
		{
			// find most applicable property
			IProperty foundProperty = OverloadResolution.ApplicableFunctionProperty(properties, argumentExpressions);
			if (foundProperty != null)
			{
				// return type handling
				// check if we're evaluating a system class
				if (foundProperty.Parent is ISystemClass)
				{
					// handle system stuff
					IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
					expression.Value = parser.GetSystemClass(
						foundProperty.ReturnType.FullyQualifiedName, isCaseSensitive);
					expression.ReturnType = foundProperty.ReturnType;
				}
				else
				{
					// normal property return
					ITypeDeclaration declaration = foundProperty.Parent.TypeDeclarations[foundProperty.ProjectFile.FullName];
					expression.Value = foundProperty.ReturnType.FindType(declaration, foundProperty, isCaseSensitive, true);
					expression.ReturnType = foundProperty.ReturnType;
				}

				return true;
			}
			else
			{
				return false;
			}
		}

		private static bool HandleDelegate(IExpression expression, IDelegate delegat,
			IExpression argumentExpressions, bool isCaseSensitive)
		{
			ITypeDeclaration declaration = delegat.TypeDeclarations.FirstDeclaration;
			expression.Value = delegat.InvokeMethod.ReturnType.FindType(declaration, delegat.InvokeMethod, isCaseSensitive, true);
			expression.ReturnType = delegat.InvokeMethod.ReturnType;
			return true;
		}

		private static bool HandleIndexer(IExpression expression, IndexerCollection indexers,
			IExpression argumentExpressions, bool isCaseSensitive)
		{
			foreach (IIndexer indexer in indexers)
			{
				// The first indexer whose parameter count equals the argument count is used;
				// argument types are not compared.
				if (indexer.Parameters.Count == argumentExpressions.InnerExpressions.Count)
				{
					return HandleIndexer(expression, indexer, argumentExpressions, isCaseSensitive);
				}
			}

			return false;
		}

		private static bool HandleIndexer(IExpression expression, IIndexer indexer,
			IExpression argumentExpressions, bool isCaseSensitive)
		{
			// indexer evaluation
			ITypeDeclaration declaration = indexer.Parent.TypeDeclarations[indexer.ProjectFile.FullName];
			expression.Value = indexer.ReturnType.FindType(declaration, indexer, isCaseSensitive, true);
			expression.ReturnType = indexer.ReturnType;
			return true;
		}

		/// <summary>
		/// Evaluates the value.
		/// </summary>
		/// <param name="result">The result evaluated from the caller expression.</param>
		/// <param name="expression">The expression.</param>
		/// <param name="callerExpression">The caller expression.</param>
		/// <param name="argumentExpressions">Expressions of call arguments.</param>
		/// <param name="value">The value.</param>
		/// <param name="returnType">The return type of the value.</param>
		/// <param name="isCaseSensitive">If true use case sensitive string comparisons.</param>
		/// <returns>True if evaluated; otherwise false.</returns>
		private static bool HandleCaller(ExpressionResult result, IExpression expression, IExpression callerExpression,
			IExpression argumentExpressions, object value, IReturnType returnType, bool isCaseSensitive)
		{
			if (value != null)
			{
				if (value is MethodCollection)
				{
					if (TryEvaluateMethod(result, expression, callerExpression, (MethodCollection)value, argumentExpressions, isCaseSensitive))
					{
						return true;
					}
				}
				else if (value is IMethod)
				{
					if (TryEvaluateMethod(result, expression, callerExpression, (IMethod)value, argumentExpressions, isCaseSensitive))
					{
						return true;
					}
				}
				else if (value is PropertyCollection)
				{
					return HandleProperty(expression, (PropertyCollection)value, argumentExpressions, isCaseSensitive);
				}
				else if (value is IDelegate)
				{
					return HandleDelegate(expression, (IDelegate)value, argumentExpressions, isCaseSensitive);
				}
				else if (value is IndexerCollection)
				{
					return HandleIndexer(expression, (IndexerCollection)value, argumentExpressions, isCaseSensitive);
				}
				else if (value is IIndexer)
				{
					return HandleIndexer(expression, (IIndexer)value, argumentExpressions, isCaseSensitive);
				}
				else if (value is ITypeParameter)
				{
					ITypeParameter typeParameter = value as ITypeParameter;
					IReturnType valueReturnType = returnType;
					if (valueReturnType != null)
					{
						if (valueReturnType.ArrayCount > 0)
						{
							// For an array-typed value, Visual Basic parentheses mean element
							// access, while in other languages the value is kept with no return
							// type.
							if (callerExpression.ProjectFile.Project.Language.Equals(ProjectLanguage.VisualBasic))
							{
								ElementAccessEvaluator.EvaluateElementAccess(expression, isCaseSensitive);
							}
							else
							{
								expression.Value = typeParameter;
								expression.ReturnType = null;
							}
							return true;
						}
						else
						{
							ITypeDeclaration declaration = expression.ParentType.TypeDeclarations[expression.ProjectFile.FullName];
							IClassBase type = valueReturnType.FindType(declaration, null, isCaseSensitive, false);
							// Resolves the type parameter to its concrete type and handles the
							// caller again; the check value != type stops recursion when FindType
							// returns the same object.
							if (type != null && value != type)
							{
								return HandleCaller(result, expression, callerExpression, argumentExpressions, type, returnType, isCaseSensitive);
							}
						}
					}
				}
				else if (value is IClassInterface)
				{
					IClassInterface classInterface = value as IClassInterface;
					IReturnType valueReturnType = returnType;
					if (valueReturnType != null)
					{
						if (valueReturnType.ArrayCount > 0)
						{
							if (callerExpression.ProjectFile.Project.Language.Equals(ProjectLanguage.VisualBasic))
							{
								ElementAccessEvaluator.EvaluateElementAccess(expression, isCaseSensitive);
							}
							else
							{
								expression.Value = classInterface;
								expression.ReturnType = null;
							}
							return true;
						}
					}

					if (classInterface.HasDefaultProperties)
					{
						return HandleProperty(expression, classInterface.DefaultProperties, argumentExpressions, isCaseSensitive);
					}
					else
					{
						// Without its own indexers, the first base class chain is searched until
						// one with indexers is found or the chain ends.
						if (classInterface.Indexers.Count == 0)
						{
							while (classInterface.BaseClasses.Count > 0 &&
								classInterface.Indexers.Count == 0)
							{
								classInterface = classInterface.BaseClasses[0];
							}
						}

						// Default properties and indexers through parentheses are only handled for
						// Visual Basic; for other languages this branch returns false.
						if (callerExpression.ProjectFile.Project.Language.Equals(ProjectLanguage.VisualBasic))
						{
							if (callerExpression.ProjectFile.Project.Language.Equals(ProjectLanguage.VisualBasic))
							{
								if (classInterface.Indexers.Count > 0)
								{
									if (returnType != null)
									{
										ReturnTypeCollection genericArguments = returnType.GenericArguments;
										if (genericArguments != null)
										{
											// With generic arguments the indexer is resolved
											// against them and true is returned even when the
											// declaration could not be found.
											if (genericArguments.Count > 0)
											{
												IClassInterface ci = expression.ParentType as IClassInterface;
												if (ci != null)
												{
													if (expression.ProjectFile != null)
													{
														ITypeDeclaration declaration = ci.TypeDeclarations[expression.ProjectFile.FullName];
														IClassInterface retClassInterface = value as IClassInterface;
														if (retClassInterface != null)
														{
															ElementAccessEvaluator.ResolveIndexer(declaration, expression, retClassInterface.Indexers, argumentExpressions, isCaseSensitive, genericArguments);
														}
													}
												}
												return true;
											}
										}
									}
									return HandleIndexer(expression, classInterface.Indexers, argumentExpressions, isCaseSensitive);
								}
							}
							// If nothing else set a value, the class itself becomes the result,
							// keeping the caller's return type.
							if (expression.Value == null)
							{
								expression.Value = classInterface;
								expression.ReturnType = returnType;
								return true;
							}
						}
					}
				}
				else if (value is ArrayList)
				{
					if (expression.Value != null)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Gets the method candidates.
		/// </summary>
		/// <param name="results">The results.</param>
		/// <param name="argumentExpressions">Expressions of call arguments.</param>
		/// <returns></returns>
		private static MethodCollection GetMethodCandidates(ArrayList results, IExpression argumentExpressions)
		{
			// Returns null when a result is not a method and the call has no arguments, so the
			// fast overload path is skipped. With arguments, non-method results are just left out.
			MethodCollection methodCandidates = new MethodCollection();

			if (results != null)
			{
				int count = results.Count;
				for (int i = 0; i < count; i++)
				{
					IMethod method = (results[i] as ExpressionResult).Value as IMethod;
					if (method != null)
					{
						methodCandidates.Add(method);
					}
					else
					{
						if (argumentExpressions != null)
						{
							if (argumentExpressions.InnerExpressions != null)
							{
								if (argumentExpressions.InnerExpressions.Count > 0)
								{
									continue;
								}
							}
						}

						return null;
					}
				}
			}

			return methodCandidates;
		}

		/// <summary>
		/// Returns the position of the result whose value is the given method, compared by
		/// reference, or -1 when absent.
		/// </summary>
		private static int GetResultIndex(IMethod method, ArrayList results)
		{
			if (results != null)
			{
				int count = results.Count;
				for (int i = 0; i < count; i++)
				{
					IMethod innerMethod = (results[i] as ExpressionResult).Value as IMethod;
					if (innerMethod != null && innerMethod == method)
					{
						return i;
					}
				}
			}

			return -1;
		}
	}
}
