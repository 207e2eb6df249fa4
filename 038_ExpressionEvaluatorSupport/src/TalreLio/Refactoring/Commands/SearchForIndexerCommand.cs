/*
 * Finds the places in a solution that refer to a given indexer and collects their source regions,
 * grouped by project file. Run first works out the indexer's effective accessibility by combining
 * its modifiers with those of its declaring type and each enclosing type, and uses the result to
 * choose which classes to scan. It records the regions of the indexer's own parameters, then walks
 * each chosen class's members, statements and expression trees, asking a resolver whether
 * identifiers with the indexer's name really refer to it. A match under an array creation whose
 * argument count equals the indexer's parameter count adds regions to the shared results
 * dictionary. A second pass over constants, attributes and local constants runs only for static,
 * constant or enum-member targets, and results are read through ProjectFileMemberRegions after Run
 * returns.
 */
using System;
using ExpressionEvaluatorSupport;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Refactoring.Utils;

namespace TalreLio.Refactoring.Commands
{
	public sealed class SearchForIndexerCommand : AbstractSearchCommand
	{
		private const string invalidMemberTypeMessage = "Member type doesn't have modifier";
		/// <summary>
		/// The indexer being searched for. Its name is the identifier text that is matched, and it
		/// is passed to the resolver to decide whether a name really refers to it.
		/// </summary>
		private IIndexer indexerToSearchFor;
		/// <summary>
		/// Set by Run. When true, a second pass over constants and attributes runs and the progress
		/// total is doubled.
		/// </summary>
		private bool isConstIndexPropAccess;
		/// <summary>
		/// Parameter count of the indexer, fixed at construction. An array creation matches only
		/// when its second inner expression has exactly this many children.
		/// </summary>
		private int numParams;
		/// <summary>
		/// Results keyed by project file full name. A new instance replaces it at the start of each
		/// Run, so it is null before the first Run and after Dispose.
		/// </summary>
		private ProjectFileMemberRegionsListDictionary projFileMemberRegions;

		/// <summary>
		/// Caches the parameter count and takes the indexer's parent as the type to search from;
		/// the explicit cast throws if that parent is not a class base. The progress monitor may be
		/// null, and then Run reports no progress.
		/// </summary>
		public SearchForIndexerCommand(IIndexer indx, IProgressMonitor pm)
		{
			indexerToSearchFor = indx;
			numParams = indx.Parameters.Count;
			_currentType = (IClassBase)indx.Parent;
			_pm = pm;
		}

		/// <summary>
		/// Null until Run has been called; afterwards it holds the declaration entry plus one entry
		/// per matched usage.
		/// </summary>
		public ProjectFileMemberRegionsListDictionary ProjectFileMemberRegions
		{
			get
			{
				return projFileMemberRegions;
			}
		}

