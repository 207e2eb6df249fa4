using TalreLio.Refactoring;
using System;
using ExpressionEvaluation;
using TalreLio.CodeObjectModel;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Refactoring.Commands
{
	/// <summary>
	/// Finds the uses of a local variable in the statements from its declaration onward, plus
	/// variable initialisers and anonymous methods of the member that holds it.
	/// </summary>
	public sealed class SearchForLocalVariableCommand : AbstractSearchCommand
	{
		#region Fields

		private ILocalVariable _currentVariable;
		private bool _caseSensitive = true;

		#endregion

		#region Constructor and Destructor

		public SearchForLocalVariableCommand(ILocalVariable currentVariable, IProgressMonitor pm)
		{
			_currentVariable = currentVariable;
			IMember currentMember;

			currentMember = currentVariable.Statement.Member;
			_currentType = currentMember.Parent as IClassBase;
			// Name matching later follows this project setting.
			_caseSensitive = currentMember.ProjectFile.Project.CaseSensitive;
			_sourceIdentifier = currentVariable.DeclarationIdentifier;
			_sourceName = _sourceIdentifier.Name;
			_sourceRegion = _sourceIdentifier.Region;
			_pm = pm;
			_referencedExpressions = new ExpressionCollection(10);
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				base.Dispose(disposing);

				DisposeClassBaseClasses();
			}
		}

		public override void Run()
		{
			_stop = false;

			IStatement currentStatement = _currentVariable.Statement;
			StatementCollection internalStatements = new StatementCollection();
			// Only the declaring statement and the ones after it are scanned, because a local
			// cannot be used before it is declared.
			LocalVariableFinder.AddStatementAndFollowers(currentStatement, internalStatements);

			// use the progress bar, if it's available
			if (_pm != null)
			{
				// The progress range is the number of statements collected above.
				_pm.BeginProgress(String.Empty, internalStatements.Count);
			}
			PopulateIdentifiersFromStatements(internalStatements);
			if (_stop)
			{
				return;
			}

			// Searching for additional statements for
			// VB.NET language.
			IStatement declaration;
			if (currentStatement.Member.ProjectFile.Project.Language == ProjectLanguage.VisualBasic)
			{
				// When searching for variables declared inside a Using block
				// Dim a as New [class] ... _
				// Using a
				// we must also make sure that we include another instance of
				// searching be using the "Using a" to catch additional hits
				// for refactoring.
				declaration = currentStatement.Parent;
				// In VB.NET, when the declaration is the first statement inside a Using or With
				// block, the block's own expressions can also refer to the variable, so they are
				// scanned too.
				if (currentStatement.StatementType == StatementType.VariableDeclaration &&
					declaration != null)
				{
					if (declaration.StatementType == StatementType.Using ||
						declaration.StatementType == StatementType.With)
					{
						if (object.Equals(declaration.Statements[0], currentStatement))
						{
							PopulateIdentifiersFromExpressions(declaration.Expressions);
						}
					}
				}

				if (_stop)
				{
					return;
				}

				if (currentStatement.StatementType == StatementType.Block &&
					declaration != null)
				{
					PopulateIdentifiersFromExpressions(declaration.Expressions);
				}
			}
			else
			{
				// For other languages, a statement group with no expressions of its own takes its
				// expressions from the parent statement.
				if (currentStatement.StatementType == StatementType.Block)
				{
					if (currentStatement.Expressions != null)
					{
						if (currentStatement.Expressions.Count == 0)
						{
							PopulateIdentifiersFromExpressions(currentStatement.Parent.Expressions);
						}
					}
				}
			}

			// _stop is set once a find-usage-only search gets its first hit, so each later phase
			// checks it and returns early.
			if (_stop)
			{
				return;
			}

			IRoutine r;
			r = currentStatement.Member as IRoutine;

			if (currentStatement.Member != null && r != null)
			{
				// check variables declared in the routine
				SearchForReferencedExpressionInVariableCollection(r.Variables);
				if (_stop)
				{
					return;
				}

				// check the member if it's an anonymous method
				MethodCollection methods = currentStatement.Member.AnonymousMethods;
				if (methods != null)
				{
					int count = methods.Count;

					for (int i = 0; i < count; i++)
					{
						IMethod m = methods[i];

						// search for variables declared inside anonymous method
						SearchForReferencedExpressionInVariableCollection(m.Variables);

						// Anonymous methods can use the outer local, so both their variables and
						// their bodies are searched.
						if (m.Block != null)
						{
							PopulateIdentifiersFromStatements(m.Block.Statements);
						}
					}
				}
			}


			// The original identifier is declared in the owner region, which
			// is added here.
			_regions.Add(_currentVariable.DeclarationIdentifier.Region);

			if (_isSearchForPreview)
			{
				try
				{
					// An Add with a key that is already there would throw; the exception goes to
					// the handled-exception service and the search goes on.
					_memberRegionTable.Add(_currentVariable.DeclarationIdentifier.Region, _currentVariable.Parent);
				}
				catch (Exception ex)
				{
					IHandledExceptionService iExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					iExceptionService.HandledExceptionHandler(ex);
				}
			}

			// All regions, including the declaration, are stored under one project file, since a
			// local never leaves its file.
			ProjectFileSortedRegions sortedRegions = new ProjectFileSortedRegions(_currentVariable.Parent.ProjectFile, _regions);
			_projectFileRegions.Add(_currentVariable.Parent.ProjectFile.FullName, sortedRegions);

			// prompt for done_
			if (_pm != null)
			{
				_pm.Done();
			}
		}

		private void SearchForReferencedExpressionInVariableCollection(VariableCollection variables)
		{
			// check if the variable is null. This is done by VB.NET
			// when encountering anonymous methods.
			if (variables != null)
			{
				int varCount = variables.Count;
				IVariable var = null;

				for (int j = 0; j < varCount; j++)
				{
					var = variables[j];

					// prevent parsing itself
					if (var != _currentVariable)
					{
						PopulateIdentifiersFromExpression(var.CreationExpression);
						PopulateIdentifiersFromExpression(var.InitExpression);
						PopulateIdentifiersFromExpression(var.QueryExpression);
					}
				}
			}
		}

		protected override void PopulateIdentifiersFromExpression(IExpression expression)
		{
			if (expression != null)
			{
				IClassBase currentTypeClone = expression.ParentType as IClassBase;
				IdentifierCollection identifiers = expression.Identifiers;
				int count;
				count = identifiers.Count;

				for (int i = 0; i < count; i++)
				{
					IIdentifier identifier = identifiers[i];

					if (_sourceName != null)
					{
						// compare according to the project's case sensitivity
						if (String.Compare(_sourceName, identifier.Name, _caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							// ignore highlighting of original source
							if (identifier.Region.CompareTo(_sourceRegion) > 0)
							{
								// A matching name alone is not enough; the resolver must confirm
								// that the identifier binds to this variable, so shadowing names
								// and members with the same name are left out.
								NullIdentifierResolver visitor = new NullIdentifierResolver(currentTypeClone.TypeDeclarations[expression.ProjectFile.FullName].NamespaceDeclaration, _currentType, _currentVariable);

								if (visitor.ResolveIdentifierFromExpression(identifier, expression, true))
								{
									_regions.Add(identifier.Region);
									_referencedExpressions.Add(expression);

									if (_isSearchForPreview)
									{
										try
										{
											// The same region can be reached more than once, for
											// example through inner expressions, so a duplicate
											// key is skipped.
											if (!_memberRegionTable.ContainsKey(identifier.Region))
											{
												_memberRegionTable.Add(identifier.Region, _currentVariable.Parent);
											}
										}
										catch (Exception ex)
										{
											IHandledExceptionService iExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
											iExceptionService.HandledExceptionHandler(ex);
										}
									}

									if (_findUsageOnly)
									{
										// no need to continue
										_stop = true;
										return;
									}
								}
							}
						}
					}
				}

				// anonymous method
				// search the variable being searched inside
				// an anonymous method.
				if (expression.ExpressionType == ExpressionType.AnonymousMethod)
				{
					// The body of an anonymous method is searched as statements, because
					// identifiers inside it are not in this expression's identifier list.
					IAnonymousMethod anonymous = expression.AnonymousMethod;
					if (anonymous != null)
					{
						if (anonymous.Block != null)
						{
							if (anonymous.Block.Statements != null)
							{
								PopulateIdentifiersFromStatements(anonymous.Block.Statements);
							}
						}
					}
				}

				// stop when _stop is set to true
				if (_stop)
				{
					return;
				}

				// populate identifiers from the other sources
				ExpressionCollection array = expression.InnerExpressions;

				if (array != null)
				{
					if (array.Count > 0)
					{
						// Inner expressions are searched recursively, so nested identifiers are
						// found too.
						PopulateIdentifiersFromExpressions(array);
					}
				}
			}
		}
	}
}
