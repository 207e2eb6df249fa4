/*
 * Supplies the tables and small helpers that ExpressionParser3 relies on while parsing
 * expressions. It gives a numeric precedence for each token kind, a pair of associativity checks,
 * and a test for which checkpoint node types count as expressions. It also has a token look-ahead
 * that recognises a lambda head, and overloads that build BinaryNode source spans from tokens or
 * nodes. The precedence and associativity switches are kept in step: the kinds ranked 2 are
 * exactly the kinds IsRightAssociative accepts and IsLeftAssociative rejects.
 */
namespace Parsing
{
    internal sealed partial class ExpressionParser3
    {
        /// <summary>
        ///     Determines wether the token kind groups to the right.
        /// </summary>
        /// <param name="kind"> The token kind. </param>
        /// <returns>
        ///     <see langword="true"/> if <paramref name="kind"/> groups to the
        ///     right; otherwise <see langword="false"/>.
        /// </returns>
        private bool IsRightAssociative(Token3.TokenKind kind)
        {
            // Only Pipe and the assignment kinds group right, and these are the same kinds
            // GetPrecedence ranks at 2, so right grouping covers that whole tier and nothing else.
            switch (kind)
            {
                case Token3.TokenKind.Pipe:
                case Token3.TokenKind.Assign:
                case Token3.TokenKind.AddAssign:
                case Token3.TokenKind.SubtractAssign:
                case Token3.TokenKind.MultiplyAssign:
                case Token3.TokenKind.DivideAssign:
                case Token3.TokenKind.ModuloAssign:
                case Token3.TokenKind.AndAssign:
                case Token3.TokenKind.OrAssign:
                case Token3.TokenKind.XorAssign:
                case Token3.TokenKind.ShiftLeftAssign:
                case Token3.TokenKind.ShiftRightAssign:
                    return true;

                // Power is named here but returns the same false as the default, and GetPrecedence
                // puts it at 13 beside Dot and Increment.
                case Token3.TokenKind.Power:
                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        ///     Determines wether the token kind groups to the left.
        /// </summary>
        /// <param name="kind"> The token kind. </param>
        /// <returns>
        ///     <see langword="true"/> if <paramref name="kind"/> groups to the
        ///     left; otherwise <see langword="false"/>.
        /// </returns>
        private bool IsLeftAssociative(Token3.TokenKind kind)
        {
            // For every kind this returns the opposite of IsRightAssociative: the false list below
            // matches that method's true list case for case, and any other kind, listed or not,
            // yields true.
            switch (kind)
            {
                case Token3.TokenKind.Comma:
                case Token3.TokenKind.Equal:
                case Token3.TokenKind.Arrow:
                case Token3.TokenKind.NotEqual:
                case Token3.TokenKind.Is:
                case Token3.TokenKind.Less:
                case Token3.TokenKind.Greater:
                case Token3.TokenKind.LessOrEqual:
                case Token3.TokenKind.GreaterOrEqual:
                case Token3.TokenKind.Multiply:
                case Token3.TokenKind.Divide:
                case Token3.TokenKind.Dot:
                case Token3.TokenKind.Increment:
                case Token3.TokenKind.BitwiseAnd:
                case Token3.TokenKind.BitwiseOr:
                case Token3.TokenKind.BitwiseXor:
                case Token3.TokenKind.LogicalAnd:
                case Token3.TokenKind.LogicalOr:
                case Token3.TokenKind.Question:
                case Token3.TokenKind.Power:
                case Token3.TokenKind.Else:
                case Token3.TokenKind.As:
                // Operand and punctuation kinds such as Identifier and Semicolon also answer true
                // here, even though GetPrecedence gives them -1.
                case Token3.TokenKind.Identifier:
                case Token3.TokenKind.Number:
                case Token3.TokenKind.Add:
                case Token3.TokenKind.Subtract:
                case Token3.TokenKind.Concat:
                case Token3.TokenKind.StringLiteral:
                case Token3.TokenKind.CharLiteral:
                case Token3.TokenKind.Keyword:
                case Token3.TokenKind.OpenBracket:
                case Token3.TokenKind.CloseBracket:
                case Token3.TokenKind.OpenBrace:
                case Token3.TokenKind.CloseBrace:
                case Token3.TokenKind.Semicolon:
                case Token3.TokenKind.Not:
                case Token3.TokenKind.Tilde:
                case Token3.TokenKind.Loop:
                case Token3.TokenKind.If:
                case Token3.TokenKind.Then:
                case Token3.TokenKind.End:
                case Token3.TokenKind.Unknown:
                    return true;

                case Token3.TokenKind.Pipe:
                case Token3.TokenKind.Assign:
                case Token3.TokenKind.AddAssign:
                case Token3.TokenKind.SubtractAssign:
                case Token3.TokenKind.MultiplyAssign:
                case Token3.TokenKind.DivideAssign:
                case Token3.TokenKind.ModuloAssign:
                case Token3.TokenKind.AndAssign:
                case Token3.TokenKind.OrAssign:
                case Token3.TokenKind.XorAssign:
                case Token3.TokenKind.ShiftLeftAssign:
                case Token3.TokenKind.ShiftRightAssign:
                    return false;

                default:
                    return true;
            }
        }

        /// <summary>
        ///     Determines wether the checkpoint refers to an expression node.
        /// </summary>
        /// <param name="checkpoint"> The checkpoint. </param>
        /// <returns>
        ///     <see langword="true"/> if <paramref name="checkpoint"/> refers
        ///     to an expression node; otherwise <see langword="false"/>.
        /// </returns>
        private bool IsExpressionNode(Checkpoint checkpoint)
        {
            // Assignment, Declaration and Block are rejected explicitly, and any NodeType named in
            // neither list is also treated as not an expression.
            switch (checkpoint.Type)
            {
                case Checkpoint.NodeType.Literal:
                case Checkpoint.NodeType.Name:
                case Checkpoint.NodeType.MemberAccess:
                case Checkpoint.NodeType.Invocation:
                case Checkpoint.NodeType.ElementAccess:
                case Checkpoint.NodeType.Unary:
                case Checkpoint.NodeType.Binary:
                case Checkpoint.NodeType.Conditional:
                case Checkpoint.NodeType.Cast:
                case Checkpoint.NodeType.Lambda:
                case Checkpoint.NodeType.ObjectCreation:
                case Checkpoint.NodeType.ArrayCreation:
                case Checkpoint.NodeType.TypeOf:
                case Checkpoint.NodeType.Default:
                case Checkpoint.NodeType.Parenthesized:
                    return true;

                case Checkpoint.NodeType.Assignment:
                case Checkpoint.NodeType.Declaration:
                case Checkpoint.NodeType.Block:
                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        ///     Determines wether the tokens starting at the current one form
        ///     the head of a lambda expression.
        /// </summary>
        /// <returns>
        ///     <see langword="true"/> if a lambda expression starts here;
        ///     otherwise <see langword="false"/>.
        /// </returns>
        private bool LooksLikeLambda()
        {
            // Walks forward from the current token with NextAfter. An optional leading Colon marks
            // an enclosed head, then a run of Open2 tokens is scanned, and the head counts as a
            // lambda only if it ends in Pipe directly followed by Arrow.
            Token3 token = CurrentToken();
            bool enclosed = false;

            // A Colon switches on enclosed mode, which permits several Comma-separated entries and
            // lets a Close stand before the Pipe.
            if (token.Kind == Token3.TokenKind.Colon)
            {
                token = NextAfter(token);
                enclosed = true;
            }

            // Each pass consumes one Open2, possibly a skipped Pipe pair, and at most one
            // following Comma; the loop stops at the first token that is not Open2.
            while (token.Kind == Token3.TokenKind.Open2)
            {
                token = NextAfter(token);

                // Inside an enclosed head, a Pipe not followed by Arrow is skipped together with
                // the token after it, so the scan resumes two tokens further on.
                if (enclosed && token.Kind == Token3.TokenKind.Pipe)
                {
                    if (NextAfter(token).Kind != Token3.TokenKind.Arrow)
                    {
                        token = NextAfter(token);
                        token = NextAfter(token);
                    }
                }

                // Without a Colon only one entry is allowed, so Open2, Comma returns false at
                // once. Enclosed example: Colon, Open2, Comma, Open2, Close, Pipe, Arrow passes
                // the Comma, ends the loop on Close, skips it and returns true.
                if (token.Kind == Token3.TokenKind.Comma)
                {
                    token = NextAfter(token);
                    if (!enclosed)
                    {
                        return false;
                    }
                }
            }

            // The Close is skipped only in enclosed mode; unenclosed, a Close here reaches the
            // Pipe test and fails.
            if (enclosed && token.Kind == Token3.TokenKind.Close)
            {
                token = NextAfter(token);
            }

            // Both Pipe and the Arrow right after it are required. Unenclosed example: Open2,
            // Pipe, Arrow leaves the loop on Pipe and returns true.
            if (token.Kind == Token3.TokenKind.Pipe)
            {
                if (NextAfter(token).Kind == Token3.TokenKind.Arrow)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Spans from the first character of start to just past end: the end column and end offset
        /// both add end.GetLength(), so an end token at column 5 with length 3 gives end column 8.
        /// </summary>
        private BinaryNode CreateNode(Token3 start, Token3 end)
        {
            return new BinaryNode(start.Line, start.Column, end.Line, end.Column + end.GetLength(), start.Offset, end.Offset + end.GetLength());
        }

        /// <summary>
        /// Reuses the stored bounds of both nodes, so the result covers the beginning of start
        /// through the end of end.
        /// </summary>
        private BinaryNode CreateNode(BinaryNode start, BinaryNode end)
        {
            return new BinaryNode(start.GetStartLine(), start.GetStartColumn(), end.GetEndLine(), end.GetEndColumn(), start.GetStartOffset(), end.GetEndOffset());
        }

        /// <summary>
        /// The start line, column and offset come straight from the token, and the end bounds come
        /// from the node's stored end.
        /// </summary>
        private BinaryNode CreateNode(Token3 start, BinaryNode end)
        {
            return new BinaryNode(start.Line, start.Column, end.GetEndLine(), end.GetEndColumn(), start.Offset, end.GetEndOffset());
        }

        /// <summary>
        /// A lone token spans exactly itself, with start and end both taken from it.
        /// </summary>
        private BinaryNode CreateNode(Token3 token)
        {
            return CreateNode(token, token);
        }

        /// <summary>
        ///     Gets the binding precedence of a token kind.
        /// </summary>
        /// <param name="kind"> The token kind. </param>
        /// <returns>
        ///     The precedence, or -1 if <paramref name="kind"/> is not an
        ///     operator.
        /// </returns>
        private int GetPrecedence(Token3.TokenKind kind)
        {
            // Ranks run from Comma at 1 up to Dot, Increment and Power at 13. In between are 2 for
            // Pipe and assignments, 3 Question, 4 LogicalOr, 5 LogicalAnd, 6 BitwiseOr, 7
            // BitwiseXor, 8 BitwiseAnd, 9 relational, 10 the Equal group, 11 Add, Subtract and
            // Concat, and 12 Multiply and Divide. The cases are not in numeric order.
            switch (kind)
            {
                case Token3.TokenKind.Comma:
                    return 1;

                // Else, As, Arrow and Is share the Equal tier at 10, which is one above the
                // relational tier at 9.
                case Token3.TokenKind.Equal:
                case Token3.TokenKind.Arrow:
                case Token3.TokenKind.NotEqual:
                case Token3.TokenKind.Is:
                case Token3.TokenKind.Else:
                case Token3.TokenKind.As:
                    return 10;

                case Token3.TokenKind.Less:
                case Token3.TokenKind.Greater:
                case Token3.TokenKind.LessOrEqual:
                case Token3.TokenKind.GreaterOrEqual:
                    return 9;

                case Token3.TokenKind.Multiply:
                case Token3.TokenKind.Divide:
                    return 12;

                case Token3.TokenKind.Dot:
                case Token3.TokenKind.Increment:
                case Token3.TokenKind.Power:
                    return 13;

                // Operands, brackets and keywords get -1, the same value as the default, marking
                // them as non-operators.
                case Token3.TokenKind.Identifier:
                case Token3.TokenKind.Number:
                case Token3.TokenKind.StringLiteral:
                case Token3.TokenKind.CharLiteral:
                case Token3.TokenKind.Keyword:
                case Token3.TokenKind.OpenBracket:
                case Token3.TokenKind.CloseBracket:
                case Token3.TokenKind.OpenBrace:
                case Token3.TokenKind.CloseBrace:
                case Token3.TokenKind.Semicolon:
                case Token3.TokenKind.Not:
                case Token3.TokenKind.Tilde:
                case Token3.TokenKind.Loop:
                case Token3.TokenKind.If:
                case Token3.TokenKind.Then:
                case Token3.TokenKind.End:
                case Token3.TokenKind.Unknown:
                    return -1;

                case Token3.TokenKind.Add:
                case Token3.TokenKind.Subtract:
                case Token3.TokenKind.Concat:
                    return 11;

                case Token3.TokenKind.BitwiseAnd:
                    return 8;

                case Token3.TokenKind.BitwiseOr:
                    return 6;

                case Token3.TokenKind.BitwiseXor:
                    return 7;

                case Token3.TokenKind.LogicalAnd:
                    return 5;

                case Token3.TokenKind.LogicalOr:
                    return 4;

                case Token3.TokenKind.Question:
                    return 3;

                // This tier is exactly the set IsRightAssociative accepts; changing one list
                // without the other would let precedence and grouping disagree.
                case Token3.TokenKind.Pipe:
                case Token3.TokenKind.Assign:
                case Token3.TokenKind.AddAssign:
                case Token3.TokenKind.SubtractAssign:
                case Token3.TokenKind.MultiplyAssign:
                case Token3.TokenKind.DivideAssign:
                case Token3.TokenKind.ModuloAssign:
                case Token3.TokenKind.AndAssign:
                case Token3.TokenKind.OrAssign:
                case Token3.TokenKind.XorAssign:
                case Token3.TokenKind.ShiftLeftAssign:
                case Token3.TokenKind.ShiftRightAssign:
                    return 2;

                default:
                    return -1;
            }
        }
    }
}
