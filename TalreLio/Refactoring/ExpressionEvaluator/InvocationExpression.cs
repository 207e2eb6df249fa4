/*
 * Evaluates a call-shaped expression (a callee followed by an argument list) against the code
 * model and writes the outcome onto the expression's Value and ReturnType. The callee is evaluated
 * first, and what it resolves to decides the handling: a method group or single method, a property
 * group, a delegate, an indexer or indexer group, a type parameter, a class or interface, or a
 * list of candidate ExpressionResults that are tried in turn. All state is static and shared by
 * every call. A stack stops re-entry with the expression already on top, and the last method
 * picked by overload resolution is kept with its parameters for other evaluators to read. Each
 * candidate is activated with Set and, in the per-candidate loop, undone with Restore.
 */
namespace TalreLio.Refactoring.ExpressionEvaluator
{
	using System;
	using System.Collections;
	using ExpressionEvaluation;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core;
	using TalreLio.Core.Services;

	public sealed class InvocationExpression
	{
		/// <summary>
		/// Set only by ApplyMethodResolution and cleared at the start of every Evaluate and by
		/// Reset, so it describes the most recent successful method resolution.
		/// </summary>
		static IMethod evaluatedMethod = null;
		public static IMethod EvaluatedMethod {
			get {
				return evaluatedMethod;
			}
		}
		
		/// <summary>
		/// Holds the chosen method's own Parameters unless the ExpressionResult that led to it
		/// carries its own, in which case those win.
		/// </summary>
		static ParameterCollection evaluatedParameters = null;
		internal static ParameterCollection GetCurrentParameters() {
			return evaluatedParameters;
		}
		
		public InvocationExpression()
		{
		}
		
		/// <summary>
		/// Stores the expressions being evaluated.
		/// </summary>
		static Stack stack = new Stack();
		
		/// <summary>
		/// Evaluates the invocation expression.
		/// </summary>
		public static void Evaluate(IExpression expression, bool isCaseSensitive)
		{
			IExpression lastExpression = stack != null && stack.Count > 0 ? stack.Peek() as IExpression : null;
	
			// A repeated request for the expression currently being evaluated returns at once,
			// leaving Value and ReturnType as they are and breaking direct self-recursion.
			if (lastExpression != null && lastExpression == expression) {
				return;
			}
			// The push happens before the try, so the finally below always has a matching entry to
			// pop.
			stack.Push(expression);
			
			try {
				// Cleared so that a failed resolution does not leave the previous call's method
				// visible through EvaluatedMethod or GetCurrentParameters.
				evaluatedMethod = null;
				evaluatedParameters = null;
				
				ExpressionCollection innerExpressions = expression.InnerExpressions;
				
				// Requires at least two inner expressions: the callee first, the argument list
				// second.
				IExpression nameExpression = innerExpressions[0];
				
				IExpression parametersExpression = innerExpressions[1];
				
				
				// The callee must be evaluated before anything else, because its Value is the
				// definition that selects every branch below.
				ExpressionDispatcher.Evaluate(nameExpression, isCaseSensitive);
				
				object definition = nameExpression.Value;
				IReturnType nameReturnType = nameExpression.ReturnType;
				
				#region  ArrayList
				
				// An ArrayList value means the callee matched several candidates, each wrapped in
				// an ExpressionResult.
				ArrayList arrayListDefinition = definition as ArrayList;
				
				if (arrayListDefinition != null) 
				{
					// First attempt: overload resolution across every candidate method at once.
					// The winning candidate is found by reference, activated with Set and applied
					// directly, and on success Evaluate ends here.
					MethodCollection methodCollection = GetExpressionResultsAsMethods(arrayListDefinition, parametersExpression);
					
					if (methodCollection != null && methodCollection.Count > 0) {
						IMethod evaluatedMethod =  OverloadResolution.ApplicableFunctionMethod(methodCollection, parametersExpression);
						
						
						if (evaluatedMethod != null) {
							int itemIndex = IndexOfArrayInside(evaluatedMethod, arrayListDefinition);
							if (itemIndex >= 0) {
								ExpressionResult realExpression = arrayListDefinition[itemIndex] as ExpressionResult;

								realExpression.Set();
								if (ApplyMethodResolution(realExpression, expression, nameExpression, realExpression.Value, parametersExpression, isCaseSensitive)) {
									return;
								}
							}
						}
					}
					
					// Fallback: each candidate is evaluated on its own between Set and Restore,
					// and every success is collected. A list-valued outcome is merged item by
					// item, and any other outcome is wrapped in a new ExpressionResult keeping the
					// candidate's identifier and definition.
					ArrayList lista = new ArrayList();
					
					for (int i = 0, cnt = arrayListDefinition.Count; i < cnt; i++) {
						ExpressionResult result = arrayListDefinition[i] as ExpressionResult;
						result.Set();
						
						try {
						if (result != null) { 
							if (InvocationExpression.SetEvaluatedValueOfExpression(result, expression, nameExpression, parametersExpression, result.Value, result.ReturnType, isCaseSensitive)) {
								ArrayList objarray;
								if (expression.Value != null && expression.Value is ArrayList) {
									objarray = (ArrayList)expression.Value;
									lista.AddRange(objarray);
								} else {
									ExpressionResult objresult = new ExpressionResult(expression, result.Identifier, result.Definition, expression.Value, expression.ReturnType);
									
									int idx = lista.Add(objresult);
									
								}
							}
						}
						} finally {
							result.Restore();
						}
					}
					
					if (lista != null && lista.Count > 0) {
						// When the collected results include methods, one overload is chosen and
						// its value and type are copied onto the expression. Otherwise the whole
						// list becomes the value and the ambiguity passes to the caller.
						ExpressionResult methodResult = FindMethodExpressionResult(lista, parametersExpression);
						
						if (methodResult != null) {
						
							methodResult.Set();
							
							expression.Value = methodResult.Value;
							expression.ReturnType = methodResult.ReturnType;
						} else {
							expression.Value = lista;
						}
						
						// Returning here skips the single-definition path. An empty list falls
						// through to it with the ArrayList as the definition.
						return;						
					}
				}
				
				#endregion
				
				// Single-definition path, also reached when no candidate in the list succeeded.
				bool value = InvocationExpression.SetEvaluatedValueOfExpression(null, expression, nameExpression, parametersExpression, definition, nameReturnType, isCaseSensitive);
			} finally {
				// The Count check keeps Pop from throwing InvalidOperationException on an empty
				// stack.
				if (InvocationExpression.stack.Count > 0) {
					object exp = InvocationExpression.stack.Pop();
				}
			}
		}
		
