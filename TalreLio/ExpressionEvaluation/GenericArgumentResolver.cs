using System;
using System.Collections;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Refactoring.Utils;
using TalreLio.Refactoring.ExpressionEvaluator;

namespace ExpressionEvaluation
{
	/// <summary>
	/// Holds no state of its own: every method is static, and they share data only through the
	/// parser service's MethodGenericArguments table for the invocation being resolved.
	/// </summary>
	internal sealed class GenericArgumentResolver
	{
		/// <summary>
		/// expression is the node whose Parent is the invocation: its InnerExpressions are the call
		/// arguments, and the slots are stored under that parent, not under the method, so each
		/// call site gets its own inferred arguments. Nothing happens when the method has no type
		/// parameters or when MustAddMethodGenericArguments finds every slot already concrete.
		/// </summary>
		internal static void ResolveMethodGenericArguments( IMethod method, IExpression expression, bool ignoreCase )
		{
			IParserService parserService = (IParserService)ServiceManager.Services.GetService( typeof( IParserService ) );
			// This invocation node is the key into MethodGenericArguments and is passed as the
			// expression argument to every helper below.
			IExpression parentExpression = expression.Parent as IExpression;
			
		    if( method.TypeParameters != null )
		    {
			    if( method.TypeParameters.Count > 0 )
			    {
				    if ( MustAddMethodGenericArguments( method, parentExpression, expression, ignoreCase ) )
                    {
					    // do not use IParserService.MethodGenericArguments[method] because the return type must be reseted
					    // because we do not need the own method type parameter type, we only need the argument position
					    parserService.MethodGenericArguments[parentExpression] = new ReturnTypeCollection( method.TypeParameters.Count );
					    // Adds one entry per type parameter, so M<K, V> gets two, K at 0 and V at
					    // 1; the helpers below assign by position and rely on every slot being
					    // present.
					    for( int i = method.TypeParameters.Count, j = 0; j < i; j++ )
						    parserService.MethodGenericArguments[parentExpression].Add();
                        
                        if ( expression != null)
                        {
                            ExpressionCollection expressions = expression.InnerExpressions;
						    for ( int i = expressions.Count, j = 0; j < i; j++ )
						    {
                                // j is both the argument position and the index of the parameter
                                // HandleExpressionParameter looks up, so arguments past the last
                                // parameter are dropped there.
                                IExpression argument = expressions[ j ];
                                //do not evaluate a method invocation without return type ( not found )
                                IExpression innerMethodInvocationExpression = null;
                                // An argument that contains an anonymous method is replaced by
                                // that inner expression and has its return type inferred; any
                                // other argument is evaluated only when it has no value yet, so
                                // values computed earlier are reused.
                                if( ( innerMethodInvocationExpression = ExpressionLookup.FindAnonymousMethodExpression( argument ) ) != null )
                                {
                                    argument = innerMethodInvocationExpression;
                                    if( argument.Value == null )
                                        ReturnTypeInferrer.InferExpressionReturnType( argument, ignoreCase, true );
                                }
                                else
                                {
                                    if( argument.Value == null )
                                        TalreLio.Refactoring.ExpressionEvaluator.ExpressionEvaluator.Evaluate( argument, ignoreCase );
                                }
							
                                // Evaluation can leave a list of candidate ExpressionResult
                                // objects; the first is applied with Set() and its value and
                                // return type are copied onto the argument, while an empty list
                                // leaves the argument unchanged.
                                ArrayList arrayList = argument.Value as ArrayList;
							    if( arrayList != null )
							    {
									if( arrayList.Count > 0 )
									{
										ExpressionResult first = arrayList[ 0 ] as ExpressionResult;
										first.Set();
										argument.Value = first.Value;
										argument.ReturnType = first.ReturnType;
									}
							    }

						        if ( argument.Value != null )
							    {
							        // An argument whose value is an anonymous method or a
							        // MethodCollection is skipped. An argument with no value still
							        // goes on, since HandleExpressionParameter works from its
							        // ReturnType.
							        if ( !( argument.Value is IAnonymousMethod || argument.Value is MethodCollection ) )
							        {
									    HandleExpressionParameter( method, parentExpression, argument, j, ignoreCase );
							        }
							    }
							    else
							    {
								    HandleExpressionParameter( method, parentExpression, argument, j, ignoreCase );
							    }
						    }
                        }
				    }
			    }
		    }
       }

