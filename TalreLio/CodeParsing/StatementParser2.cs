/*
 * Parses a for statement into a ParsedStatement by stepping through the token stream of the
 * compilation unit held in mouse. ParseStatement consumes the header, adds a child statement typed
 * ForInit, ForCondition or ForIncrement for each part that is present, then parses the body as one
 * more child and records the header and end regions. HandleIterationFor_1 looks ahead up to two
 * tokens to decide whether the initializer is a variable declaration or an expression list.
 * HandleIterationFor_2 parses the condition as a single expression. Every step advances the one
 * shared cursor, so the parts must be parsed in source order.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal sealed class StatementParser2
    {
        /// <summary>
        /// This is the for statement being filled; its Statements receive the header parts and then
        /// the body, in source order.
        /// </summary>
        private ParsedStatement statement;
        /// <summary>
        /// The cursor is passed to every child ParsedStatement and ExpressionNode3, so each parse
        /// continues where the previous one stopped.
        /// </summary>
        private ICompilationUnit mouse;

        public StatementParser2(ICompilationUnit compilationUnit, ParsedStatement statement)
        {
            mouse = compilationUnit;
            this.statement = statement;
        }

/// <summary>
/// Method for use with the 'for' keyword
/// </summary>
internal void ParseStatement()
{
    
    // The type is set and the region cloned before any token is consumed, so StartRegion begins
    // where the statement's Region begins; it is widened once the header ends.
    statement.StatementType = StatementType.For;
    statement.StartRegion = 
        statement.Region.Clone();

    bool status = mouse.Step(Token2.Keyword15);
    status = mouse.Step(Token2.Punctuation2);

    // Parse the initialization.
    if(!mouse.NextToken.Equals(Token2.Punctuation9))
    {
        // An omitted part adds no child, so positions in Statements vary and StatementType
        // identifies each child. Example: with only a condition, Statements[0] is the ForCondition
        // child and Statements[1] is the body.
        ParsedStatement exp = new ParsedStatement(statement.Member, mouse, statement);
        HandleIterationFor_1(exp);

        {
            exp.StatementType = StatementType.ForInit;
            // The init and condition regions end at the next token, the separator not yet stepped
            // over, while the increment region below ends at the current token instead.
            mouse.NextToken.UpdateEndOfRegion(
                exp.Region);

            statement.Statements.Add(exp);
        }

    }

    // Parse the limit test.
    status = mouse.Step(Token2.Punctuation9);
    if(!mouse.NextToken.Equals(Token2.Punctuation9))
    {
        ParsedStatement exp = new ParsedStatement(statement.Member, mouse, statement);
        HandleIterationFor_2(exp);

        {
            exp.StatementType = StatementType.ForCondition;
            mouse.NextToken.UpdateEndOfRegion(
                exp.Region);

            statement.Statements.Add(exp);
        }

    }

    // Parse the increment/decrement
    status = mouse.Step(Token2.Punctuation9);
    // A Punctuation3 token right away means there is no increment part.
    if(!mouse.NextToken.Equals(Token2.Punctuation3))
    {
        ParsedStatement exp = new ParsedStatement(statement.Member, mouse, statement);
        // The increment is always parsed as an expression list; no declaration form is tried.
        exp.ParseExpressionList();

        {
            exp.StatementType = StatementType.ForIncrement;
            mouse.CurrentToken.UpdateEndOfRegion(
                exp.Region);

            statement.Statements.Add(exp);
        }

    }

    // Look for ")".
    status = mouse.Step(Token2.Punctuation3);
    // StartRegion now spans from the statement's start to the Punctuation3 token that closes the
    // header.
    mouse.CurrentToken.UpdateEndOfRegion(
        statement.StartRegion);

    // Process the body of the for-loop.
    ParsedStatement doBlock = 
        new ParsedStatement(statement.Member, mouse, statement);
    // The body is added after all header parts, so it is always the last child.
    doBlock.ParseStatement();

    statement.Statements.Add(doBlock);

    // Update the remaining properties.
    statement.EndRegion = mouse.CurrentToken.Region.Clone();

}

/// <summary>
/// The initializer is parsed as a declaration when the tokens look like a type followed by a name:
/// a type keyword, Keyword52, two identifiers in a row, or an identifier followed by Punctuation4
/// and then Punctuation7 or Punctuation5. Every other shape falls back to ParseExpressionList.
/// </summary>
private void HandleIterationFor_1(ParsedStatement foo)
{
    if(mouse.NextToken.Type == TokenKind.Keyword)
    {
        if(mouse.Analyzer.Keywords.IsType(
            (int)mouse.NextToken.Value))
        {
            // When the type keyword is followed by this token, an expression list is parsed
            // instead of a declaration.
            if(mouse.LookUpToken(1).Equals(
                Token2.Punctuation6))
            {
                foo.ParseExpressionList();
            }
            else
            {

            // The region is taken before ParseTypeName advances the cursor, so the declaration
            // region starts at the type's first token.
            IRegion exprRegion = mouse.NextToken.Region;

            // Create and parse the return type.
            IReturnType rtExp = new ReturnTypeParser();
            ((ReturnTypeParser)rtExp).ParseTypeName(mouse);

            foo.ParseVariableDeclarators(exprRegion,rtExp);
            }
        }
        else if(mouse.NextToken.Equals(Token2.Keyword52))
        {
            IRegion exprRegion = mouse.NextToken.Region;

            // Create and parse the return type.
            IReturnType rtExp = new ReturnTypeParser();
            ((ReturnTypeParser)rtExp).ParseTypeName(mouse,true,false);
        
            foo.ParseVariableDeclarators(exprRegion,rtExp);
        }
        else
        {
            foo.ParseExpressionList();
        }
            

    }
    else
    {
        if(mouse.NextToken.Type == TokenKind.Identifier)
        {
            // This is either a return type followed by an identifier
            // or an identifier whose name we don't know yet.
            if(mouse.LookUpToken(1).Equals(Token2.Punctuation4))
            {

                IToken t = mouse.LookUpToken(2);
                // Only Punctuation7 or Punctuation5 in third place makes this a declaration;
                // otherwise the Punctuation4 is read as part of an expression.
                if(t.Equals(Token2.Punctuation7) || 
                    t.Equals(Token2.Punctuation5))
                {
                    IRegion exprRegion = mouse.NextToken.Region;

                    // Create and parse the return type.
                    IReturnType rtExp = new ReturnTypeParser();
                    ((ReturnTypeParser)rtExp).ParseTypeName(mouse,true,
                        false);

                    foo.ParseVariableDeclarators(exprRegion,rtExp);
                }
                else
                {
                    foo.ParseExpressionList();
                }

            }
            else if(mouse.LookUpToken(1).Type == TokenKind.Identifier)
            {
                // This is a return type.

                IRegion exprRegion = mouse.NextToken.Region;

                // Create and parse the return type.
                IReturnType rtExp = new ReturnTypeParser();
                ((ReturnTypeParser)rtExp).ParseTypeName(mouse,true,
                    false);

                foo.ParseVariableDeclarators(exprRegion,rtExp);
            }
            else if(mouse.LookUpToken(1).Equals(Token2.Punctuation6) ||
                mouse.LookUpToken(1).Equals(Token2.Operator35) ||
                mouse.LookUpToken(1).Equals(Token2.Operator11))
            {
                // This is a return type.

                // Create and parse the return type.
                IReturnType rtExp = new ReturnTypeParser();
                ((ReturnTypeParser)rtExp).ParseTypeName(mouse);
                
                // Here the type is parsed first, so the region starts at the token after the type,
                // which is the declared name when one follows.
                IRegion exprRegion;

                if(mouse.NextToken.Type == TokenKind.Identifier)
                {
                    exprRegion = mouse.NextToken.Region;
                    foo.ParseVariableDeclarators(exprRegion,rtExp);
                    // foo.Region is extended to the token that follows the declarators.
                    mouse.NextToken.UpdateEndOfRegion(
                        foo.Region);
                }
                else // separate it
                {
                    // With no name after the type, the following tokens become an expression node
                    // under foo. It takes a postfix chain, then an optional Punctuation2 with a
                    // declaration list, or an Operator14 or Operator15 token, then a further block
                    // if TryConsumeUnaryOperator succeeds.
                    ExpressionNode3 set = new ExpressionNode3(
                        mouse, foo);
                    
                    set.ParsePostfixChain();

                    if(mouse.NextToken.Equals(Token2.Punctuation2))
                    {
                        bool b = mouse.Step(Token2.Punctuation2);
                        set.ParseDeclarationList();
                    }
                    else if(mouse.NextToken.Equals(Token2.Operator14))
                    {
                        bool b = mouse.Step(Token2.Operator14);
                    }
                    else if(mouse.NextToken.Equals(Token2.Operator15))
                    {
                        bool b = mouse.Step(Token2.Operator15);
                    }

                    if(set.TryConsumeUnaryOperator())
                    {
                        set.ParseBlock();
                    }

                    foo.Expressions.Add(set);
                }
            }
            else
            {
                foo.ParseExpressionList();
            }
        }
        else
        {
            foo.ParseExpressionList();
        }
    }
}

/// <summary>
/// The condition becomes one ExpressionNode3 rooted at foo and parsed by ParseBlock; unlike the
/// initializer, no declaration form is tried.
/// </summary>
private void HandleIterationFor_2(ParsedStatement foo) 
{
    ExpressionNode3 exp = 
        new ExpressionNode3(mouse, foo);
    exp.ParseBlock();

    foo.Expressions.Add(exp);
}

        }
}
