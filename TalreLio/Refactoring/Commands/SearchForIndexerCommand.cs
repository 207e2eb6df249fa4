/*
 * Finds where one indexer is used across the code model and records the source regions of each
 * use, grouped by project file. Run first narrows the indexer's reach using its own modifiers and
 * those of each enclosing type, then has ClassHelper gather the types that can see it, and always
 * adds the declaring type. It records the regions of the declaration's own parameters, then walks
 * each gathered type's members, statements and expressions depth-first. Each element access with
 * the right argument count is evaluated and kept only when it resolves to this very indexer.
 * Results collect in ProjectFileMemberRegions and, in preview mode, in the inherited member region
 * table; a second pass over constants and attribute arguments runs only for static, constant or
 * enum-member targets.
 */
using ExpressionEvaluation;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Refactoring.Common;
using TalreLio.Refactoring.Utils;

namespace TalreLio.Refactoring.Commands
{
    public sealed class SearchForIndexerCommand : AbstractSearchCommand
    {
        private const string ModifierNotDefined = ("Member type doesn't have modifier"); // not globalizable

        #region P/D
        /// <summary>
        /// The indexer being searched; IsIndexerUse compares each resolved indexer against this
        /// instance by reference.
        /// </summary>
        private IIndexer _indexer;
        /// <summary>
        /// Set in Run; when true, a second pass over every gathered type scans constants, attribute
        /// arguments and local constants, and the progress total doubles.
        /// </summary>
        private bool _searchForConstants;
        /// <summary>
        /// Captured once from the declaration's parameter list; an element access counts as a
        /// candidate only when its argument list has exactly this many entries.
        /// </summary>
        private int _parametersCount;

        /// <summary>
        /// Replaced with a new dictionary at the start of each Run, so results from an earlier run
        /// are dropped; entries are keyed by project file full name.
        /// </summary>
        private ProjectFileMemberRegionsListDictionary _projectFileMemberRegions;

        /// <summary>
        /// Holds the results after Run; it is null before the first Run and again after Dispose
        /// clears it.
        /// </summary>
        public ProjectFileMemberRegionsListDictionary ProjectFileMemberRegions
        {
            get { return _projectFileMemberRegions; }
        }

        #endregion

        #region C'tor(s)
        public SearchForIndexerCommand(IIndexer indx, IProgressMonitor pm)
        {
            _indexer = indx;
            _parametersCount = indx.Parameters.Count;
            // The parent is cast directly to IClassBase, so an indexer whose parent is not one
            // throws InvalidCastException here rather than later in Run.
            _currentType = (IClassBase)indx.Parent;
            _pm = pm;
        }
        #endregion

