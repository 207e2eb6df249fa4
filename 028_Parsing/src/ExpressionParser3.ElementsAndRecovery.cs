/*
 * Turns a token stream into element lists, blocks, nested blocks and fragments, and recovers from
 * syntax errors along the way. The parse methods move through the tokens with Advance and Expect,
 * and Expect reports any missing token through MarkPending. MarkPending records an error and turns
 * on the recovery flag inGenerator. While that flag is set, later errors are not recorded, and the
 * SkipUntil overloads throw tokens away until they reach a synchronizing token. Reaching that
 * token, or Expect consuming a Begin2, Separator or None2 token, turns recovery off again. The
 * awaitingClose and inFunction flags carry the remaining state that HasReachedEnd and
 * IsAwaitingClose report to callers.
 */
namespace Parsing
{
    using System.Collections.Generic;

    /// <summary>
    /// Parses elements, blocks and fragments from a token stream.
    /// </summary>
    internal sealed partial class ExpressionParser3
    {
        /// <summary>
        /// Reads a single element, optionally followed by a value.
        /// </summary>
        /// <param name="allowDefault">
        /// Whether the value of the element may use default forms.
        /// </param>
        /// <returns>
        /// Returns the element read from the token stream.
        /// </returns>
        private ParsedElement ParseElement(bool allowDefault)
        {
            // The element span is measured from this token, so it also covers a missing name and
            // the piped value.
            Token3 start = CurrentToken();
            Identifier name = null;
            // A missing name does not stop the method: the error is recorded, name stays null, and
            // the method still looks for a pipe and still returns an element.
            if (CurrentTokenKind() != Token3.TokenKind.Open2)
            {
                MarkPending(ErrorKind.ExpectedToken);
            }
            else
            {
                // The cast relies on every Open2 token being an IdentifierToken.
                name = ((IdentifierToken)CurrentToken()).Value;
                Advance();
            }

            // With no pipe, the element is just its name; for example, a bare name followed by a
            // comma gives a ParsedElement whose span covers only that name.
            if (CurrentTokenKind() != Token3.TokenKind.Pipe)
            {
                return new ParsedElement(name, CreateSpan(start));
            }

            Token3 pipe = CurrentToken();
            Advance();
            // The same allowDefault flag is passed for both flags of ParseBinary, so the element
            // value follows the caller's choice either way.
            Checkpoint value = ParseBinary(1, allowDefault, allowDefault);

            // The full span runs from the name to the end of the value, and the pipe position is
            // stored separately as its own location.
            return new PipedElement(name, value, CreateSpan(start, value.Span), CreateLocation(pipe));
        }

        /// <summary>
        /// Reads one or more comma separated elements.
        /// </summary>
        /// <param name="allowDefault">
        /// Whether the values of the elements may use default forms.
        /// </param>
        /// <returns>
        /// Returns the elements read from the token stream.
        /// </returns>
        private List<ElementEntry> ParseElements(bool allowDefault)
        {
            // The first element is always attempted, so the returned list can be empty only if no
            // element was added.
            List<ElementEntry> result = new List<ElementEntry>();
            Token3.TokenKind kind;
            do
            {
                // Each pass first consumes one token: on the first pass it is whatever token
                // introduced the list, and on later passes it is the comma that kept the loop
                // going.
                Advance();
                ParsedElement element = ParseElement(allowDefault);
                // After a failed element, tokens are dropped up to the next comma or None2, so the
                // loop can resume at the following element or stop at the end of the list.
                if (inGenerator)
                {
                    SkipUntil(Token3.TokenKind.Comma, Token3.TokenKind.None2);
                }

                if (element != null)
                {
                    // The stored location is that of the token following the element, which is
                    // normally the separating comma or the token that closes the list.
                    result.Add(new ElementEntry(element, CreateLocation(CurrentToken())));
                    // Each element is also added to context.Elements, so it can be reached there
                    // as well as through the returned list.
                    context.Elements.Add(element);
                }

                // The loop ends at the first token that is not a comma, and that token is left for
                // the caller.
                kind = CurrentTokenKind();
            }
            while (kind == Token3.TokenKind.Comma);

            return result;
        }

        /// <summary>
        /// Reads a block of elements that ends with its closing token.
        /// </summary>
        /// <returns>
        /// Returns the block read from the token stream.
        /// </returns>
        private INode ParseBlock2()
        {
            Token3 start = CurrentToken();
            // ParseElements runs before LookaheadToken is read, so the span ends at whatever token
            // that call returns after the elements have been consumed.
            ElementListNode node = new ElementListNode(ParseElements(true), CreateSpan(start, LookaheadToken()));
            // The closing None2 is required here; if it is missing, Expect reports MissingEnd and
            // skips tokens to resynchronize.
            Expect(Token3.TokenKind.None2);
            return node;
        }

