/*
 * Base for search commands that walk statement and expression trees to collect identifier usages.
 * Subclasses do the per-expression work by overriding the two PopulateIdentifiersFromExpression
 * hooks, which are empty here. Statement recursion descends into nested statements, skips the
 * expressions of const statements, and checks _stop between sibling statements. Shared fields hold
 * the type being searched, the regions found, the regions sorted per project file and, in preview
 * mode, a member-to-region table. Dispose calls clear or reset methods on several static evaluator
 * and resolver helpers and empties the parser service's method generic arguments.
 */
using System;
using System.Collections;
using TalreLio.Core.Commands;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeObjectModel;
using TalreLio.Refactoring.ExpressionEvaluator;
using ExpressionEvaluation;

namespace TalreLio.Refactoring.Commands
{
    public class AbstractSearchCommand : AbstractCommand
    {
        /// <summary>
        /// Type under search; CleanupType and DeserializeType compare against it by reference and
        /// leave it alone.
        /// </summary>
        protected IClassBase _currentType = null;
        protected IProjectFile _currentProjectFile = null;
        protected ProjectFileSortedRegionsDictionary _projectFileRegions = null;
        protected RegionCollection _regions = null;
        protected IIdentifier _sourceIdentifier = null;
        protected IRegion _sourceRegion = null;
        protected Hashtable _memberRegionTable = null;
        protected bool _isSearchForPreview = false;
        protected bool _findUsageOnly = false;
        /// <summary>
        /// Once true, PopulateIdentifiersFromStatements breaks after the current statement; nothing
        /// in this class sets it.
        /// </summary>
        protected bool _stop = false;
        protected ExpressionCollection _referencedExpressions = null;
        /// <summary>
        /// Created at construction and set to null by Dispose.
        /// </summary>
        protected ClassBaseCollection _typesToSkip = new ClassBaseCollection();
        protected string _sourceName = String.Empty;
        /// <summary>
        /// Defaults to true, so DisposeClassBaseClasses acts unless a caller turns it off.
        /// </summary>
        protected bool _disposeBaseClasses = true;

        #region Constructors

        /// <summary>
        /// Only the two region collections are created here; _memberRegionTable and
        /// _referencedExpressions stay null until set elsewhere or until preview mode is switched
        /// on.
        /// </summary>
        protected AbstractSearchCommand()
        {
            _regions = new RegionCollection();
            _projectFileRegions = new ProjectFileSortedRegionsDictionary();
        }

        #endregion

        #region Properties

        public bool FindUsageOnly
        {
            get
            {
                return _findUsageOnly;
            }
            set
            {
                _findUsageOnly = value;
            }
        }

        public ProjectFileSortedRegionsDictionary ProjectFileRegions
        {
            get
            {
                return _projectFileRegions;
            }
        }

        public ExpressionCollection ReferencedExpressions
        {
            get
            {
                return _referencedExpressions;
            }
        }

        public Hashtable MemberRegionTable
        {
            get
            {
                return _memberRegionTable;
            }
        }

        public bool SearchForPreview
        {
            get
            {
                return _isSearchForPreview;
            }
            // Each assignment of true replaces the table with an empty one, dropping earlier
            // entries; assigning false keeps whatever table exists.
            set
            {
                _isSearchForPreview = value;

                if (_isSearchForPreview)
                {
                    _memberRegionTable = new Hashtable();
                }
            }
        }
        #endregion

        #region Methods

        public bool DisposeBaseClasses
        {
            get { return _disposeBaseClasses; }
            set { _disposeBaseClasses = value; }
        }
        
        /// <summary>
        /// Does nothing here.
        /// </summary>
        public override void Run()
        {
            
        }

