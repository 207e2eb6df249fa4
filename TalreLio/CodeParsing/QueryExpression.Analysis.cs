/*
 * Parses query (LINQ) expressions for ExpressionNode3 by reading tokens from the shared
 * CompilationUnit stream. The detection methods look ahead without consuming tokens;
 * IsFromClauseAhead runs a trial parse and restores the start token afterwards. ParseQuery parses
 * the first from clause, then loops over further from, let, where, join and orderby clauses, then
 * an optional select or group, an optional into and a trailing where. The current range variable
 * is kept in ValueObject, and each clause binds against it. A second from clause becomes a
 * "SelectMany" translation whose two anonymous-method children are bound to the previous and the
 * new range variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using System.Globalization;

namespace CodeParsing
{
    /// <summary>
    /// Classe che rappresenta una Query Expression o Linq expression.
    /// </summary>
    internal sealed partial class ExpressionNode3 : ExpressionBase
    {
        #region Parsing
        /// <summary>
        /// Parse query subexpessioni.
        /// </summary>
        internal void ParseExpression()
        {
            // A Keyword9 form parses a type name and copies its declaration identifiers into this
            // node, reparented to it. It then parses one block between Punctuation4 and
            // Punctuation5 as a single child expression.
            if (this.CompilationUnit.NextToken.Equals(Token2.Keyword9))
            {
                bool stepResult = this.CompilationUnit.Step(Token2.Keyword9);
                IReturnType temp = new ReturnTypeParser();

                ((ReturnTypeParser)temp).ParseTypeName(this.CompilationUnit, false, true);
                ((IDeclarationIdentifiers)temp).DeclarationIdentifiers.SetIdentifierParent(this);
                this.Identifiers.AddRange(((IDeclarationIdentifiers)temp).DeclarationIdentifiers);

                bool stepResulty = this.CompilationUnit.Step(Token2.Punctuation4);
                ExpressionNode3 expr = new ExpressionNode3(this.CompilationUnit, this);
                expr.ParseBlock();
                this.InnerExpressions.Add(expr);
                bool stepResultz = this.CompilationUnit.Step(Token2.Punctuation5);
                return;
            }

            // A list opened by Punctuation0 and closed by Punctuation1, with elements separated by
            // Punctuation7. Each element recurses into ParseExpression on this same node, so
            // element children and identifiers land here rather than in a wrapper node.
            if (this.CompilationUnit.NextToken.Equals(Token2.Punctuation0))
            {
                bool stepResulty = this.CompilationUnit.Step(Token2.Punctuation0);
                // An empty list such as Punctuation0 Punctuation1 skips element parsing and only
                // steps the closer.
                if (!this.CompilationUnit.NextToken.Equals(Token2.Punctuation1))
                {
                    this.ParseExpression();
                    while (this.CompilationUnit.NextToken.Equals(Token2.Punctuation7))
                    {
                        bool steb = this.CompilationUnit.Step(Token2.Punctuation7);
                        // A separator directly before the closer ends the loop, so a trailing
                        // Punctuation7 is accepted.
                        if (this.CompilationUnit.NextToken.Equals(Token2.Punctuation1))
                        {
                            break;
                        }

                        this.ParseExpression();
                    }
                }

                bool stepResultd = this.CompilationUnit.Step(Token2.Punctuation1);
                return;
            }

            int nextType = this.CompilationUnit.NextToken.Type;
            // Either Punctuation4, or a type 1 token followed by Operator10, goes to
            // ParseBracketedList. The second case needs one token of lookahead through
            // LookUpToken(1).
            if (this.CompilationUnit.NextToken.Equals(Token2.Punctuation4) || ((nextType == 1) && this.CompilationUnit.LookUpToken(1).Equals(Token2.Operator10)))
            {
                ExpressionNode3 expre = new ExpressionNode3(this.CompilationUnit, this);
                expre.ParseBracketedList();
                this.InnerExpressions.Add(expre);
                return;
            }

            // Any other start token is parsed as a plain block in a new child node.
            ExpressionNode3 expression = new ExpressionNode3(this.CompilationUnit, this);
            expression.ParseBlock();
            this.InnerExpressions.Add(expression);
        }

        /// <summary>
        /// Set a token as a variable!
        /// </summary>
        private void ParseIdentifier(IToken value, IdentifierType kind)
        {
            // A null value means the identifier token is already next, so nothing is stepped
            // first.
            if (value != null)
            {
                bool stepResult = this.CompilationUnit.Step(value);
            }

            // The identifier token is only peeked here; it is consumed later by
            // IdentifierOrKeyword, after the name has been taken from it.
            IToken current = this.CompilationUnit.NextToken;
            IIdentifier vars = null;

            int currentType = current.Type;
            // For a type 1 token, the identifier name is the token's Value converted to a string.
            if (currentType == 1)
            {
                vars = IdentifierFactory.CreateIdentifier(current.Value.ToString(), current.Region, this, kind);
            }
            else
            {
                int currentType2 = current.Type;
                // Token type 2 (a keyword, whose value is its code) has its text transformed and
                // joined before it is used as the identifier name.
                if (currentType2 == 2)
                {
                    vars = IdentifierFactory.CreateIdentifier(string.Intern(current.ToString().ToLower(CultureInfo.InvariantCulture)), current.Region, this, kind);
                }
            }

            this.Identifiers.Add(vars);

            // Consumes the token just read. The consumed token's UpdateEndOfRegion is then called
            // with this node's SourceRegion.
            this.CompilationUnit.IdentifierOrKeyword();
            this.CompilationUnit.CurrentToken.UpdateEndOfRegion(this.SourceRegion);
        }

        /// <summary>
        /// Controlla che il token sia un operatore binario.
        /// </summary>
        /// <param name="current">Token da controllare</param>
        /// <returns>L'esito del controllo</returns>
        private static bool IsBinaryOperatorToken(IToken current)
        {
            // Returns true for exactly six Token2 operator values, compared with Equals. Every
            // other token, including other operators, gives false.
            if (current.Equals(Token2.Operator0))
            {
                return true;
            }

            if (current.Equals(Token2.Operator8))
            {
                return true;
            }

            if (current.Equals(Token2.Operator1))
            {
                return true;
            }

            if (current.Equals(Token2.Operator2))
            {
                return true;
            }

            if (current.Equals(Token2.Operator14))
            {
                return true;
            }

            if (current.Equals(Token2.Operator15))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Ritorna il primo blocco precedente l'espressione data.
        /// </summary>
        /// <param name="expression">Espressione di partenza</param>
        /// <returns>Il primo blocco precedente l'espressione data</returns>
        private static IBlock FindEnclosingBlock(IExpression expression)
        {
            // Walks up the Parent chain and returns the first parent that is an IBlock. Example:
            // expression A, whose parent is expression B, whose parent is a block, returns that
            // block.
            IExpression container = expression;

            while (container != null && container.Parent != null)
            {
                if (container.Parent is IBlock)
                {
                    return (IBlock)container.Parent;
                }

                // A parent that is neither an IBlock nor an IExpression makes the cast yield null,
                // which ends the walk with null. A null input also returns null.
                container = container.Parent as IExpression;
            }

            return null;
        }
        #endregion

        #region "Detection"
        /// <summary>
        /// Analyze if a linq expression is present in startToken.
        /// </summary>
        /// <returns>found linq expression</returns>
        internal bool IsFromClauseAhead()
        {
            var origToken = this.CompilationUnit.NextToken;
            string currValue = origToken.OriginalValue;

            int origType = origToken.Type;
            // Only a type 1 token whose name matches "from" can start a query. Any other start
            // token returns false at once.
            if (origType == 1)
            {
                if (this.IsSameName(currValue, "from"))
                {
                    int firstType = this.CompilationUnit.LookUpToken(1).Type;
                    int firstType2 = this.CompilationUnit.LookUpToken(1).Type;
                    // If the token after "from" is type 1 or a type keyword, and the token after
                    // that is Punctuation9, Operator10 or Punctuation7, "from" is not taken as a
                    // query start.
                    if ((firstType == 1) || ((firstType2 == 2) && this.CompilationUnit.Analyzer.Keywords.IsType((int)this.CompilationUnit.LookUpToken(1).Value)))
                    {
                        if (this.CompilationUnit.LookUpToken(2).Equals(Token2.Punctuation9) || this.CompilationUnit.LookUpToken(2).Equals(Token2.Operator10) || this.CompilationUnit.LookUpToken(2).Equals(Token2.Punctuation7))
                        {
                            return false;
                        }
                    }

                    int identifierType = this.CompilationUnit.LookUpToken(1).Type;
                    // Accepts the pattern: from, type 1 token, Keyword17.
                    if (identifierType == 1)
                    {
                        if (this.CompilationUnit.LookUpToken(2).Equals(Token2.Keyword17))
                        {
                            return true;
                        }
                    }

                    int keywordType = this.CompilationUnit.LookUpToken(1).Type;
                    // Accepts the pattern: from, type keyword, type 1 token, Keyword17.
                    // Analyzer.Keywords.IsType is checked against the keyword's code taken from
                    // its Value.
                    if ((keywordType == 2) && this.CompilationUnit.Analyzer.Keywords.IsType((int)this.CompilationUnit.LookUpToken(1).Value))
                    {
                        int secondType = this.CompilationUnit.LookUpToken(2).Type;
                        if (secondType == 1)
                        {
                            if (this.CompilationUnit.LookUpToken(3).Equals(Token2.Keyword17))
                            {
                                return true;
                            }
                        }
                    }

                    int dottedType = this.CompilationUnit.LookUpToken(1).Type;
                    // Accepts the pattern: from, type 1 token, Punctuation6, type 1 token.
                    if (dottedType == 1)
                    {
                        if (this.CompilationUnit.LookUpToken(2).Equals(Token2.Punctuation6))
                        {
                            int thirdType = this.CompilationUnit.LookUpToken(3).Type;
                            if (thirdType == 1)
                            {
                                return true;
                            }
                        }
                    }

                    int typedType = this.CompilationUnit.LookUpToken(1).Type;
                    // Accepts the pattern: from, two type 1 tokens, Keyword17.
                    if (typedType == 1)
                    {
                        int secondType2 = this.CompilationUnit.LookUpToken(2).Type;
                        if (secondType2 == 1)
                        {
                            if (this.CompilationUnit.LookUpToken(3).Equals(Token2.Keyword17))
                            {
                                return true;
                            }
                        }
                    }

                    int lastType = this.CompilationUnit.LookUpToken(1).Type;
                    // When no fixed pattern matched, a type 1 or predefined-type token after
                    // "from" triggers a trial parse. The start token is reset to "from", "from" is
                    // stepped over, and a type name and variable block are parsed.
                    if ((lastType == 1) || this.CompilationUnit.IsPredefinedType(this.CompilationUnit.LookUpToken(1)))
                    {
                        this.CompilationUnit.SetStartToken(origToken);
                        this.CompilationUnit.Step();

                        try
                        {
                            IReturnType emp = new ReturnTypeParser();
                            ((ReturnTypeParser)emp).ParseTypeName(this.CompilationUnit);
                            IStatement stat1 = this.CreateVariableBlock(emp);

                            return true;
                        }
                        catch (ParserException)
                        {
                            // A ParserException during the trial parse means the tokens are not a
                            // from clause. Any other exception type propagates.
                            return false;
                        }
                        finally
                        {
                            // Runs on success and on failure alike, so the trial parse never
                            // leaves the stream moved.
                            this.CompilationUnit.SetStartToken(origToken);
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Controlla se il prossimo token apre una clausola della query.
        /// </summary>
        /// <returns>true se segue una clausola from, let, where, join o orderby</returns>
        private bool IsQueryClauseAhead()
        {
            IToken current = this.CompilationUnit.NextToken;
            string tokenValue = current.OriginalValue;

            int fromType = current.Type;
            // "from" or "join" counts when the next token is type 1 or type 2. "let" needs a type
            // 1 token followed by Operator10. "where" and "orderby" count with no further
            // lookahead.
            if ((fromType == 1) && this.IsSameName(tokenValue, "from"))
            {
                int firstType = this.CompilationUnit.LookUpToken(1).Type;
                int firstType2 = this.CompilationUnit.LookUpToken(1).Type;
                if ((firstType == 1) || (firstType2 == 2))
                {
                    return true;
                }
            }

            int letType = current.Type;
            if ((letType == 1) && this.IsSameName(tokenValue, "let"))
            {
                int firstType = this.CompilationUnit.LookUpToken(1).Type;
                if (firstType == 1)
                {
                    if (this.CompilationUnit.LookUpToken(2).Equals(Token2.Operator10))
                    {
                        return true;
                    }
                }
            }

            int whereType = current.Type;
            if ((whereType == 1) && this.IsSameName(tokenValue, "where"))
            {
                return true;
            }

            int joinType = current.Type;
            if ((joinType == 1) && this.IsSameName(tokenValue, "join"))
            {
                int firstType = this.CompilationUnit.LookUpToken(1).Type;
                int firstType2 = this.CompilationUnit.LookUpToken(1).Type;
                if ((firstType == 1) || (firstType2 == 2))
                {
                    return true;
                }
            }

            int orderType = current.Type;
            if ((orderType == 1) && this.IsSameName(tokenValue, "orderby"))
            {
                return true;
            }

            // Returns false for "select", "group" and "into", so the clause loop in
            // ParseQueryContinuation stops at them.
            return false;
        }
        #endregion

        #region "Query parsing"
        /// <summary>
        /// Analyze a Linq expression.
        /// </summary>
        internal void ParseQuery()
        {
            // Resets the static counter shared through ExpressionBase, so it starts at zero for
            // each query.
            ExpressionBase.UniqueNameCounter = 0;
            this.ParseFromClause();
            this.ParseQueryContinuation();
        }

        /// <summary>
        /// Analyze the clauses following the first from clause.
        /// </summary>
        private void ParseQueryContinuation()
        {
            while (this.IsQueryClauseAhead())
            {
                int nextType = this.CompilationUnit.NextToken.Type;
                // A type 15 token ends the clause loop even if a clause keyword was detected.
                if (nextType == 15)
                {
                    break;
                }

                this.ParseQueryClause();
                // A clause that changes ExpressionKind away from Query ends parsing here. The
                // select, group, into and trailing where handling below is then skipped.
                if (this.ExpressionKind != ExpressionType.Query)
                {
                    return;
                }
            }

            IToken current = this.CompilationUnit.NextToken;
            string tokenValue = current.OriginalValue;
            int selectType = current.Type;
            int groupType = current.Type;
            // At most one of select or group is parsed. If neither follows the clauses, the parse
            // goes on to the into check.
            if ((selectType == 1) && this.IsSameName(tokenValue, "select"))
            {
                this.ParseSelectClause2();
            }
            else if ((groupType == 1) && this.IsSameName(tokenValue, "group"))
            {
                this.ParseGroupClause();
            }

            current = this.CompilationUnit.NextToken;
            tokenValue = current.OriginalValue;
            int intoType = current.Type;
            if ((intoType == 1) && this.IsSameName(tokenValue, "into"))
            {
                this.ParseIntoClause();
            }

            current = this.CompilationUnit.NextToken;
            tokenValue = current.OriginalValue;
            // Unlike the select, group and into checks, this test matches on the name only,
            // without checking the token type.
            if (this.IsSameName(tokenValue, "where"))
            {
                this.ParseWhereClause();
            }
        }

        /// <summary>
        /// Analyze a single Linq clause.
        /// </summary>
        private void ParseQueryClause()
        {
            IToken current = this.CompilationUnit.NextToken;
            string tokenValue = current.OriginalValue;
            // IsQueryClauseAhead has already checked the token type, so matching by name is enough
            // here. A further "from" goes to ParseSelectClause, which handles every from after the
            // first.
            if (this.IsSameName(tokenValue, "from"))
            {
                this.ParseSelectClause();
                return;
            }

            if (this.IsSameName(tokenValue, "let"))
            {
                this.ParseLetClause();
                return;
            }

            if (this.IsSameName(tokenValue, "where"))
            {
                this.ParseWhereClause();
                return;
            }

            if (this.IsSameName(tokenValue, "join"))
            {
                this.ParseJoinClause();
                return;
            }

            if (this.IsSameName(tokenValue, "orderby"))
            {
                this.ParseOrderByClause();
            }
        }

        /// <summary>
        ///  Analyze the first Linq variable declaration.
        /// </summary>
        internal void ParseFromClause()
        {
            // Sets Query first; ParseQueryContinuation later checks this kind to decide whether to
            // go on.
            this.ExpressionKind = ExpressionType.Query;
            // Steps over the "from" token.
            this.CompilationUnit.Step();

            IReturnType fromExpr = null;
            int nextType = this.CompilationUnit.NextToken.Type;
            if (nextType == 1)
            {
                // A type 1 token followed by Keyword17 means the range variable has no explicit
                // type. The parser is then created without parsing a type name.
                if (this.CompilationUnit.LookUpToken(1).Equals(Token2.Keyword17))
                {
                    fromExpr = new ReturnTypeParser();
                }
            }

            if (fromExpr == null)
            {
                fromExpr = new ReturnTypeParser();
                ((ReturnTypeParser)fromExpr).ParseTypeName(this.CompilationUnit);
            }

            IVariable fromInit = null;
            // CreateVariableBlock returns the range variable through fromInit.
            IStatement fromEquals = this.CreateVariableBlock(fromExpr, out fromInit);
            fromInit.QueryExpression = this.UnwrapExpression(fromInit.QueryExpression);
            // The first range variable becomes ValueObject, which ParseSelectClause reads as the
            // previous variable. ReturnTypeRef takes that variable's return type.
            this.ValueObject = fromInit;
            this.ReturnTypeRef = ((IReturnTypeContent)fromInit).ReturnType;
        }

        /// <summary>
        ///  Analyze a further from clause of the query.
        /// </summary>
        internal void ParseSelectClause()
        {
            // The region of the "from" token is captured before stepping. It is passed to
            // translateQuery as the start of the SelectMany.
            IRegion startRegion = this.CompilationUnit.NextToken.Region;

            this.CompilationUnit.Step();

            IReturnType fromExpr = null;
            int nextType = this.CompilationUnit.NextToken.Type;
            if (nextType == 1)
            {
                if (this.CompilationUnit.LookUpToken(1).Equals(Token2.Keyword17))
                {
                    fromExpr = new ReturnTypeParser();
                }
            }

            if (fromExpr == null)
            {
                fromExpr = new ReturnTypeParser();
                ((ReturnTypeParser)fromExpr).ParseTypeName(this.CompilationUnit);
            }

            IVariable fromInit = null;
            IStatement fromEquals = this.CreateVariableBlock(fromExpr, out fromInit);

            IToken current = this.CompilationUnit.NextToken;
            string tokenValue = current.OriginalValue;
            // Checks whether a select follows this from directly. That choice sets the parent of
            // the two anonymous-method nodes and whether a projection or a variable pair becomes
            // the result.
            bool select = this.IsSameName(tokenValue, "select");

            IVariable lastVar = this.ValueObject as IVariable;
            if (lastVar != null)
            {
                // With a direct select, both nodes are children of this query. Otherwise they hang
                // under the previous variable's QueryExpression.
                IExpression expr = new ExpressionNode3(this.CompilationUnit, select ? this : lastVar.QueryExpression);

                expr.ExpressionType = ExpressionType.AnonymousMethod;
                IExpression expr2 = new ExpressionNode3(this.CompilationUnit, select ? this : lastVar.QueryExpression);

                expr2.ExpressionType = ExpressionType.AnonymousMethod;
                // The first anonymous method binds the previous range variable to the new from's
                // source expression, which is the collection selector.
                this.BindSingleArgument(lastVar, expr, fromInit.QueryExpression);
                if (select)
                {
                    this.CompilationUnit.Step();
                    ExpressionNode3 query = new ExpressionNode3(this.CompilationUnit, this);
                    query.ParseBlock();
                    // The second anonymous method takes both range variables and has the parsed
                    // select block as its body.
                    this.BindTwoArguments(lastVar, fromInit, expr2, query);

                    // With a select, the result stays the previous variable. The extra true
                    // argument is passed only on this path.
                    this.translateQuery(lastVar, lastVar, startRegion, "SelectMany", true, new IExpression[] { expr, expr2 });
                    current = this.CompilationUnit.NextToken;
                    tokenValue = current.OriginalValue;
                    int indB = current.Type;
                    if (indB == 1)
                    {
                        if (this.IsSameName(tokenValue, "into"))
                        {
                            // An into right after the select is parsed here and ends the method;
                            // without it the method simply returns.
                            this.ParseIntoClause();
                            return;
                        }
                    }
                }
                else
                {
                    // Without a select, the result selector pairs both variables. A temporary
                    // variable derived from the previous one becomes the SelectMany result, for
                    // later clauses to bind against.
                    IExpression from = this.BuildVariablePairExpression(lastVar, fromInit);
                    this.BindTwoArguments(lastVar, fromInit, expr2, from);
                    IVariable newVar = this.CreateTemporaryVariable(lastVar);
                    this.translateQuery(newVar, lastVar, startRegion, "SelectMany", new IExpression[] { expr, expr2 });
                    return;
                }
            }
            else
            {
                // A further from clause needs a previous range variable in ValueObject; without
                // one the query is rejected.
                throw new ParserException("error: invalid query 'from' clause", this.CompilationUnit);
            }
        }
        #endregion
    }
}