        #region Command
        public override void Run()
        {
            _projectFileMemberRegions = new ProjectFileMemberRegionsListDictionary();

            string indexerName;
            IIdentifier indexDeclarationIdentifier;
            string fullName;
            ClassBaseCollection allClasses = new ClassBaseCollection();
            CompilationUnitCollection solutionCompilationUnits = new CompilationUnitCollection();

            // The declaring file, its project and its solution feed the declaration record and the
            // class gathering below.
            IProjectFile pf = _indexer.ProjectFile;
            IProject pr = pf.Project;
            ISolution sn = pr.Solution;

            indexerName = _indexer.Name;
            indexDeclarationIdentifier = _indexer.DeclarationIdentifier;
            fullName = _currentType.FullyQualifiedName;
            int searchCount = 0;

            // Starts the reach as the narrower of the type's and the indexer's access; for example
            // a protected indexer in a public type yields Protected.
            MemberModifiers mimToSearch = this.EvaluateModifierDependency(_currentType.Modifiers, _indexer.Modifiers);

            #region ClassBase
            // Walks outward through enclosing types, narrowing the reach one level at a time. For
            // example, a public indexer in a type marked internal becomes Internal, and
            // an enclosing private type then makes it Private.
            IClassBase clsIter = _currentType;
            while (clsIter.IsNestedType)
            {
                IClassBase outerType = ((IType)clsIter).Parent as IClassBase;
                MemberModifiers outerModifiers = this.EvaluateModifierDependency(outerType.Modifiers, mimToSearch);
                // A None result from an outer type is read as Private, so the search stays within
                // the enclosing type.
                if (outerModifiers == MemberModifiers.None)
                {
                    mimToSearch = MemberModifiers.Private;
                    clsIter = outerType;
                    continue;
                }
                mimToSearch = outerModifiers;
                clsIter = outerType;
            }
            #endregion

            // The value ConfirmInternalModifier returns replaces Internal and decides which
            // gathering branch runs below.
            if (mimToSearch == MemberModifiers.Internal)
            {
                mimToSearch = ConfirmInternalModifier(_currentProjectFile);
            }

            using (ClassHelper ch = new ClassHelper())
            {
                // Each branch fills allClasses for one reach. A reach that matches none of them,
                // such as None from a top-level type, adds nothing here, so only the declaring
                // type is scanned.
                if (mimToSearch == MemberModifiers.Protected)
                {
                    // A sealed type skips the solution-wide gather, because it has no subclasses
                    // elsewhere. Protected reach then scans only the declaring type.
                    if (!_currentType.IsSealed)
                        ch.GetClassesFromSolution(sn, pr, _currentType.Parent as IClassBase, allClasses, true);
                }
                else if (mimToSearch == MemberModifiers.Internal)
                {
                    // Internal reach gathers types from the declaring project only.
                    ch.GetClassesFromProject(pr, _currentType, allClasses, false);
                }
                else if (mimToSearch == (MemberModifiers.Protected | MemberModifiers.Internal))
                {
                    // Protected|Internal combines both gathers: the solution-wide one unless the
                    // type is sealed, then the types of the declaring project.
                    if (!_currentType.IsSealed)
                        ch.GetClassesFromSolution(sn, pr, _currentType.Parent as IClassBase, allClasses, true);
                    ch.GetClassesFromProject(pr, _currentType, allClasses, false);
                }
                else if (mimToSearch == MemberModifiers.Public)
                {
                    // Public reach gathers across the whole solution, starting from the declaring
                    // type itself.
                    ch.GetClassesFromSolution(sn, pr, _currentType, allClasses, false);
                }
                else if (mimToSearch == MemberModifiers.Private)
                {
                    // Private reach adds the declaring type's parent, cast with as, alongside the
                    // declaring type added next.
                    allClasses.Add(_currentType.Parent as IClassBase);
                }
                // The declaring type is added for every reach, after whichever branch ran.
                allClasses.Add(_currentType);
            }
            // Decides whether the second, constant-oriented pass runs; the tests are runtime type
            // checks on the indexer object.
            _searchForConstants = _indexer.IsStatic || _indexer is IConstant || _indexer is IEnumMember;

            // The count is fixed before both loops, so each pass walks the same list of types.
            searchCount = allClasses.Count;
            int tick = 0;

            if (_pm != null)
            {
                // The total is one step per type per pass: 10 gathered types give 10, or 20 when
                // the constants pass also runs.
                _pm.BeginProgress(Localizer.Shared.MessageStrings.GettingTypeReferences, _searchForConstants ? searchCount * 2 : searchCount);
            }

            // should be at least in the _currentFile
            SearchInProjectFile(pf, _indexer);

            for (int i = 0; i < searchCount; i++)
            {
                if (_pm != null)
                {
                    // tick is shared by both passes: with 10 types the first pass reports 0 to 9
                    // and the second continues with 10 to 19.
                    _pm.Worked(tick++);
                }
                IClassBase cls = allClasses[i];

                // Each type is scanned on its own, and any use found goes straight into the shared
                // results dictionary.
                this.SearchTypeForIndexerOnly(indexerName, fullName, cls);
            }
            if (_searchForConstants)
            {
                for (int i = 0; i < searchCount; i++)
                {
                    if (_pm != null)
                    {
                        _pm.Worked(tick++);
                    }
                    IClassBase cls = allClasses[i];

                    this.SearchTypeForConstantOrIndexer(indexerName, fullName, cls);
                }
            }

            if (_pm != null)
            {
                // Closes the progress opened above, only when a monitor was supplied.
                _pm.Done();
            }
        }
        #endregion

