namespace CodeParsing
{
    internal sealed partial class TokenCursor
    {
        private void TryAdvance()
        {
            // && binds tighter than ||, so a Kind67 or Kind68 cursor advances even when HasNext()
            // is false, while any other kind needs HasNext() and must not be Kind66.
            if (current.HasNext() && current.Type != Lexicon.Kind.Kind66 || (current.Type == Lexicon.Kind.Kind67 || current.Type == Lexicon.Kind.Kind68))
                Advance();
        }

        private void Advance()
        {
            current = current.Next();
        }

        /// <summary>
        /// Only the twelve kinds listed here count as primary. Kind63 and every other kind return
        /// false.
        /// </summary>
        private bool IsPrimary(Lexicon.Kind kind)
        {
            switch (kind)
            {
                case Lexicon.Kind.Kind30:
                case Lexicon.Kind.Kind34:
                case Lexicon.Kind.Kind35:
                case Lexicon.Kind.Kind31:
                case Lexicon.Kind.Kind33:
                case Lexicon.Kind.Kind36:
                case Lexicon.Kind.Kind37:
                case Lexicon.Kind.Kind38:
                case Lexicon.Kind.Kind39:
                case Lexicon.Kind.Kind41:
                case Lexicon.Kind.Kind40:
                case Lexicon.Kind.Kind32:
                    return true;
                case Lexicon.Kind.Kind63:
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
                case Lexicon.Kind.Kind29:
                case Lexicon.Kind.Kind51:
                case Lexicon.Kind.Kind52:
                case Lexicon.Kind.Kind53:
                case Lexicon.Kind.Kind54:
                case Lexicon.Kind.Kind47:
                case Lexicon.Kind.Kind48:
                case Lexicon.Kind.Kind49:
                case Lexicon.Kind.Kind50:
                case Lexicon.Kind.Kind60:
                case Lexicon.Kind.Kind61:
                case Lexicon.Kind.Kind62:
                case Lexicon.Kind.Kind64:
                case Lexicon.Kind.Kind46:
                case Lexicon.Kind.Kind44:
                case Lexicon.Kind.Kind45:
                case Lexicon.Kind.Kind43:
                case Lexicon.Kind.Kind42:
                case Lexicon.Kind.Kind65:
                case Lexicon.Kind.Kind63:
                case Lexicon.Kind.Kind69:
                case Lexicon.Kind.Kind55:
                    return true;
                case Lexicon.Kind.Kind70:
                case Lexicon.Kind.Kind71:
                case Lexicon.Kind.Kind57:
                case Lexicon.Kind.Kind58:
                case Lexicon.Kind.Kind59:
                case Lexicon.Kind.Kind26:
                case Lexicon.Kind.Kind25:
                case Lexicon.Kind.Kind72:
                case Lexicon.Kind.Kind73:
                case Lexicon.Kind.Kind74:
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
                case Lexicon.Kind.Kind30:
                case Lexicon.Kind.Kind34:
                case Lexicon.Kind.Kind35:
                case Lexicon.Kind.Kind31:
                case Lexicon.Kind.Kind33:
                case Lexicon.Kind.Kind36:
                case Lexicon.Kind.Kind37:
                case Lexicon.Kind.Kind38:
                case Lexicon.Kind.Kind39:
                case Lexicon.Kind.Kind41:
                case Lexicon.Kind.Kind40:
                case Lexicon.Kind.Kind32:
                    return false;
                default:
                    return true;
            }
        }


        /// <summary>
        /// The accepted kinds are listed explicitly. Kind6, Kind7, Kind8 and any unlisted kind are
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
                case Token3.TokenKind.Kind4:
                case Token3.TokenKind.Kind5:
                case Token3.TokenKind.Kind9:
                case Token3.TokenKind.Sequence:
                case Token3.TokenKind.Kind11:
                case Token3.TokenKind.Kind12:
                case Token3.TokenKind.Kind13:
                case Token3.TokenKind.Kind14:
                case Token3.TokenKind.Kind15:
                case Token3.TokenKind.Kind16:
                case Token3.TokenKind.Kind17:
                    return true;
                case Token3.TokenKind.Kind6:
                case Token3.TokenKind.Kind7:
                case Token3.TokenKind.Kind8:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Decides whether a declaration pattern starts at the lookahead position, walking a local
        /// lexeme copy with NextOf. The result is true only when the walk ends on a Kind30 directly
        /// followed by a Kind52.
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