        /// <summary>
        /// Returns true when there is no list, the list is empty, or any slot is null, cannot be
        /// resolved in the argument list's enclosing type and member, or resolves to a type
        /// parameter. It returns false only when every slot names a concrete type; for M&lt;K,
        /// V&gt; with slots int and V, the V slot makes it return true.
        /// </summary>
        private static bool MustAddMethodGenericArguments( IMethod method, IExpression expression, IExpression innerExpression, bool ignoreCase )
        {
            //insert the invocation if it doesnt exists   
            ITypeDeclaration parentTypeDecl = innerExpression.ParentTypeDeclaration;
            IMember parentMember = innerExpression.ParentMember;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService( typeof( IParserService ) );
            ReturnTypeCollection list = parserService.MethodGenericArguments[ expression ];
		
		    if ( list == null )
                return true;

            int end = list.Count;
            if ( end == 0 )
                return true;

            for ( int i = 0; i < end; i++ )
			{
				IReturnType arg = list[ i ];
				if ( arg == null )
                    return true;
			
				IType argType = arg.FindType( parentTypeDecl, parentMember, ignoreCase, false );
				if ( argType == null || argType is ITypeParameter )
					return true;
			}
			
		    return false;
        }

		/// <summary>
		/// Try to know the type of args 't', 'str', and 'l' by working with the array 'o'.
		/// 3)	M3<T>( IList<T> t, string str, T l, params object[] o )	
		///		{
		///			System.Collections.Generic.IList<T> l = new System.Collections.Generic.List<T>( );
		///			l.Add( t[0] );
		///			l.Add( l );
		///			l.Add( (T)o[0] );
		///		}
		/// </summary>
		private static void HandleExpressionParameter( IMethod method, IExpression expression, IExpression innerExpression, int pos, bool ignoreCase ) 
		{
            try
            {
                // Extra arguments get no inference; for M3 with four parameters, a fifth argument
                // at pos 4 returns here.
                if( pos >= method.Parameters.Count)
                    return;

                if ( innerExpression.ReturnType == null )
                    return;

                // obtain the parameter type and return type
                IParameter parameter = method.Parameters[ pos ];
                IReturnType parameterReturnType = parameter.ReturnType;
                // The clone lets the steps below strip array dimensions without changing the
                // argument's own ReturnType.
                IReturnType expressionReturnType = ( IReturnType )innerExpression.ReturnType.Clone( );
                // The parameter type is resolved in the declaration of the method's parent type
                // that belongs to the method's own file, so its names are looked up where the
                // method is declared.
                ITypeDeclaration typeDecl = method.Parent.TypeDeclarations[ method.ProjectFile.FullName ];

                IType parameterType = parameterReturnType.FindType( typeDecl, method, ignoreCase, false );

                // param T[] arr;
                if ( parameterReturnType.ArrayCount > 0 )
                {
                    if ( expressionReturnType != null )
                    {
                        if ( expressionReturnType.ArrayCount == parameterReturnType.ArrayCount )
                        {
                            IReturnType elementReturnType = ( IReturnType )expressionReturnType.Clone( );
                            // Reached only when the ranks match, so an int[,] argument for a T[]
                            // parameter infers nothing. SetArrayDimensions with an array one
                            // shorter than the rank drops one dimension, so an int[] argument for
                            // a T[] parameter gives int, which MakeInvocationSameTypes stores if
                            // the resolved parameter type is one of the method's type parameters.
                            elementReturnType.SetArrayDimensions( new int[ expressionReturnType.ArrayCount - 1 ] );
                            MakeInvocationSameTypes( expression, parameterType, method, elementReturnType );
                        }
                    }
                }
                else 
                {
                    // A one-dimensional array passed to a non-array parameter that is not a type
                    // parameter is matched against IEnumerable<T>, ICollection<T> and IList<T> in
                    // that order, and the first match wins.
                    if ( expressionReturnType != null && expressionReturnType.ArrayCount == 1 && !( parameterType is ITypeParameter ) )
                    {
                        IParserService parserService = (IParserService)ServiceManager.Services.GetService( typeof( IParserService ) );
                        using ( ClassHelper classHelper = new ClassHelper( ) )
                        {
                            // Each comparison below is by reference, so the parameter's declared
                            // type must be exactly that interface, not a type that implements it.
                            IClassInterface parentClassInterface = parameterType  as IClassInterface;
                            IClassInterface expectedClassInterface = parserService.GetSystemClass( "System.Collections.Generic.IEnumerable`1", ignoreCase );
                            // add a "T" from the IEnumerable<T> vector in IEnumerable<T>.MethodGenericArguments 
                            if ( HandleExpressionParamParent( method, expression, parameterReturnType, parentClassInterface, expectedClassInterface, expressionReturnType ) )
                                return;

                            expectedClassInterface = parserService.GetSystemClass( "System.Collections.Generic.ICollection`1", ignoreCase );
                            // add a "T" from the ICollection<T> vector in ICollection<T>.MethodGenericArguments 
                            if ( HandleExpressionParamParent( method, expression, parameterReturnType, parentClassInterface, expectedClassInterface, expressionReturnType ) )
                                return;

                            expectedClassInterface = parserService.GetSystemClass( "System.Collections.Generic.IList`1", ignoreCase );
                            // add a "T" from the IList<T> vector in IList<T>.MethodGenericArguments 
                            if ( HandleExpressionParamParent( method, expression, parameterReturnType, parentClassInterface, expectedClassInterface, expressionReturnType ) )
                                return;
                        }
                        // A one-dimensional argument whose parameter matches none of the three
                        // interfaces infers nothing and does not fall through to the checks below.
                        return;
                    }

                    // A parameter declared as a bare type parameter of the method, such as T l in
                    // M3, takes the argument's whole return type. A type parameter of an enclosing
                    // class is not in method.TypeParameters, so it infers nothing.
                    ITypeParameter parameterTypeParameter = parameterType as ITypeParameter; 
			        if ( parameterTypeParameter != null )
			        {
				        // param T arr;
				        if ( method.TypeParameters != null )
				        {
					        if ( method.TypeParameters.IndexOf( parameterTypeParameter as IClassBase ) >= 0 )
					        {
						        int index = method.TypeParameters.IndexOf( parameterTypeParameter as IClassBase );
						        if ( index >= 0 )
						        {
							        IParserService parser = ( IParserService )ServiceManager.Services.GetService( typeof( IParserService ) );
							        // Plain assignment, so a later argument bound to the same type
							        // parameter replaces what an earlier one stored.
							        parser.MethodGenericArguments[ expression ][ index ] = expressionReturnType;
						        }
					        }
				        }
                    }
                    else
                    {
                        // Any other parameter type, such as List<T> or a non-generic class, is
                        // walked by HandleExpressionParamChild from its root, with the argument's
                        // value taken as its type and no index path yet.
                        HandleExpressionParamChild( expression, parameterType, parameterType, innerExpression.Value as IType, expressionReturnType, method, parameterReturnType, null, ignoreCase );
                    }
                }
            }
            catch( Exception ex )
            {
                // The exception is logged and swallowed, so a failure while matching one argument
                // does not stop ResolveMethodGenericArguments from going on to the next argument.
                IHandledExceptionService exceptionHandlerService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exceptionHandlerService.LogExceptionHandler(ex);
            }
        }

