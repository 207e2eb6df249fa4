/*
 * Builds query-method references for the clauses of a query expression inside the partial
 * ExpressionParser. Each clause method records the region of its keyword token, steps past it, and
 * parses its sub-expressions with child ExpressionParser instances. It then requires the current
 * range variable in m_ReturnTypeContent to be an IVariable, throwing ParserException otherwise.
 * Each parsed sub-expression is tied through AddReference to a placeholder expression of type
 * Query, and AddLinqQueryReferences records a call such as Where, OrderBy or GroupJoin. A query
 * continuation replaces m_ReturnTypeContent with a fresh variable, so later clauses chain onto the
 * query built so far.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
    internal sealed partial class ExpressionParser : ExpressionBase
    {
        /// <summary>
        /// Token types IsCastAhead accepts between the leading identifier and the colon. Each is
        /// tested with Logger.IsTokenType, and the first match ends the test, so order does not
        /// change the result.
        /// </summary>
        private static readonly int[] castTokenTypes =
            { 2, 1, 5, 6, 13, 11, 7, 8, 9, 10, 12 };

        /// <summary>
        /// Parses the element selector first and the key selector second, stepping one token
        /// between them. Both placeholders are parented to this parser. No statement local is
        /// created, so GroupBy is recorded on the current variable itself, with true passed and the
        /// key placeholder ahead of the element placeholder.
        /// </summary>
        internal void ParseGroupClause()
        {
            IRegion region = compilationUnit.NextToken.Region;
            compilationUnit.Step();

            ExpressionParser elementSelectorParser = new ExpressionParser(
                compilationUnit, this);
            elementSelectorParser.ParseConditionalExpression();

            compilationUnit.Step();

            ExpressionParser keyExpressionSelectorParser = new ExpressionParser(
                compilationUnit, this);
            keyExpressionSelectorParser.ParseConditionalExpression();

            // Key Selector Expression
            IExpression keyExpressionSelectorExpression = new ExpressionParser(
                compilationUnit, this);

            keyExpressionSelectorExpression.ExpressionType =
                ExpressionType.Query;

            // Element Selector Expression
            IExpression elementSelectorExpression =
                new ExpressionParser(compilationUnit, this);

            elementSelectorExpression.ExpressionType =
                ExpressionType.Query;


            // The variable is checked only after both selectors are parsed, so their tokens are
            // already consumed when the exception is thrown.
            IVariable local = m_ReturnTypeContent as IVariable;
            if (local == null)
            {
                ParserException parserException = new ParserException(
                    "error: invalid query 'group' clause", compilationUnit);

                throw parserException;
            }

            AddReference(local, keyExpressionSelectorExpression, keyExpressionSelectorParser);

            AddReference(local, elementSelectorExpression, elementSelectorParser);

            AddLinqQueryReferences(local, local, region,
                "GroupBy", true, keyExpressionSelectorExpression,
                elementSelectorExpression);
        }

        /// <summary>
        /// CreateStatement declares a new variable from the tokens after the keyword.
        /// CreateExpression links it to the current variable, and that link becomes the source of
        /// the Select placeholder, so the Select is recorded on a new statement local.
        /// </summary>
        internal void ParseLetClause()
        {
            IRegion region = compilationUnit.NextToken.Region;
            compilationUnit.Step();

            IVariable calleeLocal = null;

            IStatement statement = CreateStatement(
                new ParsedReturnType(),
                out calleeLocal);

            IVariable local = m_ReturnTypeContent as IVariable;
            if (local == null)
            {
                ParserException parserException = new ParserException(
                    "error: invalid query 'let' clause", compilationUnit);

                throw parserException;
            }

            // Expression
            IExpression expression = new ExpressionParser(
                compilationUnit, local.QueryExpression);

            expression.ExpressionType = ExpressionType.Query;


            IExpression createdByExpression = CreateExpression(
                local, calleeLocal);

            AddReference(local, expression, createdByExpression);

            // return new local
            IVariable statementLocal = CreateStatementLocal(local);

            AddLinqQueryReferences(statementLocal, local, region,
                "Select", expression);
        }

        /// <summary>
        /// The condition is parsed as a child of this parser, but its placeholder is parented to
        /// the variable's QueryExpression. The Where call is then attached to a new statement local
        /// that follows the current variable.
        /// </summary>
        internal void ParseWhereClause()
        {
            IRegion region = compilationUnit.NextToken.Region;
            compilationUnit.Step();

            // Expression
            ExpressionParser p = new ExpressionParser(
                compilationUnit, this);

            p.ParseConditionalExpression();


            IVariable local = m_ReturnTypeContent as IVariable;
            if (local == null)
            {
                ParserException parserException = new ParserException(
                    "error: invalid query 'where' clause", compilationUnit);

                throw parserException;
            }

            IExpression expression = new ExpressionParser(
                compilationUnit, local.QueryExpression);

            expression.ExpressionType = ExpressionType.Query;

            AddReference(local, expression, p);

            IVariable statementLocal = CreateStatementLocal(local);

            AddLinqQueryReferences(statementLocal, local, region,
                "Where", expression);
        }

        internal void ParseJoinClause()
        {
            IRegion region = compilationUnit.NextToken.Region;
            compilationUnit.Step();

            ParsedReturnType rangeType = new ParsedReturnType();

            // The range type is parsed unless the next token has type 1 and the token after it is
            // TokenKinds.In. In that case no type is read, and CreateStatement starts at that
            // token.
            int lexemType = compilationUnit.NextToken.Type;

            if (!(Logger.IsTokenType(ref lexemType, 1)
                && compilationUnit.LookUpToken(1).Equals(TokenKinds.In)))
                rangeType.Parse(compilationUnit);

            // Statement
            IVariable joinLocal = null;
            IStatement joinStatement = CreateStatement(
                rangeType, out joinLocal);

            compilationUnit.Step();

            ExpressionParser outerKeySelectorParser = new ExpressionParser(
                compilationUnit, this);

            outerKeySelectorParser.ParseConditionalExpression();

            compilationUnit.Step();

            ExpressionParser innerKeySelectorParser = new ExpressionParser(
                compilationUnit, this);

            innerKeySelectorParser.ParseConditionalExpression();

            // Into Statement
            IVariable intoLocal = null;

            // The into variable is created only when the token after "into" has type 1. Its
            // initial expression is the join variable's QueryExpression, and its presence later
            // switches the recorded method from Join to GroupJoin.
            if (compilationUnit.NextToken.OriginalValue == "into")
            {
                lexemType = compilationUnit.LookUpToken(1).Type;

                if (Logger.IsTokenType(ref lexemType, 1))
                {
                    compilationUnit.Step();

                    IStatement intoStatement =
                        CreateStatement(new ParsedReturnType(),
                            out intoLocal);

                    (intoLocal as IInitExpression).InitExpression =
                        joinLocal.QueryExpression;
                }
            }


            IVariable local = m_ReturnTypeContent as IVariable;
            if (local == null)
            {
                ParserException parserException = new ParserException(
                    "error: invalid query 'join' clause", compilationUnit);

                throw parserException;
            }

            ExpressionParser resultSelectorParser = null;

            IToken token = compilationUnit.NextToken;
            lexemType = token.Type;

            // A "select" right after the join is optional. When it is present, its expression
            // becomes the result selector and true is passed to AddLinqQueryReferences.
            if (Logger.IsTokenType(ref lexemType, 1)
                && token.OriginalValue == "select")
            {
                compilationUnit.Step();

                resultSelectorParser = new ExpressionParser(
                    compilationUnit, this);

                resultSelectorParser.ParseConditionalExpression();
            }

            // Without a select, the three placeholders hang under the variable's QueryExpression
            // like the other clauses. With a select, they hang under this parser.
            IExpression outerKeySelectorExpression =
                new ExpressionParser(compilationUnit,
                    resultSelectorParser == null ? local.QueryExpression : this);

            outerKeySelectorExpression.ExpressionType =
                ExpressionType.Query;

            IExpression innerKeySelectorExpression =
                new ExpressionParser(compilationUnit,
                    resultSelectorParser == null ? local.QueryExpression : this);

            innerKeySelectorExpression.ExpressionType =
                ExpressionType.Query;


            IExpression resultSelectorExpression =
                new ExpressionParser(compilationUnit,
                    resultSelectorParser == null ? local.QueryExpression : this);

            resultSelectorExpression.ExpressionType =
                ExpressionType.Query;

            // Links the current variable to the into variable when there is one, otherwise to the
            // join variable. This link is the result selector's source when no select was parsed.
            IExpression createdByExpression = CreateExpression(
                local, intoLocal ?? joinLocal);


            // The outer key refers to the current variable and the inner key to the join variable,
            // matching their order in the recorded call.
            AddReference(local, outerKeySelectorExpression, outerKeySelectorParser);

            AddReference(joinLocal,
                innerKeySelectorExpression, innerKeySelectorParser);

            AddResultSelectorReference(local, intoLocal ?? joinLocal,
                resultSelectorExpression,
                resultSelectorParser == null ? createdByExpression : resultSelectorParser);

            IVariable statementLocal = CreateStatementLocal(local);

            AddLinqQueryReferences(statementLocal, local, region,
                intoLocal == null ? "Join" : "GroupJoin",
                resultSelectorParser != null,
                joinLocal.QueryExpression,
                outerKeySelectorExpression, innerKeySelectorExpression,
                resultSelectorExpression);

            // A continuation is looked for only after a select, because the earlier "into" check
            // already consumed an "into" that directly follows the keys.
            if (resultSelectorParser != null)
            {
                token = compilationUnit.NextToken;
                lexemType = token.Type;

                if (Logger.IsTokenType(ref lexemType, 1)
                    && token.OriginalValue == "into")
                {
                    ParseQueryContinuation();
                }
            }
        }

        /// <summary>
        /// The first key always yields OrderBy or OrderByDescending. Each later key goes through
        /// ParseThenByClause. For example, a first key marked "descending" followed by an unmarked
        /// key records OrderByDescending and then ThenBy.
        /// </summary>
        internal void ParseOrderByClause()
        {
            IRegion region = compilationUnit.NextToken.Region;
            compilationUnit.Step();

            ExpressionParser p = new ExpressionParser(compilationUnit, this);

            p.ParseConditionalExpression();

            bool isDescending = false;

            IToken token = compilationUnit.NextToken;

            // A missing modifier leaves isDescending false, so an unmarked key sorts ascending; a
            // modifier token is consumed only when present.
            if (token.OriginalValue == "ascending" || token.OriginalValue == "descending")
            {
                if (token.OriginalValue == "descending")
                    isDescending = true;

                compilationUnit.Step();
            }

            IVariable local = m_ReturnTypeContent as IVariable;
            if (local == null)
            {
                ParserException parserException = new ParserException(
                    "error: invalid query 'orderby' clause", compilationUnit);

                throw parserException;
            }

            IExpression expression = new ExpressionParser(
                compilationUnit, local.QueryExpression);

            expression.ExpressionType = ExpressionType.Query;

            AddReference(local, expression, p);

            IVariable statementLocal = CreateStatementLocal(local);

            AddLinqQueryReferences(statementLocal, local, region,
                 isDescending ? "OrderByDescending" : "OrderBy",
                 expression);

            // Each further key must start with TokenKinds.OpenBracket, which is stepped before
            // ParseThenByClause. The loop ends at any other token or at token type 15.
            while (compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
            {
                int lexemType = compilationUnit.NextToken.Type;

                if (Logger.IsTokenType(ref lexemType, 15))
                    break;

                compilationUnit.Step(TokenKinds.OpenBracket);

                ParseThenByClause();
            }
        }

        /// <summary>
        /// Takes no keyword step, because ParseOrderByClause has already stepped the separator. The
        /// region therefore starts at the key expression itself.
        /// </summary>
        private void ParseThenByClause()
        {
            IRegion region = compilationUnit.NextToken.Region;

            ExpressionParser p = new ExpressionParser(compilationUnit, this);

            p.ParseConditionalExpression();

            bool isDescending = false;

            IToken token = compilationUnit.NextToken;

            if (token.OriginalValue == "ascending"
                || token.OriginalValue == "descending")
            {
                if (token.OriginalValue == "descending")
                    isDescending = true;

                compilationUnit.Step();
            }

            IVariable local = m_ReturnTypeContent as IVariable;
            if (local == null)
            {
                ParserException parserException = new ParserException(
                    "error: invalid query 'thenby' clause", compilationUnit);

                throw parserException;
            }

            IExpression expression = new ExpressionParser(
                compilationUnit, local.QueryExpression);

            expression.ExpressionType = ExpressionType.Query;

            AddReference(local, expression, p);

            IVariable statementLocal = CreateStatementLocal(local);

            AddLinqQueryReferences(statementLocal, local, region,
                isDescending ? "ThenByDescending" : "ThenBy",
                expression);
        }

        /// <summary>
        /// Marks this parser as LinqStatement and requires an identifier. It then steps every
        /// token, each optionally followed by an OpenBracket, until it reaches the colon, which
        /// must be present. Token type 15 stops the scan early, and the colon step then applies at
        /// that token.
        /// </summary>
        internal void ParseQueryPart()
        {
            expressionType = ExpressionType.LinqStatement;
            compilationUnit.Step(TokenKinds.Identifier);

            while (!compilationUnit.NextToken.Equals(TokenKinds.Colon))
            {
                int lexemType = compilationUnit.NextToken.Type;

                if (Logger.IsTokenType(ref lexemType, 15))
                    break;

                compilationUnit.Step();

                if (compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
                    compilationUnit.Step(TokenKinds.OpenBracket);
            }

            compilationUnit.Step(TokenKinds.Colon);
        }

        /// <summary>
        /// Scans the same shape ParseQueryPart consumes, but only by lookahead, so no token is
        /// stepped. Index 1 is the token after the identifier, and each token must have one of the
        /// castTokenTypes, optionally followed by an OpenBracket.
        /// </summary>
        private bool IsCastAhead()
        {
            if (!compilationUnit.NextToken.Equals(TokenKinds.Identifier))
                return false;

            int index = 1;

            while (!compilationUnit.LookUpToken(index).Equals(TokenKinds.Colon))
            {
                int lexemType = compilationUnit.LookUpToken(index).Type;

                if (Logger.IsTokenType(ref lexemType, 15))
                    break;

                bool isTypeToken = false;

                foreach (int castTokenType in castTokenTypes)
                {
                    lexemType = compilationUnit.LookUpToken(index).Type;

                    if (Logger.IsTokenType(ref lexemType, castTokenType))
                    {
                        isTypeToken = true;
                        break;
                    }
                }

                if (!isTypeToken)
                    return false;

                index++;

                if (compilationUnit.LookUpToken(index).Equals(TokenKinds.OpenBracket))
                    index++;
            }

            // Given an identifier, then one token of a listed type, then a colon: index 1 matches,
            // index becomes 2, the loop sees the colon, and the method returns true. Token type 15
            // breaks the loop, and false follows.
            return compilationUnit.LookUpToken(index).Equals(TokenKinds.Colon);
        }

        /// <summary>
        /// Steps the continuation keyword and declares the continuation variable. The query built
        /// so far becomes that variable's source.
        /// </summary>
        private void ParseQueryContinuation()
        {
            compilationUnit.Step();
            SetExpressionType(ExpressionType.Query);

            IVariable continuationLocal = null;
            IStatement statement = CreateStatement(
                new ParsedReturnType(), out continuationLocal);

            // InnerExpressions must hold at least one expression. The first is read before Clear,
            // so the following clauses begin with an empty list.
            continuationLocal.QueryExpression = InnerExpressions[0];
            InnerExpressions.Clear();

            // Clause methods read m_ReturnTypeContent as their current variable, so it must be
            // replaced before ParseQueryClauses runs.
            m_ReturnTypeContent = continuationLocal;
            returnType = ((IReturnTypeContent)continuationLocal).ReturnType;

            ParseQueryClauses();
        }

        /// <summary>
        /// Walks up the parent chain and returns true at the first parent expression of type Query.
        /// The walk stops when a parent is missing or is not an IExpression. A null argument gives
        /// false.
        /// </summary>
        private bool IsInsideQuery(IExpression expression)
        {
            IExpression current = expression;
            IVariable variable = null;

            while (current != null && current.Parent != null)
            {
                IExpression parentExpression = current.Parent as IExpression;

                if (parentExpression != null
                    && parentExpression.ExpressionType == ExpressionType.Query)
                    return true;

                variable = current.Parent as IVariable;
                current = current.Parent as IExpression;
            }

            // Only the last parent examined decides the result: it must be an IVariable whose
            // QueryExpression is set.
            return variable != null && variable.QueryExpression != null;
        }
    }
}