        #region Dispose Pattern
        protected override void Dispose(bool disposing)
        {
            // All cleanup, including the base call, runs only for explicit disposal.
            if (disposing)
            {
                base.Dispose(disposing);

                DisposeClassBaseClasses();

                // Fields are cleared after the base and class cleanup, so the
                // ProjectFileMemberRegions property returns null afterwards; read it before
                // disposing.
                _currentType = null;
                _indexer = null;
                _projectFileMemberRegions = null;
            }
        }
        #endregion

        #region Helpers
        private void SearchTypeForIndexerOnly(string indexerName, string fullName, IType type)
        {
            // Only class-or-interface types carry the member lists scanned here; any other type is
            // skipped without being deserialized.
            if (type is IClassInterface)
            {
                try
                {
                    // DeserializeType sits inside the try, so the CleanupType in the finally runs
                    // even when deserializing or scanning throws.
                    this.DeserializeType(type);
                    IClassInterface cls = (IClassInterface)type;

                    VariableCollection vars = null;
                    int count = 0;
                    int varCount = 0;
                    
                    // Attribute arguments are checked first; LookForAttributeLocations scans them
                    // only when the declaring type's modifiers are exactly Protected.
                    this.LookForAttributeLocations(cls, indexerName, cls.Attributes);

                    #region Fields
                    FieldCollection fields = cls.Fields;
                    count = fields.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IField fld = fields[i];
                        // Both the creation and the init expression are checked; either may be
                        // null, which LookForIndexerExpr ignores.
                        this.LookForIndexerExpr(indexerName, fld.CreationExpression);
                        this.LookForIndexerExpr(indexerName, fld.InitExpression);
                    }
                    #endregion

                    #region Methods
                    MethodCollection methods = cls.Methods;
                    count = methods.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IMethod meth = methods[i];
                        // Methods whose parent is a delegate are skipped entirely, both their
                        // variables and their body.
                        if (!((meth.Parent is IDelegate)))
                        {
                            vars = meth.Variables;
                            varCount = vars.Count;
                            for (int j = 0; j < varCount; j++)
                            {
                                IVariable var = vars[j];
                                this.LookForIndexerExpr(indexerName, var.CreationExpression);
                                this.LookForIndexerExpr(indexerName, var.InitExpression);
                            }
                            // A method with a null block has only its variables checked.
                            if (meth.Block != null)
                            {
                                this.LookForIndexerInStatements(type, indexerName, meth.Block.Statements);
                            }
                        }
                    }
                    #endregion

                    #region Indexer
                    IndexerCollection indexers = cls.Indexers;
                    count = indexers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        // When cls is the declaring type, the searched indexer is walked here too,
                        // so uses inside its own accessors are found.
                        IIndexer indexer = indexers[i];
                        vars = indexer.Variables;
                        varCount = vars.Count;
                        for (int j = 0; j < varCount; j++)
                        {
                            IVariable var = vars[j];
                            this.LookForIndexerExpr(indexerName, var.CreationExpression);
                            this.LookForIndexerExpr(indexerName, var.InitExpression);
                        }
                        // The get and set blocks are each optional and searched separately.
                        if (indexer.GetBlock != null)
                        {
                            this.LookForIndexerInStatements(type, indexerName, indexer.GetBlock.Statements);
                        }
                        if (indexer.SetBlock != null)
                        {
                            this.LookForIndexerInStatements(type, indexerName, indexer.SetBlock.Statements);
                        }
                    }
                    #endregion
                    
                    #region Properties
                    PropertyCollection properties = cls.Properties;
                    count = properties.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IProperty prop = properties[i];
                        vars = prop.Variables;
                        varCount = vars.Count;
                        for (int j = 0; j < varCount; j++)
                        {
                            IVariable var = vars[j];
                            this.LookForIndexerExpr(indexerName, var.CreationExpression);
                            this.LookForIndexerExpr(indexerName, var.InitExpression);
                        }
                        // Property accessors follow the same rule: each block is optional and
                        // searched on its own.
                        if (prop.GetBlock != null)
                        {
                            this.LookForIndexerInStatements(type, indexerName, prop.GetBlock.Statements);
                        }
                        if (prop.SetBlock != null)
                        {
                            this.LookForIndexerInStatements(type, indexerName, prop.SetBlock.Statements);
                        }
                    }
                    #endregion

