/*
 * Holds the per-statement data that parsed statements share: expressions, local constants,
 * variables, identifiers, and start and end regions, on top of the statement block it extends. The
 * collection properties create empty collections on first read. Search, cleanup and serialization
 * read the backing fields directly, so a collection that was never touched stays null and is
 * skipped. SearchForExpression runs a caller-supplied delegate through each expression and then
 * each child statement. FindExpressionByLineColumn descends through the regions that contain a
 * position to find the innermost expression there. Serialize writes the collections and then drops
 * them, as Cleanup does.
 */
using System.IO;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	internal abstract class StatementBase : StatementBlockBase, IStatement, IBlock, IBlockContent, IScope, IRoutine
	{
		/// <summary>
		/// These fields stay null until a getter below creates them or a setter assigns them. While
		/// null, the collection is not searched or written.
		/// </summary>
		private ExpressionCollection expressions;
		private LocalConstantCollection constantCollection;
		private VariableCollection variableCollection;
		private IdentifierCollection identifiers;
		/// <summary>
		/// For a for-statement, StatementParser2 sets StartRegion to span the header up to its
		/// closing Punctuation3 token, and sets EndRegion to the token that is current after the
		/// body.
		/// </summary>
		protected IRegion startRegion;
		protected IRegion endRegion;

		protected StatementBase()
		{
		}

		public int StQuantity
		{
			get 
			{
				return this.statementCount;
			}
		}

		protected int statementCount;

		#region Region variables

		/// <summary>
		/// Expressions is read-only and created on first read, so callers never get null from it,
		/// though the field can still be null.
		/// </summary>
		public virtual ExpressionCollection Expressions 
		{ 
			get
			{
				if(this.expressions == null)
				{
					this.expressions = new ExpressionCollection();
				}

                return this.expressions;
			} 
		}

		public virtual LocalConstantCollection Constants
		{
			get
			{
				if(this.constantCollection == null)
				{
					this.constantCollection = new LocalConstantCollection();
				}

				return this.constantCollection;
			}

			// A null value is accepted here; the next get then replaces it with a new empty
			// collection.
			set
			{
				this.constantCollection = value;
			}
		}

		public virtual VariableCollection Variables
		{
			get
			{
				if(this.variableCollection == null)
				{
					this.variableCollection = new VariableCollection();
				}

                return this.variableCollection;
			}

			set
			{
                this.variableCollection = value;
			}
		}

		public virtual IdentifierCollection Identifiers
		{
			get
			{
				if(this.identifiers == null)
				{
					this.identifiers = new IdentifierCollection();
				}

				return this.identifiers;
			}
		}

		#endregion

		#region Properties

		public virtual IRegion StartRegion
		{
			get
			{
				return startRegion;
			}
			set
			{
				startRegion = value;
			}
		}

		public virtual IRegion EndRegion
		{
			get
			{
				return endRegion;
			}
			set
			{
				endRegion = value;
			}
		}

		#endregion

        #region Method to Search

        /// <summary>
        /// Search a particular expression
        /// </summary>
        /// <param name="expressionEnumerator">Expression searcher.</param>
        /// <returns>null or IExpression</returns>
        public IExpression SearchForExpression(ExpressionEnumeratorDelegate expressionEnumerator)
        {
			// Own expressions are tried first, each given this statement as context, and then
			// child statements recursively; the first non-null result wins. For example, if
			// expression 0 yields null and expression 1 yields a match, no child statement is
			// visited.
			IExpression foundExpression = null;

            // The field is read instead of the property so that a search does not create an empty
            // collection.
            if(expressions != null)
            {
                for(int i = 0, exprCount = expressions.Count; i < exprCount; i ++)
                {
                    IExpression expression = expressions[i];

                    foundExpression = expression.SearchForExpression(this, 
                        expressionEnumerator);

                    if(foundExpression != null)
                    {
                        return foundExpression;
                    }
                }
            }

            // Search the statements.
			if( statementList != null )
			{
				if( statementList.Count > 0 )
				{
					for(int i = 0, statementListCount = statementList.Count;
                        i < statementListCount; i ++ )
					{
                        // Each child statement runs this same method, so the search is depth-first
                        // through nested statements.
                        foundExpression = statementList[i].
                            SearchForExpression(expressionEnumerator);

                        if(foundExpression != null)
                        {
                            return foundExpression;
                        }
					}
				}
			}

            return null;
        }

        #endregion

		#region Serialization

		public override void Cleanup()
		{
			// Base data is released first, then this level's collections and regions.
			base.Cleanup ();

            if(expressions != null)
            {
                expressions.Cleanup();
                expressions = null;
            }

            if(identifiers != null)
            {
                identifiers.Cleanup();
                identifiers = null;
            }

			startRegion = null;
			endRegion = null;
			constantCollection = null;
			variableCollection = null;
		}

		public override void Serialize(BinaryWriter writer) 
		{
			// After the base data, the expressions, variables, constants and identifiers are
			// written in that order. A null collection writes nothing, so the bytes depend on
			// which collections were created. Each written collection is nulled, so a later getter
			// returns a fresh empty one.
			base.Serialize (writer);

            if(expressions != null)
            {
                expressions.Serialize(writer);
                expressions = null;
            }

            if(variableCollection != null)
            {
                variableCollection.Serialize(writer);
                variableCollection = null;
            }

            if(constantCollection != null)
            {
                constantCollection.Serialize(writer);
                constantCollection = null;
            }

			if( identifiers != null )
			{
				identifiers.Serialize(writer);
				identifiers = null;
			}

			startRegion = null;
			endRegion = null;
		}

		#endregion 

		#region IStatement Members

        /// <summary>
        /// IsInsideRegion takes the column before the line, and a result of 0 counts as inside. The
        /// statement's own expressions are searched before its child statements. Reading
        /// Expressions here creates an empty collection if there was none.
        /// </summary>
        IExpression IStatement.FindExpressionByLineColumn(int line, int col)
        {
            IExpression expr = null;

            if(this.Region != null)
            {
                if(this.Region.IsInsideRegion(col, line) == 0)
                {
                    expr = 
                        FindExpression(line, col, this.Expressions);

                    if(expr != null)
                    {
                        return expr;
                    }

                    expr = 
                        FindStatement(line, col, this.Statements);

                    if(expr != null)
                    {
                        return expr;
                    }

                }
            }

            return null;
        }

        /// <summary>
        /// The first expression whose region contains the point ends the scan, and later siblings
        /// are not examined. Its InnerExpressions are searched recursively, and the deepest hit is
        /// returned, or that expression itself if nothing inside contains the point. Example: a
        /// point on an argument returns the argument; a point only on the outer call returns the
        /// call. Expressions without a region are skipped.
        /// </summary>
        private IExpression FindExpression(int line, int col, 
            ExpressionCollection expressions)
        {
            if(expressions != null)
            {
                for(int i = 0, exprCount = expressions.Count; i < exprCount; i ++)
                {
                    IExpression expression = expressions[i];

                    if(expression.Region != null)
                    {
                        if(expression.Region.IsInsideRegion(col, line) == 0)
                        {
                            IExpression foundexp = FindExpression(
                                line, col, expression.InnerExpressions); 
                        
                            if(foundexp != null)
                            {
                                return foundexp;
                            }

                            return expression;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// For each statement containing the point, its expressions are searched and then its
        /// nested statements. If neither yields an expression, the scan moves on to the next
        /// sibling, because the result must be an expression, never a statement.
        /// </summary>
        private IExpression FindStatement(int line, int col, 
            StatementCollection statements)
        {
            if(statements != null)
            {
                for(int i = 0, stmtCount = statements.Count; i < stmtCount; i ++)
                {
                    IStatement statement = statements[i];

                    if(statement.Region != null)
                    {
                        if(statement.Region.IsInsideRegion(col, line) == 0)
                        {
                            IExpression foundexp = FindExpression(
                                line, col, statement.Expressions);
                        
                            if(foundexp != null)
                            {
                                return foundexp;
                            }

                            foundexp = FindStatement(
                                line, col, statement.Statements);

                            if(foundexp != null)
                            {
                                return foundexp;
                            }
                        }
                    }
                }
            }

            return null;
        }

        #endregion
	}
}