		/// <summary>
		/// Matches only when the parameter's resolved type is the expected interface itself. The
		/// name of the parameter's first generic argument is then looked up among the method's type
		/// parameters with a case-sensitive comparison, whatever ignoreCase says. For
		/// IList&lt;T&gt; and a string[] argument, T is found, string is stored in its slot and
		/// true is returned; a name that matches no method type parameter returns false.
		/// </summary>
		private static bool HandleExpressionParamParent( IMethod method, IExpression expression, IReturnType paramReturnType, IClassInterface parentClassInterface, IClassInterface expectedClassInterface, IReturnType expressionReturnType )
		{
			if ( parentClassInterface == expectedClassInterface )
			{
				// IList<T>
				string typeString = paramReturnType.GenericArguments[0].Name;
                IParserService parserService = (IParserService)ServiceManager.Services.GetService( typeof( IParserService ) );
				ClassBaseCollection typeParameters = method.TypeParameters;
			    for ( int i = typeParameters.Count, counter = 0; counter < i; counter++ )
			    {
				    if ( String.Compare( typeParameters[ counter ].Name, typeString, StringComparison.Ordinal ) == 0 )
				    {
					    // This mutates the clone made by HandleExpressionParameter, turning rank 1
					    // into rank 0, which is the element type.
					    expressionReturnType.SetArrayDimensions( new int[ expressionReturnType.ArrayCount - 1 ] );
					    parserService.MethodGenericArguments[ expression ][ counter ] = expressionReturnType;
					    return true;
				    }
				}
			}
		    return false;
		}