        /// <summary>
        /// Returns Internal if any assembly-level attribute section in the file's project has an
        /// InternalsVisibleTo attribute, otherwise Private. A null file, project, attribute table
        /// or missing assembly entry all give Private.
        /// </summary>
        protected MemberModifiers ConfirmInternalModifier(IProjectFile projectFile)
        {
            string[] internalsVisibleToElements = new string[] {"InternalsVisibleTo"};
            if (projectFile != null)
            {
                IProject project = projectFile.Project;
                if (project != null) 
                {
                    // Passed to the name lookup below so the match follows the project's language.
                    bool isVbProject = project.Language == ProjectLanguage.VisualBasic;

                    Hashtable assemblyAttributes = project.AssemblyAttributes;
                    if (assemblyAttributes != null)
                    {
                        // The table is keyed by attribute target, and each value is itself a
                        // Hashtable whose values are section collections.
                        if (assemblyAttributes[AttributeTarget.Assembly] != null)
                        {
                            IEnumerator targets = ((Hashtable)assemblyAttributes[AttributeTarget.Assembly]).Values.GetEnumerator();
                            if (targets != null)
                            {
                                while (targets.MoveNext())
                                {
                                    // Values that are not section collections are skipped by the
                                    // as-cast.
                                    AttributeSectionCollection target = targets.Current as AttributeSectionCollection;
                                    if (target != null)
                                    {
                                        AttributeCollection attributes = target.FindAttributesByName(internalsVisibleToElements, isVbProject);
                                        if (attributes != null)
                                        {
                                            // The first section with a match ends the search.
                                            if (attributes.Count > 0)
                                            {
                                                return MemberModifiers.Internal;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return MemberModifiers.Private;
        }

        /// <summary>
        /// Fetches the parser service on each call and does nothing when DisposeBaseClasses is
        /// false.
        /// </summary>
        protected void DisposeClassBaseClasses()
        {
            if (_disposeBaseClasses)
            {
                IParserService parserService = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
                parserService.DisposeClassBaseClasses();
            }
        }

        protected void PopulateIdentifiersFromStatements(StatementCollection statements)
        {
            int count = statements.Count;
            for (int i = 0; i < count; i++)
            {
                PopulateIdentifiersFromStatement(statements[i]);
                // Only this loop checks _stop, so a stop takes effect between statements, not
                // within one statement's expressions.
                if (_stop) { break; }
            }
        }

        protected void PopulateIdentifiersFromStatement(IStatement statement)
        {
            // For const statements only the expressions are skipped; their child statements are
            // still visited below.
            if (statement.StatementType != StatementType.Const)
            {
                PopulateIdentifiersFromExpressions(statement.Expressions);
            }

            if (statement.Statements.Count > 0)
            {
                PopulateIdentifiersFromStatements(statement.Statements);
            }
        }

        /// <summary>
        /// Overload that passes the owning attribute through to the attribute-aware hook for every
        /// expression.
        /// </summary>
        protected void PopulateIdentifiersFromExpressions(ExpressionCollection expressions, IAttribute attribute)
        {
            int count = expressions.Count;
            for (int i = 0; i < count; i++)
            {
                PopulateIdentifiersFromExpression(expressions[i], attribute);
            }
        }

        protected void PopulateIdentifiersFromExpressions(ExpressionCollection expressions)
        {
            int count = expressions.Count;
            for (int i = 0; i < count; i++)
            {
                PopulateIdentifiersFromExpression(expressions[i]);
            }
        }

        /// <summary>
        /// Empty hooks that subclasses override to inspect each expression.
        /// </summary>
        protected virtual void PopulateIdentifiersFromExpression(IExpression expression) {}
        protected virtual void PopulateIdentifiersFromExpression(IExpression expression, IAttribute attribute) {}

        #endregion

        #region Helpers

        /// <summary>
        /// Skips the current type so it is not cleaned up while the search still uses it.
        /// </summary>
        protected void CleanupType(IType type)
        {
            if (type == _currentType)
            {
                return;
            }

            type.Cleanup();
        }

        /// <summary>
        /// Skips the current type, so calling this on the type being searched never triggers
        /// Deserialize.
        /// </summary>
        protected void DeserializeType(IType type)
        {
            if (type == _currentType)
            {
                return;
            }

            type.Deserialize();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first, then the static evaluator and resolver helpers are cleared
            // so a later search does not see this one's leftovers.
            base.Dispose(disposing);
            ReturnTypeInferrer.ClearEvaluationStack();
            CreationExpression.ResetEvaluationStack();
            InvocationExpression.Reset();
            MyNamespaceResolver.ResetResolutionState();
            SimpleNameResolver.ClearCache();
            IParserService parserService = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
            // The generic argument list is cleared only when it exists.
            if (parserService.MethodGenericArguments != null)
            {
                parserService.MethodGenericArguments.Clear();
            }
            _typesToSkip = null;
        }
    }
}
