/*
 * Parses the body of a block-keyword statement into the StatementParser2 it is given. The body is
 * either a header followed by a colon and one nested statement, or a single declaration or
 * expression ended by a semicolon. ParseBlock steps through the tokens and keeps the statement's
 * StartRegion, Region and EndRegion in line with them. ParseDeclarationOrExpression looks up to
 * three tokens ahead to choose between a variable declaration, added to Statements, and an
 * expression, added to Expressions. All sub-parsers read from the same ICompilationUnit, so each
 * one moves the shared token position that the next step depends on.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
    /// <summary>
    /// Keeps no state beyond its two references, so every result of parsing is written onto the
    /// StatementParser2 passed to the constructor.
    /// </summary>
    internal sealed class BlockParser
    {
        /// <summary>
        /// Raw values compared against IToken.Type, unlike the TokenKinds checks, which go through
        /// Equals.
        /// </summary>
        private const int IdentifierTokenType = 1;
        private const int KeywordTokenType = 2;

        private readonly ICompilationUnit compilationUnit;
        private readonly StatementParser2 statement;

        public BlockParser(ICompilationUnit compilationUnit, StatementParser2 statement)
        {
            this.compilationUnit = compilationUnit;
            this.statement = statement;
        }

        internal void ParseBlock()
        {
            // StartRegion is cloned before any token is consumed, so the later UpdateEndOfRegion
            // call stretches this copy and leaves Region alone.
            statement.StartRegion = statement.Region.Clone();
            bool parsed = compilationUnit.Step(TokenKinds.BlockKeyword);

            // An identifier right after the block keyword selects the colon form with a nested
            // body; anything else selects the semicolon form.
            if (compilationUnit.NextToken.Equals(TokenKinds.Identifier))
            {
                bool isParameterTokenRead = compilationUnit.Step(TokenKinds.Identifier);

                ParseDeclarationOrExpression();

                // Region is extended to the colon before it is stepped over, and StartRegion is
                // then extended to that same consumed colon, so StartRegion covers the header up
                // to and including ':'.
                compilationUnit.NextToken.UpdateEndOfRegion(statement.Region);
                parsed = compilationUnit.Step(TokenKinds.Colon);
                compilationUnit.CurrentToken.UpdateEndOfRegion(statement.StartRegion);

                // The nested parser gets the current statement as its parent and parses exactly
                // one statement as the block body.
                StatementParser2 block = new StatementParser2(statement.Member, compilationUnit, statement);

                block.ParseStatement();

                statement.Statements.Add(block);
                // The end is copied field by field from the body, so the outer statement's Region
                // reaches the end of its nested statement.
                statement.Region.EndLine = block.Region.EndLine;
                statement.Region.EndColumn = block.Region.EndColumn;
                statement.Region.EndOffset = block.Region.EndOffset;

                statement.EndRegion = compilationUnit.CurrentToken.Region.Clone();
            }
            else
            {
                // Without an identifier the header is parsed directly and must be ended by a
                // semicolon, which both Region and StartRegion are extended to reach.
                ParseDeclarationOrExpression();
                compilationUnit.NextToken.UpdateEndOfRegion(statement.Region);
                parsed = compilationUnit.Step(TokenKinds.Semicolon);

                compilationUnit.CurrentToken.UpdateEndOfRegion(statement.StartRegion);

                statement.EndRegion = compilationUnit.CurrentToken.Region.Clone();
            }
        }

        private void ParseDeclarationOrExpression()
        {
            // The first token is saved before any lookahead or consumption, because several
            // branches later pass it to SetStartToken after name resolution has moved past it.
            IToken nextToken = compilationUnit.NextToken;

            if (compilationUnit.NextToken.Type == KeywordTokenType)
            {
                // A keyword that the analyzer reports as a type normally starts a declaration such
                // as a typed variable list.
                if (compilationUnit.Analyzer.Keywords.IsType((int)compilationUnit.NextToken.Value))
                {
                    // When a type keyword is directly followed by a close paren, only an expression
                    // is parsed.
                    if (compilationUnit.LookUpToken(1).Equals(TokenKinds.CloseParen))
                    {
                        // A type keyword directly before ')' is parsed as an expression rather
                        // than a declaration.
                        ExpressionParser expression = new ExpressionParser(compilationUnit, statement);
                        expression.ParseConditionalExpression();

                        statement.Expressions.Add(expression);
                        return;
                    }

                    // The region is read before type.Parse consumes the type tokens, so the
                    // declarator list is anchored at the start of the type.
                    IRegion tokenRegion = compilationUnit.NextToken.Region;
                    ParsedReturnType type = new ParsedReturnType();
                    type.Parse(compilationUnit);

                    StatementParser2 variable = new StatementParser2(statement.Member, compilationUnit, statement);
                    variable.ParseDeclaratorList(tokenRegion, type);

                    statement.Statements.Add(variable);
                }
                else if (compilationUnit.NextToken.Equals(TokenKinds.TypeKeyword))
                {
                    IRegion tokenRegion = compilationUnit.NextToken.Region;
                    ParsedReturnType type = new ParsedReturnType();
                    type.Parse(compilationUnit, true, false);

                    StatementParser2 variable = new StatementParser2(statement.Member, compilationUnit, statement);
                    variable.ParseDeclaratorList(tokenRegion, type);

                    statement.Statements.Add(variable);
                }
                else
                {
                    // Any other keyword starts an expression.
                    ExpressionParser expression = new ExpressionParser(compilationUnit, statement);
                    expression.ParseConditionalExpression();

                    statement.Expressions.Add(expression);
                }
            }
            else if (nextToken.Equals(TokenKinds.OpenParen))
            {
                // Only ParseOperand3 runs here, not a full conditional expression, so any operator
                // after the parenthesized operand is not consumed by this branch.
                ExpressionParser expression = new ExpressionParser(compilationUnit, statement);
                expression.ParseOperand3();

                statement.Expressions.Add(expression);
            }
            else if (compilationUnit.NextToken.Type == IdentifierTokenType)
            {
                // The second token decides the form. For example, 'Foo <' or 'Foo bar' is read as
                // a declaration, while 'Foo =' falls through to the expression branch.
                IToken nextToken2 = compilationUnit.LookUpToken(1);

                if (nextToken2.Equals(TokenKinds.Arrow))
                {
                    IToken nextToken3 = compilationUnit.LookUpToken(2);

                    // After 'name ->' a third token of '[' or '.' means a declaration; any other
                    // third token means an expression.
                    if (nextToken3.Equals(TokenKinds.OpenBracket) || nextToken3.Equals(TokenKinds.Dot))
                    {
                        IRegion tokenRegion = compilationUnit.NextToken.Region;
                        ParsedReturnType type = new ParsedReturnType();
                        type.Parse(compilationUnit);

                        StatementParser2 variable = new StatementParser2(statement.Member, compilationUnit, statement);
                        variable.ParseDeclaratorList(tokenRegion, type);

                        statement.Statements.Add(variable);
                    }
                    else
                    {
                        ExpressionParser expression = new ExpressionParser(compilationUnit, statement);
                        expression.ParseConditionalExpression();

                        statement.Expressions.Add(expression);
                    }
                }
                else if (nextToken2.Equals(TokenKinds.OpenAngle) || nextToken2.Type == IdentifierTokenType)
                {
                    IRegion tokenRegion = compilationUnit.NextToken.Region;
                    ParsedReturnType type = new ParsedReturnType();
                    type.Parse(compilationUnit);

                    StatementParser2 variable = new StatementParser2(statement.Member, compilationUnit, statement);
                    variable.ParseDeclaratorList(tokenRegion, type);

                    statement.Statements.Add(variable);
                }
                else if (nextToken2.Equals(TokenKinds.CloseParen) || nextToken2.Equals(TokenKinds.Keyword2) || nextToken2.Equals(TokenKinds.Star))
                {
                    IdentifierCollection identifiers = new IdentifierCollection();
                    // The name is resolved first, and the token that follows it picks one of the
                    // five cases below.
                    compilationUnit.ResolveNamespaceOrTypeFullName(identifiers, true);

                    if (compilationUnit.NextToken.Type == IdentifierTokenType)
                    {
                        // The saved first token is made the start again, so type.Parse reads the
                        // type from its first name token and not from where name resolution
                        // stopped.
                        compilationUnit.SetStartToken(nextToken);
                        ParsedReturnType type = new ParsedReturnType();
                        type.Parse(compilationUnit, false, true);
                        // Unlike the branches above, the declarator region here is taken after the
                        // type has been parsed.
                        IRegion blockRegion = compilationUnit.NextToken.Region;

                        StatementParser2 variable = new StatementParser2(statement.Member, compilationUnit, statement);
                        variable.ParseDeclaratorList(blockRegion, type);

                        statement.Statements.Add(variable);
                    }
                    else if (compilationUnit.NextToken.Equals(TokenKinds.Arrow) && (compilationUnit.LookUpToken(1).Equals(TokenKinds.OpenBracket) || compilationUnit.LookUpToken(1).Equals(TokenKinds.Dot)))
                    {
                        compilationUnit.SetStartToken(nextToken);
                        ParsedReturnType type = new ParsedReturnType();
                        type.Parse(compilationUnit, true, false);
                        // This form must yield at least one array dimension; with an ArrayCount of
                        // 0 a ParserException stops the parse.
                        if (type.ArrayCount == 0) throw new ParserException("error: array type expected", compilationUnit);
                        IRegion blockRegion = compilationUnit.NextToken.Region;

                        StatementParser2 variable = new StatementParser2(statement.Member, compilationUnit, statement);
                        variable.ParseDeclaratorList(blockRegion, type);

                        statement.Statements.Add(variable);
                    }
                    else if (compilationUnit.NextToken.Equals(TokenKinds.Star))
                    {
                        // Each '*' is stepped over before the start is reset to the saved token
                        // for type.Parse.
                        while (compilationUnit.NextToken.Equals(TokenKinds.Star))
                        {
                            bool isParsed = compilationUnit.Step(TokenKinds.Star);
                        }

                        compilationUnit.SetStartToken(nextToken);
                        ParsedReturnType type = new ParsedReturnType();
                        type.Parse(compilationUnit);
                        IRegion blockRegion = compilationUnit.NextToken.Region;

                        StatementParser2 variable = new StatementParser2(statement.Member, compilationUnit, statement);
                        variable.ParseDeclaratorList(blockRegion, type);

                        statement.Statements.Add(variable);
                    }
                    else if (compilationUnit.NextToken.Equals(TokenKinds.OpenAngle))
                    {
                        compilationUnit.SetStartToken(nextToken);
                        ParsedReturnType type = new ParsedReturnType();
                        type.Parse(compilationUnit);
                        IRegion blockRegion = compilationUnit.NextToken.Region;

                        StatementParser2 variable = new StatementParser2(statement.Member, compilationUnit, statement);
                        variable.ParseDeclaratorList(blockRegion, type);

                        statement.Statements.Add(variable);
                    }
                    else
                    {
                        // When no declaration form matches, the name is re-read from its first
                        // token as a single operand.
                        compilationUnit.SetStartToken(nextToken);
                        ExpressionParser expression = new ExpressionParser(compilationUnit, statement);
                        expression.ParseOperand();

                        statement.Expressions.Add(expression);

                        // If an operator follows the operand, the rest is parsed as a separate
                        // conditional expression, so Expressions gains two entries for one
                        // statement.
                        if (expression.TryConsumeOperator())
                        {
                            ExpressionParser followOnExpression = new ExpressionParser(compilationUnit, statement);
                            followOnExpression.ParseConditionalExpression();
                            statement.Expressions.Add(followOnExpression);
                        }
                    }
                }
                else
                {
                    ExpressionParser expression = new ExpressionParser(compilationUnit, statement);
                    expression.ParseConditionalExpression();

                    statement.Expressions.Add(expression);
                }
            }
            else
            {
                // Any other first token, for example a literal, is parsed as a conditional
                // expression.
                ExpressionParser expression = new ExpressionParser(compilationUnit, statement);
                expression.ParseConditionalExpression();

                statement.Expressions.Add(expression);
            }
        }
    }
}
