/*
 * Parses name expressions, collection initializers, argument lists and the operators that can
 * follow a primary expression. ParseNameExpression and ParseSimpleOperand each read their own
 * part, extend the shared region to the current token, and mark the expression Primary. They then
 * call ParseTrailingOperators, which goes on to member access, type arguments or another call, so
 * a chain such as a(1)(2) is read through recursion. Child expressions are new ExpressionParser2
 * instances on the same Parser, collected in InnerExpressions.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
    internal sealed partial class ExpressionParser2 : ExpressionBase
    {
        internal void ParseNameExpression()
        {
            SetExpressionType(ExpressionType.Name);
            // Leading dots are consumed, each followed by any newlines, but the loop stops at a
            // dot whose token Type is 13.
            while (Parser.NextToken.Equals(LexToken.Dot) && Parser.NextToken.Type != 13)
            {
                Parser.Step(LexToken.Dot);
                ((VbCodeParser)Parser).SkipNewLines();
            }
            // An "@" prefix is stepped over, along with any newlines after it, before the name
            // itself is read.
            if (Parser.NextToken.OriginalValue.Equals("@"))
            {
                Parser.Step();
                ((VbCodeParser)Parser).SkipNewLines();
            }
            // A bracketed name is skipped as a whole, through its closing bracket, without going
            // through ReadIdentifier.
            if (Parser.NextToken.Equals(LexToken.OpenBracket))
            {
                Parser.StepToTokens(new object[] { LexToken.CloseBracket });
                Parser.Step(LexToken.CloseBracket);
            }
            else
            {
                ReadIdentifier(null, default(IdentifierType));
            }
            // The region is extended to the last consumed token before trailing operators are
            // parsed, so later operators extend it further.
            Parser.CurrentToken.UpdateEndOfRegion(region);
            SetExpressionType(ExpressionType.Primary);
            ParseTrailingOperators();
        }

        internal void ParseInitializerList()
        {
            // The lexer position is marked before New is consumed, so that RestorePosition can
            // rewind everything read here when no open brace follows the type token.
            expressionType = ExpressionType.CollectionInitializer;
            ((BaseLexer)Parser.Analyzer).MarkPosition();
            Parser.Step(LexToken.New);

            // The token after New is stored as a Literal child, which makes it the first entry in
            // InnerExpressions.
            ExpressionParser2 expression = new ExpressionParser2(Parser, this);
            expression.ExpressionType = ExpressionType.Literal;
            InnerExpressions.Add(expression);
            AddCodeElement(Parser.NextToken, expression);
            Parser.Step();

            if (Parser.NextToken.Equals(LexToken.OpenBrace))
            {
                // Brace groups are read one after another for as long as another open brace
                // follows a closing brace.
                while (Parser.NextToken.Equals(LexToken.OpenBrace))
                {
                    Parser.Step(LexToken.OpenBrace);
                    while (!Parser.NextToken.Equals(LexToken.CloseBrace))
                    {
                        if (Parser.NextToken.Equals(LexToken.Comma))
                            Parser.Step(LexToken.Comma);
                        expression = new ExpressionParser2(Parser, this);
                        expression.ParseExpression();
                        InnerExpressions.Add(expression);

                        // For an "element = value" form, the tokens after Assign are skipped
                        // without building a child. If a comma ends the value, the next element is
                        // parsed at once.
                        if (Parser.NextToken.Equals(LexToken.Assign))
                        {
                            Parser.Step(LexToken.Assign);
                            while (!Parser.NextToken.Equals(LexToken.CloseBrace) &&
                                !Parser.NextToken.Equals(LexToken.Comma))
                            {
                                Parser.Step();
                            }
                            if (Parser.NextToken.Equals(LexToken.Comma))
                            {
                                Parser.Step(LexToken.Comma);
                                expression = new ExpressionParser2(Parser, this);
                                expression.ParseExpression();
                                InnerExpressions.Add(expression);
                            }
                        }
                        else if (Parser.NextToken.Equals(LexToken.Comma))
                        {
                            Parser.Step(LexToken.Comma);
                            expression = new ExpressionParser2(Parser, this);
                            expression.ParseExpression();
                            InnerExpressions.Add(expression);
                        }
                    }
                    // A non-empty literal token attached to the closing brace becomes one more
                    // Literal child before the brace is consumed.
                    if (Parser.NextToken.LiteralToken != null)
                        if (Parser.NextToken.LiteralToken.Value != null)
                        {
                            if (!string.IsNullOrEmpty(Parser.NextToken.LiteralToken.Value.ToString()))
                            {
                                expression = new ExpressionParser2(Parser, this);
                                expression.ExpressionType = ExpressionType.Literal;
                                InnerExpressions.Add(expression);
                                AddCodeElement(Parser.NextToken.LiteralToken, expression);
                            }
                        }
                    Parser.Step(LexToken.CloseBrace);
                }
            }
            else ((BaseLexer)Parser.Analyzer).RestorePosition();
            Parser.CurrentToken.UpdateEndOfRegion(region);
        }

        internal void ParseSimpleOperand()
        {
            // The expression is typed Invocation while its argument list is parsed into a child,
            // then retyped Primary so that further operators can chain.
            SetExpressionType(ExpressionType.Invocation);
            ExpressionParser2 expression = new ExpressionParser2(Parser, this);
            expression.ParseArguments();
            InnerExpressions.Add(expression);
            Parser.CurrentToken.UpdateEndOfRegion(region);
            SetExpressionType(ExpressionType.Primary);
            ParseTrailingOperators();
        }

        internal void OnParsingStarted()
        {
        }

        internal void ParseTrailingOperators()
        {
            // A line continuation is consumed only when a dot, open paren or bang comes next.
            // Otherwise it is left in place for the caller.
            if (Parser.NextToken.Equals(LexToken.LineContinuation) &&
                (Parser.LookUpToken(1).Equals(LexToken.Dot) || Parser.LookUpToken(1).Equals(LexToken.OpenParen) ||
                Parser.LookUpToken(1).Equals(LexToken.Bang)))
            {
                Parser.Step(LexToken.LineContinuation);
            }
            if (Parser.NextToken.Equals(LexToken.Dot))
            {
                ParseMemberAccess();
                return;
            }
            if (Parser.NextToken.Equals(LexToken.OpenParen))
            {
                // "(Of" starts a type argument list, which is parsed into a child. A plain open
                // paren instead falls through to the invocation below.
                if (Parser.LookUpToken(1).Equals(LexToken.Of))
                {
                    ExpressionParser2 expression = new ExpressionParser2(Parser, this);
                    expression.ParseTypeArguments();
                    InnerExpressions.Add(expression);
                    ParseTrailingOperators();
                    return;
                }
            }
            if (Parser.NextToken.Equals(LexToken.OpenParen))
            {
                ParseSimpleOperand();
            }
        }
    }
}
