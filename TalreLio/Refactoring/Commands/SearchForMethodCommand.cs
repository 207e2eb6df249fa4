/*
 * Finds the places that refer to one method or constructor and records source regions for them,
 * grouped by project file. Each constructor captures the method, its declaring type and the name
 * to match. A method without a declaration identifier takes its name from the ambience's
 * constructor name. The constructor also stores the parameter count and the project's case
 * sensitivity. PopulateIdentifiers and PopulateExpressionIdentifiers keep only identifiers named
 * like the method or its type, resolve those, and check argument counts at call sites. Every match
 * goes through AddRegion, which appends to memberRegions and, when previewing, also fills the
 * preview table. Callers read the results from ProjectFileMemberRegions, and Dispose clears the
 * held references.
 */
#region Imports

using System;
using System.Collections;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel;

using TalreLio.Refactoring;
using TalreLio.Refactoring.Resolvers;
using TalreLio.Refactoring.ExpressionEvaluator;

using ExpressionEvaluation;

#endregion // Imports

namespace TalreLio.Refactoring.Commands
{
    /// <summary>
    ///		This refactoring command search for the identifers that represent the specified method.
    /// </summary>

    public sealed class SearchForMethodCommand: SearchForMemberCommand
    {	
        #region Private constants

        private const string msgErrorTypeDoesntHaveInheritanceModifier = "Member type doesn't have modifier";

        #endregion // Private constants

        #region Private fields

        /// <summary>
        /// The searched method, which both constructors set. CurrentMember, the resolvers, the
        /// arity checks and the constructor-chain check all read it, and Dispose sets it to null.
        /// </summary>
        private IMethod eventMethod;
        /// <summary>
        /// Declared parameter count of the searched method, compared with the number of arguments
        /// at each call site. For M(int a, string b) it is 2.
        /// </summary>
        private int parametersCount;
 

        /// <summary>
        /// Collects every recorded region, one entry per AddRegion call, keyed by project file full
        /// name; it stays null after Dispose.
        /// </summary>
        private ProjectFileMemberRegionsListDictionary memberRegions;
		/// <summary>
		/// Copied from the project's CaseSensitive flag. It selects Ordinal or OrdinalIgnoreCase
		/// for every name test, so with false the name "Foo" also matches "foo".
		/// </summary>
		private bool isCaseSensitive = true;

        /// <summary>
        /// Declaring type's name. Identifiers with this name also pass the name filter, because a
        /// constructor is referenced through its type name, as in new T(...).
        /// </summary>
        private string thisTypeName = string.Empty;

        #endregion // Private fields

        #region Constructors

        /// <summary>
        ///		It initializes a new instance of the SearchForMethodCommand class.
        /// </summary>
        /// <param name="method">
        ///		The searched TalreLio.CodeObjectModel.IMethod,
        /// </param>
        /// <param name="pm">
        ///		The TalreLio.CodeObjectModel.IProgressMonitor for the current operation.
        /// </param>
        public SearchForMethodCommand(IMethod method, IProgressMonitor pm)
        {
            eventMethod = method;
            // Throws InvalidCastException here if the method's parent is not an IClassBase.
            _currentType = (IClassBase) method.Parent;
            // A method without a declaration identifier takes its search name from the ambience of
            // its project file through GetConstructorName; any other method uses its declared
            // identifier.
            if (method.DeclarationIdentifier == null)
            {
                IAmbience converter = AmbienceService.CurrentAmbience(eventMethod.ProjectFile);
                _sourceName = converter.GetConstructorName(method);
                thisTypeName = _currentType.Name;
            }
            else
            {
                _sourceName = method.DeclarationIdentifier.Name;
                thisTypeName = _currentType.Name;
            }
            // Counts the declared parameters here, so later arity checks never have to re-read the
            // method.
            parametersCount = method.Parameters.Count;
            // Must be set before any search runs, since every name comparison reads it.
            this.isCaseSensitive = eventMethod.ProjectFile.Project.CaseSensitive;
            this._pm = pm;

            _currentProjectFile = eventMethod.ProjectFile;
            memberRegions = new ProjectFileMemberRegionsListDictionary();
        }

