using System;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Commands;
using TalreLio.Core.Services;
using TalreLio.Refactoring.Resolvers;

namespace TalreLio.Refactoring.Commands
{
	/// <summary>
	/// Used to find the region that needs to be 
	/// extracted into a new method.
	/// </summary>
	public sealed class SearchForInOutParameterCommand : AbstractCommand
	{
		#region fields.
		
		/// <summary>
		/// Represents the member in which the 
		/// highlighted region is extracted.
		/// </summary>
		private IMember _member;
		
		/// <summary>
		/// Represents the return parameter.
		/// </summary>
		private IParameter _returnParameter;
		
		/// <summary>
		/// Variables and parameters that are created outside the 
		/// highlighted contained inside the highlighted region
		/// are set as new method parameters.
		/// </summary>
		private MemberChildListDictionary _newMethodParameters;
		
		/// <summary>
		/// Contains stuff that should be created inside the new method,
		/// such as variables that are created outside of the region, but which
		/// are only used inside the new method.
		/// </summary>
		private MemberChildListDictionary _newMethodVariables;
		
		/// <summary>
		/// Contains the stuff that should be created in the parent method.
		/// This list should contain only variables that are created outside of the 
		/// highlighted region and that are used inside of the region, but also 
		/// outside the region.
		/// </summary>
		private MemberChildListDictionary _newParentMemberVariables;
		
		/// <summary>
		/// Represents the selected region.
		/// </summary>
		private IRegion _selectedRegion;
		
		/// <summary>
		/// Specifies if the selected region has only 
		/// static fields and if so, the newly created method
		/// should be made static as well.
		/// </summary>
		private bool _hasOnlyStaticMembers;
		
		/// <summary>
		/// Represents the list of identifiers contained by the member.
		/// </summary>
		private IdentifierCollection _identifiers;
		
		/// <summary>
		/// Represents a list of identifiers that are contained 
		/// inside the highlighted region.
		/// </summary>
		private IdentifierCollection _selectedIdentifiers;
		
		/// <summary>
		/// Represents the parent class of the method.
		/// </summary>
		private IClassInterface _parentType;
		
		/// <summary>
		/// Represents the project file.
		/// </summary>
		private IProjectFile _projectFile;
		
		/// <summary>
		/// Specifies the full name of the project file.
		/// </summary>
		private string _fullyQualifiedName;
		
		/// <summary>
		/// Specifies if the project is case-sensitive.
		/// </summary>
		private bool _caseSensitive;
		
		#endregion // fields.

		#region constructors.

		/// <summary>
		/// Initializes a new class instance.
		/// </summary>
		/// <param name="member">
		/// Represents the member whose body contains the highlighted region.
		/// </param>
		/// <param name="_selectedRegion">
		/// Represents the highlighted region.
		/// </param>
		/// <param name="returnParameter">
		/// Represents the parameter of the return variable.
		/// This parameter may be null if the return type is
		/// void.
		/// </param>
		public SearchForInOutParameterCommand(
			IMember member,
			IRegion _selectedRegion,
			IParameter returnParameter)
		{
			_member = member;
			this._selectedRegion = _selectedRegion;
			_returnParameter = returnParameter;

			_projectFile = member.ProjectFile;
			_fullyQualifiedName = _projectFile.FullName;
			_parentType = member.Parent as IClassInterface;
			_caseSensitive = _projectFile.Project.CaseSensitive;

			// declares and initializes lists.
			_newMethodParameters = new MemberChildListDictionary();
			_newMethodVariables = new MemberChildListDictionary();
			_newParentMemberVariables = new MemberChildListDictionary();
			
			_identifiers = _member.Identifiers;
			_selectedIdentifiers = _identifiers.Filter(_selectedRegion);
		}

		#endregion // constructors.

		#region properties.

		/// <summary>
		/// Gets the parameters that should be created in the new method.
		/// </summary>
		public MemberChildListDictionary NewMethodParameters
		{
			get
			{
				return _newMethodParameters;
			}
		}

		/// <summary>
		/// Gets the variables that should be created inside the new method.
		/// </summary>
		public MemberChildListDictionary NewMethodVariables
		{
			get
			{
				return _newMethodVariables;
			}
		}

		/// <summary>
		/// Gets the variables that should be created in the parent method.
		/// </summary>
		public MemberChildListDictionary NewParentMemberVariables
		{
			get
			{
				return _newParentMemberVariables;
			}
		}