		/// <summary>
		/// Clears the re-entry guard and the published method and parameters so the next evaluation
		/// starts from empty shared state.
		/// </summary>
		internal static void Reset() {
			InvocationExpression.stack.Clear();
			evaluatedMethod = null;
			evaluatedParameters = null;
		}
		
		
		
		/// <summary>
		/// Builds a method group from the results whose Definition is an IMethod, resolves it
		/// against the arguments, then returns the first result whose Definition is that same
		/// method object. Every item must be an ExpressionResult, because the direct cast throws
		/// otherwise. Returns null when nothing matches.
		/// </summary>
		static ExpressionResult FindMethodExpressionResult(ArrayList results, IExpression parametersExpression) {
			if (results != null) {
				MethodCollection methods = new MethodCollection();
				int cnt = results.Count;
				
				for (int i = 0; i < cnt; i++) {
					ExpressionResult result = (ExpressionResult)results[i];
					
					if (result.Definition is IMethod) {
						methods.Add(result.Definition as IMethod);
					}
				}
				
				if (methods != null) {
					IMethod method = OverloadResolution.ApplicableFunctionMethod(methods, parametersExpression);
					
					if (method != null) {
						for (int i = 0; i < cnt; i++) {
							ExpressionResult result = (ExpressionResult)results[i];
							if (result.Definition == method) {
								return result;
							}
						}
					}
				}
			}
			
			return null;
		}
		
		internal static bool ApplyMethodResolution(ExpressionResult expressionResult, IExpression expression, IExpression nameExpression, object definition, IExpression parametersExpression, bool isCaseSensitive) {
			return ApplyMethodResolution(expressionResult, expression, nameExpression, definition, parametersExpression, isCaseSensitive, true);
		}
		
