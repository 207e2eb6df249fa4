/*
 * Builds expression tree nodes from a token stream by recursive descent with precedence climbing.
 * ParseBinary reads one operand with its prefix operators, then loops over calls, indexers and
 * member access, takes at most one postfix increment or decrement, and then folds in binary and
 * conditional operators whose precedence reaches the level argument, recursing with each
 * operator's own precedence for its right side. The object and array literal helpers call back
 * into ParseBinary for each value. All three methods share one token cursor, which Advance and
 * Expect move forward. Errors are recorded through MarkPending and come back as error nodes
 * instead of exceptions, so parsing can go on after them.
 */
using System.Collections.Generic;

namespace Parsing
{
    internal sealed partial class ExpressionParser3
    {
        /// <summary>
        ///     Parses an operand together with its prefix and postfix operators, followed by all
        ///     binary and conditional operators whose precedence is not lower than the given level.
        /// </summary>
        /// <param name="level">minimum operator precedence that is parsed</param>
        /// <param name="allowElse">false if an Else token ends the expression</param>
        /// <param name="lineSensitive">true if a line break before ++ or -- ends the expression</param>
        /// <returns>the parsed expression node</returns>
        private Checkpoint ParseBinary(int level, bool allowElse, bool lineSensitive)
        {
            Checkpoint result;
            // The first token is kept so that every node built below, including calls and indexers
            // chained onto the operand, gets a span that starts at the beginning of the whole
            // expression.
            Token3 start = CurrentToken();

            // operand and prefix operators
            switch (CurrentTokenKind())
            {
                // Prefix operators parse their operand at level StateFourteen, so operators below
                // that level stay out of the operand and are handled by the postfix and binary
                // steps of this same call.
                case Token3.TokenKind.Plus:
                case Token3.TokenKind.Minus:
                case Token3.TokenKind.Not:
                case Token3.TokenKind.BitwiseNot:
                case Token3.TokenKind.TypeOf:
                case Token3.TokenKind.Increment:
                case Token3.TokenKind.Decrement:
                case Token3.TokenKind.Void:
                case Token3.TokenKind.Delete:
                    {
                        Token3 operatorToken = CurrentToken();
                        Advance();
                        Checkpoint operand = ParseBinary(StateFourteen, allowElse, lineSensitive);
                        result = new ExpressionWrapper(operand, ClassifyToken(operatorToken.Kind),
                            CreateSpan(start, operand.Span));
                        break;
                    }

                // An unresolved symbol returns at once with an error node, so none of the postfix
                // or binary steps run for it.
                case Token3.TokenKind.SymbolReference:
                    {
                        Symbol symbol = builder.ResolveSymbol(CurrentToken());
                        if (symbol == null)
                        {
                            return CreateErrorNode(ErrorKind.UnresolvedSymbol);
                        }
                        // Stores the resolved symbol in the shared current field before the token
                        // is consumed.
                        current = symbol;
                        result = new SourceSymbolReference(symbol.Name, symbol.Value, CreateSpan(symbol));
                        Advance();
                        break;
                    }

                case Token3.TokenKind.Begin2:
                    result = ParseObjectLiteral(start, lineSensitive);
                    break;

                // A Colon token either starts a function, when IsFunctionAhead says so, or opens a
                // parenthesized expression that must end with a Close token.
                case Token3.TokenKind.Colon:
                    if (IsFunctionAhead())
                    {
                        result = new SourceFunctionDefinition(ParseTail());
                        break;
                    }
                    Advance();
                    // Inside the delimiters the level drops to 0 and Else is allowed again,
                    // because the closing token bounds the inner expression. The span is taken
                    // before Expect consumes the closer, so it includes the closer.
                    result = new ExpressionWrapper(ParseBinary(0, true, lineSensitive), Checkpoint.NodeType.Parenthesized,
                        CreateSpan(start, CurrentToken()));
                    Expect(Token3.TokenKind.Close);
                    break;

                case Token3.TokenKind.OpenBracket:
                    result = ParseArrayLiteral(start, lineSensitive);
                    break;

                case Token3.TokenKind.End:
                    result = new SourceFunctionDefinition(ParseSection(false));
                    break;

                case Token3.TokenKind.New:
                    {
                        Advance();
                        // Parsing the target at level StateFifteen makes the loop below return
                        // before it consumes a Colon as a call. The argument block after the
                        // target is then left for the new expression.
                        Checkpoint target = ParseBinary(StateFifteen, allowElse, lineSensitive);
                        // Without an argument block, an empty Block is used whose span is just the
                        // current token, so the new expression's span ends there.
                        Block arguments = CurrentTokenKind() != Token3.TokenKind.Colon
                            ? new Block(new List<ParamItem>(), CreateSpan(CurrentToken(), CurrentToken()))
                            : ParseBlock(lineSensitive);
                        result = new SourceUnaryExpression(target, arguments, Checkpoint.NodeType.New,
                            CreateSpan(start, arguments.Span));
                        break;
                    }

                case Token3.TokenKind.This:
                    result = new Checkpoint(Checkpoint.NodeType.This, CreateSpan(start));
                    Advance();
                    break;

                case Token3.TokenKind.Null:
                    result = new SourceNullLiteral(CreateSpan(CurrentToken()));
                    Advance();
                    break;

                case Token3.TokenKind.Super:
                    result = new Checkpoint(Checkpoint.NodeType.Super, CreateSpan(start));
                    Advance();
                    break;

                case Token3.TokenKind.Undefined:
                    result = new Checkpoint(Checkpoint.NodeType.Undefined, CreateSpan(start));
                    Advance();
                    break;

                case Token3.TokenKind.String:
                    result = new SourceConstant(((StringToken)CurrentToken()).Text, CreateSpan(start));
                    Advance();
                    break;

                case Token3.TokenKind.Boolean:
                    result = new SourceBooleanLiteral(((BoolToken)CurrentToken()).Value, CreateSpan(start));
                    Advance();
                    break;

                case Token3.TokenKind.Char:
                    result = new SourceCharLiteral(((CharToken)CurrentToken()).Value, CreateSpan(start));
                    Advance();
                    break;

                case Token3.TokenKind.Number:
                    {
                        NumberToken number = (NumberToken)CurrentToken();
                        result = new SourceLiteral(number.Value, number.Text, CreateSpan(start));
                        Advance();
                        break;
                    }

                case Token3.TokenKind.Open2:
                    {
                        Identifier name = ((IdentifierToken)CurrentToken()).Text;
                        // Identifiers are compared by reference, so only the exact Identifier
                        // instances held in argumentsName and evalName set these flags.
                        if (ReferenceEquals(name, argumentsName))
                        {
                            context.UsesArguments = true;
                        }
                        else if (ReferenceEquals(name, evalName))
                        {
                            context.UsesEval = true;
                        }

                        // When IsFunctionAhead holds, the identifier token is not consumed here,
                        // and ParseTail starts from it.
                        if (IsFunctionAhead())
                        {
                            result = new SourceFunctionDefinition(ParseTail());
                        }
                        else
                        {
                            result = new SourceNamedValue(name, CreateSpan(start));
                            Advance();
                        }
                        break;
                    }

                // The unexpected token is not consumed, so the caller still sees it after the
                // error node is returned.
                default:
                    return CreateErrorNode(ErrorKind.UnexpectedToken);
            }

            // calls, indexers and member access
            bool done = false;
            // Each pass wraps the previous result, so a chain such as a.b[c](d) nests left to
            // right as Call(Index(Member(a, b), c), d), and each node's span starts at start.
            do
            {
                switch (CurrentTokenKind())
                {
                    case Token3.TokenKind.Colon:
                        {
                            // Returning here skips the postfix and binary steps. This lets a
                            // caller at level StateFifteen or higher, such as the new operand,
                            // take the Colon itself.
                            if (StateFifteen <= level)
                            {
                                return result;
                            }
                            Block arguments = ParseBlock(lineSensitive);
                            result = new SourceUnaryExpression(result, arguments, Checkpoint.NodeType.Call,
                                CreateSpan(start, arguments.Span));
                            break;
                        }

                    case Token3.TokenKind.OpenBracket:
                        {
                            Token3 openToken = CurrentToken();
                            Advance();
                            // The index is parsed at level 0 with Else allowed, because the
                            // closing bracket ends it.
                            Checkpoint index = ParseBinary(0, true, lineSensitive);
                            result = new SourceRangeExpression(result, index, CreateSpan(start, CurrentToken()),
                                CreateLocation(openToken));
                            Expect(Token3.TokenKind.CloseBracket);
                            break;
                        }

                    case Token3.TokenKind.Dot:
                        {
                            Token3 dotToken = CurrentToken();
                            Advance();
                            // When no identifier follows the dot, a pending error is recorded and
                            // a reference with a null member is built. The current token is not
                            // consumed in that case, so the loop looks at it again.
                            if (CurrentTokenKind() != Token3.TokenKind.Open2)
                            {
                                MarkPending(ErrorKind.ExpectedToken);
                                result = new SourceVariableReference(result, null, CreateSpan(start, CurrentToken()),
                                    CreateLocation(dotToken), CreateLocation(CurrentToken()));
                            }
                            else
                            {
                                Identifier member = ((IdentifierToken)CurrentToken()).Text;
                                result = new SourceVariableReference(result, member, CreateSpan(start, CurrentToken()),
                                    CreateLocation(dotToken), CreateLocation(CurrentToken()));
                                Advance();
                            }
                            break;
                        }

                    default:
                        done = true;
                        break;
                }
            } while (!done);

            // postfix increment and decrement
            switch (CurrentTokenKind())
            {
                // Only one postfix operator is taken. After it, control goes straight to the
                // binary operator loop.
                case Token3.TokenKind.Increment:
                    if (CurrentToken().IsAfterLineBreak() & lineSensitive)
                    {
                        // The token is left for the caller, so the ++ or -- after the line
                        // break starts the next expression as its prefix operator.
                        return result;
                    }
                    result = new ExpressionWrapper(result, Checkpoint.NodeType.PostIncrement,
                        CreateSpan(start, CurrentToken()));
                    Advance();
                    break;

                case Token3.TokenKind.Decrement:
                    if (CurrentToken().IsAfterLineBreak() & lineSensitive)
                    {
                        return result;
                    }
                    result = new ExpressionWrapper(result, Checkpoint.NodeType.PostDecrement,
                        CreateSpan(start, CurrentToken()));
                    Advance();
                    break;
            }

            // binary and conditional operators
            while (true)
            {
                // Precedence climbing stops at any token whose precedence is below level, and that
                // token is left for an outer call.
                int precedence = GetPrecedence(CurrentTokenKind());
                if (precedence < level)
                {
                    break;
                }
                // At equal precedence, a left-associative operator ends this call, so a - b - c
                // becomes (a - b) - c: the inner call for b stops at the second minus. An operator
                // that is not left-associative keeps going, so a = b = c becomes a = (b = c).
                if (precedence == level && IsLeftAssociative(CurrentTokenKind()))
                {
                    break;
                }
                // With allowElse false, an Else token ends the expression even when its precedence
                // would let it continue.
                if (CurrentTokenKind() == Token3.TokenKind.Else && !allowElse)
                {
                    break;
                }

                Token3 operatorToken = CurrentToken();
                if (CurrentTokenKind() != Token3.TokenKind.Conditional)
                {
                    Advance();
                    // The target is checked only after the operator is consumed and before the
                    // right side is parsed. The left operand is already complete at that point.
                    if (IsAssignmentOperator(operatorToken.Kind))
                    {
                        CheckAssignmentTarget(result);
                    }
                    // The right operand is parsed at the operator's own precedence, which together
                    // with the associativity check above sets the grouping.
                    Checkpoint right = ParseBinary(precedence, allowElse, lineSensitive);
                    result = new SourceBinaryExpression(result, right, ConvertTokenKind(operatorToken.Kind),
                        CreateSpan(result.Span, right.Span), CreateLocation(operatorToken));
                }
                else
                {
                    Advance();
                    // Both branches are parsed at level 1 and must be split by a PairSeparator
                    // token. The conditional node's span runs from start to the end of the false
                    // branch.
                    Checkpoint whenTrue = ParseBinary(1, allowElse, lineSensitive);
                    Token3 separatorToken = CurrentToken();
                    Expect(Token3.TokenKind.PairSeparator);
                    Checkpoint whenFalse = ParseBinary(1, allowElse, lineSensitive);
                    result = new SourceConditionalExpression(result, whenTrue, whenFalse, Checkpoint.NodeType.Conditional,
                        CreateSpan(start, whenFalse.Span), CreateLocation(operatorToken), CreateLocation(separatorToken));
                }
            }

            // The loop only ends through one of its break checks, so the result may have absorbed
            // any number of operators.
            return result;
        }