		/// <summary>
		/// Gets a value indicating if the new method should be static or not.
		/// </summary>
		public bool HasOnlyStaticMembers
		{
			get
			{
				return _hasOnlyStaticMembers;
			}
		}

		#endregion // properties.

		#region methods.

		/// <summary>
		/// <see cref="IRunnable.Run" />.
		/// </summary>
		public override void Run()
		{
			// Each selected identifier is resolved before its Definition is read, because some
			// identifiers have no definition until ResolveIdentifier looks at the enclosing
			// expression; identifiers that stay unresolved are skipped.
			_hasOnlyStaticMembers = true;
			for (int i = _selectedIdentifiers.Count, k = 0; k < i; ++k)
			{
				IIdentifier identifier = _selectedIdentifiers[k];
				ResolveIdentifier(identifier);
				
				if (identifier.Definition != null)
				{
					CheckForStaticDefinition(identifier);
					
					if (identifier.Definition is IParameter)
					{
						IParameter parameter = (IParameter)identifier.Definition;
						InserNewMethodParameter(parameter);
					}
					else if (identifier.Definition is ILocalVariable)
					{
						ILocalVariable localVariable = (ILocalVariable)identifier.Definition;
						
						// A local declared outside the region is never added to the parent member
						// variables; it becomes a new method parameter or, if it qualifies, a
						// variable declared in the new method.
						if (!_selectedRegion.IsInsideRegion(localVariable.Region))
						{
							// A local whose statement, or that statement's parent, is an if, for
							// or while is always passed as a parameter, whatever its uses are.
							if (!IsInOutSelectedLocalVariable(localVariable))
							{
								if (!_newMethodParameters.Contains(localVariable.FullyQualifiedName))
								{
									InserNewMethodParameter(localVariable);
								}
							}
							else if (HasIdentifiersOutsideSelectedRegion(localVariable))
							{
								if (!_newMethodParameters.Contains(localVariable.FullyQualifiedName))
								{
									InserNewMethodParameter(localVariable);
								}
							}
							else if (IsSelectedLocalVariableIndependent(localVariable))
							{
								if (!_newMethodVariables.Contains(localVariable.FullyQualifiedName))
								{
									_newMethodVariables.Add(localVariable.FullyQualifiedName, localVariable);
								}
							}
							else
							{
								if (!_newMethodParameters.Contains(localVariable.FullyQualifiedName))
								{
									InserNewMethodParameter(localVariable);
								}
							}
						}
						else
						{
							if (HasIdentifiersOutsideSelectedRegion(localVariable))
							{
								// Both checks are needed: the local is read outside the region and
								// also read inside it, so the caller must own it and the new
								// method must receive it.
								if (HasSelectedIdentifiersOutside(localVariable))
								{
									if (!_newParentMemberVariables.Contains(localVariable.FullyQualifiedName))
									{
										_newParentMemberVariables.Add(localVariable.FullyQualifiedName, localVariable);
									}
									
									// evenso that the local variables are in/out,
									// we must insert them inside of the new method parameters
									// collection as well. This is to tell that local variables 
									// inside the new method should not be created and that they 
									// instead should be new method parameters.
									LocalVariableCollection decendents = new LocalVariableCollection();
									AddDependentIdentifiersFrom(localVariable, decendents);
									
									// Locals that the initializer depends on, directly or through
									// other locals, move with it to the parent; any earlier entry
									// for them as a parameter or as a new method variable is
									// dropped so they are declared only once.
									for (int i1 = decendents.Count, k1 = 0; k1 < i1; ++k1)
									{
										ILocalVariable newVar = decendents[k1];
										
										// remove newVar if it exists in the list of new method parameters
										if (_newMethodParameters.Contains(newVar.FullyQualifiedName))
										{
											_newMethodParameters.Remove(newVar.FullyQualifiedName);
										}
										
										// insert newVar inside the list of parent member variables
										if (!_newParentMemberVariables.Contains(newVar.FullyQualifiedName))
										{
											_newParentMemberVariables.Add(newVar.FullyQualifiedName, newVar);
										}
										
										// remove new variable if it exist in the list of new method variables
										if (_newMethodVariables.Contains(newVar.FullyQualifiedName))
										{
											_newMethodVariables.Remove(newVar.FullyQualifiedName);
										}
									}
									
									// add this local variable in the list of new method parameters
									if (!_newMethodParameters.Contains(localVariable.FullyQualifiedName))
									{
										InserNewMethodParameter(localVariable);
									}
								}
								else
								{
									// The local is read only outside the region, so it is declared
									// in the parent and removed from both new method lists, even
									// if an earlier identifier put it there.
									if (!_newParentMemberVariables.Contains(localVariable.FullyQualifiedName))
									{
										_newParentMemberVariables.Add(localVariable.FullyQualifiedName, localVariable);
									}
									
									if (_newMethodVariables.Contains(localVariable.FullyQualifiedName))
									{
										_newMethodVariables.Remove(localVariable.FullyQualifiedName);
									}
									
									if (_newMethodParameters.Contains(localVariable.FullyQualifiedName))
									{
										_newMethodParameters.Remove(localVariable.FullyQualifiedName);
									}
								}
							}
						}
					}
				}
			}
			
			// now that we've got the new method parameters set, keep
			// only those new parent member variables that lie inside
			// the selected region.
			
			RemoveNewMethodParametersOutsideSelectedRegion();
		}

