/*
 * Parses the primary and unary layers of an expression by testing the next token and handing the
 * work to a fresh child ExpressionParser2 that shares the same Parser2 and takes this instance as
 * its parent. ParseUnaryExpression strips leading +, ~ or - operators by recursion and then calls
 * ParsePrimaryExpression. That method picks one branch through a fixed order of token tests, adds
 * the child to InnerExpressions, then runs ParseTrailingOperators and extends region to the
 * current token. The helper predicates only inspect Parser2.NextToken. CollectIdentifiers flattens
 * the identifiers of a finished expression tree.
 */
using System;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
    internal sealed partial class ExpressionParser2 : ExpressionBase
    {
        /// <summary>
        /// The order of the else-if tests matters because the first match wins. For example, a
        /// token of Type 1 that is not TypeOf, Delegate, ReservedIdentifier, or Async/"Iterator"
        /// followed by Function or Sub goes to ParseCastOrCall before the identifier,
        /// predefined-type or keyword branches are tried. A token that matches no test throws
        /// ParserException.
        /// </summary>
        internal void ParsePrimaryExpression()
        {
            expressionType = ExpressionType.Primary;

            // The token is only read here; each branch's callee, or an explicit Step, advances
            // Parser2.
            IToken token = Parser2.NextToken;
            if (IsQueryStartAhead())
            {
                var sizeExpr = new ExpressionParser2(this.Parser2, this);

                sizeExpr.ParseQueryExpression();

                InnerExpressions.Add(sizeExpr);
            }
            else if (string.Equals(token.OriginalValue, "nameof") &&
                     Parser2.LookUpToken(1).Equals(LexToken.OpenParenthesis))
            {
                // "nameof" is matched by its original text and only when '(' follows; otherwise it
                // falls through to the later branches like any other token.
                var sizeExpr = new ExpressionParser2(this.Parser2, this);

                sizeExpr.ParseSizeOf();

                InnerExpressions.Add(sizeExpr);
            }
            else if (!(token.Type != 1 ||
                       token.Equals(LexToken.TypeOf) ||
                       (token.Equals(LexToken.Async) || string.Equals(token.OriginalValue, "Iterator")) &&
                       (Parser2.LookUpToken(1).Equals(LexToken.Function) ||
                        Parser2.LookUpToken(1).Equals(LexToken.Sub)) ||
                       token.Equals(LexToken.Delegate) ||
                       token.Equals(LexToken.ReservedIdentifier)))
            {
                // The excluded tokens in the condition are left for the TypeOf, Delegate and
                // Async/Iterator branches further down.
                var nameRef = new ExpressionParser2(this.Parser2, this);

                nameRef.ParseCastOrCall();

                InnerExpressions.Add(nameRef);
            }
            else if (token.IsLiteral() &&
                     string.Equals(token.OriginalValue, "0") &&
                     Parser2.CurrentToken.Equals(LexToken.OpenParenthesis) &&
                     Parser2.LookUpToken(1).Equals(LexToken.CloseParenthesis))
            {
                // The two Steps move past the tokens matched by the condition before the suffix
                // chain is parsed; no token is attached to a leaf in this branch.
                Parser2.Step();
                Parser2.Step();

                var typeExpr = new ExpressionParser2(this.Parser2, this);

                typeExpr.ParseSuffixChain();

                InnerExpressions.Add(typeExpr);
            }
            else if (token.IsLiteral())
            {
                // A literal becomes a leaf child of type TokenEx. AttachToken runs after the child
                // is added, and then Step consumes the literal.
                var expr = new ExpressionParser2(this.Parser2, this);

                expr.ExpressionType = ExpressionType.TokenEx;

                InnerExpressions.Add(expr);
                AttachToken(token, expr);
                Parser2.Step();
            }
            else if (token.Equals(LexToken.OpenBrace))
            {
                // An opening brace is parsed through ParseArrayType on a child.
                var initExpr = new ExpressionParser2(Parser2, this);

                IReturnType returnType = initExpr.ParseArrayType();

                InnerExpressions.Add(initExpr);
            }
            else if (IsIdentifierToken())
            {
                var objectCreateExpr = new ExpressionParser2(Parser2, this);

                objectCreateExpr.ParseCastExpression();

                InnerExpressions.Add(objectCreateExpr);
            }
            else if (token.Equals(LexToken.Dot))
            {
                // A leading '.' with a non-empty WithExpressions stack copies the top entry into
                // this instance before the member name is parsed, and Peek leaves the stack
                // unchanged. If the entry is not an ExpressionBlock and has inner expressions, its
                // first inner expression is used instead of it.
                if (Parser2.WithExpressions.Count > 0)
                {
                    var putbackExpr = Parser2.WithExpressions.Peek() as IExpression;
                    if (putbackExpr != null)
                    {
                        IExpression realExpr = null;
                        realExpr = putbackExpr;

                        if (putbackExpr.ExpressionType != ExpressionType.ExpressionBlock &&
                            putbackExpr.InnerExpressions != null &&
                            putbackExpr.InnerExpressions.Count > 0)
                        {
                            realExpr = putbackExpr.InnerExpressions[0] as IExpression;
                        }

                        if (realExpr != null)
                        {
                            // This overwrites the Primary type set at the top, so the result
                            // reports the copied expression's type.
                            expressionType = realExpr.ExpressionType;
                            Identifiers.AddRange(realExpr.Identifiers);
                            if (putbackExpr.ExpressionType != ExpressionType.ExpressionBlock)
                            {
                                // For an ExpressionBlock entry only its identifiers are copied,
                                // not its inner expressions.
                                InnerExpressions.AddRange(realExpr.InnerExpressions);
                            }
                        }
                    }

                    // ParseSimpleName runs on this instance, not a child, so the name sits beside
                    // the copied content. It runs even when the stack entry is not an IExpression.
                    ParseSimpleName();
                }
                else
                {
                    // With an empty stack, the '.' name is parsed as a separate child instead.
                    var assignExpr = new ExpressionParser2(Parser2, this);

                    assignExpr.ParseSimpleName();
                    InnerExpressions.Add(assignExpr);
                }
            }
            else if (token.Equals(LexToken.OpenParenthesis))
            {
                // For '(', IsFromIdentifierIn chooses between ParseFromClause and ParseReturn on a
                // new child.
                if (IsFromIdentifierIn())
                {
                    var arrExpr = new ExpressionParser2(this.Parser2, this);

                    arrExpr.ParseFromClause();

                    InnerExpressions.Add(arrExpr);
                }
                else
                {
                    var attributeExpr = new ExpressionParser2(this.Parser2, this);

                    attributeExpr.ParseReturn();
                    InnerExpressions.Add(attributeExpr);
                }
            }
            else if (token.Equals(LexToken.Chevron))
            {
                var chevronExpr = new ExpressionParser2(Parser2, this);

                chevronExpr.ParseChevronExpression();
                InnerExpressions.Add(chevronExpr);
            }
            else if (token.Equals(LexToken.New) ||
                     token.Equals(LexToken.NewObject))
            {
                // The New/NewObject, KeywordOperator, TypeOf and Terminator branches parse
                // directly on this instance, so their content is not wrapped in a child
                // expression.
                ParseNewExpression();
            }
            else if (token.Equals(LexToken.KeywordOperator))
            {
                ParseKeywordExpression();
            }
            else if (token.Equals(LexToken.TypeOf))
            {
                ParseTypeOf();
            }
            else if (token.Equals(LexToken.Terminator))
            {
                ParseTerminator();
            }
            else if (token.Equals(LexToken.TypeCheck))
            {
                var gotoExpr = new ExpressionParser2(Parser2, this);

                gotoExpr.ParseTypeCheck();

                InnerExpressions.Add(gotoExpr);
            }
            else if (Parser2.IsPredefinedType(token))
            {
                var typeExpr = new ExpressionParser2(Parser2, this);

                typeExpr.ParseCastOrCall();
                InnerExpressions.Add(typeExpr);

                // After a predefined type, a TypeSuffix followed by '.' is stepped over, which
                // leaves the '.' as the next token.
                if (Parser2.NextToken.Equals(LexToken.TypeSuffix) &&
                    Parser2.LookUpToken(1).Equals(LexToken.Dot))
                {
                    Parser2.Step(LexToken.TypeSuffix);
                }
            }
            else if (token.Equals(LexToken.OpenBracket))
            {
                var refExpr = new ExpressionParser2(Parser2, this);

                IReturnType returnType = refExpr.ParseArrayType();
                InnerExpressions.Add(refExpr);
            }
            else if (token.Equals(LexToken.Base))
            {
                // Base only records an identifier on this instance; no child is created and no
                // Step happens here.
                AddIdentifier(LexToken.Base, IdentifierType.Base);
            }
            else if (token.Equals(LexToken.Delegate))
            {
                var defaultExpr = new ExpressionParser2(Parser2, this);

                defaultExpr.ParseDelegate();
                InnerExpressions.Add(defaultExpr);
            }
            else if ((token.Equals(LexToken.Async) || string.Equals(token.OriginalValue, "Iterator")) &&
                     (Parser2.LookUpToken(1).Equals(LexToken.Function) ||
                      Parser2.LookUpToken(1).Equals(LexToken.Sub)) ||
                     token.Equals(LexToken.Function) ||
                     token.Equals(LexToken.Sub))
            {
                // Because && binds tighter than ||, this matches Function or Sub alone, or
                // Async/"Iterator" directly followed by one of them.
                var scanObsoleteExpr = new ExpressionParser2(Parser2, this);

                scanObsoleteExpr.ParseIterator();
                InnerExpressions.Add(scanObsoleteExpr);
            }
            else if (token.Equals(LexToken.Let))
            {
                var letExpr = new ExpressionParser2(Parser2, this);

                letExpr.ParseLetClause();
                InnerExpressions.Add(letExpr);
            }
            else if (token.Equals(LexToken.Not) ||
                     token.Equals(LexToken.AddressOf))
            {
                // Not and AddressOf keywords, like the operator token of Type 4 whose Value is
                // OperatorType.Not in the next branch, go to ParseTextContent on a child.
                var nameRef = new ExpressionParser2(Parser2, this);

                nameRef.ParseTextContent();
                InnerExpressions.Add(nameRef);
            }
            else if (Parser2.NextToken.Type == 4 &&
                     Parser2.NextToken.Value != null &&
                     Parser2.NextToken.Value.Equals(OperatorType.Not))
            {
                var isntExpr = new ExpressionParser2(Parser2, this);

                isntExpr.ParseTextContent();
                InnerExpressions.Add(isntExpr);
            }
            else if (token.Equals(LexToken.AutoPropertyGet))
            {
                var autoPropertyGetExpr = new ExpressionParser2(Parser2, this);

                autoPropertyGetExpr.ParseInitializerList();
                InnerExpressions.Add(autoPropertyGetExpr);
            }
            else
            {
                // Reached when no branch above matches the next token.
                throw new ParserException("error: expression part expected", Parser2);
            }

            // Every branch that does not throw reaches these two lines, so trailing operators are
            // parsed after any primary form and region ends at the current token.
            ParseTrailingOperators();
            Parser2.CurrentToken.UpdateEndOfRegion(region);
        }

        /// <summary>
        /// Each leading unary operator is stepped over and a nested Unary child is created. For
        /// "-~x" the chain is Unary, then Unary for '~', then Unary for x, then the Primary that
        /// parses x. The operator tokens themselves are not stored by this method.
        /// </summary>
        internal void ParseUnaryExpression()
        {
            expressionType = ExpressionType.Unary;

            if (IsUnaryOperatorNext())
            {
                Parser2.Step();

                var expr = new ExpressionParser2(Parser2, this);

                expr.ParseUnaryExpression();
                InnerExpressions.Add(expr);
            }
            else
            {
                var expr = new ExpressionParser2(Parser2, this);

                expr.ParsePrimaryExpression();
                InnerExpressions.Add(expr);
            }

            Parser2.CurrentToken.UpdateEndOfRegion(region);
        }

        internal void Skip()
        {
        }

        /// <summary>
        /// Walks the tree depth first in pre-order: a node's own identifiers come before its
        /// children's, and children are visited in order. The recursion depth equals the tree
        /// depth.
        /// </summary>
        internal static void CollectIdentifiers(IExpression expression, IdentifierCollection identifiers)
        {
            identifiers.AddRange(expression.Identifiers);
            ExpressionCollection expressions = expression.InnerExpressions;
            int totalExpr = expressions.Count;

            for (int i = 0; i < totalExpr; i++)
            {
                CollectIdentifiers(expressions[i], identifiers);
            }
        }

        /// <summary>
        /// A '=' does not end the expression when the parent statement is a Block, For, ForEach,
        /// While or Do. With no parent statement, or any other statement type, '=' ends it, as do
        /// the comma, closing bracket and brace, colon, semicolon, Then and To.
        /// </summary>
        private bool IsExpressionEnd()
        {
            IToken token = Parser2.NextToken;
            if (token.Equals(LexToken.Assign))
            {
                IStatement statement = GetParentStatement();
                if (statement != null)
                {
                    // The parent statement is cast to IBlock to read StatementType; this cast
                    // assumes every statement returned here implements IBlock.
                    switch (((IBlock)statement).StatementType)
                    {
                        case StatementType.Block:
                        {
                            return false;
                        }
                        case StatementType.For:
                        case StatementType.ForEach:
                        case StatementType.While:
                        case StatementType.Do:
                        {
                            return false;
                        }
                    }
                }
            }

            return token.Equals(LexToken.Assign) ||
                   token.Equals(LexToken.Comma) ||
                   token.Equals(LexToken.CloseBracket) ||
                   token.Equals(LexToken.CloseBrace) ||
                   token.Equals(LexToken.Colon) ||
                   token.Equals(LexToken.Semicolon) ||
                   token.Equals(LexToken.Then) ||
                   token.Equals(LexToken.To);
        }

        /// <summary>
        /// Returns true when the next token is an operator or keyword after which the expression
        /// continues, including Not, AddressOf, Is and Delegate; nothing is consumed.
        /// </summary>
        internal bool IsNonTerminatingToken()
        {
            IToken token = Parser2.NextToken;
            return token.Equals(LexToken.Plus) ||
                   token.Equals(LexToken.Minus) ||
                   token.Equals(LexToken.Star) ||
                   token.Equals(LexToken.Slash) ||
                   token.Equals(LexToken.Backslash) ||
                   token.Equals(LexToken.Mod) ||
                   token.Equals(LexToken.Caret) ||
                   token.Equals(LexToken.Assign) ||
                   token.Equals(LexToken.Ampersand) ||
                   token.Equals(LexToken.Not) ||
                   token.Equals(LexToken.LessThan) ||
                   token.Equals(LexToken.GreaterThan) ||
                   token.Equals(LexToken.LessOrEqual) ||
                   token.Equals(LexToken.GreaterOrEqual) ||
                   token.Equals(LexToken.NotEqual) ||
                   token.Equals(LexToken.And) ||
                   token.Equals(LexToken.Or) ||
                   token.Equals(LexToken.Xor) ||
                   token.Equals(LexToken.AndAlso) ||
                   token.Equals(LexToken.OrElse) ||
                   token.Equals(LexToken.AddressOf) ||
                   token.Equals(LexToken.Is) ||
                   token.Equals(LexToken.Delegate);
        }

        /// <summary>
        /// Only +, ~ and - count as unary operators here; Not and AddressOf are handled as primary
        /// forms in ParsePrimaryExpression instead.
        /// </summary>
        internal bool IsUnaryOperatorNext()
        {
            IToken token = Parser2.NextToken;
            return token.Equals(LexToken.Plus) ||
                   token.Equals(LexToken.Tilde) ||
                   token.Equals(LexToken.Minus);
        }
    }
}