		public override void Run()
		{
            // A fresh dictionary on each call, so results from an earlier Run are dropped rather
            // than merged.
            projFileMemberRegions = new ProjectFileMemberRegionsListDictionary();
			string memberName = indexerToSearchFor.Name;
			IIdentifier memberIdentifier = indexerToSearchFor.DeclarationIdentifier;
			string fullyQualClassName = _currentType.FullyQualifiedName;
			ClassBaseCollection classesToSearch = new ClassBaseCollection();
			CompilationUnitCollection cus = new CompilationUnitCollection();
			IProjectFile projFile = indexerToSearchFor.ProjectFile;
			IProject proj = projFile.Project;
			ISolution sol = proj.Solution;
			int numClassesToSearch = 0;
			// Starts from the indexer's accessibility as seen through its declaring type; for
			// example, a public indexer in an internal class yields Internal.
			MemberModifiers nextModifier = GetGreaterModifier(_currentType.Modifiers, indexerToSearchFor.Modifiers);
			IClassBase testClass = _currentType;
			// Narrows the accessibility outward through each enclosing type. A combination that
			// GetGreaterModifier cannot classify (None) is treated as Private, so the search stays
			// within the nearest enclosing scope.
			while (testClass.IsNestedType)
			{
				IClassBase outer = testClass.Parent as IClassBase;
				MemberModifiers nextTestModifier = GetGreaterModifier(outer.Modifiers, nextModifier);
				if (nextTestModifier.Equals(MemberModifiers.None))
				{
					nextModifier = MemberModifiers.Private;
				}
				else
				{
					nextModifier = nextTestModifier;
				}
				testClass = outer;
			}

			// Internal may be replaced by the result of ConfirmInternalModifier, which is given
			// the command's current project file, before the switch picks the search scope.
			if (nextModifier == MemberModifiers.Internal)
			{
				nextModifier = ConfirmInternalModifier(_currentProjectFile);
			}

			ClassHelper classHelper = new ClassHelper();
			
			// Picks the classes to scan from the final accessibility. A value that matches no case
			// adds nothing here, leaving only the declaring type added below.
			switch (nextModifier)
			{
				case MemberModifiers.Protected:
					// A sealed type cannot have derived classes, so solution-wide collection is
					// skipped. Otherwise collection starts from the parent of the declaring type,
					// with the flag set to true.
					if (!_currentType.IsSealed)
					{
						classHelper.GetClassesFromSolution(sol, proj,
							_currentType.Parent as IClassBase,
							classesToSearch, true);
					}
					break;
				case MemberModifiers.Internal:
					classHelper.GetClassesFromProject(proj, _currentType,
						classesToSearch, false);
					break;
				case MemberModifiers.ProtectedInternal:
					if (!_currentType.IsSealed)
					{
						classHelper.GetClassesFromSolution(sol, proj,
							_currentType.Parent as IClassBase,
							classesToSearch, true);
					}
					classHelper.GetClassesFromProject(proj, _currentType,
						classesToSearch, false);
					break;
				// Public reach covers the whole solution, starting from the declaring type itself
				// with the flag set to false.
				case MemberModifiers.Public:
					classHelper.GetClassesFromSolution(sol, proj,
						_currentType, classesToSearch, false);
					break;
				case MemberModifiers.Private:
					// Private reach is the parent of the declaring type, together with the
					// declaring type added after the switch.
					classesToSearch.Add(_currentType.Parent as IClassBase);
					break;
			}

			// Added unconditionally, so the declaring type is scanned whatever scope the switch
			// produced.
			classesToSearch.Add(_currentType);
			// Static indexers, constants and enum members also get the constant pass below.
			isConstIndexPropAccess = indexerToSearchFor.IsStatic
				|| indexerToSearchFor is IConstant || indexerToSearchFor is IEnumMember;

			// The helper is disposed once the class list is built; the list itself is kept.
			classHelper.Dispose();

			numClassesToSearch = classesToSearch.Count;
			int actualNumber = 0;
			// The progress total is one step per class, or two when the constant pass will also
			// run; for example, 5 classes with the constant pass gives 10.
			if (_pm != null)
				_pm.BeginProgress(string.Empty, isConstIndexPropAccess ? numClassesToSearch * 2 : numClassesToSearch);
			// The declaration's own parameter regions are recorded before any usage, under the
			// indexer's project file.
			SearchDeclARIDForMember(projFile, indexerToSearchFor);

			for (int i = 0; i < numClassesToSearch; ++i)
			{
				// Worked receives the running counter, which carries on from the first pass into
				// the second.
				if (_pm != null)
					_pm.Worked(actualNumber++);
				IClassBase type = classesToSearch[i];
				SearchDeclARIDInclude(memberName, fullyQualClassName, type);
			}
			if (isConstIndexPropAccess)
			{
				for (int i = 0; i < numClassesToSearch; ++i)
				{
					if (_pm != null)
						_pm.Worked(actualNumber++);
					IClassBase type = classesToSearch[i];
					SearchConstARIDInclude(memberName, fullyQualClassName, type);
				}
			}
			if (_pm != null)
				_pm.Done();
		}
		