                    #region Operators
                    OperatorCollection operators = cls.Operators;
                    count = operators.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IOperator oper = operators[i];
                        vars = oper.Variables;
                        varCount = vars.Count;
                        for (int j = 0; j < varCount; j++)
                        {
                            IVariable var = vars[j];
                            this.LookForIndexerExpr(indexerName, var.CreationExpression);
                            this.LookForIndexerExpr(indexerName, var.InitExpression);
                        }
                        if (oper.Block != null)
                        {
                            this.LookForIndexerInStatements(type, indexerName, oper.Block.Statements);
                        }
                    }
                    #endregion

                    #region Events
                    EventCollection events = cls.Events;
                    count = events.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IEvent evnt = events[i];
                        vars = evnt.Variables;
                        varCount = vars.Count;
                        for (int j = 0; j < varCount; j++)
                        {
                            IVariable var = vars[j];
                            this.LookForIndexerExpr(indexerName, var.CreationExpression);
                            this.LookForIndexerExpr(indexerName, var.InitExpression);
                        }
                        // The add, remove and raise blocks are each optional and searched
                        // separately.
                        if (evnt.AddBlock != null)
                        {
                            this.LookForIndexerInStatements(type, indexerName, evnt.AddBlock.Statements);
                        }
                        if (evnt.RemoveBlock != null)
                        {
                            this.LookForIndexerInStatements(type, indexerName, evnt.RemoveBlock.Statements);
                        }
                        if (evnt.RaiseEventBlock != null)
                        {
                            this.LookForIndexerInStatements(type, indexerName, evnt.RaiseEventBlock.Statements);
                        }
                    }
                    #endregion
                }

                finally
                {
                    this.CleanupType(type);
                }
            }
        }

        private void LookForAttributeLocations(object iMem, string iToSearch, AttributeSectionCollection attributeSecs)
        {
            //Members
            string memberName = string.Empty;
            // The test is equality, so a type whose modifiers combine Protected with another bit
            // does not qualify, and attribute arguments are then never searched.
            if (_currentType.Modifiers == MemberModifiers.Protected)
            {
                if (attributeSecs != null)
                {
                    int count = attributeSecs.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IAttributeSection attributeSection = attributeSecs[i];
                        AttributeCollection attributes = attributeSection.Attributes;
                        for (int j = 0, n = attributes.Count; j < n; j++)
                        {
                            IAttribute attr = attributes[j];
                            // Only the positional arguments of each attribute are passed on to the
                            // expression search.
                            if (attr.PositionalArguments.Count > 0)
                            {
                                // Both branches make the same call; an owner that is neither an
                                // IType nor an IMember by runtime type is skipped.
                                if (iMem is IType)
                                {
                                    this.LookForIndexerExpr(iToSearch, attr.PositionalArguments);
                                }
                                else if (iMem is IMember)
                                {
                                    this.LookForIndexerExpr(iToSearch, attr.PositionalArguments);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void SearchInProjectFile(IProjectFile aProjectFile, IIndexer i)
        {
            // The declaration's own parameters stand for the indexer in the results, one region
            // per parameter in declaration order.
            ParameterCollection parameters = i.Parameters;
            int paramsCount = parameters.Count;
            RegionCollection regions = new RegionCollection(paramsCount);
            for (int j = 0; j < paramsCount; j++)
            {
                IParameter p = parameters[j];
                regions.Add(p.Region);
            }
            ProjectFileMemberRegions pfmrs = new ProjectFileMemberRegions(i.ProjectFile);
            // With no parameters no region is recorded for the indexer, but an entry for the file
            // is still added below.
            if (regions.Count > 0)
            {
                if (_isSearchForPreview)
                {
                    try
                    {
                        // In preview mode the first parameter's region maps to the indexer; a
                        // failing Add goes to the handled-exception service and the search goes
                        // on.
                        _memberRegionTable.Add(regions[0], i);  // (region, theMemberBeingSearched        
                    }
                    catch (System.Exception ex)
                    {
                        IHandledExceptionService hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        hes.HandledExceptionHandler(ex);
                    }
                }
                pfmrs.Add(i, regions);
            }
            // The declaration's entry is keyed by the full name of the file passed in by Run.
            _projectFileMemberRegions.Add(aProjectFile.FullName, pfmrs);
        }

        private void SearchTypeForConstantOrIndexer(string varName, string fullName, IType type)
        {
            // Same type filter and deserialize/cleanup pairing as SearchTypeForIndexerOnly.
            if (type is IClassInterface)
            {
                try
                {
                    this.DeserializeType(type);
                    IClassInterface cls = (IClassInterface)type;

                    #region Constants
                    ConstantCollection vars = cls.Constants;
                    int count = vars.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IConstant var = vars[i];
                        // Constants contribute their attribute arguments and their init
                        // expression.
                        this.LookForAttributeLocations(var, varName, var.Attributes);
                        this.LookForIndexerExpr(varName, var.InitExpression);
                    }
                    #endregion

                    #region Methods
                    MethodCollection methods = cls.Methods;
                    count = methods.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IMethod methodSig = methods[i];
                        // Methods contribute attribute arguments of the method and of each
                        // parameter, then local constants; ordinary locals and statements were
                        // already covered by the first pass.
                        this.LookForAttributeLocations(methodSig, varName, methodSig.Attributes);
                        ParameterCollection parameters = methodSig.Parameters;
                        for (int j = 0, n = parameters.Count; j < n; j++)
                        {
                            IParameter p = parameters[j];
                            this.LookForAttributeLocations(p, varName, p.Attributes);
                        }

                        LocalConstantCollection locals = methodSig.Constants;
                        for (int k = 0, n = locals.Count; k < n; k++)
                        {
                            ILocalVariable var = locals[k];
                            // Only the init expression of a local constant can hold a use here.
                            this.LookForIndexerExpr(varName, var.InitExpression);
                        }
                    }
                    #endregion

                    #region Indexer
                    IndexerCollection indexers = cls.Indexers;
                    count = indexers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IIndexer indexer = indexers[i];
                        // Indexers are handled like methods: their own attributes, each
                        // parameter's attributes, then local constants.
                        this.LookForAttributeLocations(indexer, varName, indexer.Attributes);
                        for (int j = 0; j < indexer.Parameters.Count; j++)
                        {
                            IParameter p = indexer.Parameters[j];
                            this.LookForAttributeLocations(p, varName, p.Attributes);
                        }
                        LocalConstantCollection locals = indexer.Constants;
                        for (int k = 0, n = locals.Count; k < n; k++)
                        {
                            ILocalVariable var = locals[k];
                            this.LookForIndexerExpr(varName, var.InitExpression);
                        }
                    }
                    #endregion

                    #region Properties
                    PropertyCollection properties = cls.Properties;
                    count = properties.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IProperty prop = properties[i];
                        // Properties contribute their own attributes and local constants; no
                        // parameters are scanned.
                        this.LookForAttributeLocations(prop, varName, prop.Attributes);

                        LocalConstantCollection locals = prop.Constants;
                        for (int k = 0, n = locals.Count; k < n; k++)
                        {
                            ILocalVariable var = locals[k];
                            this.LookForIndexerExpr(varName, var.InitExpression);
                        }
                    }
                    #endregion

                    #region Operators
                    OperatorCollection operators = cls.Operators;
                    count = operators.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IOperator oper = operators[i];
                        // Operators are handled like methods: their own attributes, each
                        // parameter's attributes, then local constants.
                        this.LookForAttributeLocations(oper, varName, oper.Attributes);
                        ParameterCollection parameters = oper.Parameters;
                        for (int j = 0, n = parameters.Count; j < n; j++)
                        {
                            IParameter p = parameters[j];
                            this.LookForAttributeLocations(p, varName, p.Attributes);
                        }
                        LocalConstantCollection locals = oper.Constants;
                        for (int k = 0, n = locals.Count; k < n; k++)
                        {
                            ILocalVariable var = locals[k];
                            this.LookForIndexerExpr(varName, var.InitExpression);
                        }
                    }
                    #endregion

                    #region Events
                    EventCollection events = cls.Events;
                    count = events.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IEvent evnt = events[i];
                        // Events contribute their own attributes and local constants only.
                        this.LookForAttributeLocations(evnt, varName, evnt.Attributes);

                        LocalConstantCollection locals = evnt.Constants;
                        for (int j = 0, n = locals.Count; j < n; j++)
                        {
                            ILocalVariable var = locals[j];
                            this.LookForIndexerExpr(varName, var.InitExpression);
                        }
                    }
                    #endregion
                }
                finally
                {
                    // Cleanup runs whether or not the scan above throws.
                    this.CleanupType(type);
                }
            }
        }

        private void LookForIndexerInStatements(IType type, string iName, StatementCollection psc)
        {
            // This method and GetIndexerInStatement recurse into each other, so statements are
            // reached at any nesting depth, such as a block inside an if inside a loop.
            int psCount = psc.Count;
            for (int i = 0; i < psCount; i++)
            {
                IStatement ps = psc[i];
                this.GetIndexerInStatement(type, iName, ps);
            }
        }

        private void GetIndexerInStatement(IType type, string iName, IStatement ps)
        {
            // A statement's own expressions are searched before its nested statements.
            this.LookForIndexerExpr(iName, ps.Expressions);
            if (ps.Statements.Count > 0)
            {
                this.LookForIndexerInStatements(type, iName, ps.Statements);
            }
        }

        private void LookForIndexerExpr(string iName, ExpressionCollection exprs)
        {
            for (int i = 0, count = exprs.Count; i < count; i++)
            {
                IExpression expr = exprs[i];
                this.LookForIndexerExpr(iName, expr);
            }
        }

        private void LookForIndexerExpr(string iName, IExpression expr)
        {
            // A null expression ends this branch, so callers can pass optional creation and init
            // expressions without checking them.
            if (expr == null)  // for case Variable.Declarations.Expression
            {
                return;
            }
            // Pre-order: the node is checked before its children, so in a[b[0]] the outer access
            // is checked first, then b[0] inside its arguments.
            this.CheckExpressionForIndexer(iName, expr);
            ExpressionCollection inner = expr.InnerExpressions;
            // A null or empty child list ends the descent.
            if (inner != null)
            {
                if (inner.Count > 0)
                {
                    this.LookForIndexerExpr(iName, inner);
                }
            }
        }

        /// <summary>
        /// An element access names no identifier for the indexer it calls (the tree holds its
        /// target and its argument list): a use is an element access whose target's type gives
        /// this indexer for the arguments.
        /// </summary>
        private void CheckExpressionForIndexer(string iName, IExpression expr)
        {
            // Because of the && order, the evaluation in IsIndexerUse runs only for element
            // accesses.
            if (expr.ExpressionType == ExpressionType.ElementAccess && IsIndexerUse(expr))
            {
                IExpression me = expr;
                // Child 0 is the accessed target and child 1 the argument list; both must be
                // present.
                if (me.InnerExpressions.Count > 1)
                {
                    // The argument count must match the declaration: for this[int row, int col],
                    // m[1, 2] passes and m[1] does not.
                    if (me.InnerExpressions[1].InnerExpressions.Count == _parametersCount)
                    {
                        RegionCollection regions = new RegionCollection(_parametersCount);
                        // One region per argument, stored in argument order.
                        this.AddNamedParameterRegions(me.InnerExpressions[1], regions);
                        // Nothing is recorded when the collection reports no regions.
                        if (regions.Count > 0)
                        {
                            if (_isSearchForPreview)
                            {
                                try
                                {
                                    // In preview mode the first argument's region maps to the
                                    // member that contains the use, not to the indexer.
                                    _memberRegionTable.Add(regions[0], expr.ParentMember);  // (region, theMemberBeingSearched        
                                }
                                catch (System.Exception ex)
                                {
                                    IHandledExceptionService hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                                    hes.HandledExceptionHandler(ex);
                                }
                            }
                            IProjectFile pf = expr.ProjectFile;
                            // Each use gets its own one-element collection and its own entry under
                            // the file's full name.
                            MemberRegionCollection mrc = new MemberRegionCollection(1);
                            mrc.Add(expr, regions);
                            ProjectFileMemberRegions pfrc = new ProjectFileMemberRegions(pf, mrc);
                            _projectFileMemberRegions.Add(pf.FullName, pfrc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Evaluates the element access as the resolvers do; an error is logged and gives no use.
        /// </summary>
        private bool IsIndexerUse(IExpression expr)
        {
            try
            {
                // Evaluating with the project's case sensitivity gives the target expression the
                // Value that is read next.
                TalreLio.Refactoring.ExpressionEvaluator.ExpressionEvaluator.Evaluate(expr, expr.ProjectFile.Project.CaseSensitive);
                IClassInterface target = expr.InnerExpressions[0].Value as IClassInterface;
                // The resolved indexer must be the very instance being searched, so an overload on
                // the same type with other parameter types does not count.
                return target != null && IndexerResolver.FindIndexer(target, expr.InnerExpressions[1], true) == _indexer;
            }
            catch (System.Exception ex)
            {
                IHandledExceptionService hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                // Failures are logged with LogExceptionHandler, not the HandledExceptionHandler
                // used when recording regions, and the access is then treated as no use.
                hes.LogExceptionHandler(ex);
            }
            return false;
        }

        private void AddNamedParameterRegions(IExpression ne, RegionCollection regions)
        {
            // Writes argument i's region at index i; the caller has already checked that the
            // argument count equals _parametersCount, the size the collection was created with.
            ExpressionCollection inner = ne.InnerExpressions;
            int count = inner.Count;
            for (int i = 0; i < count; i++)
            {
                IExpression expr = inner[i];
                regions[i] = expr.Region;
            }
        }

        /// <summary>
        /// Returns None when neither operand's bits decide the result, for example a protected member
        /// of a type with no access bits, or a member with no access bits. The caller treats None
        /// from an outer type as private, so a None here always narrows the search.
        /// </summary>
        private MemberModifiers EvaluateModifierDependency(MemberModifiers typeModifiers, MemberModifiers memberModifiers)
        {
            // The checks run in a fixed order: the member's private, then protected, then internal,
            // then public bits. The first match wins, so a member carrying both protected and
            // internal bits is handled by the internal branch and comes out as Internal.
            if ((memberModifiers & MemberModifiers.Private) == MemberModifiers.Private)
            {
                // A private member stays Private whatever the type's modifiers are.
                return MemberModifiers.Private;
            }
            // A protected member takes the narrower reach of its type. A private type gives Private,
            // an internal type gives Protected|Internal, and a public type gives Protected.
            if ((memberModifiers & MemberModifiers.Protected) == MemberModifiers.Protected)
            {
                if ((typeModifiers & MemberModifiers.Private) == MemberModifiers.Private)
                {
                    return MemberModifiers.Private;
                }
                if ((typeModifiers & MemberModifiers.Internal) == MemberModifiers.Internal)
                {
                    return MemberModifiers.Protected | MemberModifiers.Internal;
                }
                if ((typeModifiers & MemberModifiers.Public) == MemberModifiers.Public)
                {
                    return MemberModifiers.Protected;
                }
                // Reached when the type has none of the private, internal or public bits; when
                // this comes from an outer type, Run turns the None into Private.
                return MemberModifiers.None;
            }
            // An internal member stays Internal whether the type is internal or public. A
            // private type still gives Private.
            if ((memberModifiers & MemberModifiers.Internal) == MemberModifiers.Internal)
            {
                if ((typeModifiers & MemberModifiers.Private) == MemberModifiers.Private)
                {
                    return MemberModifiers.Private;
                }
                if ((typeModifiers & MemberModifiers.Internal) == MemberModifiers.Internal)
                {
                    return MemberModifiers.Internal;
                }
                if ((typeModifiers & MemberModifiers.Public) == MemberModifiers.Public)
                {
                    return MemberModifiers.Internal;
                }
                return MemberModifiers.None;
            }
            // A public member keeps Public only inside a public type. An internal type
            // gives Internal and a private type gives Private.
            if ((memberModifiers & MemberModifiers.Public) == MemberModifiers.Public)
            {
                if ((typeModifiers & MemberModifiers.Private) == MemberModifiers.Private)
                {
                    return MemberModifiers.Private;
                }
                if ((typeModifiers & MemberModifiers.Internal) == MemberModifiers.Internal)
                {
                    return MemberModifiers.Internal;
                }
                if ((typeModifiers & MemberModifiers.Public) == MemberModifiers.Public)
                {
                    return MemberModifiers.Public;
                }
                return MemberModifiers.None;
            }
            return MemberModifiers.None;
        }
        #endregion
    }
}