        /// <summary>
        /// Reads a nested block together with its following expression.
        /// </summary>
        /// <param name="parseContext">
        /// The context of the enclosing expression.
        /// </param>
        /// <returns>
        /// Returns the nested block read from the token stream.
        /// </returns>
        private INode ParseNested(ParseContext parseContext)
        {
            Token3 start = CurrentToken();
            // Skips the token that opens the nested block; it is still kept as start for the
            // spans.
            Advance();
            Token3 colon = CurrentToken();
            Expect(Token3.TokenKind.Colon);
            // The tokens between the colon and the close are captured as a Checkpoint rather than
            // being parsed into nodes here.
            Checkpoint captured = CaptureTokens();
            // The close token is read before Expect, so if it is missing, the header span and the
            // close location point at whatever token stands there instead.
            Token3 close = CurrentToken();
            Expect(Token3.TokenKind.Close);
            // The body gets a new context marked as nested that shares the caller's Entries list
            // by reference, so entries added inside the body are also seen by the enclosing
            // expression.
            INode body = ParseExpression(new ParseContext(parseContext.Entries, true, parseContext.IsOptional));

            // The full span runs from the opening token to the end of the body, and the second
            // span covers only the header, from the opening token to the close.
            return new NestedNode(captured, body, CreateSpan(start, body.Span), CreateSpan(start, close), CreateLocation(colon), CreateLocation(close));
        }

        /// <summary>
        /// Reads a fragment together with its following expression.
        /// </summary>
        /// <param name="parseContext">
        /// The context of the enclosing expression.
        /// </param>
        /// <returns>
        /// Returns the fragment read from the token stream.
        /// </returns>
        private INode ParseFragment(ParseContext parseContext)
        {
            Token3 start = CurrentToken();
            // The token steps are the same as in ParseNested; the difference is that the body is
            // parsed with the caller's context unchanged.
            Advance();
            Token3 colon = CurrentToken();
            Expect(Token3.TokenKind.Colon);
            Checkpoint captured = CaptureTokens();
            Token3 close = CurrentToken();
            Expect(Token3.TokenKind.Close);
            INode body = ParseExpression(parseContext);

            return new FragmentNode(captured, body, CreateSpan(start, body.Span), CreateSpan(start, close), CreateLocation(colon), CreateLocation(close));
        }

        /// <summary>
        /// Returns the source location of the specified token.
        /// </summary>
        /// <param name="token">
        /// The token whose location is returned.
        /// </param>
        /// <returns>
        /// Returns the location, or the default location if there is no token.
        /// </returns>
        private SourceLocation CreateLocation(Token3 token)
        {
            // A null token gives the default SourceLocation rather than an exception, so callers
            // may pass an optional token.
            if (token == null)
            {
                return default(SourceLocation);
            }

            return new SourceLocation(token.Position);
        }

        /// <summary>
        /// Records an error at the current token and stops waiting for a closing token.
        /// </summary>
        /// <param name="kind">
        /// The kind of the error.
        /// </param>
        private void AddPendingItem(ErrorKind kind)
        {
            // This error is added even while recovery is active and does not turn recovery on,
            // unlike MarkPending.
            errors.Add(new ParseError(kind, CreateSpan(CurrentToken())));
            awaitingClose = false;
        }

        /// <summary>
        /// Skips tokens until the end of the line while recovering from an error.
        /// </summary>
        /// <param name="kind">
        /// The token to stop at.
        /// </param>
        private void SkipUntil(Token3.TokenKind kind)
        {
            // Outside of recovery this overload does nothing; its argument is not consulted, and
            // it stops only at a NewLine or the Terminator.
            if (inGenerator)
            {
                while (CurrentTokenKind() != Token3.TokenKind.Terminator)
                {
                    if (CurrentTokenKind() == Token3.TokenKind.NewLine)
                    {
                        // Reaching a newline ends recovery and leaves that newline as the current
                        // token, to be consumed later.
                        inGenerator = false;
                        return;
                    }

                    // If the Terminator comes first, the loop exits with recovery still on, so the
                    // next error will not be recorded either.
                    Advance();
                }
            }
        }

        /// <summary>
        /// Skips tokens until one of the specified tokens while recovering from an error.
        /// </summary>
        /// <param name="first">
        /// The first token to stop at.
        /// </param>
        /// <param name="second">
        /// The second token to stop at.
        /// </param>
        private void SkipUntil(Token3.TokenKind first, Token3.TokenKind second)
        {
            // Same scan as above, but it stops at either of two token kinds; the matched token is
            // not consumed.
            if (inGenerator)
            {
                while (CurrentTokenKind() != Token3.TokenKind.Terminator)
                {
                    if (CurrentTokenKind() == first || CurrentTokenKind() == second)
                    {
                        inGenerator = false;
                        return;
                    }

                    Advance();
                }
            }
        }