        /// <summary>
        ///     Parses an object literal starting at the current opening token.
        /// </summary>
        private Checkpoint ParseObjectLiteral(Token3 start, bool lineSensitive)
        {
            List<Argument2> properties = new List<Argument2>();
            // This peeks at the token after the opener without consuming it. If that token is the
            // closing Separator, the literal is empty: a single Advance moves onto the closer, and
            // Expect then consumes it.
            if (NextAfter(CurrentToken()).Kind != Token3.TokenKind.Separator)
            {
                do
                {
                    // Each pass first consumes the opener or the previous comma, so for { a: 1, b:
                    // 2 } the loop runs twice and stops at the closing Separator.
                    Advance();
                    Checkpoint key;
                    switch (CurrentTokenKind())
                    {
                        case Token3.TokenKind.String:
                            key = new SourceConstant(((StringToken)CurrentToken()).Text, CreateSpan(start));
                            Advance();
                            break;

                        case Token3.TokenKind.Number:
                            {
                                NumberToken number = (NumberToken)CurrentToken();
                                key = new SourceLiteral(number.Value, number.Text, CreateSpan(start));
                                Advance();
                                break;
                            }

                        case Token3.TokenKind.Open2:
                            key = new SourceNamedValue(((IdentifierToken)CurrentToken()).Text, CreateSpan(start));
                            Advance();
                            break;

                        // An unsupported key token is not consumed, so the Expect below reports it
                        // where a pair separator was expected.
                        default:
                            key = CreateErrorNode(ErrorKind.UnexpectedToken);
                            break;
                    }

                    Token3 separatorToken = CurrentToken();
                    Expect(Token3.TokenKind.PairSeparator);
                    // Property values are parsed at level 1, the same level used for conditional
                    // branches and array elements, with Else allowed.
                    Checkpoint value = ParseBinary(1, true, lineSensitive);
                    // The second location records the token after the value, which is either the
                    // comma before the next property or the closer.
                    properties.Add(new Argument2(key, value, CreateLocation(separatorToken), CreateLocation(CurrentToken())));
                } while (CurrentTokenKind() == Token3.TokenKind.Comma);
            }
            else
            {
                Advance();
            }

            // The span is taken while the closer is still current, so it covers the whole literal.
            Checkpoint result = new SourceObjectLiteral(properties, CreateSpan(start, CurrentToken()));
            Expect(Token3.TokenKind.Separator);
            return result;
        }