		/// <param name="expression">The invocation expression.</param>
		/// <param name="parameterType">Example, into F2<T>( T[ ] arr ), parameterReturnType= T. </param>
		/// <param name="currentType">The type of the generic argument currently checked.</param>
		/// <param name="innerExpressionType">The type of the invocation expression inside another expression. For case, obj is of the type MyClass</param>
		/// <param name="expressionReturnType">The retunr type of the expression</param>
		/// <param name="method">The invoked method.</param>
		/// <param name="parameterReturnType">Example, into F2<T>( T[ ] arr ), parameterReturnType= T[]. </param>
		/// <param name="deepIndexes">The generic argument positions walked so far.</param>
		/// <param name="ignoreCase">Whether names are compared ignoring case.</param>
		private static void HandleExpressionParamChild( IExpression expression, IType parameterType, IType currentType, IType innerExpressionType, IReturnType expressionReturnType, IMethod method, IReturnType parameterReturnType, int[] deepIndexes, bool ignoreCase )
		{
            // While currentType is not a type parameter, each of its generic arguments is visited
            // with deepIndexes extended by its position, so in a parameter Dictionary<string,
            // List<T>> the T is reached with path [1, 0]. Once currentType is a method type
            // parameter, the path is applied to the argument's type to find the concrete type for
            // that slot.
            if ( parameterType != null )
            {
			    // param C o;
                if ( currentType != null && innerExpressionType != null )
			    {
				    if ( currentType is ITypeParameter )
				    {
					    int paramPos = method.TypeParameters.IndexOf( currentType as IClassBase );
					    if ( paramPos >= 0 )
					    {
			                IParserService parserService = (IParserService)ServiceManager.Services.GetService( typeof( IParserService ) );
						    // param l;
						    // param T l;
						    if ( parameterType == innerExpressionType )
						    {
							    // paramPos contains the position of the argument into the invocation
							    // expressionReturnType contains the arguments returnType abstraction
							    for ( int i = 0; i < deepIndexes.Length - 1; i++ )
							    {
								    expressionReturnType = expressionReturnType.GenericArguments[ deepIndexes[ i ] ];
							    }

							    // The loop above followed every path step but the last. For
							    // parameter Dictionary<string, List<T>>, argument
							    // Dictionary<string, List<int>> and path [1, 0], it moved to
							    // List<int>, and index 0 now picks int for T's slot through
							    // HandleArgGenericType.
							    int index = deepIndexes[ deepIndexes.Length - 1 ];
							    if ( expressionReturnType != null && index >= 0 )
							    {
								    if ( expressionReturnType.GenericArguments != null )
								    {
									    if ( index < expressionReturnType.GenericArguments.Count )
									    {
										    HandleArgGenericType( expression, expressionReturnType, paramPos, index, ignoreCase );
										    return;
									    }
								    }
							    }

							    if ( expressionReturnType != null )
							    {
								    if ( expressionReturnType.ArrayCount > 0 )
								    {
									    // Used when the last index is out of range: an array type
									    // has one dimension stripped and is stored directly,
									    // overwriting the slot.
									    IReturnType finalReturnType = (IReturnType)expressionReturnType.Clone( );
									    finalReturnType.SetArrayDimensions( new int[ expressionReturnType.ArrayCount - 1 ] );
									    parserService.MethodGenericArguments[ expression ][ paramPos ] = finalReturnType;
									    return;
								    }
							    }
						    }
						    else
						    {
                                // param T l;
                                // param C o;
                                // get the position in pos

                                int index = ArgGetArgPos( method, parameterType as IClassInterface, innerExpressionType as IClassInterface, deepIndexes, ignoreCase );
							    // Here the argument type differs from the parameter type. With
							    // parameter List<T>, argument A<int>, class A<X> : B<X> and class
							    // B<Y> : List<Y>, ArgGetArgPos traces T back through the bases to
							    // A's parameter X at position 0, so T's slot gets int.
							    if ( index >= 0 )
							    {
								    if ( expressionReturnType.GenericArguments != null )
								    {
									    if ( index < expressionReturnType.GenericArguments.Count )
									    {
										    HandleArgGenericType( expression, expressionReturnType, paramPos, index, ignoreCase );
										    return;
									    }
								    }
							    }

							    IClassInterface classInt = innerExpressionType as IClassInterface;

							    if ( classInt != null )
							    {
								    #region try to get the argument position ( lets call it rightReturnType ) into the parameter genericArguments
								    // When no usable position was found in the argument's own
								    // generic arguments, the argument class's base types are tried
								    // in each of its declarations. A base that resolves to the
								    // parameter type supplies its generic argument at the index
								    // found above; any other base gets a new index from
								    // ArgGetArgPos. These writes skip the concrete-slot check of
								    // HandleArgGenericType.
								    ReturnTypeCollection gen = classInt.BaseTypes;
								    if ( gen != null )
								    {
									    TypeDeclarationListDictionary decls = classInt.TypeDeclarations;
									    if ( decls != null )
									    {
										    for ( int i = decls.Count, counter = 0; counter < i; counter++ )
										    {
											    ITypeDeclaration decl = decls[ counter ];
											    // there is another part of the class declaration that was not checked
											    // example, class C : IDictionary
											    for ( int ii = gen.Count, iii = 0; iii < ii; iii++ )
											    {
												    IReturnType ret = gen[ iii ];
												    IType pp = ret.FindType( decl, null, ignoreCase, false );
												    if ( pp == parameterType )
												    {
													    if ( index >= 0 )
													    {
														    if ( ret.GenericArguments != null )
														    {
															    if ( index < ret.GenericArguments.Count )
															    {
															        parserService.MethodGenericArguments[expression][paramPos] = ret.GenericArguments[index];
																    return;
															    }
														    }
													    }
												    }
												    else
												    {
													    // The reassigned index is also the one used by the
													    // remaining base types in this loop.
													    index = ArgGetArgPos( method, parameterType as IClassInterface, pp as IClassInterface, deepIndexes, ignoreCase );
													    if ( index >= 0 )
													    {
														    if ( ret.GenericArguments != null )
														    {
															    if ( index < ret.GenericArguments.Count )
															    {
                                                                    parserService.MethodGenericArguments[expression][paramPos] = ret.GenericArguments[index];
																    return;
															    }
														    }
													    }
												    }
											    }
										    }
										    // Reached once every declaration and base has been
										    // tried without a match, which leaves the slot as it
										    // was.
										    return;
									    }
								    }
								    #endregion
							    }
						    }
					    }
				    }
				    else
				    {
                        // currentType is a class, so the walk descends into each generic argument
                        // of the current return type.
                        ReturnTypeCollection gArguments = parameterReturnType.GenericArguments;
                        if ( gArguments != null )
                        {
                            // parameterReturnType is the T at the "Parameter's Parent Method Declaration"
                            // T.ParentType == Parameter's Parent Method Declaration
                            // so search parameterReturnType.name into method.typeDeclaration
                            for ( int i = gArguments.Count, counter = 0; counter < i; counter++ )
                            {
                                IReturnType param = gArguments[counter];
                                ITypeDeclaration typeDeclaration = method.Parent.TypeDeclarations[method.ProjectFile.FullName];
                                IType paramType = param.FindType(typeDeclaration, method, ignoreCase, false);
                                // deepIndexes is the position path from the parameter's root. It
                                // is created with one entry at the first level and copied one
                                // entry longer at counter 0 of each deeper level, so the recursion
                                // never writes into the caller's array and sibling arguments only
                                // overwrite the last entry.
                                if ( deepIndexes == null )
                                    deepIndexes = (int[])Array.CreateInstance(typeof(int), 1);
                                else if (counter == 0)
                                {
                                    int[] arr = new int[deepIndexes.Length + 1];
                                    Array.Copy(deepIndexes, arr, deepIndexes.Length);
                                    deepIndexes = arr;
                                }

                                #region add the new index of the generic type parameter
                                // add the argument pos part
                                deepIndexes[deepIndexes.Length - 1] = counter;
                                #endregion

                                HandleExpressionParamChild(expression, parameterType, paramType, innerExpressionType, expressionReturnType, method, param, deepIndexes, ignoreCase);
                            }
                        }
				    }
			    }
		    }
		}

