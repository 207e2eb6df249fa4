/*
 * Base class for parsed expression nodes in a tree where each node keeps its source region,
 * compilation unit, parent link, value, return type, child expressions and identifiers. Read-only
 * walks up the Parent chain find the enclosing member, type, block or statement. Walks down the
 * children find nodes by ExpressionType or by a caller's delegate. Protected helpers let
 * subclasses rewrite the tree in place: wrapping and unwrapping nodes, turning a variable's query
 * into a query-operator call, binding variables as anonymous-method parameters, and registering
 * literals. Clear, PartialCleanup, Cleanup and Serialize release a node's state to different
 * degrees.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace CodeParsing
{
	/// <summary>
	/// Implements just basic common members of the IExpression interfaces.
	/// </summary>
	internal abstract class ExpressionBase : IExpression, IScope, ICloneable
	{		
		/// <summary>
		/// Shared by all instances. CreateTemporaryVariable builds a name from it and then
		/// increments it, so each temporary gets a new suffix.
		/// </summary>
		protected internal static int UniqueNameCounter;
		#region ClassFields
		protected IRegion SourceRegion = null;
		protected ICompilationUnit CompilationUnit = null;
		protected object ParentObject = null;
		protected ParameterModifier ParameterModifierValue;
		protected ExpressionType ExpressionKind;
		/// <summary>
		/// Null until the Identifiers getter first runs. Internal code reads this field directly,
		/// so null here means no identifiers were ever added.
		/// </summary>
		IdentifierCollection itsIdentifierCollection = null;
		/// <summary>
		/// Null until the InnerExpressions getter first runs. FindByType, CalculateCC and the
		/// cleanup methods test the field directly, so reading them never creates an empty
		/// collection.
		/// </summary>
		ExpressionCollection itsInnerExpressions = null;
		protected object ValueObject = null;
		protected IReturnType ReturnTypeRef = null;
		protected IAnonymousMethod AnonymousMethodRef = null;
		/// <summary>
		/// Only this node's own complexity. CC returns it unchanged, while CalculateCC adds the
		/// totals of the child expressions.
		/// </summary>
		protected int ComplexityScore;
		#endregion ClassFields

		#region ClassMethods		
		#region abstract members		
		/// <summary>
		/// Supplied by the language-specific subclass. IsSameName uses the result to choose between
		/// ordinal and ordinal-ignore-case comparison.
		/// </summary>
		protected internal abstract bool IsCaseInsensitive();
		/// <summary>
		/// Must return an ExpressionBase, because WrapExpression casts the clone to that type.
		/// </summary>
		public abstract object Clone();
		#endregion abstract members
		
		public int CC
		{
			get{ return ComplexityScore;}
		}
		public IAnonymousMethod AnonymousMethod
		{
			get { return AnonymousMethodRef; }
			set { AnonymousMethodRef = value; }
		}
		public IProjectFile ProjectFile
		{
			// Reads through CompilationUnit, which Cleanup and Serialize set to null. After either
			// call, this property throws.
			get { return CompilationUnit.ProjectFile; }
		}

		public IRegion Region
		{
			get { return SourceRegion; }
			set { SourceRegion = value; }
		}
		public virtual ParameterModifier ArgumentModifier
		{
			get { return ParameterModifierValue; }
		}
		public virtual object Value
		{
			get { return ValueObject; }
			set { ValueObject = value; }
		}
		public IReturnType ReturnType
		{
			get { return ReturnTypeRef; }
			set { ReturnTypeRef = value; }
		}
		public virtual ExpressionType ExpressionType
		{
			get { return ExpressionKind; }
			set { ExpressionKind = value; }
		}
		/// <summary>
		/// Expressions inside the statements are represented as inner expressions to any C-like language structure
		/// the members themselves consisting of many statements have Block properties.
		/// </summary>
		/// <seealso cref="IBlock" />
		public virtual ExpressionCollection InnerExpressions
		{
			get
			{
				if( itsInnerExpressions == null )
					itsInnerExpressions = new ExpressionCollection();
				return itsInnerExpressions;
			}
		}
		/// <summary>
		/// Sets or gets parent C-like language structure that this expresion is nested inside.
		/// </summary>
		/// <seealso cref="ILocalVariable" />
		/// <seealso cref="IStatement" />
		public virtual object Parent
		{
			get { return ParentObject; }
			set { ParentObject = value; }
		}
				
		public virtual IdentifierCollection Identifiers
		{
			get				
			{
				if( itsIdentifierCollection == null )
					itsIdentifierCollection = new IdentifierCollection();
				return itsIdentifierCollection;
			}
		}

        public virtual ICompilationUnit Unit
        {
            get { return CompilationUnit; }
        }

        /// <summary>
        /// Looks up the parent type's declaration by the full name of this expression's project
        /// file, so the result is the declaration in the file that holds this expression. Returns
        /// null when no parent type can be found.
        /// </summary>
        public ITypeDeclaration ParentTypeDeclaration
        {
            get
            {
                IType t = this.ParentType;
                if (t != null)
                    return t.TypeDeclarations[this.ProjectFile.FullName];

                return null;
            }
        }

        /// <summary>
        /// Prefers the type that owns ParentMember. Without a member, it climbs expression parents
        /// and returns the first ancestor that is an IType. The climb stops, returning null, at the
        /// first non-expression ancestor that is not a type.
        /// </summary>
        public IType ParentType
        {
            get
            {
                IMember m = this.ParentMember;
                if (m != null)
                    return m.Parent;

                var expr = this as IExpression;

                while (expr != null && expr.Parent != null)
                {
                    var type = expr.Parent as IType;

                    if (type != null)
                        return type;

                    expr = expr.Parent as IExpression;
                }

                return null;
            }
        }

        /// <summary>
        /// Climbs expression parents to the first IBlock. From that block it keeps following
        /// block.Parent while the block belongs to an anonymous method, so the result is the block
        /// of the enclosing real member. The immediate block is returned only when that climb runs
        /// off the top. Reaching a local variable first yields the variable's statement.
        /// </summary>
        public IBlock ParentBlock
        {
            get
            {
                var parent = this as IExpression;

                while (parent != null && parent.Parent != null)
                {
                    if (parent.Parent is IBlock)
                    {
                        var block = (IBlock)parent.Parent;

                        while (block != null && block.Member is IAnonymousMethod)
                            block = block.Parent;

                        if (block != null)
                            return block;

                        return (IBlock)parent.Parent;
                    }
                    else if (parent.Parent is ILocalVariable)
                        return ((ILocalVariable)parent.Parent).Statement;

                    parent = parent.Parent as IExpression;
                }

                return null;
            }
        }

        /// <summary>
        /// The first non-expression ancestor decides the result. A statement gives its Member, a
        /// local variable gives its Parent, and a member gives itself. Any other ancestor ends the
        /// loop with null.
        /// </summary>
        public IMember ParentMember
        {
            get
            {
                var parent = this as IExpression;

                while (parent != null && parent.Parent != null)
                {
                    if (parent.Parent is IStatement)
                        return ((IStatement)parent.Parent).Member;
                    else if (parent.Parent is ILocalVariable)
                        return ((ILocalVariable)parent.Parent).Parent;
                    else if (parent.Parent is IMember)
                        return (IMember)parent.Parent;

                    parent = parent.Parent as IExpression;
                }

                return null;
            }
        }
        #endregion ClassMethods

		#region IExpression Members

        /// <summary>
        /// Tries two routes. If the enclosing block is a statement with declared variables, the
        /// first variable is returned. Otherwise the nearest Assignment node, this node included,
        /// is found. Its first child is treated as the assignment target and searched for a
        /// SimpleName. The last identifier of that name is resolved through the expression
        /// evaluator service, when one is registered. The result is returned only if the identifier
        /// resolves to a field.
        /// </summary>
        public IReturnTypeContent GetAssignedFieldOrVariable()
        {            
            IStatement statement = ParentBlock as IStatement;
            if (statement != null && ((IRoutine)statement).Variables != null && ((IRoutine)statement).Variables.Count > 0)
                return ((IRoutine)statement).Variables[0];

            IExpression expression = FindByTypeFromParent(ExpressionType.Assignment);

            if (expression != null && expression.InnerExpressions != null && expression.InnerExpressions.Count > 0)
            {
                IExpression identExpr = expression.InnerExpressions[0].FindByType(ExpressionType.SimpleName);
                if (identExpr != null && identExpr.Identifiers != null && identExpr.Identifiers.LastItem != null)
                {
                    IIdentifier lastIdent = identExpr.Identifiers.LastItem;
                    IExpressionEvaluatorService expressionEvaluator =
                        (IExpressionEvaluatorService)ServiceManager.Services.GetService(typeof(IExpressionEvaluatorService));

                    if (expressionEvaluator != null)
                        expressionEvaluator.ResolveIdentifierDefinition(lastIdent, identExpr);
                    if (lastIdent.Definition != null && (lastIdent.Definition is IField))
                        return lastIdent.Definition as IField;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the source text covered by the region. For literal, string-concatenation and
        /// parameter nodes it strips, in this fixed order, one leading "@", one leading "$", one
        /// leading quote and one trailing quote, then trims. Example: @"abc " becomes "abc "
        /// without the @, then abc with the trailing space and quotes gone, then abc after the
        /// trim. Without a region or project file, it falls back to object.ToString.
        /// </summary>
        public override string ToString()
		{
			if( SourceRegion != null )
			{
				IProjectFile projectFile = this.ProjectFile;
				if( projectFile != null )
				{
					string expStr = FileUtilityService.GetProjectFileRegionContent( projectFile, SourceRegion );
					if( ExpressionKind == ExpressionType.Literal ||
					    ExpressionKind == ExpressionType.StringConcatenation ||
					    ExpressionKind == ExpressionType.Parameter )
					{
						if( !string.IsNullOrEmpty( expStr )  )
						{
							if( expStr.StartsWith( "@" ) )
								expStr = expStr.Substring( 1 );
							if( expStr.StartsWith( "$" ) )
								expStr = expStr.Substring( 1 );
							if( expStr.StartsWith( "\"" ) )
								expStr = expStr.Substring( 1 );
							if( expStr.EndsWith( "\"" ) )
								expStr = expStr.Substring( 0, expStr.Length - 1 );
							expStr = expStr.Trim();
						}
					}
					return expStr;
				}
			}
            return base.ToString();
		}

        /// <summary>
        /// Follows only the first child at each level, and never tests this node itself. Example:
        /// for a chain Primary, then Parenthesized, then SimpleName below this node,
        /// FindByType(SimpleName) returns the third node. A SimpleName in a second child is never
        /// seen.
        /// </summary>
        public IExpression FindByType(ExpressionType type)
        {
            var exprs = itsInnerExpressions;
            while (exprs != null && exprs.Count > 0)
            {
                IExpression result = exprs[0];

                if (result.ExpressionType == type)
                    return result;

                exprs = result.InnerExpressions;
            }

            return null;
        }

        public IExpression FindByTypeInAllExpressions(ExpressionType type)
        {
            return findByTypeInAllExpressions(itsInnerExpressions, type);
        }

        /// <summary>
        /// Preorder depth-first search. A node is tested before its children, and the children are
        /// searched before the node's later siblings, so the first match in source order wins. A
        /// null collection yields null.
        /// </summary>
        IExpression findByTypeInAllExpressions(ExpressionCollection exprs, ExpressionType type)
        {
            if (exprs == null)
                return null;

            for (int i = 0, n = exprs.Count; i < n; i++)
            {
                IExpression result = exprs[i];

                if (result.ExpressionType == type)
                    return result;

                IExpression found = findByTypeInAllExpressions(result.InnerExpressions, type);

                if (found != null)
                    return found;
            }

            return null;
        }

        /// <summary>
        /// Tests this node first, then each expression ancestor. Returns null as soon as the chain
        /// reaches a non-expression parent without a match.
        /// </summary>
        public IExpression FindByTypeFromParent(ExpressionType type)
        {
            var expr = this as IExpression;

            while (expr != null && expr.ExpressionType != type)
                expr = expr.Parent as IExpression;

            return expr;
        }

		/// <summary>
		/// Empties the collections in place and drops the value. Region, parent, return type,
		/// anonymous method and kind are kept, which is what WrapExpression relies on after moving
		/// the content into a clone.
		/// </summary>
		public void Clear()
		{
			if( itsIdentifierCollection != null )
				itsIdentifierCollection.Clear();
			if( itsInnerExpressions != null )
				itsInnerExpressions.Clear();
			ValueObject = null;
		}
		/// <summary>
		/// Clears all subexpressions of this expression.
		/// </summary>
		public void PartialCleanup()
		{
			if( itsInnerExpressions != null )
				itsInnerExpressions.PartialCleanup();
			if( itsIdentifierCollection != null )
				itsIdentifierCollection.PartialCleanup();
			
			if( ValueObject != null )
				ValueObject = null;
			if (ReturnTypeRef != null)
				ReturnTypeRef = null;
		}
		
		/// <summary>
		/// Full teardown: the collections are cleaned up and released, and every reference is
		/// nulled. Afterwards ToString falls back to the base text, and the lazy getters would
		/// create new empty collections.
		/// </summary>
		public void Cleanup()
		{
			if( itsInnerExpressions != null )
			{
				itsInnerExpressions.Cleanup();
				itsInnerExpressions = null;
			}
			if( itsIdentifierCollection != null )
			{
				itsIdentifierCollection.Cleanup();
				itsIdentifierCollection = null;
			}
			if( ValueObject != null )
				ValueObject = null;
			SourceRegion = null;
			CompilationUnit = null;
			ParentObject = null;
			AnonymousMethodRef = null;
			if( ReturnTypeRef != null )
				ReturnTypeRef = null;
		}
		
		/// <summary>
		/// Offers this node to the delegate first, then recurses through the children in order. The
		/// first non-null result is returned immediately, so later children are not visited.
		/// </summary>
		public IExpression SearchForExpression( IStatement statement, ExpressionEnumeratorDelegate expressionEnumerator )
		{
			IExpression result = null;
			result = expressionEnumerator( statement, this );
			if( result != null )
				return result;
			
			if( itsInnerExpressions != null )
			{
				for( int i = 0, n = itsInnerExpressions.Count; i < n ; i++ )
				{
					IExpression innerExpression = itsInnerExpressions[i];
					result = innerExpression.SearchForExpression( statement, expressionEnumerator );
					if( result != null )
						return result;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Writes the child expressions, then the identifiers. A null collection writes nothing.
		/// Each collection is then dropped along with every other reference, leaving the node empty
		/// after it has been written.
		/// </summary>
		public void Serialize( System.IO.BinaryWriter writer )
		{
			if( itsInnerExpressions != null )
			{
				itsInnerExpressions.Serialize( writer );
				itsInnerExpressions = null;
			}
			if( itsIdentifierCollection != null )
			{
				itsIdentifierCollection.Serialize( writer );
				itsIdentifierCollection = null;
			}
			
			ValueObject = null;
			ReturnTypeRef = null;
			SourceRegion = null;
			CompilationUnit = null;
			ParentObject = null;
			AnonymousMethodRef = null;
		}

		/// <summary>
		/// Adds this node's own score to the children's total. Example: own score 1 with children
		/// totalling 3 gives 4. A node with no children returns its own score only.
		/// </summary>
		int IExpression.CalculateCC()
		{
			int cc = ComplexityScore;
			if (itsInnerExpressions != null )
			{
				if (itsInnerExpressions.Count > 0)
				{
					cc += itsInnerExpressions.CalculateCC();
				}
			}
			return cc;
		}
		#endregion IExpression Members

        #region Utility methods

        /// <summary>
        /// Wraps this node itself, so callers holding a reference to it see the new kind.
        /// </summary>
        protected internal void WrapExpression(ExpressionType type)
        {
            WrapExpression(this, type);
        }

        /// <summary>
        /// Pushes a node's content one level down while keeping the same node object in place in
        /// its parent. A clone receives the children, which are re-parented to it, along with the
        /// value, return type, a copy of the region and the anonymous method. The original node
        /// then takes the new kind, is cleared, and gets the clone as its only child. Example: a
        /// SimpleName node a wrapped as Query becomes a Query node whose single child is SimpleName
        /// a. The node must have a region, because the region is cloned.
        /// </summary>
        protected internal void WrapExpression(IExpression expr, ExpressionType type)
        {
            // We copy this expr here so we can set the type on the current
            // expr and move the copy into its own InnerExpressions
            ExpressionBase be = (ExpressionBase)expr.Clone();

            // Change the parent to the copied expr
            int count = be.InnerExpressions.Count;
            for (int i = 0; i < count; i++)
                be.InnerExpressions[i].Parent = be;

            count = be.Identifiers.Count;
            for (int i = 0; i < count; i++)
                be.Identifiers[i].Parent = be;

            be.Value = expr.Value;
            be.ReturnType = expr.ReturnType;
            be.Region = expr.Region.Clone() as IRegion;
            be.AnonymousMethod = expr.AnonymousMethod;

            expr.ExpressionType = type;

            expr.Clear();
            
            expr.InnerExpressions.Add(be);
        }

        /// <summary>
        /// This overload and the next three forward with a null return type and assignToCurrent set
        /// to true unless given.
        /// </summary>
        protected internal IStatement CreateVariableBlock(out IVariable variable)
        {
            return CreateVariableBlock(null, out variable);
        }

        protected internal IStatement CreateVariableBlock()
        {
            IVariable variable = null;
            return CreateVariableBlock(null, out variable);
        }

        protected internal IStatement CreateVariableBlock(IReturnType returnType)
        {
            IVariable variable = null;
            return CreateVariableBlock(returnType, out variable);
        }

        protected internal IStatement CreateVariableBlock(IReturnType returnType, out IVariable variable)
        {
            return CreateVariableBlock(returnType, out variable, true);
        }

        /// <summary>
        /// Creates a statement of kind AnonymousMethod for the parent member and appends it to the
        /// enclosing statement. A new variable is created in that statement. The language-specific
        /// declaration class then parses it: the C# path calls ParseDeclaration, and only the
        /// Visual Basic path passes assignToCurrent.
        /// </summary>
        protected internal IStatement CreateVariableBlock(IReturnType returnType, out IVariable variable, bool assignToCurrent)
        {
            IMember m = this.ParentMember;
            IStatement parentStatement = this.GetEnclosingStatement();
            IStatement st = ElementFactory.CreateStatement(m, CompilationUnit, parentStatement);
            st.StatementType = StatementType.AnonymousMethod;
            if (parentStatement != null)
            {
                if (st == null)
                    st = parentStatement;
                else
                    parentStatement.Statements.Add(st);
            }

            variable = ElementFactory.CreateVariable(CompilationUnit, m, returnType, st);

            // Creates an assignment
            if (CompilationUnit is CSharpParser)
                ((VariableDeclaration3)variable).ParseDeclaration();
            else if (CompilationUnit is VisualBasicParser)
                ((VariableDeclaration)variable).Parse(assignToCurrent);

            return st;
        }

        /// <summary>
        /// Descends through the first child while the node is Primary, Parenthesized or SimpleName
        /// and has children. Example: Parenthesized wrapping Primary wrapping Invocation yields the
        /// Invocation. The found node is then re-parented to rhs's parent so it can stand in for
        /// rhs. A node of any other kind is returned as it is.
        /// </summary>
        protected internal IExpression UnwrapExpression(IExpression rhs)
        {
            IExpression newRhs = rhs;

            // Must get the fundamental expression, otherwise we end up
            // with something like a = a
            while (newRhs != null && (newRhs.ExpressionType == ExpressionType.Primary ||
                newRhs.ExpressionType == ExpressionType.Parenthesized ||
                newRhs.ExpressionType == ExpressionType.SimpleName))
            {
                if (newRhs.InnerExpressions != null && newRhs.InnerExpressions.Count > 0)
                    newRhs = newRhs.InnerExpressions[0];
                else
                    break;
            }

            newRhs.Parent = rhs.Parent;

            return newRhs;
        }

        /// <summary>
        /// Returns false when either name is null or the lengths differ. Otherwise the result comes
        /// from an ordinal comparison whose case rule is chosen by IsCaseInsensitive.
        /// </summary>
        protected internal bool IsSameName(string token1, string token2)
        {
            if (token1 != null && token2 != null)
            {
                if (token1.Length == token2.Length)
                {
                    if (string.Compare(token1, token2, this.IsCaseInsensitive() ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Passes assignToCurrent as false, so the result is stored on astLocalVariable.
        /// </summary>
        protected internal void translateQuery(IVariable astLocalVariable, IVariable localVariable, IRegion region, string methodName, params IExpression[] extraParameters)
        {
            translateQuery(astLocalVariable, localVariable, region, methodName, false, extraParameters);
        }

        /// <summary>
        /// Translates the query expression of the local variable into a standard query operator call
        /// </summary>
        /// <param name="astLocalVariable">The variable that receives the translated query.</param>
        /// <param name="localVariable">The variable that contains the query.</param>
        /// <param name="region">The region of the method name.</param>
        /// <param name="methodName">The method name that this query refers to (eg: area.Select(...) methodName = Select)</param>
        /// <param name="assignToCurrent">Whether the translated query replaces the content of this expression.</param>
        /// <param name="extraParameters">Extra parameters added to the query operator call.</param>
        protected internal void translateQuery(IVariable astLocalVariable, IVariable localVariable, IRegion region, string methodName, bool assignToCurrent, params IExpression[] extraParameters)
        {
            // Does nothing when the variable has no query. The original parent and region are
            // saved because the rewrites below move nodes around.
            if (localVariable.QueryExpression != null)
            {
                IExpression query = localVariable.QueryExpression;
                object qryParent = query.Parent;
                IRegion expressionRegion = query.Region;

                // =======================================================
                // Translate to a standard query operator .Select() | .Where() etc...
                // =======================================================
                query = this.UnwrapExpression(query);
                // The first wrap produces a Query node holding the content. The method name is
                // attached to that node as a Method identifier, turning it into the named call.
                this.WrapExpression(query, ExpressionType.Query);

                query.Identifiers.Add(IdentifierFactory.CreateIdentifier(methodName, null, query, IdentifierType.Method));
                // Reattaches the wrapped node to the parent the original query had. Its child gets
                // back the original query's region.
                query.Parent = qryParent;
                query.InnerExpressions[0].Region = expressionRegion;

                // The second wrap pushes the named call one level further down. The outer node is
                // then given the region of the method name.
                this.WrapExpression(query, ExpressionType.Query);
                // =======================================================
                query.Region = region;
                // =======================================================
                localVariable.QueryExpression = query.InnerExpressions[0].InnerExpressions[0];
                // =======================================================

                IExpression lamdaParams = ElementFactory.CreateExpression(CompilationUnit, query);
                lamdaParams.ExpressionType = ExpressionType.LambdaParameterList;
                // The outer node gets a second child for the lambda parameters. The result has the
                // shape Query[ named call[content], LambdaParameterList[...] ].
                query.InnerExpressions.Add(lamdaParams);

                // =======================================================
                // Add optional parameters
                // =======================================================
                if (extraParameters != null)
                {
                    int n = extraParameters.Length;
                    for (int i = 0; i < n; i++)
                    {
                        // Each extra argument is placed inside its own Parameter node under the
                        // parameter list, in the given order.
                        IExpression param = extraParameters[i];
                        IExpression paramExpr = ElementFactory.CreateExpression(CompilationUnit, lamdaParams);
                        paramExpr.ExpressionType = ExpressionType.Parameter;
                        param.Parent = paramExpr;
                        paramExpr.InnerExpressions.Add(param);
                        lamdaParams.InnerExpressions.Add(paramExpr);
                    }
                }

                if (assignToCurrent)
                {
                    // the current instance takes over the content of the translated query
                    itsInnerExpressions = query.InnerExpressions;
                    this.InnerExpressions[0].Parent = this;
                    this.InnerExpressions[1].Parent = this;

                    itsIdentifierCollection = query.Identifiers;
                    SourceRegion = query.Region;
                    ExpressionKind = query.ExpressionType;
                    return;
                }
                astLocalVariable.QueryExpression = query;
            }
        }

        protected internal IExpression BuildVariablePairExpression(IVariable astLocalVariable, IVariable localVariable)
        {
            // Builds an AnonymousMethod node with a fresh return type. It holds one Invocation
            // whose left side carries astLocalVariable's declaration identifier. Its right side
            // carries localVariable's declaration identifier plus that variable's initializer,
            // when it has one. localVariable must implement IInitExpression.
            IExpression resultExpr = ElementFactory.CreateExpression(CompilationUnit, this);
            resultExpr.ExpressionType = ExpressionType.AnonymousMethod;
            resultExpr.ReturnType = ElementFactory.CreateReturnType(CompilationUnit);

            // Add lambda method invocation
            IExpression invocationExpr = ElementFactory.CreateExpression(CompilationUnit, resultExpr);
            invocationExpr.ExpressionType = ExpressionType.Invocation;

            // Create the left and right hand side
            IExpression lhs = ElementFactory.CreateExpression(CompilationUnit, invocationExpr);
            lhs.ExpressionType = ExpressionType.Expression;
            lhs.Identifiers.Add(astLocalVariable.DeclarationIdentifier);
            invocationExpr.InnerExpressions.Add(lhs);

            IExpression rhs = ElementFactory.CreateExpression(CompilationUnit, invocationExpr);
            rhs.ExpressionType = ExpressionType.Expression;
            rhs.Identifiers.Add(localVariable.DeclarationIdentifier);
            if (((IInitExpression)localVariable).InitExpression != null)
                rhs.InnerExpressions.Add(((IInitExpression)localVariable).InitExpression);
            invocationExpr.InnerExpressions.Add(rhs);

            resultExpr.InnerExpressions.Add(invocationExpr);

            return resultExpr;
        }

        /// <summary>
        /// Creates a variable in the same parent member and statement as the given one, with a
        /// fresh return type. The given variable must be both IMemberChild and ILocalVariable. Its
        /// name is "*" followed by the counter: with the counter at 7, the name is *7 and the
        /// counter becomes 8. This node's value and return type then point at the new variable.
        /// </summary>
        protected internal virtual IVariable CreateTemporaryVariable(IVariable variable)
        {
            IVariable result = ElementFactory.CreateVariable(
                        CompilationUnit,
                        ((IMemberChild)variable).Parent, // parent member
                        ElementFactory.CreateReturnType(CompilationUnit),
                        ((ILocalVariable)variable).Statement);

            result.FullyQualifiedName = "*" + UniqueNameCounter;
            UniqueNameCounter++;

            ValueObject = result;
            ReturnTypeRef = result.ReturnType;

            return result;
        }

        /// <summary>
        /// Gives expression an anonymous method with one parameter copying the variable's
        /// declaration identifier and name. GeneratedFrom links the parameter back to the variable.
        /// contentExpression becomes the method body.
        /// </summary>
        protected internal void BindSingleArgument(IVariable variable, IExpression expression, IExpression contentExpression)
        {
            // Create methods and a local statement scope 
            addAnonymousMethod(expression);

            ParameterCollection parameters = new ParameterCollection(1);

            IParameter p1 = ElementFactory.CreateParameter(CompilationUnit, expression.AnonymousMethod);
            ((IDeclarationIdentifier)p1).DeclarationIdentifier = ((IDeclarationIdentifier)variable).DeclarationIdentifier;
            ((IClassContent)p1).FullyQualifiedName = ((IClassContent)variable).FullyQualifiedName;
            p1.ReturnType = ElementFactory.CreateReturnType(CompilationUnit);
            p1.GeneratedFrom = variable;
            parameters.Add(p1);

            addAnonymousMethodCallMethodContent(expression, parameters, contentExpression);
        }

        /// <summary>
        /// Same as BindSingleArgument with two parameters. Their order, variable1 then variable2,
        /// is the parameter order of the anonymous method.
        /// </summary>
        protected internal void BindTwoArguments(IVariable variable1, IVariable variable2, IExpression expression, IExpression contentExpression)
        {
            // Create methods and a local statement scope 
            addAnonymousMethod(expression);

            ParameterCollection parameters = new ParameterCollection(2);

            IParameter p1 = ElementFactory.CreateParameter(CompilationUnit, expression.AnonymousMethod);
            ((IDeclarationIdentifier)p1).DeclarationIdentifier = ((IDeclarationIdentifier)variable1).DeclarationIdentifier;
            ((IClassContent)p1).FullyQualifiedName = ((IClassContent)variable1).FullyQualifiedName;
            p1.ReturnType = ElementFactory.CreateReturnType(CompilationUnit);
            p1.GeneratedFrom = variable1;
            parameters.Add(p1);

            IParameter p2 = ElementFactory.CreateParameter(CompilationUnit, expression.AnonymousMethod);
            ((IDeclarationIdentifier)p2).DeclarationIdentifier = ((IDeclarationIdentifier)variable2).DeclarationIdentifier;
            ((IClassContent)p2).FullyQualifiedName = ((IClassContent)variable2).FullyQualifiedName;
            p2.ReturnType = ElementFactory.CreateReturnType(CompilationUnit);
            p2.GeneratedFrom = variable2;
            parameters.Add(p2);

            addAnonymousMethodCallMethodContent(expression, parameters, contentExpression);
        }

        /// <summary>
        /// An exact empty-string token changes the expression's kind to EmptyStringLiteral. Inside
        /// a member, every literal is added to that member's Literals. Otherwise only string
        /// literals whose region spans more than one point, differing in line or column, go to the
        /// unit's Literals; other literals are not recorded.
        /// </summary>
        protected internal void RegisterLiteral(IToken token, IExpression expression)
        {
            object container = getParentMemberOrUnitOfExpression(expression);
            IMember parentMember = container as IMember;

            LiteralType literalType = token.GetLiteralType();
            if (literalType == LiteralType.String && string.Equals(token.OriginalValue, "\"\""))
                expression.ExpressionType = ExpressionType.EmptyStringLiteral;

            // Associate the literal to the parent member,
            // otherwise to the container of the expression
            if (parentMember != null)
            {
                ILiteral l = new Literal(literalType, token.OriginalValue, token.Region, parentMember, expression);
                parentMember.Literals.Add( l );
            }
            else
            {
                ILiteral l = new Literal(literalType, token.OriginalValue, token.Region, container, expression);
                if (l.Type == LiteralType.String)
                {
                    if (l.Region != null && ((l.Region.StartLine != l.Region.EndLine) || (l.Region.StartColumn != l.Region.EndColumn)))
                        CompilationUnit.Literals.Add(l);
                }
            }
        }
        /// <summary>
        /// Locates the parent statement to this expression
        /// </summary>
        /// <returns>Returns the parent statement to this expression</returns>
        protected internal IStatement GetEnclosingStatement()
        {
            // Starts from the parent, so this node itself is never returned. Expression ancestors
            // are skipped, and the first non-expression ancestor decides the result: a statement
            // gives itself, a local variable gives its statement, and anything else gives null.
            object parent = ParentObject;
            while (parent is IExpression)
                parent = ((IExpression)parent).Parent;

            if (parent is IStatement)
                return (IStatement)parent;
            else if (parent is ILocalVariable)
                return ((ILocalVariable)parent).Statement;

            return null;
        }

        /// <summary>
        /// Skips expression ancestors of the given expression. A statement maps to its member, an
        /// IMemberChild to its parent member, and a namespace declaration to its unit. The
        /// statement test runs first, so it wins when both match.
        /// </summary>
        static object getParentMemberOrUnitOfExpression(IExpression expression)
        {
            object parent = expression.Parent;
            while (parent is IExpression)
                parent = ((IExpression)parent).Parent;

            if (parent is IStatement)
                return ((IStatement)parent).Member;
            else if (parent is IMemberChild)
                return ((IMemberChild)parent).Parent;
            else if (parent is INamespaceDeclaration)
                return ((INamespaceDeclaration)parent).Unit;

            return null;
        }

        /// <summary>
        /// Nested anonymous methods are registered on the outermost real member, found by climbing
        /// past anonymous-method parents. The immediate anonymous parent is still passed to the
        /// factory, so nesting is kept. Index is the list count before adding, so methods get 0, 1,
        /// 2 in creation order. Without such a member or list, the method is not registered.
        /// </summary>
        private void addAnonymousMethod(IExpression expression)
        {
            IMember parentMember = this.ParentMember;
            IMember lookupParentMember = parentMember;

            while (lookupParentMember is IAnonymousMethod)
                lookupParentMember = ((IAnonymousMethod)lookupParentMember).ParentMember;

            expression.AnonymousMethod = ElementFactory.CreateAnonymousMethod(CompilationUnit, lookupParentMember, this.GetEnclosingStatement(), expression, parentMember as IAnonymousMethod);

            if (lookupParentMember != null && lookupParentMember.AnonymousMethods != null)
            {
                expression.AnonymousMethod.Index = lookupParentMember.AnonymousMethods.Count;
                lookupParentMember.AnonymousMethods.Add(expression.AnonymousMethod);
            }
        }

        /// <summary>
        /// Sets the parameters, then creates the method's block under the enclosing statement. The
        /// block must exist before the next step, which uses it as the parent of a single
        /// statement. That statement holds contentExpression, re-parented to it.
        /// </summary>
        private void addAnonymousMethodCallMethodContent(IExpression expression, ParameterCollection parameters, IExpression contentExpression)
        {
            expression.AnonymousMethod.Parameters = parameters;
            ((IMethod)expression.AnonymousMethod).Block = (IBlock)ElementFactory.CreateStatement(expression.AnonymousMethod, CompilationUnit, this.GetEnclosingStatement());

            IStatement st = ElementFactory.CreateStatement(expression.AnonymousMethod, CompilationUnit, expression.AnonymousMethod.Block as IStatement);

            // Add statement with lamda content
            st.Expressions.Add(contentExpression);
            contentExpression.Parent = st;
            ((IBlockContent)((IMethod)expression.AnonymousMethod).Block).Statements.Add(st);
        }
        #endregion Utility methods

    }
}
