/*
 * Takes a region selected inside one member and sorts the identifiers it uses into new parameters,
 * new method variables and new parent-member variables, each a dictionary keyed by fully qualified
 * name. Run walks every identifier in the selection, resolves its definition on demand through
 * ResolveIdentifier, and places each parameter or local. A local placed in one dictionary can
 * later be moved to another. A final pass drops parent-member variables not declared inside the
 * selection. Run must be called before the result properties and HasOnlyStaticMembers are read.
 */
namespace TalreLio.Refactoring.Commands {
	using TalreLio.CodeObjectModel.Reflection;
	
	using TalreLio.Core.Commands;
	using TalreLio.Core.Services;
	
	using TalreLio.Refactoring.Resolvers;
	
	using System;
	
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]	
	public sealed class SearchForInOutParameterCommand : AbstractCommand {
		private IMember _member;
		private IParameter _returnParameter;
		
		private MemberChildListDictionary _newMethodParameters;
		private MemberChildListDictionary _newMethodVariables;
		private MemberChildListDictionary _newParentMemberVariables;

		private IRegion _selectedRegion;

		/// <summary>
		/// Set to true by Run and cleared when any resolved definition in the selection is an
		/// instance method group or a non-static decoration.
		/// </summary>
		private bool _hasOnlyStaticMembers;
		/// <summary>
		/// Every identifier of the member; used to find references to a local that lie outside the
		/// selection.
		/// </summary>
		private IdentifierCollection _identifiersInMember;
		/// <summary>
		/// The part of _identifiersInMember inside the selected region, fixed at construction; Run
		/// and the name lookups scan it.
		/// </summary>
		private IdentifierCollection _identifiersInSelectedRegion;
		private IClassInterface _parentClassInterface;
		private IProjectFile _projectFile;
		private string _filename;
		/// <summary>
		/// Taken from the project; it chooses ordinal or ordinal-ignore-case name matching in the
		/// lookups below.
		/// </summary>
		private bool _caseSensitive;
		
		public SearchForInOutParameterCommand(IMember member, IRegion _selectedRegion, IParameter returnParameter) {
			_member = member;
			this._selectedRegion = _selectedRegion;
			this._returnParameter = returnParameter;
			this._projectFile = member.ProjectFile;
			this._filename = _projectFile.FullName;
			// Null when the member's parent is not a class interface; ResolveIdentifier
			// dereferences it whenever it resolves an identifier.
			this._parentClassInterface = member.Parent as IClassInterface;
			this._caseSensitive = _projectFile.Project.CaseSensitive;
			
			this._newMethodParameters = new MemberChildListDictionary();
			this._newMethodVariables = new MemberChildListDictionary();
			this._newParentMemberVariables = new MemberChildListDictionary();
						
			this._identifiersInMember = _member.Identifiers;
			this._identifiersInSelectedRegion = _identifiersInMember.Filter(_selectedRegion);
		}

		public MemberChildListDictionary NewMethodParameters {
			get { return _newMethodParameters; }
		}

		public MemberChildListDictionary NewMethodVariables {
			get { return _newMethodVariables; }
		}

		public MemberChildListDictionary NewParentMemberVariables {
			get { return _newParentMemberVariables; }
		}

		public bool HasOnlyStaticMembers {
			get { return _hasOnlyStaticMembers; }
		}
		
		public override void Run() {
			// Reset on each Run; UpdateHasOnlyStaticMembers can only clear it.
			_hasOnlyStaticMembers = true;
			int count = _identifiersInSelectedRegion.Count;
			for (int i = 0; i < count; i++) {
				IIdentifier identifier = _identifiersInSelectedRegion[i];
				
				// Definitions are filled in lazily; identifiers still unresolved afterwards are
				// skipped.
				ResolveIdentifier(identifier);
				
				if (identifier.Definition != null) {
					UpdateHasOnlyStaticMembers(identifier);
					
					if (identifier.Definition is IParameter) {
						IParameter parameter = (IParameter)identifier.Definition;
						
						AddNewMethodParameter(parameter);
					} else if (identifier.Definition is ILocalVariable) {
						ILocalVariable localVariable = (ILocalVariable)identifier.Definition;
						
						// Declared outside the selection: the local is passed in as a parameter
						// unless the branches below find it can become a variable of the new
						// method.
						if (!_selectedRegion.IsInsideRegion(localVariable.Region)) {
							// True here means neither the declaring statement nor its parent is a
							// for, foreach or while loop, so the local becomes a parameter
							// outright.
							if (!StatementIsAssignment(localVariable)) {
								if (!_newMethodParameters.Contains(localVariable.FullyQualifiedName)) {
									AddNewMethodParameter(localVariable);
								}
							} else if (AccessesParentMemberInSelectadRegion(localVariable)) {
								if (!_newMethodParameters.Contains(localVariable.FullyQualifiedName)) {
									AddNewMethodParameter(localVariable);
								}
							} else if (IsAssignedToParentMemberInSelectedRegion(localVariable)) {
								if (!_newMethodVariables.Contains(localVariable.FullyQualifiedName)) {
									_newMethodVariables.Add(localVariable.FullyQualifiedName, localVariable);
								}
							} else if (!_newMethodParameters.Contains(localVariable.FullyQualifiedName)) {
								AddNewMethodParameter(localVariable);
							}
						} else {
							// Declared inside the selection but referenced outside it, so its
							// value has to reach the parent member.
							if (AccessesParentMemberInSelectadRegion(localVariable)) {
								// Also used inside the selection: the local becomes a
								// parent-member variable and a parameter, and every local its init
								// expression draws on moves to the parent-member set.
								if (AssignedPassedOrUsedInParentMember(localVariable)) {
									if (!_newParentMemberVariables.Contains(localVariable.FullyQualifiedName)) {
										_newParentMemberVariables.Add(localVariable.FullyQualifiedName, localVariable);
									}
									
									// Collects the locals named in the init expression, following
									// their inits in turn; the same local can appear twice, which
									// the Contains checks below absorb.
									LocalVariableCollection priorLocalVariables = new LocalVariableCollection();
									FindAllPriorLocalVariables(localVariable, priorLocalVariables);
									
									int lvcount = priorLocalVariables.Count;
									for (int j = 0; j < lvcount; j++) {
										ILocalVariable lv = priorLocalVariables[j];
										
										// At this point each prior local is taken out of the
										// parameter and method-variable sets and held only as a
										// parent-member variable.
										if (_newMethodParameters.Contains(lv.FullyQualifiedName)) {
											_newMethodParameters.Remove(lv.FullyQualifiedName);
										}
										
										if (!_newParentMemberVariables.Contains(lv.FullyQualifiedName)) {
											_newParentMemberVariables.Add(lv.FullyQualifiedName, lv);
										}
										
										if (_newMethodVariables.Contains(lv.FullyQualifiedName)) {
											_newMethodVariables.Remove(lv.FullyQualifiedName);
										}
									}

									if (!_newMethodParameters.Contains(localVariable.FullyQualifiedName)) {
										AddNewMethodParameter(localVariable);
									}
								} else {
									if (!_newParentMemberVariables.Contains(localVariable.FullyQualifiedName)) {
										_newParentMemberVariables.Add(localVariable.FullyQualifiedName, localVariable);
									}
									
									if (_newMethodVariables.Contains(localVariable.FullyQualifiedName)) {
										_newMethodVariables.Remove(localVariable.FullyQualifiedName);
									}
									
									if (_newMethodParameters.Contains(localVariable.FullyQualifiedName)) {
										_newMethodParameters.Remove(localVariable.FullyQualifiedName);
									}
								}
							}
						}
					}
				}
			}
			// Runs last so that locals pulled in by FindAllPriorLocalVariables but declared
			// outside the selection are dropped again.
			PopulateNewParentMemberVariables();
		}

		/// <summary>
		/// Clears the references to the code model and the result dictionaries, so the result
		/// properties return null after disposal.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				base.Dispose(disposing);
				
				_member = null;
				_returnParameter = null;
	
				_newMethodParameters = null;
				_newMethodVariables = null;
				_newParentMemberVariables = null;
				
				_selectedRegion = null;
				_parentClassInterface = null;
				_projectFile = null;

				GC.SuppressFinalize(this);
			}
		}
		
		/// <summary>
		/// Returns false when the local's declaring statement, or that statement's parent, is a
		/// for, foreach or while; otherwise true, including when the local has no statement.
		/// </summary>
		bool StatementIsAssignment(ILocalVariable localVariable) {
			IStatement localVariableStatement = localVariable.Statement;
			
			bool isNotAssignment = true;
			
			if (localVariableStatement != null && (localVariableStatement.StatementType.Equals(StatementType.For) ||
			localVariableStatement.StatementType.Equals(StatementType.ForEach) ||
			localVariableStatement.StatementType.Equals(StatementType.While))) {
				isNotAssignment = false;
			} else {
				// A local with no declaring statement has no enclosing loop to check.
				IStatement parent = localVariableStatement != null ? localVariableStatement.Parent : null;
				
				if (parent != null && (parent.StatementType.Equals(StatementType.For) ||
				parent.StatementType.Equals(StatementType.ForEach) ||
				parent.StatementType.Equals(StatementType.While))) {
					isNotAssignment = false;
				}
			}
			
			return isNotAssignment;
		}

		/// <summary>
		/// Rebuilds the parent-member set, keeping only entries whose region lies inside the
		/// selection.
		/// </summary>
		void PopulateNewParentMemberVariables() {
			int count = _newParentMemberVariables.Count;
			MemberChildListDictionary newMemberVariables = new MemberChildListDictionary(count);
			
			for (int i = 0; i < count; i++) {
				IMemberChild it = _newParentMemberVariables[i];
				
				if (_selectedRegion.IsInsideRegion(it.Region)) {
					newMemberVariables.Add(it.FullyQualifiedName, it); 
				}
			}

			_newParentMemberVariables = newMemberVariables;
		}
		
		/// <summary>
		/// Adds a virtual parameter typed like the member child, once per name. The first
		/// same-named identifier in the selection with an assignment sets the modifier. In C#, if
		/// that identifier comes first it gives out, switched to ref when the assignment's
		/// statement has a parent; a later match, or any language other than C#, gives ref. With no
		/// assigned occurrence it stays none. Example: in C#, if the first x is read and a later
		/// one is assigned, the modifier is ref.
		/// </summary>
		void AddNewMethodParameter(IMemberChild member) {
			if (!_newMethodParameters.Contains(member.FullyQualifiedName)) {
				IParserService ps = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				ParameterModifier modifier = ParameterModifier.None;
				
				IdentifierCollection ic = FindSelectedRegionIdentifiersInLocalVariableInitExpression(member.Name);

				if (ic != null) {
					if (ic.Count > 0) {
						for (int i = ic.Count, j = 0; j < i; j++) {
							IIdentifier identifier = ic[j];
							
							if (identifier != null) {
								IExpression e = identifier.GetAssignmentExpression();
								
								if (e != null) {
									if (member.Parent.ProjectFile.Project.Language.Equals(ProjectLanguage.CSharp)) {
										if (j == 0) {
											modifier = ParameterModifier.Out;
											
											IStatement stmt = e.Parent as IStatement;
											
											if (stmt == null || stmt.Parent == null) {
												break;
											}

											modifier = ParameterModifier.Ref;
											break;
										} else {
											modifier = ParameterModifier.Ref;
											break;
										}
									} else {
										modifier = ParameterModifier.Ref;
										break;
									}
								}
							}
						}
					}
				}
				
				IParameter virtualParameter = ps.CreateVirtualParameter(null, member.ReturnType, modifier, member.FullyQualifiedName);
				
				virtualParameter.Region = member.Region.Clone();

				_newMethodParameters.Add(virtualParameter.FullyQualifiedName, virtualParameter);
			}
		}
		
		/// <summary>
		/// True when some same-named identifier in the selection has an assignment expression; this
		/// is the same scan AddNewMethodParameter makes, without choosing a modifier.
		/// </summary>
		bool ExistsIdentifierMemberInSelectedRegion(string name) {
			IdentifierCollection ic = FindSelectedRegionIdentifiersInLocalVariableInitExpression(name);

			if (ic != null) {
				if (ic.Count > 0) {
					for (int i = ic.Count, j = 0; j < i; j++) {
						IIdentifier identifier = ic[j];
						
						if (identifier != null) {
							if (identifier.GetAssignmentExpression() != null) {
								return true;
							}
						}
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Matches every identifier in the selection by name alone, using the project's case rule.
		/// It never consults an init expression and returns an empty collection rather than null,
		/// so a null name yields no matches.
		/// </summary>
		IdentifierCollection FindSelectedRegionIdentifiersInLocalVariableInitExpression(string name) {
			IdentifierCollection ic = new IdentifierCollection();
			
			int count = _identifiersInSelectedRegion.Count;
			
			for (int i = 0; i < count; i++) {
				IIdentifier identifier = _identifiersInSelectedRegion[i];
				
				if (name != null && (name.Equals(identifier.Name, _caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))) {
					ic.Add(identifier);
				}
			}
			
			return ic;
		}
		
		/// <summary>
		/// For a non-empty method group only the first overload's IsStatic counts; otherwise a
		/// definition that is an IDecoration is checked, and other definitions leave the flag as it
		/// is.
		/// </summary>
		void UpdateHasOnlyStaticMembers(IIdentifier identifier) {
			// Only ever clears the flag; Run sets it to true before the identifiers are checked.
			if (_hasOnlyStaticMembers) {
				MethodCollection methods = identifier.Definition as MethodCollection;
				
				if (methods != null) {
					if (methods.Count > 0) {
						bool b = methods[0].IsStatic;
						
						if(! methods[0].IsStatic) {
							_hasOnlyStaticMembers = false;
						}
						return;
					}
				}
				
				IDecoration decoration = identifier.Definition as IDecoration;
				
				if (decoration != null) {
					if(!decoration.IsStatic) {
						_hasOnlyStaticMembers = false;
					}
				}
			}
		}
		
		/// <summary>
		/// True when a non-definition reference inside the selection resolves to this very local;
		/// the same name bound to another definition does not count.
		/// </summary>
		bool AssignedPassedOrUsedInParentMember(ILocalVariable localVariable) {
			string lvName = localVariable.Name;
			
			int count = _identifiersInSelectedRegion.Count;
			
			for (int i = 0; i < count; i++) {
				IIdentifier identifier = _identifiersInSelectedRegion[i];
				
				if (lvName != null && (lvName.Equals(identifier.Name, _caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))) {
					ResolveIdentifier(identifier);
					
					if (identifier.Definition != null) {
						if (identifier.Definition.Equals(localVariable)) {
							if ((identifier.Type & IdentifierType.Definition) != IdentifierType.Definition) {
								if (_selectedRegion.IsInsideRegion(identifier.Region)) {
									return true;
								}
							}
						}
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Scans the whole member, not just the selection, and is true when a non-definition
		/// reference to this local lies outside the selection.
		/// </summary>
		bool AccessesParentMemberInSelectadRegion(ILocalVariable localVariable) {
			string lvName = localVariable.Name;
			
			int count = _identifiersInMember.Count;
			
			for (int i = 0; i < count; i++) {
				IIdentifier identifier = _identifiersInMember[i];
				
				if (lvName != null && (lvName.Equals(identifier.Name, _caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))) {
					ResolveIdentifier(identifier);
					
					if (identifier.Definition != null) {
						if (identifier.Definition.Equals(localVariable)) {
							if ((identifier.Type & IdentifierType.Definition) != IdentifierType.Definition) {
								if (!_selectedRegion.IsInsideRegion(identifier.Region)) {
									return true;
								}
							}
						}
					}
				}
			}
			
			return false;
		}

		/// <summary>
		/// Returns false as soon as an identifier in the init expression resolves to a member
		/// child; true for a null local, a missing init expression or an init that refers to no
		/// member child.
		/// </summary>
		bool IsAssignedToParentMemberInSelectedRegion(ILocalVariable localVariable) {
			if (localVariable != null) {
				IExpression initExpression = localVariable.InitExpression;
				
				if (initExpression != null) {
					IdentifierCollection ic = _identifiersInMember.Filter(initExpression.Region);
					
					int count = ic.Count;

					for (int i = 0; i < count; i++) {
						IIdentifier identifier = ic[i];
						
						ResolveIdentifier(identifier);
						
						if (identifier.Definition != null) {
							if (identifier.Definition is IMemberChild) {
								return false;
							}
						}
					}
				}
			}

			return true;
		}
		
		/// <summary>
		/// Depth-first, and only over identifiers in the selection: each local named in the init
		/// expression is added, then its own init is followed. For a = b + 1 with b = c, vars ends
		/// as b, c.
		/// </summary>
		void FindAllPriorLocalVariables(ILocalVariable localVariable, LocalVariableCollection vars) {
			if (localVariable != null) {
				IExpression initExpression = localVariable.InitExpression;
				
				if (initExpression != null) {
					IdentifierCollection ic = _identifiersInSelectedRegion.Filter(
						initExpression.Region);
					
					int count = ic.Count;

					for (int i = 0; i < count; i++) {
						IIdentifier identifier = ic[i];
						
						ResolveIdentifier(identifier);
						
						ILocalVariable priorLocalVariable = identifier.Definition as ILocalVariable;
						
						if (identifier.Definition != null && priorLocalVariable != null) {
							vars.Add(priorLocalVariable);
							
							FindAllPriorLocalVariables(priorLocalVariable, vars);
						}
					}
				}
			}
		}

		/// <summary>
		/// Works only on identifiers without a Definition whose parent is an expression, using a
		/// resolver scoped to this type's namespace declaration in the current file; callers then
		/// read Definition.
		/// </summary>
		void ResolveIdentifier(IIdentifier identifier) {
			IExpression e = identifier.Parent as IExpression;
			
			if (identifier.Definition == null) {
				if (e != null) {
					INamespace ns = _parentClassInterface.TypeDeclarations[_filename].NamespaceDeclaration;
					MemberIdentifierResolver identifierResolver = new MemberIdentifierResolver(ns, _parentClassInterface, null);

					// find defintion of identifier
					bool resolved = identifierResolver.ResolveIdentifierFromExpression(identifier, e);
				}
			}
		}
	}
}