        /// <summary>
        ///		It initializes a new instance of the SearchForMethodCommand class.
        /// </summary>
        /// <param name="method">
        ///		The searched TalreLio.CodeObjectModel.IMethod,
        /// </param>
        /// <param name="pm">
        ///		The TalreLio.CodeObjectModel.IProgressMonitor for the current operation.
        /// </param>
        /// <param name="isRenameOverloads">
        ///		Indicates whether the search command will find overload methods.
        /// </param>
        public SearchForMethodCommand(IMethod method, IProgressMonitor pm, bool isRenameOverloads)
		{   
			eventMethod = method;
            _currentType = (IClassBase) method.Parent;
            // Same setup as the first constructor; in addition it stores the overload flags at the
            // end.
            if (method.DeclarationIdentifier == null)
            {
                IAmbience converter = AmbienceService.CurrentAmbience(eventMethod.ProjectFile);
                _sourceName = converter.GetConstructorName(method);
                thisTypeName = _currentType.Name;
            }
            else
            {
                _sourceName = method.DeclarationIdentifier.Name;
                thisTypeName = _currentType.Name;
            }
            _currentProjectFile = eventMethod.ProjectFile;
            parametersCount = method.Parameters.Count;
			// Read through _currentProjectFile, which is assigned just above and so must stay
			// before this line.
			this.isCaseSensitive = _currentProjectFile.Project.CaseSensitive;
			this._pm = pm;
            memberRegions = new ProjectFileMemberRegionsListDictionary();

			// With true, identifier resolution also accepts overloads through IsSearchedMember,
			// and declaration regions come from every entry of _overloadMembers rather than from
			// the searched method only.
			this._isSearchOverloads = isRenameOverloads;
            // Member overload searching is always off for this command, whatever isRenameOverloads
            // is.
            this._isSearchMembersOverloads = false;
        }
        #endregion // Constructors

        #region Public members

        /// <summary>
        ///		It gets the TalreLio.CodeObjectModel.ProjectFileMemberRegionsListDictionary object
        ///		that contains all found regions.
        /// </summary>
        public ProjectFileMemberRegionsListDictionary ProjectFileMemberRegions
        {
            // Returns the instance that AddRegion fills; it returns null once Dispose has run.
            get { return memberRegions; }
        }

        protected override IMember CurrentMember
        {
            // Hands the searched method to the resolvers in this class as the member to match.
            get { return eventMethod; }
        }

        protected override void Dispose(bool disposing)
        {
            // Clean-up happens only on an explicit dispose; with disposing false nothing runs,
            // base.Dispose included.
            if (disposing)
            {
                base.Dispose (disposing);

                DisposeClassBaseClasses();
                _currentType = null;
                _currentProjectFile = null;
                eventMethod = null;
                memberRegions = null;
            }
        }

        #endregion // Public members

        #region SearchForMemberCommand Members