        /// <summary>
        /// Skips tokens until one of the specified tokens while recovering from an error.
        /// </summary>
        /// <param name="first">
        /// The first token to stop at.
        /// </param>
        /// <param name="second">
        /// The second token to stop at.
        /// </param>
        /// <param name="third">
        /// The third token to stop at.
        /// </param>
        private void SkipUntil(Token3.TokenKind first, Token3.TokenKind second, Token3.TokenKind third)
        {
            if (inGenerator)
            {
                // Three-token variant: the scan ends at the first token matching any of the three
                // kinds, or at the Terminator with recovery left on.
                while (CurrentTokenKind() != Token3.TokenKind.Terminator)
                {
                    if (CurrentTokenKind() == first || CurrentTokenKind() == second || CurrentTokenKind() == third)
                    {
                        inGenerator = false;
                        return;
                    }

                    Advance();
                }
            }
        }

        /// <summary>
        /// Records an error unless the parser is already recovering from one.
        /// </summary>
        /// <param name="kind">
        /// The kind of the error.
        /// </param>
        private void MarkPending(ErrorKind kind)
        {
            // Only the first error of a run is recorded; later calls made while recovering add
            // nothing to the error list.
            if (!inGenerator)
            {
                inGenerator = true;
                // When the lexer has already produced an error token, that token's own error kind
                // replaces the one the caller asked for.
                if (CurrentTokenKind() == Token3.TokenKind.Error)
                {
                    kind = ((ErrorToken)CurrentToken()).Kind;
                }

                errors.Add(new ParseError(kind, CreateSpan(CurrentToken())));
            }

            // This block runs whether or not an error was recorded; if a close was awaited and the
            // input has ended, HasReachedEnd starts returning true.
            if (awaitingClose)
            {
                if (CurrentTokenKind() == Token3.TokenKind.Terminator)
                {
                    inFunction = true;
                }

                awaitingClose = false;
            }
        }

        /// <summary>
        /// Returns whether the parser has reached the end.
        /// </summary>
        /// <returns>A boolean value indicating the state</returns>
        public bool HasReachedEnd()
        {
            // This is true only after MarkPending has seen the Terminator while a close was
            // awaited; nothing shown here sets it back to false.
            return inFunction;
        }

        /// <summary>
        /// Returns whether the parser is waiting for a closing token.
        /// </summary>
        /// <returns>A boolean value indicating the state</returns>
        public bool IsAwaitingClose()
        {
            return awaitingClose;
        }

        /// <summary>
        /// Returns the node type that corresponds to the specified token.
        /// </summary>
        /// <param name="kind">
        /// The kind of the token.
        /// </param>
        /// <returns>
        /// Returns the matching node type.
        /// </returns>
        private Checkpoint.NodeType ClassifyToken(Token3.TokenKind kind)
        {
            // Only the listed token kinds have a node type; any other kind, including error
            // tokens, maps to Unknown.
            switch (kind)
            {
                case Token3.TokenKind.Literal:
                    return Checkpoint.NodeType.Literal;

                case Token3.TokenKind.StringLiteral:
                    return Checkpoint.NodeType.String;

                case Token3.TokenKind.NumberLiteral:
                    return Checkpoint.NodeType.Number;

                case Token3.TokenKind.Star:
                    return Checkpoint.NodeType.Wildcard;

                case Token3.TokenKind.Assign:
                    return Checkpoint.NodeType.Assignment;

                case Token3.TokenKind.Dot:
                    return Checkpoint.NodeType.MemberAccess;

                case Token3.TokenKind.Bracket:
                    return Checkpoint.NodeType.Index;

                case Token3.TokenKind.Name:
                    return Checkpoint.NodeType.Name;

                case Token3.TokenKind.Keyword:
                    return Checkpoint.NodeType.Keyword;

                default:
                    return Checkpoint.NodeType.Unknown;
            }
        }