        /// <summary>
        ///     Parses an array literal starting at the current opening bracket.
        /// </summary>
        private Checkpoint ParseArrayLiteral(Token3 start, bool lineSensitive)
        {
            List<ParamItem> items = new List<ParamItem>();
            bool first = true;
            do
            {
                // Each pass consumes the opening bracket or the previous comma before it looks at
                // the element.
                Advance();
                if (CurrentTokenKind() == Token3.TokenKind.CloseBracket)
                {
                    // a trailing comma adds an empty element unless parsing is strict
                    if (!first && !strict)
                    {
                        // For example, [1,] gives two items, 1 and a null element, when not
                        // strict, and one item when strict. An empty [] gives none, because first
                        // is still true.
                        items.Add(new ParamItem(null, CreateLocation(CurrentToken())));
                    }
                    break;
                }

                Checkpoint element = null;
                // A comma right after the opener or after another comma leaves element null, so
                // [1,,2] gives three items with a null hole in the middle.
                if (CurrentTokenKind() != Token3.TokenKind.Comma)
                {
                    element = ParseBinary(1, true, lineSensitive);
                }
                // Each item records the token after it, which is the following comma or the
                // closing bracket.
                items.Add(new ParamItem(element, CreateLocation(CurrentToken())));
                first = false;
            } while (CurrentTokenKind() == Token3.TokenKind.Comma);

            // As with objects, the span includes the closing bracket because it is still current
            // at this point.
            Checkpoint result = new SourceArrayLiteral(items, CreateSpan(start, CurrentToken()));
            Expect(Token3.TokenKind.CloseBracket);
            return result;
        }

        /// <summary>
        ///     Records the error and returns an error node for the current token.
        /// </summary>
        private Checkpoint CreateErrorNode(ErrorKind kind)
        {
            MarkPending(kind);
            // The error node spans the current token, which is not consumed here. Each caller
            // decides whether to skip it or leave it for the tokens that follow.
            return new Checkpoint(Checkpoint.NodeType.Error, CreateSpan(CurrentToken()));
        }
    }
}
