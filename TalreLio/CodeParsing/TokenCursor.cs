namespace CodeParsing
{
    internal sealed partial class TokenCursor
    {
        private void TryAdvance()
        {
            // && binds tighter than ||, so a LineComment or BlockComment cursor advances even when HasNext()
            // is false, while any other kind needs HasNext() and must not be EndOfInput.
            if (current.HasNext() && current.Type != Lexicon.Kind.EndOfInput || (current.Type == Lexicon.Kind.LineComment || current.Type == Lexicon.Kind.BlockComment))
                Advance();
        }

        private void Advance()
        {
            current = current.Next();
        }

        /// <summary>
        /// Only the twelve kinds listed here count as primary. Divide and every other kind return
        /// false.
        /// </summary>
        private bool IsPrimary(Lexicon.Kind kind)
        {
            switch (kind)
            {
                case Lexicon.Kind.Assign:
                case Lexicon.Kind.AddAssign:
                case Lexicon.Kind.SubtractAssign:
                case Lexicon.Kind.MultiplyAssign:
                case Lexicon.Kind.ModuloAssign:
                case Lexicon.Kind.ShiftLeftAssign:
                case Lexicon.Kind.ShiftRightAssign:
                case Lexicon.Kind.UnsignedShiftRightAssign:
                case Lexicon.Kind.BitwiseAndAssign:
                case Lexicon.Kind.BitwiseOrAssign:
                case Lexicon.Kind.BitwiseXorAssign:
                case Lexicon.Kind.DivideAssign:
                    return true;
                case Lexicon.Kind.Divide:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// This is the exact complement of IsPrimary. The twelve primary kinds return false, and
        /// every other kind returns true, including kinds not listed at all.
        /// </summary>
        private bool IsNonPrimary(Lexicon.Kind kind)
        {
            switch (kind)
            {
                case Lexicon.Kind.Comma:
                case Lexicon.Kind.LessThan:
                case Lexicon.Kind.GreaterThan:
                case Lexicon.Kind.LessThanOrEqual:
                case Lexicon.Kind.GreaterThanOrEqual:
                case Lexicon.Kind.Equal:
                case Lexicon.Kind.NotEqual:
                case Lexicon.Kind.StrictEqual:
                case Lexicon.Kind.StrictNotEqual:
                case Lexicon.Kind.Plus:
                case Lexicon.Kind.Minus:
                case Lexicon.Kind.Multiply:
                case Lexicon.Kind.Modulo:
                case Lexicon.Kind.BitwiseAnd:
                case Lexicon.Kind.BitwiseOr:
                case Lexicon.Kind.BitwiseXor:
                case Lexicon.Kind.LogicalAnd:
                case Lexicon.Kind.LogicalOr:
                case Lexicon.Kind.Question:
                case Lexicon.Kind.Divide:
                case Lexicon.Kind.Kind69:
                case Lexicon.Kind.Kind55:
                    return true;
                case Lexicon.Kind.Not:
                case Lexicon.Kind.BitwiseNot:
                case Lexicon.Kind.ShiftLeft:
                case Lexicon.Kind.ShiftRight:
                case Lexicon.Kind.UnsignedShiftRight:
                case Lexicon.Kind.Kind26:
                case Lexicon.Kind.Kind25:
                case Lexicon.Kind.Increment:
                case Lexicon.Kind.Decrement:
                case Lexicon.Kind.Arrow:
                case Lexicon.Kind.Kind75:
                case Lexicon.Kind.Kind76:
                case Lexicon.Kind.Kind77:
                case Lexicon.Kind.Kind18:
                case Lexicon.Kind.Kind78:
                case Lexicon.Kind.Kind79:
                case Lexicon.Kind.Kind80:
                case Lexicon.Kind.Kind81:
                case Lexicon.Kind.Kind82:
                case Lexicon.Kind.Kind83:
                    return true;
                case Lexicon.Kind.Assign:
                case Lexicon.Kind.AddAssign:
                case Lexicon.Kind.SubtractAssign:
                case Lexicon.Kind.MultiplyAssign:
                case Lexicon.Kind.ModuloAssign:
                case Lexicon.Kind.ShiftLeftAssign:
                case Lexicon.Kind.ShiftRightAssign:
                case Lexicon.Kind.UnsignedShiftRightAssign:
                case Lexicon.Kind.BitwiseAndAssign:
                case Lexicon.Kind.BitwiseOrAssign:
                case Lexicon.Kind.BitwiseXorAssign:
                case Lexicon.Kind.DivideAssign:
                    return false;
                default:
                    return true;
            }
        }


        /// <summary>
        /// The accepted kinds are listed explicitly. NumberLiteral, Kind7, Kind8 and any unlisted kind are
        /// rejected.
        /// </summary>
        private bool IsSupportedToken(Token3 token )
        {
            switch (token.Kind)
            {
                case Token3.TokenKind.Kind0:
                case Token3.TokenKind.Kind1:
                case Token3.TokenKind.Kind2:
                case Token3.TokenKind.Kind3:
                case Token3.TokenKind.Identifier:
                case Token3.TokenKind.StringLiteral:
                case Token3.TokenKind.MemberAccess:
                case Token3.TokenKind.Sequence:
                case Token3.TokenKind.BinaryOperator:
                case Token3.TokenKind.Kind12:
                case Token3.TokenKind.Kind13:
                case Token3.TokenKind.UnaryOperator:
                case Token3.TokenKind.ObjectLiteral:
                case Token3.TokenKind.New:
                case Token3.TokenKind.Function:
                    return true;
                case Token3.TokenKind.NumberLiteral:
                case Token3.TokenKind.Kind7:
                case Token3.TokenKind.Kind8:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Decides whether a declaration pattern starts at the lookahead position, walking a local
        /// lexeme copy with NextOf. The result is true only when the walk ends on an Assign directly
        /// followed by a GreaterThan.
        /// </summary>
        private bool IsDeclarationAhead()
        {
            Lexicon lexeme = PeekStart();
            bool hasPrefix = false;
            // A leading Kind84 sets hasPrefix, which relaxes the rules inside the loop and allows
            // the Kind85 skip below.
            if (lexeme.Type == Lexicon.Kind.Kind84)
            {
                lexeme = NextOf(lexeme);
                hasPrefix = true;
            }

            // Each pass consumes one Dot plus whatever follows it. The loop ends at the first
            // lexeme that is not Dot.
            while (lexeme.Type == Lexicon.Kind.Dot)
            {
                lexeme = NextOf(lexeme);

                // With the prefix, an Assign not followed by a GreaterThan is stepped over together with
                // the lexeme after it, two lexemes in total. An Assign that is followed by a GreaterThan
                // is left in place for the final test.
                if (hasPrefix && lexeme.Type == Lexicon.Kind.Assign)
                {
                    if (NextOf(lexeme).Type != Lexicon.Kind.GreaterThan)
                    {
                        lexeme = NextOf(lexeme);
                        lexeme = NextOf(lexeme);
                    }
                }

                // Comma is consumed here. Without the prefix its appearance rules out a
                // declaration at once.
                if (lexeme.Type == Lexicon.Kind.Comma)
                {
                    lexeme = NextOf(lexeme);

                    if (!hasPrefix)
                        return false;
                }
            }

            if (hasPrefix && lexeme.Type == Lexicon.Kind.Kind85)
                lexeme = NextOf(lexeme);

            if (lexeme.Type == Lexicon.Kind.Assign)
            {
                if (NextOf(lexeme).Type == Lexicon.Kind.GreaterThan)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The end position is the last lexeme's start plus its span. For example, a last lexeme at
        /// column 10 with span 3 gives end column 13, and offset 40 with span 3 gives end offset
        /// 43.
        /// </summary>
        private Bounds Span(Lexicon first, Lexicon last)
        {
            return new Bounds(first.Line, first.Column,
                last.Line, last.Column + last.Span(),
                first.Offset, last.Offset + last.Span());
        }

        /// <summary>
        /// Start coordinates and padding come from first, and end coordinates and size come from
        /// last.
        /// </summary>
        private Bounds Span(Bounds first, Bounds last)
        {
            return new Bounds(first.StartX(), first.StartY(),
                                          last.EndX(), last.EndY(),
                                          first.Padding(), last.Size());
        }

        /// <summary>
        /// Mixes a lexeme start with the end and size of an existing range, so the result runs from
        /// the lexeme to the end of last.
        /// </summary>
        private Bounds Span(Lexicon first, Bounds last)
        {
            return new Bounds(first.Line, first.Column,
                                          last.EndX(), last.EndY(), first.Offset,
                                          last.Size());
        }

        /// <summary>
        /// A single lexeme is a range whose first and last are the same lexeme.
        /// </summary>
        private Bounds Span(Lexicon lexeme)
        {
            return Span(lexeme, lexeme);
        }

        /// <summary>
        /// Ranks range from 1 to 13 (0xd), plus -1. The twelve primary kinds share rank 2, Comma
        /// has the lowest positive rank of 1, and unlisted kinds fall through to -1.
        /// </summary>
        private int Precedence(Lexicon.Kind kind)
        {
            switch (kind)
            {
                case Lexicon.Kind.Comma:
                    return 1;

                case Lexicon.Kind.LessThan:
                case Lexicon.Kind.GreaterThan:
                case Lexicon.Kind.LessThanOrEqual:
                case Lexicon.Kind.GreaterThanOrEqual:
                case Lexicon.Kind.Kind69:
                case Lexicon.Kind.Kind55:
                    return 0xa;

                case Lexicon.Kind.Equal:
                case Lexicon.Kind.NotEqual:
                case Lexicon.Kind.StrictEqual:
                case Lexicon.Kind.StrictNotEqual:
                    return 0x9;

                case Lexicon.Kind.Plus:
                case Lexicon.Kind.Minus:
                    return 0xc;

                case Lexicon.Kind.Multiply:
                case Lexicon.Kind.Modulo:
                // Divide shares rank 13 with Multiply and Modulo, even though IsPrimary treats it
                // separately.
                case Lexicon.Kind.Divide:
                    return 0xd;

                // These kinds, like the default, get -1, so they share the value used for unranked
                // kinds.
                case Lexicon.Kind.Not:
                case Lexicon.Kind.BitwiseNot:
                case Lexicon.Kind.Kind26:
                case Lexicon.Kind.Kind25:
                case Lexicon.Kind.Increment:
                case Lexicon.Kind.Decrement:
                case Lexicon.Kind.Arrow:
                case Lexicon.Kind.Kind75:
                case Lexicon.Kind.Kind76:
                case Lexicon.Kind.Kind77:
                case Lexicon.Kind.Kind18:
                case Lexicon.Kind.Kind78:
                case Lexicon.Kind.Kind79:
                case Lexicon.Kind.Kind80:
                case Lexicon.Kind.Kind81:
                case Lexicon.Kind.Kind82:
                case Lexicon.Kind.Kind83:
                    return -1;

                case Lexicon.Kind.ShiftLeft:
                case Lexicon.Kind.ShiftRight:
                case Lexicon.Kind.UnsignedShiftRight:
                    return 0xb;

                // LogicalOr through BitwiseAnd each have a distinct rank from 4 to 8. BitwiseXor (7) ranks
                // above BitwiseOr (6) despite its position in the switch.
                case Lexicon.Kind.BitwiseAnd:
                    return 0x8;

                case Lexicon.Kind.BitwiseOr:
                    return 0x6;

                case Lexicon.Kind.BitwiseXor:
                    return 0x7;

                case Lexicon.Kind.LogicalAnd:
                    return 0x5;

                case Lexicon.Kind.LogicalOr:
                    return 0x4;

                case Lexicon.Kind.Question:
                    return 0x3;

                case Lexicon.Kind.Assign:
                case Lexicon.Kind.AddAssign:
                case Lexicon.Kind.SubtractAssign:
                case Lexicon.Kind.MultiplyAssign:
                case Lexicon.Kind.ModuloAssign:
                case Lexicon.Kind.ShiftLeftAssign:
                case Lexicon.Kind.ShiftRightAssign:
                case Lexicon.Kind.UnsignedShiftRightAssign:
                case Lexicon.Kind.BitwiseAndAssign:
                case Lexicon.Kind.BitwiseOrAssign:
                case Lexicon.Kind.BitwiseXorAssign:
                case Lexicon.Kind.DivideAssign:
                    return 0x2;

                default:
                    return -1;
            }
        }
    }
}