        /// <summary>
        /// Consumes the specified token or records an error if it is missing.
        /// </summary>
        /// <param name="kind">
        /// The kind of the expected token.
        /// </param>
        private void Expect(Token3.TokenKind kind)
        {
            if (CurrentTokenKind() == kind)
            {
                // Consuming a Begin2, Separator or None2 token ends recovery, because these tokens
                // mark points where parsing can safely continue.
                if (inGenerator
                    && (kind == Token3.TokenKind.Begin2 || kind == Token3.TokenKind.Separator || kind == Token3.TokenKind.None2))
                {
                    inGenerator = false;
                }

                Advance();
                return;
            }

            // A missing None2 gets a second chance: AdvanceIfNeeded may move the stream onward,
            // and the end token is accepted if it then appears.
            if (kind == Token3.TokenKind.None2)
            {
                AdvanceIfNeeded();
                if (CurrentTokenKind() == Token3.TokenKind.None2)
                {
                    Advance();
                    return;
                }
            }

            switch (kind)
            {
                case Token3.TokenKind.Begin2:
                    // After a missing Begin2, tokens are skipped to the next Begin2 or Separator;
                    // most other cases only record the error and consume nothing.
                    MarkPending(ErrorKind.MissingBegin);
                    SkipUntil(Token3.TokenKind.Begin2, Token3.TokenKind.Separator);
                    return;

                case Token3.TokenKind.Separator:
                    MarkPending(ErrorKind.MissingSeparator);
                    return;

                case Token3.TokenKind.Colon:
                    MarkPending(ErrorKind.MissingColon);
                    return;

                case Token3.TokenKind.Close:
                    MarkPending(ErrorKind.MissingClose);
                    return;

                case Token3.TokenKind.OpenBracket:
                case Token3.TokenKind.CloseBracket:
                    MarkPending(ErrorKind.UnexpectedToken);
                    return;

                case Token3.TokenKind.Arrow:
                    MarkPending(ErrorKind.MissingArrow);
                    return;

                case Token3.TokenKind.None2:
                    MarkPending(ErrorKind.MissingEnd);
                    // After a missing end, tokens are skipped to the next None2 or Separator so
                    // the enclosing construct can resynchronize.
                    SkipUntil(Token3.TokenKind.None2, Token3.TokenKind.Separator);
                    return;

                default:
                    // In is checked inside the default branch, so it gets MissingIn while every
                    // other unlisted kind falls back to UnexpectedToken.
                    if (kind == Token3.TokenKind.In)
                    {
                        MarkPending(ErrorKind.MissingIn);
                        return;
                    }

                    MarkPending(ErrorKind.UnexpectedToken);
                    return;
            }
        }

        /// <summary>
        /// The settings of the expression that is being parsed.
        /// </summary>
        private sealed class ParseContext
        {
            /// <summary>
            /// The identifiers known to the expression.
            /// </summary>
            public readonly List<IdentifierState> Entries;

            /// <summary>
            /// Whether the expression is nested.
            /// </summary>
            public readonly bool IsNested;

            /// <summary>
            /// Whether the expression is optional.
            /// </summary>
            public readonly bool IsOptional;

            public ParseContext()
            {
                // The parameterless form starts an expression with its own empty entry list,
                // neither nested nor optional.
                Entries = new List<IdentifierState>();
                IsNested = false;
                IsOptional = false;
            }

            public ParseContext(List<IdentifierState> entries, bool isNested, bool isOptional)
            {
                // The list is stored as given, not copied, so contexts built from the same list
                // share and change the same entries.
                Entries = entries;
                IsNested = isNested;
                IsOptional = isOptional;
            }
        }

        /// <summary>
        /// An identifier together with its match state.
        /// </summary>
        private sealed class IdentifierState
        {
            /// <summary>
            /// The identifier.
            /// </summary>
            public Identifier Key;

            /// <summary>
            /// Whether the identifier matches.
            /// </summary>
            public bool IsMatch;

            /// <summary>
            /// Key and IsMatch are plain mutable fields, so an entry returned by FindByKey can be
            /// updated in place.
            /// </summary>
            public IdentifierState(Identifier key, bool isMatch)
            {
                Key = key;
                IsMatch = isMatch;
            }

            /// <summary>
            /// Returns the entry with the specified identifier, or <see langword="null"/>.
            /// </summary>
            /// <param name="entries">
            /// The entries to search.
            /// </param>
            /// <param name="key">
            /// The identifier to look for.
            /// </param>
            /// <returns>
            /// Returns the matching entry or <see langword="null"/>.
            /// </returns>
            public static IdentifierState FindByKey(List<IdentifierState> entries, Identifier key)
            {
                // A linear scan that compares keys with the == operator and returns the first
                // match, so with duplicate keys the earlier entry wins; an empty list gives null.
                foreach (IdentifierState entry in entries)
                {
                    if (entry.Key == key)
                    {
                        return entry;
                    }
                }

                return null;
            }

            /// <summary>
            /// Returns whether an entry with the specified identifier exists.
            /// </summary>
            /// <param name="entries">
            /// The entries to search.
            /// </param>
            /// <param name="key">
            /// The identifier to look for.
            /// </param>
            /// <returns>A boolean value indicating the state</returns>
            public static bool ContainsKey(List<IdentifierState> entries, Identifier key)
            {
                // True exactly when FindByKey finds an entry, using the same first-match
                // comparison.
                return FindByKey(entries, key) != null;
            }
        }
    }
}