        /// <summary>
        /// Returns which of expectedArgType's own type parameters feeds the position that
        /// deepIndexes names inside argType, or -1. The first loop checks the direct bases: a base
        /// resolving to argType is walked along deepIndexes, and the reached name is matched
        /// against expectedArgType's type parameters (honouring ignoreCase) when its
        /// GenericParameterPosition is -1; otherwise that position is returned. The second loop
        /// recurses into each base and translates the position found there through the base's
        /// generic arguments; for A&lt;X&gt; : B&lt;X&gt;, B's position 0 receives X, which is A's
        /// parameter 0.
        /// </summary>
        private static int ArgGetArgPos( IMethod method, IClassInterface argType, IClassInterface expectedArgType, int[] deepIndexes, bool ignoreCase )
        {
            if ( expectedArgType != null )
            {
                ClassBaseCollection types = expectedArgType.TypeParameters;
                // check all parent types, because as example:
                // expectedArgType == System.Collections.AbstractList<T, N, M>
                // argType == MyList : System.Collections.AbstractList<string, int, bool>
                // MyList have System.Collections.AbstractList<string, int, bool> as a parent but does not have
                // AbstractList<T, N, M>
                ReturnTypeCollection bases = expectedArgType.BaseTypes;
                if ( bases != null )
                {
                    TypeDeclarationListDictionary tds = expectedArgType.TypeDeclarations;
                    if ( tds != null )
                    {
                        int tdsEnd = tds.Count;
                        int end = bases.Count;
                        for ( int i = 0; i < end; i++ )
                        {
                            IReturnType basc = bases[ i ]; 
                            IType constructionAbs2 = null;
                            for ( int j = 0; j < tdsEnd; j++ )
                            {
                                // Each base is resolved against the class's declarations in turn
                                // and taken from the first one that resolves it.
                                constructionAbs2 = basc.FindType( tds[ j ], method, ignoreCase, false );
                                if ( constructionAbs2 != null )
                                    break;
                            }
                            // checks if the base type is the argument type
                            if ( constructionAbs2 != null && constructionAbs2 == argType && deepIndexes != null )
                            {
                                // so get the return type of the base type
                                IReturnType currentReturnType = basc;
                                for ( int ii = deepIndexes.Length, iii = 0; iii < ii; iii++ )
                                {
                                    // Levels without generic arguments are skipped, so a path
                                    // longer than the base's nesting stops at the deepest return
                                    // type it can reach.
                                    if ( currentReturnType.GenericArguments != null && currentReturnType.GenericArguments.Count > 0 )
                                        currentReturnType = currentReturnType.GenericArguments[ deepIndexes[iii] ];
                                }
                                
                                if ( currentReturnType != null )
                                {
                                    if ( currentReturnType.GenericParameterPosition == -1 && types != null )
                                    {
                                        // so get the position of currentReturnType == T, into System.Collections.Generic.IList<T>
                                        for ( int ii = types.Count, iii = 0; iii < ii; iii++ )
                                            if ( String.Compare( types[ iii ].Name, currentReturnType.Name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal ) == 0 )
                                                return iii;
                                    }
                                }

                                return currentReturnType.GenericParameterPosition;
                            }
                        }

                        for ( int i = 0; i < end; i++ )
                        {
                            IReturnType basc = bases[ i ];
                            IClassInterface constructionAbs2 = null;
                            for ( int j = 0; j < tdsEnd; j++ )
                            {
                                constructionAbs2 = basc.FindType( tds[ j ], method, ignoreCase, false ) as IClassInterface;
                                if ( constructionAbs2 != null )
                                    break;
                            }
                            if ( constructionAbs2 != null )
                            {
                                // doest not compare constructionAbs2 and argType
                                // example, IList<string>, IDictionary<string, ArrayList>
                                int ret = ArgGetArgPos( method, argType, constructionAbs2, deepIndexes, ignoreCase );
                                if ( ret >= 0 )
                                {
                                    if ( basc.GenericArguments != null )
                                    {
                                        IReturnType currentReturnType = basc.GenericArguments[ ret ];
									
                                        string retStr = currentReturnType.Name;
                                        for ( int ii = types != null ? types.Count : 0, iii = 0; iii < ii; iii++ )
                                            if ( String.Compare( retStr, types[ iii ].Name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal ) == 0 )
							                    return iii;
							
						                // When the argument passed to the base matches none of
						                // expectedArgType's type parameters by name, the base's
						                // position is returned unchanged.
						                return ret;
					                }
				                }
			                }
		                }
	                }
                }
            }

            return -1;
        }
	