		/// <summary>
		/// A MethodCollection definition goes through overload resolution, a single IMethod is
		/// taken as it stands, and any other definition makes the method return false with nothing
		/// changed.
		/// </summary>
		internal static bool ApplyMethodResolution(ExpressionResult expressionResult, IExpression expression, IExpression nameExpression, object definition, IExpression parametersExpression, bool isCaseSensitive, bool forceEvaluation) {
			IMethod method = null;
			

			
			MethodCollection methodCollection = definition as MethodCollection;
			
			if (methodCollection != null) {
				method = OverloadResolution.ApplicableFunctionMethod(methodCollection, parametersExpression);
			} else {
				if (method == null) {
					method = definition as IMethod;
				}
			}
			
			if (method != null) {

				if (expressionResult != null) {
					// When the definition is already the method, the result is activated as it is.
					// When an overload was picked from a group, the chosen method is passed to
					// Set.
					if (definition is IMethod) {
						expressionResult.Set();
					} else {
						expressionResult.Set(method , method);
					}
				}
				
				evaluatedMethod = method;
				
				evaluatedParameters = method.Parameters;
				if (expressionResult != null) {
					if (expressionResult.Parameters != null) {
						evaluatedParameters = expressionResult.Parameters;
					}
				}
				
				

				// Handles an extension method called in instance form, where there are fewer
				// arguments than parameters. For example, one argument against (this T source, int
				// n) gives 1 < 2. The receiver is taken from the callee, first unwrapping
				// parentheses and then an invocation's first inner expression, and it is inserted
				// as argument 0.
				bool addFakeNode = false;

				if (method.IsExtension) {
					if (parametersExpression.InnerExpressions != null) 
					{
						if (method.Parameters != null) {
							if (parametersExpression.InnerExpressions.Count < method.Parameters.Count) {

								if (nameExpression != null) {
									if (nameExpression.ExpressionType == ExpressionType.Parenthesized) {
										if (nameExpression.InnerExpressions != null) {
											if (nameExpression.InnerExpressions.Count > 0) {
												nameExpression = nameExpression.InnerExpressions[0];
											}
										}
									}
								}
								
								if (nameExpression != null) {
									if (nameExpression.ExpressionType == ExpressionType.Invocation) {
										nameExpression = nameExpression.InnerExpressions[0];
	
										parametersExpression.InnerExpressions.Insert(nameExpression, 0);
										addFakeNode = true;
									}
								}
							}
						}
					}
				}
				
				// Generic inference runs while the receiver is inserted, so it sees a full
				// argument list. The removal below must follow it, so that the argument list goes
				// back to its original shape.
				GenericArgumentResolver.ResolveMethodGenericArguments(method, parametersExpression, isCaseSensitive);

				IParserService projectService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

				if (addFakeNode) {
					parametersExpression.InnerExpressions.Remove(0);
				}

				// For methods of system classes the type lookup is called with false as its last
				// flag, unlike project methods. In both cases the return type comes from the
				// ExpressionResult when it has one, and otherwise from the method's declaration.
				// Generic arguments inferred for this expression, held by the parser service, are
				// then substituted into it.
				if (method.Parent is ISystemClass) {
					
					ITypeDeclaration type = method.Parent.TypeDeclarations[method.ProjectFile.FullName];
					IReturnType returnType = expressionResult != null && expressionResult.ReturnType != null ? expressionResult.ReturnType : method.ReturnType;
					expression.Value = returnType.FindType(type, method, isCaseSensitive, false);
					expression.ReturnType = returnType.UpdateWithGenericArguments(method.Parent as IClassInterface, method, type, null,
					                                                               projectService.MethodGenericArguments[expression], isCaseSensitive);
				}
				else if (!method.IsConstructor) {
					// Where the callee's first inner expression is a field access, its first
					// identifier is rebound from the whole method group to the chosen overload.
					// When the definition was already a single method, the identifier is only
					// filled if it is still empty.
					IExpression innerExpression = null;
					
					if (nameExpression != null) {
						if (nameExpression.InnerExpressions != null) {
							if (nameExpression.InnerExpressions.Count > 0) {
								innerExpression = nameExpression.InnerExpressions[0];
							}
						}
					}
					
					if (innerExpression != null) {
						if (innerExpression.ExpressionType == ExpressionType.Field) {
							if (innerExpression.Identifiers != null) {
								if (innerExpression.Identifiers.Count > 0) {
									IIdentifier identifier = innerExpression.Identifiers[0];
									if (identifier != null) {
										if (identifier.Definition == methodCollection) {
											identifier.Definition = method;
										} else if (definition is IMethod) {
											if (identifier.Definition == null) {
												identifier.Definition = method;
											}
										}
									}
								}
							}
						}
					}
					
					
					
					ITypeDeclaration type = method.Parent.TypeDeclarations[method.ProjectFile.FullName];
					IReturnType returnType = expressionResult != null && expressionResult.ReturnType != null ? expressionResult.ReturnType : method.ReturnType;
					expression.Value = returnType.FindType(type, method, isCaseSensitive, true);
					expression.ReturnType = returnType.UpdateWithGenericArguments(method.Parent as IClassInterface, method, type, null,
					                                                               projectService.MethodGenericArguments[expression], isCaseSensitive);
				}
				else if (method.IsConstructor) {
					expression.Value = method;
				}

				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Walks down the chain of first inner expressions, not looking at the starting expression
		/// itself. At each level whose return type has more than index generic arguments, it
		/// records the argument at that index. It stops at the first one whose full name equals
		/// fullyQualifiedName and otherwise keeps the deepest one found. Example with index 1:
		/// Dictionary&lt;string,int&gt; then Pair&lt;int,string&gt; yields string.
		/// </summary>
		static IReturnType __GetGenericType(IExpression expression, int index, string fullyQualifiedName) {
			IReturnType type = null;
			
			IExpression expr = expression;
			
			while (expr.InnerExpressions != null && expr.InnerExpressions.Count > 0) {
				expr = expr.InnerExpressions[0];
				IReturnType expReturnType = expr.ReturnType;
				
				if (expReturnType != null) {
					ReturnTypeCollection rtArgs = expReturnType.GenericArguments;
					
					if (rtArgs != null) {
						if (rtArgs.Count > index) {
							type = rtArgs[index];
							
							if (type.FullyQualifiedName == fullyQualifiedName) {
								break;
							}
						}
					}
				}
			}
			
			return type;
		}
		
		/// <summary>
		/// Works only when the member's return type is a generic parameter (position &gt;= 0). The
		/// concrete argument is found in the expression chain and looked up from the expression's
		/// parent type as declared in the current file. Both outputs stay null otherwise.
		/// </summary>
		internal static void ResolveGenericReturnType(IExpression expression, IMember member, bool isCaseSensitive, out IClassBase type, out IReturnType returnType) {
			returnType = null;
			type = null;
			
			
			IReturnType mrt = member.ReturnType;
			
			if (mrt != null) {
				string fqn = mrt.FullyQualifiedName;
				int idx = mrt.GenericParameterPosition;
				
				if (idx >= 0) {
					returnType = __GetGenericType(expression, idx, fqn);
					
					if (returnType != null) {
						IType opType = expression.ParentType;
						ITypeDeclaration opTypeDecl = opType.TypeDeclarations[expression.ProjectFile.FullName];
	
						type = returnType.FindType(opTypeDecl, member, isCaseSensitive, false);
					}
				}
			}
		}
		
		/// <summary>
		/// Overload resolution over a property group, such as default properties that take
		/// arguments. For a system class the value is fetched by return-type name from the parser
		/// service, and otherwise it is looked up in the declaring type's declaration for the
		/// property's file. ReturnType is the declared type in both cases.
		/// </summary>
		static bool SetEvaluatedValueOfExpression_Property(IExpression expression, PropertyCollection definition, IExpression parametersExpression, bool isCaseSensitive) {
			IProperty method = OverloadResolution.ApplicableFunctionProperty(definition, parametersExpression);

			if (method != null) {
				
				if (method.Parent is ISystemClass) {
				
					IParserService projectService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
	
					expression.Value = projectService.GetSystemClass(method.ReturnType.FullyQualifiedName, isCaseSensitive);
					expression.ReturnType = method.ReturnType;
				} else {
				
					ITypeDeclaration type = method.Parent.TypeDeclarations[method.ProjectFile.FullName];
					
					expression.Value = method.ReturnType.FindType(type, method, isCaseSensitive, true);
					expression.ReturnType = method.ReturnType;
				}
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Calling a delegate yields its Invoke method's return type, resolved in the delegate's
		/// first declaration. This always reports success.
		/// </summary>
		static bool SetEvaluatedValueOfExpression_Delegate(IExpression expression, IDelegate definition, IExpression parametersExpression, bool isCaseSensitive) {
				
				ITypeDeclaration type = definition.TypeDeclarations.FirstDeclaration;
				
				expression.Value = definition.InvokeMethod.ReturnType.FindType(type, definition.InvokeMethod, isCaseSensitive, true);
				expression.ReturnType = definition.InvokeMethod.ReturnType;

				return true;
		}
		
		/// <summary>
		/// Picks the first indexer whose parameter count equals the argument count; argument types
		/// are not compared. For example, with this[int] and this[int,int] and two arguments, the
		/// second is used. Returns false when no count matches.
		/// </summary>
		static bool SetEvaluatedValueOfExpression_Indexer_Collection(IExpression expression, IndexerCollection definition, IExpression parametersExpression, bool isCaseSensitive) {
			
			for (int i = 0, cnt = definition.Count; i < cnt; i++) {
				IIndexer indexer = definition[i];
				if (indexer.Parameters.Count == parametersExpression.InnerExpressions.Count) {
					return SetEvaluatedValueOfExpression_Indexer_Collection(expression, indexer, parametersExpression, isCaseSensitive);
				}
			}
			
			return false;
		}
		static bool SetEvaluatedValueOfExpression_Indexer_Collection(IExpression expression, IIndexer definition, IExpression parametersExpression, bool isCaseSensitive) {
			ITypeDeclaration type = definition.Parent.TypeDeclarations[definition.ProjectFile.FullName];
			
			expression.Value = definition.ReturnType.FindType(type, definition, isCaseSensitive, true);
			expression.ReturnType = definition.ReturnType;

			return true;
		}
		
		/// <summary>
		/// Dispatches on the runtime kind of the definition and returns true once the expression
		/// has been given a result. rt is the callee's return type, used by the type-parameter and
		/// class branches.
		/// </summary>
		static bool SetEvaluatedValueOfExpression(ExpressionResult expressionResult, IExpression expression, IExpression nameExpression, IExpression parametersExpression, object definition, IReturnType rt, bool isCaseSensitive) {
			
			if (definition != null) {
				if (definition is MethodCollection) {
					if (InvocationExpression.ApplyMethodResolution(expressionResult, expression, nameExpression, (MethodCollection)definition, parametersExpression, isCaseSensitive)) {
						return true;
					}
				} else if (definition is IMethod) {
					if (InvocationExpression.ApplyMethodResolution(expressionResult, expression, nameExpression, (IMethod)definition, parametersExpression, isCaseSensitive)) {
						return true;
					}
				} else if (definition is PropertyCollection) {
					return SetEvaluatedValueOfExpression_Property(expression, (PropertyCollection)definition, parametersExpression, isCaseSensitive);
				} else if (definition is IDelegate) {
					return SetEvaluatedValueOfExpression_Delegate(expression, (IDelegate)definition, parametersExpression, isCaseSensitive);
				} else if (definition is IndexerCollection) {
					return SetEvaluatedValueOfExpression_Indexer_Collection(expression, (IndexerCollection)definition, parametersExpression, isCaseSensitive);
				} else if (definition is IIndexer) {
					return SetEvaluatedValueOfExpression_Indexer_Collection(expression, (IIndexer)definition, parametersExpression, isCaseSensitive);

				
				} else if (definition is ITypeParameter) {
					ITypeParameter typeParameter = definition as ITypeParameter;
					
					// An array-typed callee followed by an argument list is element access in C#,
					// so it is handed to ElementAccessEvaluator. Other languages keep the type
					// parameter itself, with no return type.
					if (rt != null && rt.ArrayCount > 0) {
						if (nameExpression.ProjectFile.Project.Language == ProjectLanguage.CSharp) {
							ElementAccessEvaluator.Evaluate(expression, isCaseSensitive);
						} else {
							expression.Value = typeParameter;
							expression.ReturnType = null;
						}
						
						return true;
					} else if (rt != null) {
						IType opType = expression.ParentType;
						ITypeDeclaration opTypeDecl = opType.TypeDeclarations[expression.ProjectFile.FullName];
						// Resolves the type parameter to a concrete class and evaluates again with
						// that class. The inequality check stops recursion when the lookup returns
						// the same definition.
						IClassBase rte = rt.FindType(opTypeDecl, null, isCaseSensitive, false);
						
						if (rte != null && definition != rte) {
							return SetEvaluatedValueOfExpression(expressionResult, expression, nameExpression, parametersExpression, rte, rt, isCaseSensitive);
						}
					}
				} else if (definition is IClassInterface) {
					IClassInterface currClassOrInterface = definition as IClassInterface;
					
					if (rt != null && rt.ArrayCount > 0) {
						if (nameExpression.ProjectFile.Project.Language == ProjectLanguage.CSharp) {
							ElementAccessEvaluator.Evaluate(expression, isCaseSensitive);
						} else {
							expression.Value = currClassOrInterface;
							expression.ReturnType = null;
						}

						return true;
					}
					
					// Default properties take precedence over indexers.
					if (currClassOrInterface.HasDefaultProperties) {
						return SetEvaluatedValueOfExpression_Property(expression, currClassOrInterface.DefaultProperties, parametersExpression, isCaseSensitive);
					}
					
					// Climbs through the first base class until a type declaring indexers is found
					// or there is no base left.
					if (currClassOrInterface.Indexers.Count == 0) {
						for ( ; 
							currClassOrInterface.BaseClasses.Count > 0 && currClassOrInterface.Indexers.Count == 0; 
						      currClassOrInterface = currClassOrInterface.BaseClasses[0]);
					}


					if (nameExpression.ProjectFile.Project.Language == ProjectLanguage.CSharp) {
					
						if (nameExpression.ProjectFile.Project.Language == ProjectLanguage.CSharp) {
							// With generic arguments on the callee type, indexer matching is
							// delegated together with those arguments, using the indexers of the
							// original definition rather than the base class found above. This
							// path reports success whatever the matcher does.
							if (currClassOrInterface.Indexers.Count > 0) {
								if (rt != null) {
									ReturnTypeCollection rargs = rt.GenericArguments;
									if (rargs != null) {
										if (rargs.Count > 0) {
											
											IClassInterface currClassOrInterface2 = expression.ParentType as IClassInterface;
											if (currClassOrInterface2 != null) {
												if (expression.ProjectFile != null) {
													ITypeDeclaration type1_ = currClassOrInterface2.TypeDeclarations[expression.ProjectFile.FullName];
													IClassInterface type2 = definition as IClassInterface;
													if (type2 != null) {
														ElementAccessEvaluator.FindMatchingIndexer(type1_, expression, type2.Indexers, parametersExpression, isCaseSensitive, rargs);
													}
												}
											}
											
											return true;
										}
									}
								}
								
								return SetEvaluatedValueOfExpression_Indexer_Collection(expression, currClassOrInterface.Indexers, parametersExpression, isCaseSensitive);
							}
						}
						

						// When nothing above produced a value, the class itself becomes the value,
						// with the callee's return type.
						if (expression.Value == null) {
							expression.Value = currClassOrInterface;
							expression.ReturnType = rt;
							return true;
						}
					}
				} else if (definition is ArrayList) {
					// A list definition counts as success only if earlier work already gave the
					// expression a value.
					if (expression.Value != null) {
						return true;
					}
				}
				
				if (expressionResult != null) {
					if (expressionResult.Value is IProperty) {
						return false;
					}
				}
			}
			
			return false;
		}
		
		
		/// <summary>
		/// Collects the candidates' method values. A non-method candidate is skipped when arguments
		/// exist, but with an empty argument list it makes the method return null, which abandons
		/// the group attempt. Example: [method, property] with no arguments gives null, and with
		/// one argument gives a group holding the single method.
		/// </summary>
		static MethodCollection GetExpressionResultsAsMethods(ArrayList definition, IExpression parametersExpression) {
			MethodCollection methodCollection = new MethodCollection();
			
			if (definition != null) {
				for (int i = 0, cnt = definition.Count; i < cnt; i++) {
					ExpressionResult result = definition[i] as ExpressionResult;
					
					IMethod m = result.Value as IMethod;
					
					if (m != null) {
						methodCollection.Add(m);
					} else {
						if (parametersExpression != null) {
							if (parametersExpression.InnerExpressions != null) {
								if (parametersExpression.InnerExpressions.Count > 0) {
									continue;
								}
							}
						}
						
						return null;
					}
					
				}
			}
			
			return methodCollection;
		}
		
		/// <summary>
		/// Returns the position of the first candidate whose Value is exactly this method object,
		/// or -1 when none is.
		/// </summary>
		static int IndexOfArrayInside(IMethod method, ArrayList results) {
			if (results != null) {
				for (int i = 0, cnt = results.Count; i < cnt; i++) {
					ExpressionResult result = results[i] as ExpressionResult;
					
					IMethod m = result.Value as IMethod;
					
					if (m != null && m == method) {
						return i;
					}
				}
			}
			
			return -1;
		}
	}
}