        protected override void PopulateIdentifiers(IProjectFile projectFile, IClassBase type, IdentifierCollection identifiers)
        {
            // A null collection records nothing.
            if (identifiers == null)
            {
                return;
            }
  
            int count		= identifiers.Count;
            // Guards the once-per-call resolution below. Resolution of the whole collection waits
            // for the first name match, so a collection with no matching name is never resolved.
            bool fillClassCtors = false;

            for (int i = 0; i < count; i++)
            {
                IIdentifier id = identifiers[i];
                // Name filter. An identifier passes if it equals the method name, or else the type
                // name. For method "Add" in type "List", the identifiers "Add" and "List" pass and
                // "Count" is skipped. If _sourceName or thisTypeName is null, only the type-name
                // comparison decides.
                if (_sourceName == null || thisTypeName == null
                    || !string.Equals(_sourceName, id.Name, this.isCaseSensitive 
                        ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
                {
                    if (!string.Equals(thisTypeName, id.Name, this.isCaseSensitive
                        ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                }
                if (!fillClassCtors)
                {
                    // Resolves every identifier in the collection in one call, so the Definition
                    // checks below can see the results.
                    IdentifierResolutionHelper.ResolveIdentifiers(projectFile, type, 
                        identifiers, this.isCaseSensitive);
                    fillClassCtors = true;
                }
                // Builds a new resolver for each matching identifier, using the namespace
                // declaration of this type's declaration in this file. The indexer assumes the
                // type has a declaration keyed by this file's FullName.
                MemberIdentifierResolver idResolver = 
                    new MemberIdentifierResolver(
                    type.TypeDeclarations[projectFile.FullName].NamespaceDeclaration,
                    _currentType, 
                    CurrentMember);

                // The tests run in order: an identifier with a definition is checked against the
                // member, then plain resolution, then the overload test. The first success records
                // the identifier under its parent and moves on to the next identifier.
                if (id.Definition != null)
                {
                    if (idResolver.IsSearchedIdentifier(id, CurrentMember))
                    {
                        AddRegion(id.Parent, id, projectFile);
                        continue;
                    }
                }
                if (idResolver.ResolveIdentifier(id))
                {
                    AddRegion(id.Parent, id, projectFile);
                    continue;
                }
                else
                {
                    if (_isSearchOverloads)
                    {
                        // Overload matching is tried only after exact resolution has failed, and
                        // only when overload search is on.
                        if (IsSearchedMember(idResolver, id))
                        {
                            AddRegion(id.Parent, id, projectFile);
                            continue;
                        }
                    }
                }
            }
        }

        protected override void PopulateIdentifierRegionsFromDeclaration()
        {
            int count;
            int i;
            // With overload search, each entry of _overloadMembers records its own parameter
            // regions against its own project file. Otherwise only the searched method is
            // recorded, against the current project file.
            if (_isSearchOverloads)
            {
                count = this._overloadMembers.Count;
                for (i = 0; i < count; i++)
                {
                    // Each overload entry is taken as a method before its parameter regions are
                    // read.
                    IMethod m = this._overloadMembers[i] as IMethod;
                    RegionCollection paramsRegion = null;
                    GetMethodRegion(m, ref paramsRegion);
                    AddRegion(m, paramsRegion, m.ProjectFile);
                }
                return;
            }
            else
            {
                RegionCollection region = null;

                // GetMethodRegion creates the collection through the ref argument, so the null
                // start value is replaced.
                GetMethodRegion(eventMethod, ref region);
                AddRegion(this.CurrentMember, region, this._currentProjectFile);
                return;
            }
        }

        protected override void PopulateIdentifiersFromExpression(IExpression expression)
        {
            // A null expression ends this branch of the walk without recording anything.
            if (expression == null)
            {
                return;
            }
            // Handles the expression's own identifiers first, then constructor-chain calls. It
            // then recurses into the inner expressions through PopulateIdentifiersFromExpressions,
            // so the whole expression tree is visited.
            PopulateExpressionIdentifiers(expression);
            MarkObjectCreationFormType(expression);
            ExpressionCollection exprs = expression.InnerExpressions;
            if (exprs != null)
            {
                if (exprs.Count > 0)
                {
                    this.PopulateIdentifiersFromExpressions(exprs);
                }
            }
        }

        private void PopulateExpressionIdentifiers(IExpression expression)
        {
            IdentifierCollection ids = expression.Identifiers;
            int count = ids.Count;
            for (int i = 0; i < count; i++)
            {
                IIdentifier id = ids[i]; 
                string name = id.Name;
                // Same name filter as in PopulateIdentifiers: the method name first, then the type
                // name.
                if (_sourceName == null || thisTypeName == null
                    || !string.Equals(_sourceName, name, this.isCaseSensitive 
                        ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
                {
                    if (!string.Equals(thisTypeName, name, this.isCaseSensitive
                        ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                }
                // Stays Unknown unless the identifier resolves. It then becomes Creation,
                // Invocation or later ThisAccess, which picks the enclosing expression that holds
                // the arguments. Unknown records nothing.
                ExpressionType resolve = ExpressionType.Unknown;
                // Namespace and class context of the expression's parent type, given to both
                // resolvers.
                INamespaceDeclaration nsd = expression.ParentType.TypeDeclarations[expression.ProjectFile.FullName].NamespaceDeclaration;
                IClassBase cb = (expression.ParentType) as IClassBase;
                bool isTypeNameReference = false;

                // When searching a constructor, an identifier equal to the type name is handled
                // only as a type reference. It counts only inside a Creation expression that
                // resolves to this type, and is never tried as a method call.
                if (eventMethod.IsConstructor && thisTypeName != null)
                {
                    if (name.Equals(thisTypeName, !isCaseSensitive 
                        ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
                    {
                        TypeIdentifierResolver tidr = new TypeIdentifierResolver(nsd, cb, 
                            this._currentType);
                        if (expression.ExpressionType == ExpressionType.Creation
                            && tidr.ResolveIdentifierFromExpression(id, expression))
                        {
                            resolve = ExpressionType.Creation;
                        }
                        isTypeNameReference = true;
                    }
                }
                if (!isTypeNameReference)
                {
                    // Otherwise the identifier is resolved as a reference to the searched method.
                    // Overload matching is the fallback when overload search is on.
                    ExpressionIdentifierResolver midr = new ExpressionIdentifierResolver(nsd, cb, this.eventMethod);
                    if (midr.ResolveIdentifierFromExpression(id, expression))
                    {
                        resolve = ExpressionType.Invocation;
                    }
                    else if (_isSearchOverloads)
                    {
                        if (IsSearchedMember(midr, id))
                        {
                            resolve = ExpressionType.Invocation;
                        }
                    }
                }

                // Checked for every identifier that passed the name filter, whether or not it
                // resolved. If it is used as a delegate argument, the ExpressionException ends the
                // search with this message.
                if (IsPreceedingIdentifierDelegateRef(id))
                {
                    throw new ExpressionException(expression, "The method used as AddressOf argument");
                }
                if (resolve != ExpressionType.Unknown)
                {
                    IExpression invocation = expression;
                    IExpression invocationTarget = null;

                    // for an object creation the enclosing object creation
                    // expression holds the arguments
                    if (resolve == ExpressionType.Creation)
                    {
                        // Walks up to the nearest Creation expression. For an identifier inside
                        // new T(a, b), that is the creation expression. If there is none,
                        // invocation ends as null and nothing is recorded.
                        while (invocation != null)
                        {
                            if (invocation.ExpressionType == resolve)
                            {
                                break;
                            }
                            else
                            {
                                invocation = invocation.Parent as IExpression;
                            }
                        }
                    }
                    else
                    {
                        IExpression exprParent = id.Parent as IExpression;
                        
                        // A this or base access parent starts as ThisAccess. If it sits under a
                        // MemberAccess inside an Invocation, that invocation holds the arguments
                        // and resolve becomes Invocation.
                        if (exprParent != null
                            && (exprParent.ExpressionType == ExpressionType.ThisAccess
                            || exprParent.ExpressionType == ExpressionType.BaseAccess))
                        {
                            invocation = exprParent;
                            resolve = ExpressionType.ThisAccess;
                            if (invocation.Parent is IExpression)
                            {
                                if (((IExpression)invocation.Parent).ExpressionType 
                                        == ExpressionType.MemberAccess)
                                {
                                    invocation = invocation.Parent as IExpression;
                                    if (invocation.Parent is IExpression)
                                    {
                                        if (((IExpression)invocation.Parent).ExpressionType
                                            == ExpressionType.Invocation)
                                        {
                                            invocation = invocation.Parent as IExpression;
                                            resolve = ExpressionType.Invocation;
                                        }
                                    }
                                }
                            }
                            // No enclosing invocation was found, so the identifier's parent is
                            // used. With ThisAccess no argument target is taken, and the
                            // empty-argument branch below decides.
                            if (resolve == ExpressionType.ThisAccess)
                            {
                                invocation = id.Parent as IExpression;
                            }
                        }
                        else
                        {
                            if (exprParent != null)
                            {
                                // A type reference reached through a MemberAccess under a
                                // ThisAccess also switches to ThisAccess.
                                if (exprParent.ExpressionType == ExpressionType.TypeReference)
                                {
                                    invocation = exprParent;
                                    if (invocation.Parent is IExpression)
                                    {
                                        if (((IExpression)invocation.Parent).ExpressionType
                                                == ExpressionType.MemberAccess)
                                        {
                                            invocation = invocation.Parent as IExpression;
                                            if (invocation.Parent is IExpression)
                                            {
                                                if (((IExpression)invocation.Parent).ExpressionType
                                                    == ExpressionType.ThisAccess)
                                                {
                                                    resolve = ExpressionType.ThisAccess;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Always restarts from the identifier's parent; the type-reference
                            // walk above can only change resolve.
                            invocation = id.Parent as IExpression;

                            // For Invocation this walks up to the first invocation expression. For
                            // a ThisAccess result the parent is used as it is.
                            if (resolve != ExpressionType.ThisAccess)
                            {
                                // get the first expression of the resolved type
                                for (; invocation != null; 
                                    invocation = invocation.Parent as IExpression)
                                {
                                    if (invocation.ExpressionType == resolve)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (invocation != null)
                    {
                        if (invocation.InnerExpressions.Count > 0)
                        {
                            // For a creation, the first inner expression holds the arguments. For
                            // an invocation, the second inner expression is used, and its inner
                            // expressions are counted as arguments. ThisAccess takes no target.
                            if (resolve == ExpressionType.Creation)
                            {
                                invocationTarget = invocation.InnerExpressions[0];
                            }
                            else if (resolve != ExpressionType.ThisAccess)
                            {
                                invocationTarget = invocation.InnerExpressions[1];
                            }
                        }

                        bool lastParamIsOptional = false;
                        bool lastParamIsParams = false;

                        // The last declared parameter decides the arity rule; a method with no
                        // parameters keeps both flags false.
                        if (eventMethod.Parameters.Count > 0)
                        {
                            lastParamIsOptional = eventMethod.Parameters[eventMethod.Parameters.Count - 1].IsOptional;
                            lastParamIsParams = eventMethod.Parameters[eventMethod.Parameters.Count - 1].IsParams;
                        }

                        if (invocation.InnerExpressions.Count >= 1 && invocationTarget != null)
                        {
                            // Arity rules with parametersCount 3: an optional last parameter
                            // accepts 0 to 3 arguments, a params last parameter accepts 2 or more,
                            // and otherwise exactly 3 are needed.
                            if ((lastParamIsOptional && invocationTarget.InnerExpressions.Count <= this.parametersCount)
                                || (lastParamIsParams && invocationTarget.InnerExpressions.Count >= this.parametersCount - 1)
                                || (!lastParamIsParams && !lastParamIsOptional 
                                && invocationTarget.InnerExpressions.Count == this.parametersCount))
                            {

                                // The region collection is sized to the argument count, with a
                                // minimum of 1. GetExpressionRegion fills one region per argument,
                                // or a single marked region when there are no arguments.
                                int count2 = invocationTarget.InnerExpressions.Count;
                                if (count2 > 0)
                                {
                                    AddRegion(count2, expression, invocationTarget);
                                }
                                else
                                {
                                    AddRegion(1, expression, invocationTarget);
                                }
                            }
                        }
                        // With no argument holder, only creations and this or base calls are
                        // considered.
                        if (invocationTarget == null)
                        {
                            if (resolve == ExpressionType.Creation || resolve == ExpressionType.ThisAccess)
                            {
                                // A call without arguments is accepted when the method has no
                                // parameters, or when its last parameter is optional or params.
                                if ((lastParamIsOptional && parametersCount > 0)
                                    || (lastParamIsParams && parametersCount > 0)
                                    || (!lastParamIsParams && !lastParamIsOptional 
                                    && parametersCount == 0))
                                {
                                    RegionCollection declarationRegion = new RegionCollection(1);
                                    // The recorded region is a copy of the last identifier's
                                    // region, collapsed to its end point and marked with Length
                                    // -2.
                                    IRegion invocationTargetRegion = 
                                        invocation.Identifiers.LastItem.Region.Clone();
                                    invocationTargetRegion.StartLine = invocationTargetRegion.EndLine;
                                    invocationTargetRegion.StartColumn = invocationTargetRegion.EndColumn;
                                    invocationTargetRegion.Length = -2;
                                    declarationRegion.Add(invocationTargetRegion);
                                    AddRegion(expression, declarationRegion, expression.ProjectFile);
                                }
                            }
                        }
                    }
                }

            }
        }

        
        private bool IsPreceedingIdentifierDelegateRef(IIdentifier identifier)
        {
            // Walks up from the identifier to the first ancestor whose ExpressionType is Unknown;
            // that ancestor is delegateRef. If none exists, the result is false.
            IExpression delegateRef = null;
            IExpression objectCreation = null;
            IExpression exprParent = identifier.Parent as IExpression;
            while (exprParent != null)
            {
                if (exprParent.ExpressionType == ExpressionType.Unknown)
                {
                    break;
                }
                exprParent = exprParent.Parent as IExpression;
            }
            delegateRef = exprParent;

            if (delegateRef != null)
            {
                objectCreation = delegateRef.Parent as IExpression;
            }
            if (objectCreation != null)
            {
                exprParent = objectCreation.Parent as IExpression;
                if (exprParent != null)
                {
                    // Only the grandparent of delegateRef is evaluated, and only if it is a
                    // creation or an invocation.
                    if (exprParent.ExpressionType == ExpressionType.Creation
                        || exprParent.ExpressionType == ExpressionType.Invocation)
                    {
                        // Defaults to case-sensitive evaluation when the expression has no project
                        // file or project.
                        bool isCaseSensitive = true;
                        if (exprParent.ProjectFile != null)
                        {
                            if (exprParent.ProjectFile.Project != null)
                            {
                                isCaseSensitive = exprParent.ProjectFile.Project.CaseSensitive;
                            }
                        }
                        // After evaluation, a value that is an IDelegate, or a system class of
                        // delegate type, means the identifier is a delegate argument.
                        ExpressionEvaluator.ExpressionEvaluator.Evaluate(exprParent, 
                            isCaseSensitive);
                        IDelegate del = exprParent.Value as IDelegate;
                        if (del != null)
                        {
                            return true;
                        }
                        ISystemClass evaluatedSysClass = exprParent.Value as ISystemClass;
                        if (evaluatedSysClass != null)
                        {
                            if (evaluatedSysClass.ClassType == ClassType.Delegate)
                            {
                                return true;
                            }
                        }

                        // Otherwise delegateRef itself is evaluated. A method, a non-empty
                        // MethodCollection, or an ArrayList that holds an ExpressionResult whose
                        // Definition is a method each count as a delegate reference.
                        ExpressionEvaluator.ExpressionEvaluator.Evaluate(delegateRef, isCaseSensitive);
                        IMethod mtd = delegateRef.Value as IMethod;
                        if (mtd != null)
                        {
                            return true;
                        }
                        MethodCollection mtdcoll = delegateRef.Value as MethodCollection;
                        if (mtdcoll != null)
                        {
                            if (mtdcoll.Count > 0)
                            {
                                return true;
                            }
                        }
                        ArrayList mtds = delegateRef.Value as ArrayList;
                        if (mtds != null)
                        {
                            int count = mtds.Count;
                            for (int i = 0; i < count; i++)
                            {
                                ExpressionResult mtdReferenced = mtds[i] as ExpressionResult;
                                if(mtdReferenced != null)
                                {
                                    if (mtdReferenced.Definition is IMethod)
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

        private void MarkObjectCreationFormType(IExpression expression)
        {
            // Runs for every expression in the walk. It returns at once for expressions that have
            // a parent block, so only expressions without one are checked.
            IBlock block = expression.ParentBlock;
            if (block != null)
            {
                return;
            }
            if (eventMethod.IsConstructor)
            {
                if (expression.ExpressionType == ExpressionType.Invocation)
                {
                    // Indexes the first inner expression of the first inner expression. This
                    // assumes an invocation has at least one inner expression, and that the first
                    // one has at least one inner expression too.
                    IExpression subexpr = expression.InnerExpressions[0].InnerExpressions[0];
                    if (subexpr != null)
                    {
                        if (subexpr.ExpressionType == ExpressionType.ThisAccess 
                            || subexpr.ExpressionType == ExpressionType.BaseAccess)
                        {
                            // A this(...) or base(...) call is evaluated. If it resolves to the
                            // searched constructor, the argument regions from the second inner
                            // expression are recorded, using one slot when there are no arguments.
                            ExpressionEvaluator.InvocationExpression.Evaluate(expression, 
                                expression.ProjectFile.Project.CaseSensitive);
                            if (expression.Value != null)
                            {
                                if (expression.Value.Equals(eventMethod))
                                {
                                    IExpression output = expression.InnerExpressions[1];
                                    int count = output.InnerExpressions.Count;
                                    if (count > 0)
                                    {
                                        AddRegion(count, expression, output);
                                    }
                                    else
                                    {
                                        AddRegion(1, expression, output);
                                    }
                                    
                                }
                            }
                        }
                    }
                }
            }
        }

        private void AddRegion(int count, IExpression parent, IExpression identifier)
        {
            RegionCollection declarationRegion;
            // The caller sizes the collection. Regions are then read from the identifier's inner
            // expressions and recorded against the parent expression's own project file.
            declarationRegion = new RegionCollection(count);
            GetExpressionRegion(identifier, declarationRegion);

            AddRegion(parent, declarationRegion, parent.ProjectFile);
        }

        private void AddRegion(object parent, RegionCollection declarationRegion, IProjectFile projectFile)
        {
            // Empty collections are ignored.
            if (declarationRegion.Count > 0)
            {
                if (_isSearchForPreview)
                {
                    try 
                    {
                        // In preview mode the first region maps to the expression's parent member,
                        // or to the parent object itself. A region that is already a key is
                        // skipped, and any exception goes to the handled exception service so the
                        // recording below still runs.
                        if (!this._memberRegionTable.ContainsKey(declarationRegion[0]))
                        {
                            this._memberRegionTable.Add(declarationRegion[0], 
                                parent is IExpression ? ((IExpression)parent).ParentMember : parent);
                        }
                    }
                    catch (Exception ex)
                    {
                        IHandledExceptionService hes = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        hes.HandledExceptionHandler(ex);
                    }
                }
                // Wraps the parent and its regions as a single entry for this project file.
                MemberRegionCollection ptmr = new MemberRegionCollection(1);
                ptmr.Add(parent, declarationRegion);

                ProjectFileMemberRegions pfmr = new ProjectFileMemberRegions(projectFile, ptmr);
                // Adds one entry per call under the file's full name, so several matches in one
                // file lead to several Add calls with the same key.
                memberRegions.Add(projectFile.FullName, pfmr);
            }
        }

        private void GetExpressionRegion(IExpression expression, RegionCollection declarationRegion)
        {
            ExpressionCollection ec = expression.InnerExpressions;
            // For f(a, b), slots 0 and 1 get the regions of a and b.
            int parameterCount = ec.Count;
            if (parameterCount > 0)
            {
                for (int i = 0; i < parameterCount; i++)
                {
                    IExpression ep = ec[i];
                    declarationRegion[i] = ep.Region;
                }
            }
            else
            {
                // With no arguments, a copy of the whole expression region stands in for slot 0.
                declarationRegion[0] = expression.Region.Clone();
                // some fake identifier region - the search for all
                // methods with parameter count = 0.
                declarationRegion[0].Length = -3; 
            }
        }

        /// <summary>
        /// Replaces the caller's collection through ref. It holds one region per declared
        /// parameter, or, for a parameterless method, the single ParameterRegion, so the result
        /// always has at least one entry.
        /// </summary>
        private void GetMethodRegion(IMethod method, ref RegionCollection declarationRegion)
        {
            ParameterCollection pc = method.Parameters;
            int parameterCount = pc.Count;
            if (parameterCount > 0)
            {
                // Sized to the exact parameter count, so the regions come out in declaration
                // order.
                declarationRegion = new RegionCollection(parameterCount);
                for (int i = 0; i < parameterCount; i++)
                {
                    IParameter param = pc[i];
                    declarationRegion.Add(param.Region);
                }
            }
            else
            {
                declarationRegion = new RegionCollection(1);
                declarationRegion.Add(method.ParameterRegion);
            }
        }

        #endregion // SearchForMemberCommand Members
    }
}