		/// <summary>
		/// Only the disposing path releases anything. It disposes the base, then the class-base
		/// helpers, then drops the references, so ProjectFileMemberRegions returns null afterwards.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				base.Dispose(disposing);
				this.DisposeClassBaseClasses();
				_currentType = null;
				indexerToSearchFor = null;
				projFileMemberRegions = null;
			}
		}

		/// <summary>
		/// Scans one type for usages of match in expression trees: type attributes, field
		/// initializers, and the variables and bodies of methods, indexers, properties, operators
		/// and events. Types that are not IClassInterface are skipped. The type is deserialized
		/// first and CleanupType runs in finally, so it is released even when the walk throws.
		/// </summary>
		private void SearchDeclARIDInclude(string match, string fullyQualClassName,
			IType type)
		{
			if (type is IClassInterface)
			{
				try
				{
					DeserializeType(type);
					IClassInterface ci = (IClassInterface)type;

					VariableCollection vars = null;
					int numMembers = 0;
					int numVars = 0;

					// Type-level attribute arguments are scanned only when HandleAttributes'
					// accessibility check passes.
					HandleAttributes(ci, match, ci.Attributes);

					FieldCollection fields = ci.Fields;
					numMembers = fields.Count;
					for (int i = 0; i < numMembers; ++i)
					{
						IField field = fields[i];
						HandleExpression(match, field.CreationExpression);
						HandleExpression(match, field.InitExpression);
					}

					MethodCollection methods = ci.Methods;
					numMembers = methods.Count;
					for (int i = 0; i < numMembers; ++i)
					{
						IMethod method = methods[i];
						// Methods whose parent is a delegate are skipped entirely, including their
						// variables.
						if (!(method.Parent is IDelegate))
						{
							vars = method.Variables;
							numVars = vars.Count;
							for (int j = 0; j < numVars; ++j)
							{
								IVariable var = vars[j];
								HandleExpression(match, var.CreationExpression);
								HandleExpression(match, var.InitExpression);
							}
							if (method.Block != null)
								SearchStatementsForFullQualification(type,
									match, method.Block.Statements);
						}
						
					}
					
					IndexerCollection indxs = ci.Indexers;
					numMembers = indxs.Count;
					for (int i = 0; i < numMembers; ++i)
					{
						IIndexer indx = indxs[i];

						vars = indx.Variables;
						numVars = vars.Count;
						for (int j = 0; j < numVars; ++j)
						{
							IVariable var = vars[j];
							HandleExpression(match, var.CreationExpression);
							HandleExpression(match, var.InitExpression);
						}

						if (indx.GetBlock != null)
							SearchStatementsForFullQualification(type, match, 
								indx.GetBlock.Statements);
						if (indx.SetBlock != null)
							SearchStatementsForFullQualification(type, match, 
								indx.SetBlock.Statements);
					}

					PropertyCollection props = ci.Properties;
					numMembers = props.Count;
					for (int i = 0; i < numMembers; ++i)
					{
						IProperty e = props[i];

						vars = e.Variables;
						numVars = vars.Count;
						for (int j = 0; j < numVars; ++j)
						{
							IVariable var = vars[j];
							HandleExpression(match, var.CreationExpression);
							HandleExpression(match, var.InitExpression);
						}

						HandleExpression(match, e.InitExpression);

						if (e.GetBlock != null)
							SearchStatementsForFullQualification(type, match, 
								e.GetBlock.Statements);
						if (e.SetBlock != null)
							SearchStatementsForFullQualification(type, match,
								e.SetBlock.Statements);
					}

					OperatorCollection operators = ci.Operators;
					numMembers = operators.Count;
					for (int i = 0; i < numMembers; ++i)
					{
						IOperator op = operators[i];

						vars = op.Variables;
						numVars = vars.Count;
						for (int j = 0; j < numVars; ++j)
						{
							IVariable var = vars[j];
							HandleExpression(match, var.CreationExpression);
							HandleExpression(match, var.InitExpression);
						}

						if (op.Block != null)
							SearchStatementsForFullQualification(type, match, 
								op.Block.Statements);
					}

					EventCollection events = ci.Events;
					numMembers = events.Count;
					for (int i = 0; i < numMembers; ++i)
					{
						IEvent evt = events[i];

						vars = evt.Variables;
						numVars = vars.Count;
						for (int j = 0; j < numVars; ++j)
						{
							IVariable var = vars[j];
							HandleExpression(match, var.CreationExpression);
							HandleExpression(match, var.InitExpression);
						}

						if (evt.AddBlock != null)
							SearchStatementsForFullQualification(type, match, 
								evt.AddBlock.Statements);
						if (evt.RemoveBlock != null)
							SearchStatementsForFullQualification(type, match, 
								evt.RemoveBlock.Statements);
						if (evt.RaiseEventBlock != null)
							SearchStatementsForFullQualification(type, match, 
								evt.RaiseEventBlock.Statements);
					}
				}
				finally
				{
					CleanupType(type);
				}
			}
		}

		/// <summary>
		/// Scans the positional arguments of every attribute in the sections, but only when the
		/// declaring type's modifiers are exactly Public; named arguments are never examined.
		/// Arguments are scanned only when the owner is an IType or an IMember, and any other owner
		/// is passed over. A null collection is ignored.
		/// </summary>
		private void HandleAttributes(object obj, string match,  
			AttributeSectionCollection attributes)
		{
			if (_currentType.Modifiers.Equals(MemberModifiers.Public))
			{
				if (attributes != null)
				{
					// The section count is cached in i, and j is the index.
					for (int i = attributes.Count, j = 0; j < i; ++j)
					{
						AttributeCollection attrs = attributes[j].Attributes;
						for (int k = attrs.Count, l = 0; l < k; ++l)
						{
							IAttribute attr = attrs[l];
							if (attr.PositionalArguments.Count > 0)
							{
								if (obj is IType)
								{
									HandleExpressions(match, 
										attr.PositionalArguments);
								}
								else if (obj is IMember)
								{
										HandleExpressions(match, 
											attr.PositionalArguments);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Records the regions of the indexer's parameters as its declaration entry. An entry for
		/// the project file is added even when the indexer has no parameters; it then holds no
		/// member regions.
		/// </summary>
		private void SearchDeclARIDForMember(IProjectFile projFile, 
			IIndexer indxr)
		{
			ParameterCollection member = indxr.Parameters;
			int returnedParamCount = member.Count;
			RegionCollection regions = new RegionCollection(returnedParamCount);
			for (int i = 0; i < returnedParamCount; ++i)
			{
				IParameter param = member[i];
				regions.Add(param.Region);
			}
			ProjectFileMemberRegions memberRegions = new ProjectFileMemberRegions(
				indxr.ProjectFile);
			if (regions.Count > 0)
			{
				// In preview mode the first parameter region maps to the indexer. Any exception
				// from the table is handed to the handled-exception service, so the search
				// continues.
				if (_isSearchForPreview)
				{
					try
					{
						_memberRegionTable.Add(regions[0], indxr);
					}
					catch (Exception e)
					{
						IHandledExceptionService heService = (IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IHandledExceptionService));
						heService.HandledExceptionHandler(e);
					}
				}
				memberRegions.Add(indxr, regions);
			}
			projFileMemberRegions.Add(projFile.FullName, memberRegions);
		}

		/// <summary>
		/// Second pass. It scans constant initializers, the attributes of constants, methods,
		/// indexers, properties, operators and events, the parameter attributes of methods,
		/// indexers and operators, and the initializers of local constants. It uses the same
		/// deserialize and cleanup pairing as the first pass.
		/// </summary>
		private void SearchConstARIDInclude(string match, 
			string fullyQualClassName, IType type)
		{
			if (type is IClassInterface)
			{
				try
				{
					DeserializeType(type);
					IClassInterface ci = (IClassInterface)type;

					ConstantCollection constants = ci.Constants;
					int numConstants = constants.Count;
					for (int i = 0; i < numConstants; ++i)
					{
						IConstant constant = constants[i];
						HandleAttributes(constant, match, constant.Attributes);
						HandleExpression(match, constant.InitExpression);
					}

					MethodCollection methods = ci.Methods;
					int numMethods = methods.Count;
					for (int i = 0; i < numMethods; ++i)
					{
						IMethod method = methods[i];
						HandleAttributes(method, match, method.Attributes);
						ParameterCollection prms = method.Parameters;
						int numParams = prms.Count;
						for (int j = 0; j < numParams; ++j)
						{
							IParameter param = prms[j];
							HandleAttributes(param, match, param.Attributes);
						}

						LocalConstantCollection consts = method.Constants;
						int numLocalConstants = consts.Count;
						for (int j = 0; j < numLocalConstants; ++j)
						{
							ILocalVariable localConst = consts[j];
							HandleExpression(match, localConst.InitExpression);
						}
					}
					
					IndexerCollection indxrs = ci.Indexers;
					int numIndxrs = indxrs.Count;
					for (int i = 0; i < numIndxrs; ++i)
					{
						IIndexer indxr = indxrs[i];
						HandleAttributes(indxr, match, indxr.Attributes);
						int numIndxrParams = indxr.Parameters.Count;
						for (int j = 0; j < numIndxrParams; ++j)
						{
							IParameter param = indxr.Parameters[j];
							HandleAttributes(param, match, param.Attributes);
						}
						
						LocalConstantCollection consts = indxr.Constants;
						int numLocalConstants = consts.Count;
						for (int j = 0; j < numLocalConstants; ++j)
						{
							ILocalVariable localConst = consts[j];
							HandleExpression(match, localConst.InitExpression);
						}
					}
							
					PropertyCollection props = ci.Properties;
					int numProps = props.Count;
					for (int i = 0; i < numProps; ++i)
					{
						IProperty prop = props[i];
						HandleAttributes(prop, match, prop.Attributes);
						LocalConstantCollection consts = prop.Constants;
						int numLocalConstants = consts.Count;
						for (int j = 0; j < numLocalConstants; ++j)
						{
							ILocalVariable localConst = consts[j];
							HandleExpression(match, localConst.InitExpression);
						}
					}
						
					OperatorCollection operators = ci.Operators;
					int numOperators = operators.Count;
					for (int i = 0; i < numOperators; ++i)
					{
						IOperator oper = operators[i];
						HandleAttributes(oper, match, oper.Attributes);
						ParameterCollection prms = oper.Parameters;
						int numParams = prms.Count;
						for (int j = 0; j < numParams; ++j)
						{
							IParameter param = prms[j];
							HandleAttributes(param, match, param.Attributes);
						}
						LocalConstantCollection consts = oper.Constants;
						int numLocalConstants = consts.Count;
						for (int j = 0; j < numLocalConstants; ++j)
						{
							ILocalVariable localConst = consts[j];
							HandleExpression(match, localConst.InitExpression);
						}
					}
						
					EventCollection events = ci.Events;
					int numEvents = events.Count;
					for (int i = 0; i < numEvents; ++i)
					{
						IEvent evt = events[i];
						HandleAttributes(evt, match, evt.Attributes);
						LocalConstantCollection consts = evt.Constants;
						int numLocalConstants = consts.Count;
						for (int j = 0; j < numLocalConstants; ++j)
						{
							ILocalVariable localConst = consts[j];
							HandleExpression(match, localConst.InitExpression);
						}
					}
				}
				finally
				{
					CleanupType(type);
				}
			}
		}

		/// <summary>
		/// Walks statements depth-first: each statement's own expressions are handled before its
		/// nested statements.
		/// </summary>
		private void SearchStatementsForFullQualification(IType type, 
			string match, StatementCollection statements)
		{
			int numStatements = statements.Count;
			for (int i = 0; i < numStatements; ++i)
			{
				IStatement statement = statements[i];
				SubSearchStatementsForFullQualification(type, match, statement);
			}
		}
			
		private void SubSearchStatementsForFullQualification(IType type, 
			string match, IStatement statement)
		{
			HandleExpressions(match, statement.Expressions);
			if (statement.Statements.Count > 0)
			{
				SearchStatementsForFullQualification(type, match, 
					statement.Statements);
			}
		}
		
		private void HandleExpressions(string match, ExpressionCollection exprs)
		{
			int numExprs = exprs.Count;
			for (int i = 0; i < numExprs; ++i)
			{
				IExpression expr = exprs[i];
				HandleExpression(match, expr);
			}
		}

		/// <summary>
		/// Checks identifiers at this node, then recurses into every inner expression, so the whole
		/// expression tree is visited. Null expressions, such as absent initializers, are ignored.
		/// </summary>
		private void HandleExpression(string match, IExpression expression)
		{
			if (expression != null)
			{
				HandleArrayCreateExpression(match, expression);
				ExpressionCollection innerExpressions = expression.InnerExpressions;
				if (innerExpressions != null)
				{
					if (innerExpressions.Count > 0)
					{
						HandleExpressions(match, innerExpressions);
					}
				}
			}
		}


		/// <summary>
		/// For each identifier whose name equals match exactly (case-sensitive), a resolver
		/// decides, in the context of the expression's namespace declaration, whether it refers to
		/// the indexer. On success the nearest ArrayCreation ancestor is found by walking Parent
		/// links; a parent that is not an expression ends the walk without a match.
		/// </summary>
		private void HandleArrayCreateExpression(string match, 
			IExpression expression)
		{
			IType type = expression.ParentType;
			IdentifierCollection ids = expression.Identifiers;
			int idCount = ids.Count;
			for (int i = 0; i < idCount; ++i)
			{
				IIdentifier id = ids[i];
				if (match.Equals(id.Name))
				{
					// The type's declaration is looked up by the expression's file name, so the
					// namespace context is the one in that file.
					ExpressionIdentifierResolver hes = new
						ExpressionIdentifierResolver(
						type.TypeDeclarations[expression.ProjectFile.FullName].NamespaceDeclaration,
						_currentType, indexerToSearchFor);
					if (hes.ResolveIdentifierFromExpression(id, expression))
					{
						IExpression parentArrCreateExpression = 
							expression.Parent as IExpression;
						while (parentArrCreateExpression != null)
						{
							if (parentArrCreateExpression.ExpressionType.Equals(
								ExpressionType.ArrayCreation))
							{
								break;
							}
							else
							{
								parentArrCreateExpression =
								parentArrCreateExpression.Parent as IExpression;
							}
						}
						if (parentArrCreateExpression != null)
						{
							// The second inner expression of the array creation is the one
							// compared. For an indexer this[int a, int b], numParams is 2, so only
							// a second inner expression with exactly two children matches, giving
							// two regions.
							if (parentArrCreateExpression.InnerExpressions.Count > 1)
							{
								if (parentArrCreateExpression.InnerExpressions[1].InnerExpressions.Count == numParams)
								{
									RegionCollection regions = 
										new RegionCollection(numParams);
									this.HandleInnerExpressions(
										parentArrCreateExpression.InnerExpressions[1],
										regions);
									if (regions.Count > 0)
									{
										if (_isSearchForPreview)
										{
											try
											{
												// The preview table maps the first region to the
												// member that contains the expression.
												_memberRegionTable.Add(regions[0],
													expression.ParentMember);
											}
											catch (Exception e)
											{
												IHandledExceptionService heService = (IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IHandledExceptionService));
												heService.HandledExceptionHandler(e);
											}
										}
										IProjectFile projFile = expression.ProjectFile;
										// Each match becomes its own one-entry file record, keyed
										// by the file's full name.
										MemberRegionCollection memRegCol = new MemberRegionCollection(1);
										memRegCol.Add(expression, 
											regions);
										ProjectFileMemberRegions fileRegions =
											new ProjectFileMemberRegions(projFile,
											memRegCol);
										projFileMemberRegions.Add(projFile.FullName,
											fileRegions);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies each child's region into the slot with the same index. The caller has already
		/// checked that the child count equals numParams, which is the capacity given to regions.
		/// </summary>
		private void HandleInnerExpressions(IExpression expression, 
			RegionCollection regions)
		{
			ExpressionCollection innerExprs = expression.InnerExpressions;
			int numInnerExprs = innerExprs.Count;
			for (int i = 0; i < numInnerExprs; ++i)
			{
				IExpression inner = innerExprs[i];
				regions[i] = inner.Region;
			}
		}

		/// <summary>
		/// Combines an outer type's accessibility (prevModifier) with a member's (modifier) into
		/// the accessibility that reaches outside. Member flags are tested in the order Private,
		/// Protected, Internal, ProtectedInternal, Public, and for each the outer flags in the
		/// order Private, Internal, Public. Private on either side gives Private. A protected
		/// member under an internal type gives ProtectedInternal, and under a public type gives
		/// Protected; a public member takes the outer level. None is returned when the member has
		/// none of the tested flags, or the outer type has none of Private, Internal and Public.
		/// </summary>
		private MemberModifiers GetGreaterModifier(MemberModifiers prevModifier,
			MemberModifiers modifier)
		{
			if ((modifier & MemberModifiers.Private) == MemberModifiers.Private)
				return MemberModifiers.Private;
			else if ((modifier & MemberModifiers.Protected) ==
				MemberModifiers.Protected)
			{
				if ((prevModifier & MemberModifiers.Private) ==
					MemberModifiers.Private)
				{
					return MemberModifiers.Private;
				}
				else if ((prevModifier & MemberModifiers.Internal) ==
					MemberModifiers.Internal)
				{
					return MemberModifiers.ProtectedInternal;
				}
				else if ((prevModifier & MemberModifiers.Public) ==
					MemberModifiers.Public)
				{
					return MemberModifiers.Protected;
				}
				else
				{
					return MemberModifiers.None;
				}
			}
			else if ((modifier & MemberModifiers.Internal) ==
				MemberModifiers.Internal)
			{
				if ((prevModifier & MemberModifiers.Private) ==
					MemberModifiers.Private)
				{
					return MemberModifiers.Private;
				}
				else if ((prevModifier & MemberModifiers.Internal) ==
					MemberModifiers.Internal)
				{
					return MemberModifiers.Internal;
				}
				else if ((prevModifier & MemberModifiers.Public) ==
					MemberModifiers.Public)
				{
					return MemberModifiers.Internal;
				}
				else
				{
					return MemberModifiers.None;
				}
			}
			else if ((modifier & MemberModifiers.ProtectedInternal) ==
				MemberModifiers.ProtectedInternal)
			{
				if ((prevModifier & MemberModifiers.Private) ==
					MemberModifiers.Private)
				{
					return MemberModifiers.Private;
				}
				else if ((prevModifier & MemberModifiers.Internal) ==
					MemberModifiers.Internal)
				{
					return MemberModifiers.ProtectedInternal;
				}
				else if ((prevModifier & MemberModifiers.Public) ==
					MemberModifiers.Public)
				{
					return MemberModifiers.ProtectedInternal;
				}
				else
				{
					return MemberModifiers.None;
				}
			}
			else if ((modifier & MemberModifiers.Public) ==
				MemberModifiers.Public)
			{
				if ((prevModifier & MemberModifiers.Private) ==
					MemberModifiers.Private)
				{
					return MemberModifiers.Private;
				}
				else if ((prevModifier & MemberModifiers.Internal) ==
					MemberModifiers.Internal)
				{
					return MemberModifiers.Internal;
				}
				else if ((prevModifier & MemberModifiers.Public) ==
					MemberModifiers.Public)
				{
					return MemberModifiers.Public;
				}
				else
				{
					return MemberModifiers.None;
				}
			}
			else
				return MemberModifiers.None;
		}
	}
}
