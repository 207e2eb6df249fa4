using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Refactoring.ExpressionEvaluator;
using TalreLio.Refactoring.Resolvers;
using ExpressionEvaluatorSupport;

namespace TalreLio.Refactoring.Commands
{
	/// <summary>
	/// Searches for a method.
	/// </summary>
	public sealed class SearchForMethodCommand : SearchForMemberCommand
	{
		#region Static fields

		private const string MemberTypeDoesntHaveModifier = "Member type doesn't have modifier";

		#endregion

		#region Fields
		private IMethod _method;
		private int _parameterCount;
		/// <summary>
		/// Searched regions for current project file.
		/// </summary>
		private ProjectFileMemberRegionsListDictionary _projectFileMemberRegions;

		/// <summary>
		/// The case sensitive flag.
		/// </summary>
		private bool _isCaseSensitive = true;
		private string _typeName = string.Empty;
		#endregion

		#region Constructors
		/// <summary>
		/// Initialize an instance of SearchForMethodCommand type.
		/// </summary>
		/// <param name="method">The method to search for.</param>
		/// <param name="pm">The progress monitor.</param>
		public SearchForMethodCommand(IMethod method, IProgressMonitor pm)
		{
			_method = method;
			// For a member that isn't declared inside a class base this is null, and the later use
			// of _currentType.Name throws.
			_currentType = method.Parent as IClassBase;

			// if this is a constructor
			if (method.DeclarationIdentifier == null)
			{
				IAmbience ambience = AmbienceService.CurrentAmbience(_method.ProjectFile);
				_sourceName = ambience.GetConstructorName(method);
				_typeName = _currentType.Name;
			}
			else // else default
			{
				_sourceName = method.DeclarationIdentifier.Name;
				_typeName = _currentType.Name;
			}

			_parameterCount = method.Parameters.Count;
			_isCaseSensitive = method.ProjectFile.Project.CaseSensitive;
			_pm = pm;
			_currentProjectFile = _method.ProjectFile;
			_projectFileMemberRegions = new ProjectFileMemberRegionsListDictionary();
		}

		/// <summary>
		/// Initialize an instance of SearchForMethodCommand type.
		/// </summary>
		/// <param name="method">The method to search for.</param>
		/// <param name="pm">The progress monitor.</param>
		/// <param name="isRenameOverloads">Whether the overloads are searched too.</param>
		public SearchForMethodCommand(IMethod method, IProgressMonitor pm, bool isRenameOverloads)
		{
			_method = method;
			_currentType = method.Parent as IClassBase;

			// if this is a constructor
			if (method.DeclarationIdentifier == null)
			{
				IAmbience ambience = AmbienceService.CurrentAmbience(_method.ProjectFile);
				_sourceName = ambience.GetConstructorName(method);
				_typeName = _currentType.Name;
			}
			else // else default
			{
				_sourceName = method.DeclarationIdentifier.Name;
				_typeName = _currentType.Name;
			}
			_currentProjectFile = _method.ProjectFile;
			_parameterCount = method.Parameters.Count;
			_isCaseSensitive = _currentProjectFile.Project.CaseSensitive;			
			_pm = pm;			
			_projectFileMemberRegions = new ProjectFileMemberRegionsListDictionary();
			// Searching members' overloads is always switched off here, even when overloads of the
			// method itself are searched.
			_isSearchOverloads = isRenameOverloads;
			_isSearchMembersOverloads = false;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the ProjectFileMemberRegions.
		/// </summary>
		public ProjectFileMemberRegionsListDictionary ProjectFileMemberRegions
		{
			get
			{
				return _projectFileMemberRegions;
			}
		}

		/// <summary>
		/// Gets the Member of the declaration.
		/// </summary>
		protected override IMember CurrentMember
		{
			get
			{
				return _method;
			}
		}

		#endregion

		#region Methods
		/// <summary>
		/// Releases resources.
		/// </summary>
		/// <param name="disposing">True when called from Dispose.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				base.Dispose(disposing);

				// All references are cleared only when disposing is true. Any later use of this
				// command then fails.
				DisposeClassBaseClasses();

				_currentType = null;
				_currentProjectFile = null;
				_method = null;
				_projectFileMemberRegions = null;
			}	
		}

