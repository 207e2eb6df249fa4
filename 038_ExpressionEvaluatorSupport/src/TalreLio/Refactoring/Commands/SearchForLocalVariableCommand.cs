/*
 * Finds the references to one local variable within the code that can see it, and records their
 * source regions for the variable's project file. The constructor captures the variable's name,
 * declaration region, owning type and the project's case sensitivity. Run gathers statements
 * through LocalVariableFinder.CollectStatements, then searches certain parent-statement
 * expressions, the initializers of the routine's other variables and the member's anonymous
 * methods. Each expression goes through the overridden PopulateIdentifiersFromExpression, which
 * matches names, resolves candidates and recurses into anonymous bodies and inner expressions. The
 * shared _stop flag ends the search early in find-usage mode, and Run checks it between phases.
 */
namespace TalreLio.Refactoring.Commands
{
    using System;

    using ExpressionEvaluatorSupport;

    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;

    public sealed class SearchForLocalVariableCommand : AbstractSearchCommand
    {
        /// <summary>
        /// The variable being searched for. It is compared by reference so that its own
        /// initializers are skipped, and it is handed to each resolver.
        /// </summary>
        private ILocalVariable _currentVariable;

        /// <summary>
        /// Picks Ordinal or OrdinalIgnoreCase for name matching; the constructor replaces the
        /// default with the project setting.
        /// </summary>
        private bool _isCaseSensitive = true;

        public SearchForLocalVariableCommand(ILocalVariable currentVariable, IProgressMonitor pm)
        {
            _currentVariable = currentVariable;

            // The variable's statement is cast to IBlock to reach its owning member. The member's
            // parent supplies the type context, and its project supplies case sensitivity.
            IMember member = ((IBlock)currentVariable.Statement).Member;

            _currentType = member.Parent as IClassBase;

            _isCaseSensitive = member.ProjectFile.Project.CaseSensitive;

            _sourceIdentifier = _currentVariable.DeclarationIdentifier;

            _sourceName = _sourceIdentifier.Name;

            _sourceRegion = _sourceIdentifier.Region;

            _pm = pm;

            // The initial capacity of 10 lets the collection grow as confirmed references are
            // added.
            _referencedExpressions = new ExpressionCollection(10);
        }

        /// <summary>
        /// Base disposal and DisposeClassBaseClasses run only on the explicit disposing path;
        /// nothing happens when disposing is false.
        /// </summary>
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
            // Clears any early stop left by an earlier run, so this run walks the statements
            // again.
            _stop = false;

            IStatement currentStatement = _currentVariable.Statement;

            StatementCollection statements = new StatementCollection();

            // The number of statements collected becomes the total for the progress monitor.
            LocalVariableFinder.CollectStatements(currentStatement, statements);

            if (_pm != null)
            {
                _pm.BeginProgress(String.Empty, statements.Count);
            }

            PopulateIdentifiersFromStatements(statements);

            if (_stop)
            {
                return;
            }

            // For Visual Basic, a Simple statement that is the first child of a Switch or Using
            // parent also has the parent's expressions searched. A Break statement always has its
            // parent's expressions searched.
            if (_currentVariable.Statement.Member.ProjectFile.Project.Language.Equals(ProjectLanguage.VisualBasic))
            {
                IStatement parentStatement = currentStatement.Parent;

                if (currentStatement.StatementType == StatementType.Simple)
                {
                    if (parentStatement != null)
                    {
                        if (parentStatement.StatementType == StatementType.Switch ||
                            parentStatement.StatementType == StatementType.Using)
                        {
                            if (((IBlockContent)parentStatement).Statements[0].Equals(currentStatement))
                            {
                                PopulateIdentifiersFromExpressions(parentStatement.Expressions);
                            }
                        }
                    }
                }

                if (_stop)
                {
                    return;
                }

                if (currentStatement.StatementType == StatementType.Break)
                {
                    if (parentStatement != null)
                    {
                        PopulateIdentifiersFromExpressions(parentStatement.Expressions);
                    }
                }
            }
            else
            {
                // For other languages, only a Break statement with an empty, non-null expression
                // list searches the expressions of its block's parent.
                if (currentStatement.StatementType == StatementType.Break)
                {
                    if (currentStatement.Expressions != null)
                    {
                        if (currentStatement.Expressions.Count == 0)
                        {
                            PopulateIdentifiersFromExpressions(((IBlock)currentStatement).Parent.Expressions);
                        }
                    }
                }
            }

            if (_stop)
            {
                return;
            }

            // When the member is not an IRoutine, routine is null, and the searches of declared
            // variables and anonymous methods are skipped.
            IRoutine routine = ((IBlock)_currentVariable.Statement).Member as IRoutine;

            if (((IBlock)_currentVariable.Statement).Member != null && routine != null)
            {
                SearchForIdentifierInDeclaredVariables(routine.Variables);

                if (_stop)
                {
                    return;
                }

                MethodCollection anonymousMethods = ((IBlock)_currentVariable.Statement).Member.AnonymousMethods;

                if (anonymousMethods != null)
                {
                    // The count is read once into i, and j walks the anonymous methods in order.
                    for (int i = anonymousMethods.Count, j = 0; j < i; j++)
                    {
                        IMethod anonymousMethod = anonymousMethods[j];

                        SearchForIdentifierInDeclaredVariables(anonymousMethod.Variables);

                        if (anonymousMethod.Block != null)
                        {
                            PopulateIdentifiersFromStatements(((IBlockContent)anonymousMethod.Block).Statements);
                        }
                    }
                }
            }