		/// <summary>
		/// <see cref="IDisposable.Dispose" />.
		/// </summary>
		/// <param name="disposing">
		/// A value indicating if cleanup should occur.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// always call the base method and all instance variables here
				base.Dispose(disposing);
				
				// The identifier collections are not cleared here, so they stay reachable until
				// the command itself is released.
				_member = null;
				_returnParameter = null;
				_newMethodParameters = null;
				_newMethodVariables = null;
				_newParentMemberVariables = null;
				_selectedRegion = null;
				_parentType = null;
				_projectFile = null;
			}
		}

		/// <summary>
		/// Returns false for a local declared by, or directly inside, an if, for or while
		/// statement; only one level of parent statement is checked.
		/// </summary>
		private bool IsInOutSelectedLocalVariable(ILocalVariable localVariable)
		{
			bool consider = true;
			
			IStatement statement = localVariable.Statement;
			
			if (statement != null)
			{
				if (statement.StatementType == StatementType.If
				    || statement.StatementType == StatementType.For
				    || statement.StatementType == StatementType.While)
				{
					consider = false;
				}
				else
				{
					IStatement parentStatement = statement.Parent;
					
					if (parentStatement != null)
					{
						if (parentStatement.StatementType == StatementType.If
						  || parentStatement.StatementType == StatementType.For
						  || parentStatement.StatementType == StatementType.While)
						{
							consider = false;
						}
					}
				}
			}
			
			return consider;
		}
		
		/// <summary>
		/// Rebuilds the dictionary instead of removing entries in place, so indexing by position
		/// stays valid while the loop runs.
		/// </summary>
		private void RemoveNewMethodParametersOutsideSelectedRegion()
		{
			int i = _newParentMemberVariables.Count;
			MemberChildListDictionary temp = new MemberChildListDictionary(i);
			
			for (int k = 0; k < i; ++k)
			{
				IMemberChild memberChild = _newParentMemberVariables[k];
				
				if (_selectedRegion.IsInsideRegion(memberChild.Region))
				{
					temp.Add(memberChild.FullyQualifiedName, memberChild);
				}
			}
			
			_newParentMemberVariables = temp;
		}

		/// <summary>
		/// Inserts the specified member child into the new method parameters collection.
		/// </summary>
		/// <param name="memberChild">
		/// Represents the member whose fullyQualifiedName is used to build
		/// the whole list of parameters.
		/// </param>
		private void InserNewMethodParameter(IMemberChild memberChild)
		{
			// The modifier is chosen from the first identifier in the region with this name that
			// has an assignment expression; with no such identifier the parameter stays None.
			if (!_newMethodParameters.Contains(memberChild.FullyQualifiedName))
			{
				IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				
				ParameterModifier modifier = ParameterModifier.None;
				IdentifierCollection tempIdents;
				tempIdents = this.FindIdentifiersByName(memberChild.Name);
				
				if (tempIdents != null)
				{
					if (tempIdents.Count > 0)
					{
						for (int i = tempIdents.Count, k = 0; k < i; ++k)
						{
							IIdentifier _identifier;
							_identifier = tempIdents[k];
							
							if (_identifier != null)
							{
								IExpression exp = _identifier.GetAssignmentExpression();
								
								if( exp != null)
								{
									// In C#, an assignment at the first matching identifier gives
									// ref when its expression has no parent statement, or a
									// statement with no parent, and out otherwise. Any later
									// assignment, or any assignment in another language, gives
									// out.
									if (memberChild.Parent.ProjectFile.Project.Language == ProjectLanguage.CSharp)
									{
										if (k == 0)
										{
											// for csharp, the first identifier can be ref
											modifier = ParameterModifier.Ref;

											IStatement refStatement = exp.Parent as IStatement;

											if (refStatement == null)
												break;
											if (refStatement.Parent == null)
												break;

											modifier = ParameterModifier.Out;
											break;
										}
										else
										{
											modifier = ParameterModifier.Out;
											break;
										}
									}
									else
									{
										modifier = ParameterModifier.Out;
										break;
									}
								}
							}
						}
					}
				}
				
				// The virtual parameter keeps the fully qualified name of the member child, so the
				// Contains checks in Run can match parameters against locals by the same key.
				IParameter parameter = parserService.CreateVirtualParameter(null, memberChild.ReturnType, modifier, memberChild.FullyQualifiedName);
				// The region is cloned so that later changes to the parameter's region do not
				// alter the source member child.
				parameter.Region = memberChild.Region.Clone();
				
				_newMethodParameters.Add(parameter.FullyQualifiedName, parameter);
			}
		}

		/// <summary>
		/// Determines if any identifier inside the the highlighted region
		/// has the same name as the specified assignment expression.
		/// </summary>
		/// <param name="assignmentName">
		/// Represents the name to compare to the identifiers.
		/// </param>
		private bool FindAssignmentIdentifierByName(string assignmentName) 
		{
			// Only identifiers inside the highlighted region are searched, matched by name with
			// the project's case sensitivity.
			IdentifierCollection tempIdents = this.FindIdentifiersByName(assignmentName);
			
			if (tempIdents != null)
			{
				if (tempIdents.Count > 0)
				{
					for (int i = tempIdents.Count, k = 0; k < i; ++k)
					{
						IIdentifier _identifier = tempIdents[k];
						if (_identifier != null)
						{
							IExpression exp = _identifier.GetAssignmentExpression();
							
							if( exp != null)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Finds all identifiers with the specified name inside the highlighted region.
		/// </summary>
		/// <param name="assignmentName">
		/// Represents the name to compare to the identifiers.
		/// </param>
		/// <returns>
		/// A collection of identifiers with the specified name.
		/// </returns>
		private IdentifierCollection FindIdentifiersByName(string assignmentName) 
		{
			IdentifierCollection coll = new IdentifierCollection();

			for (int i = _selectedIdentifiers.Count, k = 0; k < i; ++k)
			{
				IIdentifier _identifier = _selectedIdentifiers[k];
				
				// A null name never matches, so the result is then an empty collection, not null.
				if (assignmentName != null)
				{
					if (String.Equals(assignmentName, _identifier.Name, this._caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
					{
						coll.Add(_identifier);
					}
				}
			}
			
			return coll;
		}		

		/// <summary>
		/// The flag is only ever cleared here; Run sets it to true first. Once any referenced
		/// definition is non-static, later identifiers are not examined.
		/// </summary>
		private void CheckForStaticDefinition(IIdentifier identifier)
		{
			if (_hasOnlyStaticMembers)
			{
				MethodCollection methods = identifier.Definition as MethodCollection;
				
				if (methods != null)
				{
					// For an overloaded method group, only the first overload decides whether it
					// is static.
					if (methods.Count > 0)
					{
						if (!methods[0].IsStatic)
						{
							_hasOnlyStaticMembers = false;
						}
						
						return;
					}
				}
				
				IDecoration wannaStatic = identifier.Definition as IDecoration;
				
				if (wannaStatic != null)
				{
					if (!wannaStatic.IsStatic)
					{
						_hasOnlyStaticMembers = false;
					}
				}
			}
		}

		/// <summary>
		/// Despite the name, this returns true only for a non-assignment use of the local that lies
		/// inside the selected region.
		/// </summary>
		private bool HasSelectedIdentifiersOutside(ILocalVariable localVariable)
		{
			string toCompare = localVariable.Name;
			
			for (int i = _selectedIdentifiers.Count, k = 0; k < i; ++k)
			{
				IIdentifier _identifier = _selectedIdentifiers[k];
				
				if (toCompare != null)
				{
					if (String.Equals(toCompare, _identifier.Name, this._caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
					{
						ResolveIdentifier(_identifier);
						
						if (_identifier.Definition != null)
						{
							// Matching by name alone would confuse locals that share a name in
							// different scopes, so the resolved definition must be this same
							// local.
							if (Object.Equals(_identifier.Definition, localVariable))
							{
								// Pure assignments are ignored; only reads of the local count as
								// uses.
								if ((_identifier.Type & IdentifierType.Assignment) != IdentifierType.Assignment)
								{
									if (_selectedRegion.IsInsideRegion(_identifier.Region))
									{
										return true;
									}
								}
							}
						}
					}
				}
			}
			
			return false;
		}
		
		private bool HasIdentifiersOutsideSelectedRegion(ILocalVariable localVariable)
		{
			string toCompare = localVariable.Name;
			
			// This scans every identifier in the member, not only the selected ones, looking for a
			// read of the local outside the region.
			for (int i = this._identifiers.Count, k = 0; k < i; ++k)
			{
				IIdentifier _identifier = _identifiers[k];
				
				if (toCompare != null)
				{
					if (String.Equals(toCompare, _identifier.Name, this._caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
					{
						ResolveIdentifier(_identifier);
						
						if (_identifier.Definition != null)
						{
							if (Object.Equals(_identifier.Definition, localVariable))
							{
								if ((_identifier.Type & IdentifierType.Assignment) != IdentifierType.Assignment)
								{
									if (!_selectedRegion.IsInsideRegion(_identifier.Region))
									{
										return true;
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
		/// Determines if the initial expression of the specified
		/// local variable refers to no other member children.
		/// </summary>
		private bool IsSelectedLocalVariableIndependent(ILocalVariable localVariable)
		{
			if (localVariable != null)
			{
				IExpression exp = localVariable.InitExpression;

				if (exp != null)
				{
					// All member identifiers under the initializer's region are used, so an
					// initializer that lies outside the selection is still inspected.
					IdentifierCollection idents = this._identifiers.Filter(exp.Region);

					for (int i = idents.Count, k = 0; k < i; ++k)
					{
						IIdentifier ident = idents[k];
						ResolveIdentifier(ident);

						if (ident.Definition != null)
						{
							// Any reference to a member child, such as a parameter or another
							// local, makes the initializer dependent.
							if (ident.Definition is IMemberChild)
							{
								return false;
							}
						}
					}
				}
			}
			
			return true;
		}

		/// <summary>
		/// Adds all identifiers defined inside the initial expression
		/// of the current local variable.
		/// </summary>
		/// <param name="localVariable">
		/// Represents the local variable whose descendents should
		/// be returned.
		/// </param>
		/// <param name="collection">
		/// Represents the collection to which the descendents 
		/// are added.
		/// </param>
		private void AddDependentIdentifiersFrom(ILocalVariable localVariable, LocalVariableCollection collection)
		{
			if (localVariable != null)
			{
				IExpression exp = localVariable.InitExpression;
				if (exp != null)
				{
					// Only identifiers inside the selection are followed, so dependencies outside
					// the region are not collected.
					IdentifierCollection keys = this._selectedIdentifiers.Filter(exp.Region);
					
					for (int i = keys.Count, k = 0; k < i; ++k)
					{
						IIdentifier key = keys[k];
						ResolveIdentifier(key);
						
						ILocalVariable innerVar = key.Definition as ILocalVariable;
						
						if (key.Definition != null && innerVar != null)
						{
							// The recursion has no visited set; a local whose initializer refers
							// to itself, directly or through a chain, would recurse without end,
							// and a local reached by two paths is added twice.
							collection.Add(innerVar);
							
							this.AddDependentIdentifiersFrom(innerVar, collection);
						}
					}
				}
			}
		}

		/// <summary>
		/// Resolves the specified identifier since some identifier
		/// have no definiton so far and we want to look into sub-expressions
		/// if any.
		/// </summary>
		private void ResolveIdentifier(IIdentifier identifier)
		{
			// Resolution is attempted only for an identifier that has no definition and whose
			// parent is an expression; the outcome is seen through identifier.Definition, not
			// through the returned flag.
			IExpression parentExp = identifier.Parent as IExpression;

			if (identifier.Definition == null)
			{
				if (parentExp != null)
				{
					 // The resolver's namespace comes from this project file's type declaration of
					 // the parent class, so the member's parent must be an IClassInterface that
					 // declares a type in this file.
					 MemberIdentifierResolver resolver = new MemberIdentifierResolver(this._parentType.TypeDeclarations[this._fullyQualifiedName].NamespaceDeclaration, this._parentType, null);
					bool resolved = resolver.ResolveIdentifierFromExpression(identifier, parentExp);
				}
 			}
		}

		#endregion // methods.
	}
}