		/// <summary>
		/// Populates the Identifiers.
		/// </summary>
		/// <param name="projectFile">The project file.</param>
		/// <param name="type">The type holding the identifiers.</param>
		/// <param name="identifiers">The identifiers.</param>
		protected override void PopulateIdentifiers(IProjectFile projectFile, IClassBase type, 
			IdentifierCollection identifiers)
		{
			// if identifiers collection has no items return
			if (identifiers == null)
				return;

			StringComparison stringComparison = _isCaseSensitive ? StringComparison.Ordinal : 
				StringComparison.OrdinalIgnoreCase;

			int count = identifiers.Count;

			bool isImportPopulated = false;

			for (int i = 0; i < count; i++)
			{
				IIdentifier identifier = identifiers[i];
				
				// optimization, if the identifier name is not equal to the source 
				// member name return
				if ((_sourceName == null || _typeName == null || !string.Equals(_sourceName, identifier.Name, stringComparison)) && 
					(!string.Equals(_typeName, identifier.Name, stringComparison)))
					continue;

				// Binding resolves the whole collection, so it runs at most once per call, and
				// only after the first name match. Files with no matching names never pay for it.
				if (isImportPopulated == false)
				{
					IdentifierBinder.ResolveIdentifiers(projectFile, type, identifiers, _isCaseSensitive);
					isImportPopulated = true;
				}

				INamespaceDeclaration currentNamespaceDeclaration = type.TypeDeclarations[projectFile.FullName].NamespaceDeclaration;
				
				MemberIdentifierResolver memberIdentifierResolver = new MemberIdentifierResolver(currentNamespaceDeclaration, 
					_currentType, CurrentMember);

				// An identifier that is already bound to a definition is checked directly against
				// the searched member before falling back to full resolution.
				if (identifier.Definition != null)
				{
					// if this identifier identifies same declaration as the searched one
					if (memberIdentifierResolver.IsSearchedIdentifier(identifier, CurrentMember))
					{
						AddRegion(identifier.Parent, identifier, projectFile);
						continue;
					}
				}

				// try to resolve this identifier
				if (memberIdentifierResolver.ResolveIdentifier(identifier))
				{
					AddRegion(identifier.Parent, identifier, projectFile);
				}
				else if (_isSearchOverloads)  // if assembly resolver reports that these overloads can be related
				{
					if (IsSearchedMember(memberIdentifierResolver, identifier))
					{
						AddRegion(identifier.Parent, identifier, projectFile);
					}
				}
			}
		}	

		/// <summary>
		/// Populates the IdentifierRegions collection from the DeclarationCollection.
		/// </summary>
		protected override void PopulateIdentifierRegionsFromDeclaration()
		{
			// With overloads enabled, the parameter regions of every overload are recorded, each
			// under its own project file. Otherwise only those of the searched method are
			// recorded.
			if (_isSearchOverloads)
			{
				int count = _overloadMembers.Count;

				for( int i = 0 ; i < count ; ++i)
				{
					IMethod method = _overloadMembers[i] as IMethod;

					RegionCollection regions = null;

					SetRegionsForMethod(method, ref regions);

					AddRegions(method, regions, method.ProjectFile);
				}
			}
			else
			{					
				// regions collection
				RegionCollection regions = null;

				SetRegionsForMethod(_method, ref regions);

				AddRegions(_method, regions, _currentProjectFile);
			}
		}	

		/// <summary>
		/// Populates the IdentifierRegions collection from the method invocation
		/// expression.
		/// </summary>
		protected override void PopulateIdentifiersFromExpression(IExpression expression)
		{
			if (expression != null)
			{
				PopulateRegionsFromIdentifierInExpression(expression);

				AddAssignmentRegions(expression);

				ExpressionCollection innerExpressions = expression.InnerExpressions;

				if( innerExpressions != null )				
				{
					if (innerExpressions.Count > 0 )
					{
						PopulateIdentifiersFromExpressions(innerExpressions);
					}
				}
			}			
		}