            // The declaration's own region is added only when no early stop happened, so a
            // completed result includes the declaration site.
            _regions.Add(_currentVariable.DeclarationIdentifier.Region);

            if (_isSearchForPreview)
            {
                try
                {
                    // Any exception from the table insert is passed to IHandledExceptionService
                    // instead of ending the run.
                    _memberRegionTable.Add(_currentVariable.DeclarationIdentifier.Region, ((IMemberChild)_currentVariable).Parent);
                }
                catch (Exception e)
                {
                    var service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    service.HandledExceptionHandler(e);
                }
            }

            // The collected regions are wrapped for the variable's project file and stored under
            // that file's full name.
            var projectRegions = new ProjectFileSortedRegions(((IMemberChild)_currentVariable).Parent.ProjectFile, _regions);

            _projectFileRegions.Add(((IMemberChild)_currentVariable).Parent.ProjectFile.FullName, projectRegions);

            if (_pm != null)
            {
                _pm.Done();
            }
        }

        /// <summary>
        /// Variables other than the current one have their creation, init and query expressions
        /// scanned. Any of these may be null, which the override ignores.
        /// </summary>
        private void SearchForIdentifierInDeclaredVariables(VariableCollection variables)
        {
            if (variables != null)
            {
                int variablesCount = variables.Count;

                IVariable variable = null;

                for (int i = 0; i < variablesCount; i++)
                {
                    variable = variables[i];

                    if (!ReferenceEquals(variable, _currentVariable))
                    {
                        PopulateIdentifiersFromExpression(variable.CreationExpression);

                        PopulateIdentifiersFromExpression(variable.InitExpression);

                        PopulateIdentifiersFromExpression(variable.QueryExpression);
                    }
                }
            }
        }

        /// <summary>
        /// Checks each identifier in the expression against the variable, then descends into an
        /// anonymous method body and into inner expressions. It returns at once on null input.
        /// </summary>
        protected override void PopulateIdentifiersFromExpression(IExpression expression)
        {
            if (expression == null)
            {
                return;
            }

            // This type's TypeDeclarations entry for the expression's file provides the namespace
            // context that the resolver needs.
            var typeDeclaration = expression.ParentType as IClassBase;

            IdentifierCollection identifiers = expression.Identifiers as IdentifierCollection;

            int identifiersCount = identifiers.Count;

            for (int i = 0; i < identifiersCount; i++)
            {
                IIdentifier identifierFromParse = identifiers[i];

                if (_sourceName != null)
                {
                    // For example, with case sensitivity off, a source name of "count" matches an
                    // identifier "Count"; with it on, they do not match.
                    if (_sourceName.Equals(identifierFromParse.Name, _isCaseSensitive ? 
                        StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
                    {
                        // A candidate is kept only when CompilerUtility.CompareStart, comparing it
                        // with the declaration region, returns a positive value.
                        if (CompilerUtility.CompareStart(identifierFromParse.Region, _sourceRegion) > 0)
                        {
                            var resolver = new NullIdentifierResolver(
                                typeDeclaration.TypeDeclarations[expression.ProjectFile.FullName].NamespaceDeclaration, 
                                _currentType, 
                                _currentVariable);

                            // A name match alone is not enough. Only identifiers that the resolver
                            // accepts for this expression are recorded as references.
                            if (resolver.ResolveIdentifierFromExpression(identifierFromParse, expression, true))
                            {
                                _regions.Add(identifierFromParse.Region);

                                _referencedExpressions.Add(expression);

                                if (_isSearchForPreview)
                                {
                                    try
                                    {
                                        // The ContainsKey check stops the same region from being
                                        // inserted twice when it is found again.
                                        if (!_memberRegionTable.ContainsKey(identifierFromParse.Region))
                                        {
                                            _memberRegionTable.Add(identifierFromParse.Region, ((IMemberChild)_currentVariable).Parent);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        var service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                                        service.HandledExceptionHandler(e);
                                    }
                                }

                                // In find-usage mode, the first confirmed reference sets _stop and
                                // returns. The remaining identifiers, the anonymous body and the
                                // inner expressions are skipped, and callers that test _stop
                                // unwind.
                                if (_findUsageOnly)
                                {
                                    _stop = true;

                                    return;
                                }
                            }
                        }
                    }
                }
            }

            // An anonymous method's body is searched as statements, so references inside a lambda
            // or delegate are found.
            if (expression.ExpressionType == ExpressionType.AnonymousMethod)
            {
                IAnonymousMethod method = expression.AnonymousMethod;

                if (method != null)
                {
                    if (method.Block != null)
                    {
                        if (((IBlockContent)method.Block).Statements != null)
                        {
                            PopulateIdentifiersFromStatements(((IBlockContent)method.Block).Statements);
                        }
                    }
                }
            }

            // A match inside the anonymous body may have set _stop, so the walk ends before the
            // inner expressions.
            if (_stop)
            {
                return;
            }

            // Sub-expressions are searched through PopulateIdentifiersFromExpressions, which makes
            // the walk cover nested expressions.
            ExpressionCollection innerExpressions = expression.InnerExpressions;

            if (innerExpressions != null)
            {
                if (innerExpressions.Count > 0)
                {
                    PopulateIdentifiersFromExpressions(innerExpressions);
                }
            }
        }
    }
}