		/// <summary>
		/// Stores genericType's generic argument at index into slot argPos unless the slot already
		/// resolves, in the invocation's enclosing type and member, to a concrete type; a null or
		/// unresolvable slot, or one holding a type parameter, is replaced. For
		/// M&lt;T&gt;(List&lt;T&gt; a, List&lt;T&gt; b) called with List&lt;int&gt; and
		/// List&lt;string&gt;, T therefore stays int.
		/// </summary>
		private static void HandleArgGenericType( IExpression expression, IReturnType genericType, int argPos, int index, bool ignoreCase )
		{
			IParserService parserService = (IParserService)ServiceManager.Services.GetService( typeof( IParserService ) );
			bool shouldProcess = true;
            ITypeDeclaration parentTypeDecl = expression.ParentTypeDeclaration;
            IMember parentMember = expression.ParentMember;

            IReturnType retTypePool = parserService.MethodGenericArguments[ expression ][ argPos ];
			if ( retTypePool != null )
			{
				IType retTypePoolType = retTypePool.FindType( parentTypeDecl, parentMember, ignoreCase, false );
				if ( retTypePoolType != null && ( retTypePoolType is ITypeParameter == false ) )
				{
					shouldProcess = false;
				}
			}
			
			if ( shouldProcess )
			    parserService.MethodGenericArguments[ expression ][ argPos ] = genericType.GenericArguments[ index ];
		}

		/// <summary>
		/// Writes returnType into the slot of parameterType only when it is one of the method's own
		/// type parameters, overwriting any earlier value; any other parameter type is ignored.
		/// </summary>
		private static void MakeInvocationSameTypes( IExpression expression, IType parameterType, IMethod method, IReturnType returnType )
		{
			ITypeParameter typeParameter = parameterType as ITypeParameter;
			if ( typeParameter != null )
			{
				if ( method.TypeParameters != null )
				{
					if ( method.TypeParameters.IndexOf( typeParameter as IClassBase ) >= 0 )
					{
						int pos = method.TypeParameters.IndexOf( typeParameter as IClassBase );
						if ( pos >= 0 )
						{
                            IParserService parserService = (IParserService)ServiceManager.Services.GetService( typeof( IParserService ) );
							parserService.MethodGenericArguments[ expression ][ pos ] = returnType;
						}
					}
				}
			}
		}
	}
}