		private void PopulateRegionsFromIdentifierInExpression(IExpression expression)
		{
			// iterator over the identifiers in the expression
			IdentifierCollection identifiersInExpression = expression.Identifiers;

			int count = identifiersInExpression.Count;

			for (int i = 0 ; i < count ; ++i)
			{
				IIdentifier identifier = identifiersInExpression[i];

				string identifierName = identifier.Name;

				StringComparison stringComparison = _isCaseSensitive ? StringComparison.Ordinal : 
					StringComparison.OrdinalIgnoreCase;
				// optimization, if the identifier name is not equal to the source 
				// member name continue
				if ((_sourceName == null || _typeName == null || !string.Equals(_sourceName, identifierName, stringComparison)) && 
					(!string.Equals(_typeName, identifierName, stringComparison)))
					continue;

				ExpressionType expressionType = ExpressionType.Unknown;
				// resolve the identifier
				INamespaceDeclaration namespaceDeclaration = expression.ParentType.TypeDeclarations[expression.ProjectFile.FullName].NamespaceDeclaration;

				IClassBase cb = expression.ParentType as IClassBase;

				// A constructor is referenced by its type name, so an identifier equal to the type
				// name is checked only as the type of an object creation expression.
				if (_method.IsConstructor && _typeName != null && _typeName.Equals(identifierName, stringComparison))
				{
					TypeIdentifierResolver typeIdentifierResolver = new TypeIdentifierResolver(namespaceDeclaration, cb, 
						_currentType);

					if ((expression.ExpressionType.Equals(ExpressionType.Creation)) && 
						(typeIdentifierResolver.ResolveIdentifierFromExpression(identifier, expression)))
					{
						expressionType = ExpressionType.Creation;							
					}
				}
				else
				{
					ExpressionIdentifierResolver memberIdentifierResolver = new ExpressionIdentifierResolver(namespaceDeclaration, cb, _method);

					if (memberIdentifierResolver.ResolveIdentifierFromExpression(identifier, expression))
					{
						expressionType = ExpressionType.Invocation;
					}
					else if (_isSearchOverloads)  // if assembly resolver reports that these overloads can be related
					{
						if (IsSearchedMember(memberIdentifierResolver, identifier))
						{
							expressionType = ExpressionType.Invocation;
						}
					}
				}

				// a method used as an AddressOf argument cannot be handled
				if (ResolveAddressofMethod(identifier))
				{
					throw new ExpressionException(expression, "The method used as AddressOf argument");
				}

				// if not no expression to handle!
				if( expressionType != ExpressionType.Unknown )
				{					
					IExpression currentExpression = expression;

					// for an object creation get the object creation expression that holds the identifier
					if( expressionType.Equals(ExpressionType.Creation) )
					{
						// Climbs from the matched expression to the nearest enclosing object
						// creation. If none is found, currentExpression ends as null and nothing
						// is recorded.
						while( currentExpression != null && !currentExpression.ExpressionType.Equals( expressionType ) )
						{
							currentExpression = currentExpression.Parent as IExpression;
						} 						
					}
					else
					{
						IExpression temp = identifier.Parent as IExpression;

						if (( temp != null ) && 
							( (temp.ExpressionType.Equals(ExpressionType.Invocation)) || 
							(temp.ExpressionType.Equals(ExpressionType.SimpleName) ) ))
						{							
							currentExpression = temp;

							expressionType = ExpressionType.Invocation;			

							// cover member references that are invoked with an argument list
							if (currentExpression.Parent is IExpression)
							{
								ExpressionType currentExpressionType = ((IExpression)currentExpression.Parent).ExpressionType;
								if (currentExpressionType.Equals(ExpressionType.Unknown))
								{
									currentExpression = currentExpression.Parent as IExpression;
		
									if (currentExpression.Parent is IExpression)
									{
										currentExpressionType = ((IExpression)currentExpression.Parent).ExpressionType;
										if (currentExpressionType.Equals(ExpressionType.Invocation))
										{
											currentExpression = currentExpression.Parent as IExpression;
											expressionType = ExpressionType.Invocation;
										}
									}
								}
							}							

							// When no enclosing invocation was found, the identifier's parent
							// expression itself is used, and no argument list is taken from it.
							if (expressionType == ExpressionType.Invocation)						
								currentExpression = identifier.Parent as IExpression;
						}
						else
						{
							IExpression expr = identifier.Parent as IExpression;

							if( ( expr != null ) && ( expr.ExpressionType.Equals(ExpressionType.Expression) ) )
							{
								currentExpression = expr;

								if (currentExpression.Parent is IExpression)
								{
									ExpressionType currentExpressionType = ((IExpression)currentExpression.Parent).ExpressionType;
									if( currentExpressionType.Equals( ExpressionType.Unknown ) )
									{
										currentExpression = currentExpression.Parent as IExpression;
										if (currentExpression.Parent is IExpression)
										{
											currentExpressionType = ((IExpression)currentExpression.Parent).ExpressionType;
											if (currentExpressionType.Equals(ExpressionType.Invocation))
											{
												expressionType = ExpressionType.Invocation;												
											}
										}
									}
								}
							}

							if (expressionType == ExpressionType.Invocation)
							{
								currentExpression = identifier.Parent as IExpression;
							}
							else
							{
								currentExpression = identifier.Parent as IExpression;
								while( currentExpression != null && !currentExpression.ExpressionType.Equals( expressionType ) )
								{
									currentExpression = currentExpression.Parent as IExpression;
								} 
							}
						}						
					}

					// get the region of that currentExpression
					if( currentExpression != null )
					{
						IExpression argumentsExpression = null;

						if (currentExpression.InnerExpressions.Count > 0)
						{
							// For an object creation the argument list is the first inner
							// expression. For other invocations it is the second, since the first
							// holds the invoked target. For a method invoke expression no argument
							// list is taken.
							if (expressionType == ExpressionType.Creation)
							{
								argumentsExpression = currentExpression.InnerExpressions[0];
							}
							else if (expressionType != ExpressionType.Invocation)
							{
								argumentsExpression = currentExpression.InnerExpressions[1];
							}
						}

						bool isParamArray = false;
						bool isOptional = false;
						// The last parameter decides how many arguments are allowed. A method
						// without parameters leaves both flags false, so its calls must have
						// exactly zero arguments.
						if (_method.Parameters.Count > 0)
						{
							isOptional = _method.Parameters[_method.Parameters.Count-1].IsOptional;
							isParamArray = _method.Parameters[_method.Parameters.Count-1].IsParams;
						}

						// 1. the last parameter is optional and there are no more arguments than parameters
						//	OR
						// 2. the last parameter is a params array and at least all but the last argument are given
						// OR
						// 3. the last parameter is neither and the argument count equals the parameter count
						if( (currentExpression.InnerExpressions.Count >= 1 && argumentsExpression != null) && 											
							(( isOptional && argumentsExpression.InnerExpressions.Count <= _parameterCount   ) ||
							(isParamArray && argumentsExpression.InnerExpressions.Count >= _parameterCount - 1 ) ||
							(!isOptional && !isParamArray && argumentsExpression.InnerExpressions.Count == _parameterCount)))
						{
							int count1 = argumentsExpression.InnerExpressions.Count;
							if( count1 > 0 )
							{									
								// Each argument contributes one region, so the collection holds
								// exactly as many entries as the call has arguments, in source
								// order.
								AddRegions(count1, expression, argumentsExpression);
							}
							else
							{
								// An empty argument list still needs one slot, so a single region
								// for the whole list is reserved; SetRegionsForArguments fills it
								// and marks it with a length of -3.
								AddRegions(1, expression, argumentsExpression);
							}
						}
						else
						{						
							if (argumentsExpression == null)
							{
								// to match ()
								if (((expressionType == ExpressionType.Creation) || 
									(expressionType == ExpressionType.Invocation)) && 
									((isOptional && _parameterCount > 0) ||
									(isParamArray && _parameterCount > 0) ||
									(!isParamArray && !isOptional && _parameterCount == 0)))
								{
									RegionCollection emptyRegions = new RegionCollection(1);
									// The region is cloned before its start is moved to its end,
									// so the identifier's own region stays unchanged.
									IRegion emptyRegion = currentExpression.Identifiers.LastItem.Region.Clone(); 
									emptyRegion.StartLine = emptyRegion.EndLine; 
									emptyRegion.StartColumn = emptyRegion.EndColumn; 
									// A length of -2 marks a zero-width point at the end of the
									// last identifier, used when a call or creation is written
									// with no argument list at all, so later edits can tell it
									// apart from an empty "()", which is marked with -3.
									emptyRegion.Length = -2; 
									emptyRegions.Add(emptyRegion);

									AddRegions(expression, emptyRegions, expression.ProjectFile);
								}																	
							}
						}
					} // if current expression != null
				} // expression type != None
			} // for
		}