            // Each pass consumes one Kind4 plus whatever follows it. The loop ends at the first
            // lexeme that is not Kind4.
            while (lexeme.Type == Lexicon.Kind.Kind4)
            {
                lexeme = NextOf(lexeme);

                // With the prefix, a Kind30 not followed by a Kind52 is stepped over together with
                // the lexeme after it, two lexemes in total. A Kind30 that is followed by a Kind52
                // is left in place for the final test.
                if (hasPrefix && lexeme.Type == Lexicon.Kind.Kind30)
                {
                    if (NextOf(lexeme).Type != Lexicon.Kind.Kind52)
                    {
                        lexeme = NextOf(lexeme);
                        lexeme = NextOf(lexeme);
                    }
                }

                // Kind29 is consumed here. Without the prefix its appearance rules out a
                // declaration at once.
                if (lexeme.Type == Lexicon.Kind.Kind29)
                {
                    lexeme = NextOf(lexeme);

                    if (!hasPrefix)
                        return false;
                }
            }

            if (hasPrefix && lexeme.Type == Lexicon.Kind.Kind85)
                lexeme = NextOf(lexeme);

            if (lexeme.Type == Lexicon.Kind.Kind30)
            {
                if (NextOf(lexeme).Type == Lexicon.Kind.Kind52)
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
        /// Ranks range from 1 to 13 (0xd), plus -1. The twelve primary kinds share rank 2, Kind29
        /// has the lowest positive rank of 1, and unlisted kinds fall through to -1.
        /// </summary>
        private int Precedence(Lexicon.Kind kind)
        {
            switch (kind)
            {
                case Lexicon.Kind.Kind29:
                    return 1;

                case Lexicon.Kind.Kind51:
                case Lexicon.Kind.Kind52:
                case Lexicon.Kind.Kind53:
                case Lexicon.Kind.Kind54:
                case Lexicon.Kind.Kind69:
                case Lexicon.Kind.Kind55:
                    return 0xa;

                case Lexicon.Kind.Kind47:
                case Lexicon.Kind.Kind48:
                case Lexicon.Kind.Kind49:
                case Lexicon.Kind.Kind50:
                    return 0x9;

                case Lexicon.Kind.Kind60:
                case Lexicon.Kind.Kind61:
                    return 0xc;

                case Lexicon.Kind.Kind62:
                case Lexicon.Kind.Kind64:
                // Kind63 shares rank 13 with Kind62 and Kind64, even though IsPrimary treats it
                // separately.
                case Lexicon.Kind.Kind63:
                    return 0xd;

                // These kinds, like the default, get -1, so they share the value used for unranked
                // kinds.
                case Lexicon.Kind.Kind70:
                case Lexicon.Kind.Kind71:
                case Lexicon.Kind.Kind26:
                case Lexicon.Kind.Kind25:
                case Lexicon.Kind.Kind72:
                case Lexicon.Kind.Kind73:
                case Lexicon.Kind.Kind74:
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

                case Lexicon.Kind.Kind57:
                case Lexicon.Kind.Kind58:
                case Lexicon.Kind.Kind59:
                    return 0xb;

                // Kind42 through Kind46 each have a distinct rank from 4 to 8. Kind45 (7) ranks
                // above Kind44 (6) despite its position in the switch.
                case Lexicon.Kind.Kind46:
                    return 0x8;

                case Lexicon.Kind.Kind44:
                    return 0x6;

                case Lexicon.Kind.Kind45:
                    return 0x7;

                case Lexicon.Kind.Kind43:
                    return 0x5;

                case Lexicon.Kind.Kind42:
                    return 0x4;

                case Lexicon.Kind.Kind65:
                    return 0x3;

                case Lexicon.Kind.Kind30:
                case Lexicon.Kind.Kind34:
                case Lexicon.Kind.Kind35:
                case Lexicon.Kind.Kind31:
                case Lexicon.Kind.Kind33:
                case Lexicon.Kind.Kind36:
                case Lexicon.Kind.Kind37:
                case Lexicon.Kind.Kind38:
                case Lexicon.Kind.Kind39:
                case Lexicon.Kind.Kind41:
                case Lexicon.Kind.Kind40:
                case Lexicon.Kind.Kind32:
                    return 0x2;

                default:
                    return -1;
            }
        }
    }
}