		/// <summary>
		/// Finds out whether the identifier is used as the argument of an AddressOf expression
		/// that creates a delegate or is passed to an invocation.
		/// </summary>
		/// <param name="identifier">the method identifier</param>
		/// <returns>true if the method is used as AddressOf argument</returns>
		private bool ResolveAddressofMethod(IIdentifier identifier) 
		{
			// 1. find the AddressOf expression that holds the identifier.
			IExpression expr = null;
			IExpression capexpr = null;
			IExpression idexpr = identifier.Parent as IExpression;
			// Walks up from the identifier to the nearest AddressOf expression. Only its
			// grandparent is then checked as a delegate creation or an invocation.
			while (idexpr != null && !idexpr.ExpressionType.Equals(ExpressionType.Unknown)) 
			{
				idexpr = idexpr.Parent as IExpression;
			}
			expr = idexpr;
			// 2. take its parent
			if (expr != null) 
			{
				capexpr = expr.Parent as IExpression;
			}
			// 3. check whether the grandparent is an object creation or an invocation.
			if (capexpr != null) 
			{
				idexpr = capexpr.Parent as IExpression;
				// This only happens in two conditions
				if (idexpr != null && 
					(idexpr.ExpressionType == ExpressionType.Creation || 
					idexpr.ExpressionType == ExpressionType.Invocation)) 
				{
					// Defaults to case-sensitive evaluation when the expression has no project.
					bool isCaseSensitive = true;
					if (idexpr.ProjectFile != null && idexpr.ProjectFile.Project != null)
					{
						isCaseSensitive = idexpr.ProjectFile.Project.CaseSensitive;
					}

					ExpressionEvaluator.ExpressionEvaluator.Evaluate(idexpr, isCaseSensitive);
					if (idexpr.Value is IDelegate) 
					{
						return true;
					} 

					ISystemClass sc = idexpr.Value as ISystemClass;
					if (sc != null && sc.ClassType == ClassType.Delegate) 
					{
						return true;
					}

					// evaluate the AddressOf expression itself
					ExpressionEvaluator.ExpressionEvaluator.Evaluate(expr, isCaseSensitive);
					if (expr.Value is IMethod) 
					{
						return true;
					} 

					MethodCollection mc = expr.Value as MethodCollection;
					if (mc != null) 
					{
						if (mc.Count > 0) 
						{
							return true;
						}
					} 

					// also check array lists, as they may be the output of the expression evaluator.
					ArrayList al = expr.Value as ArrayList;
					if (al != null) 
					{
						for (int i = 0, count = al.Count; i < count; i++) 
						{
							ExpressionResult er = al[i] as ExpressionResult;
							if (er != null) 
							{
								if (er.Definition is IMethod) 
								{
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		private void AddAssignmentRegions(IExpression expression) 
		{
			// Only in the below cases, verify there is no parentblock (we need stack scope)
			if (expression.ParentBlock != null) 
			{
				// Only expressions without a parent block are checked here, which limits it to
				// constructor chaining calls.
				return;
			}
			// constructor calls through a base or an identifier reference
			if (_method.IsConstructor)
			{
				if (expression.ExpressionType.Equals(ExpressionType.Invocation))
				{
					// Assumes the invocation has a target with at least one inner expression.
					// Otherwise the indexer may throw.
					IExpression expr = expression.InnerExpressions[0].InnerExpressions[0];
					if (expr != null) 
					{
						if (expr.ExpressionType.Equals(ExpressionType.BaseAccess) || 
							expr.ExpressionType.Equals(ExpressionType.SimpleName))
						{
							ExpressionEvaluator.InvocationExpression.Evaluate(expression, 
								expression.ProjectFile.Project.CaseSensitive);
							// match the invoked constructor
							if (expression.Value != null) 
							{
								// Regions are recorded only when the evaluated call resolves to
								// this exact constructor.
								if (expression.Value.Equals(_method)) 
								{
									IExpression param = expression.InnerExpressions[1];
									int count = param.InnerExpressions.Count;
									if (count > 0)
									{
										AddRegions(count, expression, param);
									}
									else
									{								
										AddRegions(1, expression, param);
									}
								}
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// Adds the argument regions of an expression.
		/// </summary>
		/// <param name="regionCount">the number of regions to add</param>
		/// <param name="parentMemberOrExpression">the parent expression</param>
		/// <param name="argumentsExpression">the expression holding the arguments</param>
		private void AddRegions(int regionCount, IExpression parentMemberOrExpression, IExpression argumentsExpression)
		{
			RegionCollection regions = new RegionCollection(regionCount);

			SetRegionsForArguments(argumentsExpression, regions);

			this.AddRegions(parentMemberOrExpression, regions, parentMemberOrExpression.ProjectFile);
		}

		/// <summary>
		/// Adds a region collection for the project file.
		/// </summary>
		/// <param name="parentMemberOrExpression">the parent member</param>
		/// <param name="regions">the regions</param>
		/// <param name="projectfile">the project file</param>
		private void AddRegions(object parentMemberOrExpression, 
			RegionCollection regions, IProjectFile projectfile) 
		{
			// An empty collection adds nothing, and neither does the preview table.
			if (regions.Count > 0)
			{
				if (_isSearchForPreview)
				{
					try 
					{
						// In preview mode the first region of each collection maps back to its
						// owning member. Duplicate keys are skipped, and any other failure is
						// reported without stopping the search.
						if (!_memberRegionTable.ContainsKey(regions[0])) 
						{				
							_memberRegionTable.Add(regions[0], 
								parentMemberOrExpression is IExpression ?
								((IExpression)parentMemberOrExpression).ParentMember : parentMemberOrExpression);
						}
					}
					catch(Exception ex)
					{
						((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).HandledExceptionHandler(ex);
					}
				}
				
				MemberRegionCollection memberRegions = new MemberRegionCollection(1);

				memberRegions.Add(parentMemberOrExpression, regions);

				ProjectFileMemberRegions projectFileMemberRegions = new ProjectFileMemberRegions(projectfile, memberRegions);

				// Entries are keyed by the file's full name. How repeated keys are handled depends
				// on ProjectFileMemberRegionsListDictionary.
				_projectFileMemberRegions.Add(projectfile.FullName, projectFileMemberRegions);
			}			
		}

		private void SetRegionsForArguments(IExpression argumentsExpression, RegionCollection regions)
		{
			ExpressionCollection innerExpressions = argumentsExpression.InnerExpressions;
			int count = innerExpressions.Count;
			if (count > 0)
			{
				// iterator over the expressions
				for(int i = 0 ; i < count ; ++i)
				{
					IExpression expression = innerExpressions[i];
					// The collection is filled by index, so it must already hold at least as many
					// slots as there are arguments.
					regions[i] = expression.Region;
				} 
			}
			else
			{
				regions[0] = argumentsExpression.Region.Clone();
				// A length of -3 marks an empty argument list "()" and keeps it apart from the
				// zero-width -2 marker.
				regions[0].Length = -3;
			}
		}

		private void SetRegionsForMethod(IMethod method, ref RegionCollection regions)
		{
			ParameterCollection parameters = method.Parameters;

			int count = parameters.Count;

			if ( count > 0 )
			{
				regions = new RegionCollection(count);
				for ( int i = 0 ; i < count ; ++i )
				{
					IParameter parameter = parameters[i];
					regions.Add(parameter.Region);					
				}
			}
			else
			{								
				// Set the parameter list region
				regions = new RegionCollection(1);
				regions.Add(method.ParameterRegion);
			}
		}

		#endregion

	}
}
