/*
 * Recursive-descent routines that turn the token stream into nodes for blocks, elements, sections,
 * value nodes and declarations. ParseDocument drives ParseUntil, which hands each item to
 * ParseExpression or, on an End token, to ParseNested. A section body re-enters ParseUntil under a
 * fresh Scope held in the shared context field, so nested sections register with the innermost
 * scope. Most routines follow one pattern: remember the start token, consume tokens with Advance
 * and Expect, capture raw token runs as Checkpoint values, and build a node with a full span, a
 * header span and the locations of punctuation. When a problem is recorded through MarkPending or
 * AddPendingItem, the routine still goes on to build its node.
 */
using System.Collections.Generic;

namespace Parsing
{
    internal sealed partial class ExpressionParser3
    {
        #region parser

        private INode ParseBlock()
        {
            // An End token here means the block is empty, so an error is recorded, but a
            // StatementNode is still built so the caller gets a node.
            if (CurrentTokenKind() == Token3.TokenKind.End)
            {
                AddPendingItem(ErrorKind.MissingToken);
            }
            Token3 start = CurrentToken();
            Checkpoint content = CaptureTokens();
            // Inside a generator, tokens are skipped up to a None2 or Separator so the captured
            // content stops at one of those kinds; the inGenerator flag is reset by ParseUntil
            // before each item.
            if (inGenerator)
            {
                SkipUntil(Token3.TokenKind.None2, Token3.TokenKind.Separator);
            }
            // The span is built before Expect consumes the None2 token, so it ends at the
            // lookahead token rather than after the terminator.
            StatementNode statement = new StatementNode(content, CreateSpan(start, LookaheadToken()));
            Expect(Token3.TokenKind.None2);
            return statement;
        }

        /// <summary>
        /// Called with the current token on Else. It captures the target up to Close, then parses
        /// the body. A non-null condition produces an ExpressionElementNode; otherwise the single
        /// ParsedElement produces an EntryElementNode. The first span covers start through the
        /// body, and the second covers start through the closing token.
        /// </summary>
        private INode CreateElement(Token3 start, Token3 colon, Checkpoint condition, ParsedElement element, ParseContext parseContext)
        {
            Token3 elseToken = CurrentToken();
            Advance();
            Checkpoint target = CaptureTokens();
            Token3 close = CurrentToken();
            Expect(Token3.TokenKind.Close);
            // The body gets a new ParseContext that keeps the caller's entries and optional flag
            // but sets the middle flag to true; ParseValueNode passes its context unchanged
            // instead.
            INode body = ParseExpression(new ParseContext(parseContext.Entries, true, parseContext.IsOptional));
            if (condition != null)
            {
                return new ExpressionElementNode(condition, target, body, CreateSpan(start, body.Span), CreateSpan(start, close), CreateLocation(elseToken), CreateLocation(colon), CreateLocation(close));
            }
            return new EntryElementNode(element, target, body, CreateSpan(start, body.Span), CreateSpan(start, close), CreateLocation(elseToken), CreateLocation(colon), CreateLocation(close));
        }

        /// <summary>
        /// Consumes the leading keyword and a Colon, then picks one of four node shapes. An If
        /// leads to an entry list, which becomes an element when Else follows and a leaf otherwise.
        /// Any other start leads to an optional binary condition, which becomes an element when
        /// Else follows and a leaf otherwise.
        /// </summary>
        private INode ParseElement(ParseContext parseContext)
        {
            Token3 start = CurrentToken();
            Advance();
            Token3 colon = CurrentToken();
            Expect(Token3.TokenKind.Colon);
            Checkpoint condition;
            if (CurrentTokenKind() == Token3.TokenKind.If)
            {
                List<ElementEntry> entries = ParseElements(false);
                if (CurrentTokenKind() != Token3.TokenKind.Else)
                {
                    return CreateLeafNode(start, colon, null, entries, parseContext);
                }
                // Only one entry can feed an Else form. For example, two entries followed by Else
                // record UnexpectedToken, and only entries[0] is kept.
                if (entries.Count > 1)
                {
                    MarkPending(ErrorKind.UnexpectedToken);
                }
                ElementEntry first = entries[0];
                return CreateElement(start, colon, null, first.Element, parseContext);
            }
            condition = null;
            // A None2 right after the colon leaves the condition null, which later yields an
            // ExpressionLeafNode with no condition.
            if (CurrentTokenKind() != Token3.TokenKind.None2)
            {
                condition = ParseBinary(0, false, false);
                if (CurrentTokenKind() == Token3.TokenKind.Else)
                {
                    // The condition is still used for the element after an invalid target is
                    // recorded, so parsing continues past the error.
                    if (!IsValidTarget(condition))
                    {
                        MarkPending(ErrorKind.UnexpectedToken);
                    }
                    return CreateElement(start, colon, condition, null, parseContext);
                }
            }
            return CreateLeafNode(start, colon, condition, null, parseContext);
        }

        /// <summary>
        /// Reads a three-part header: None2, an optional test parsed as a binary expression, None2
        /// again, an optional raw step run up to Close, then Close and a body. A non-null entry
        /// list selects EntryLeafNode; otherwise ExpressionLeafNode receives the possibly null
        /// condition.
        /// </summary>
        private INode CreateLeafNode(Token3 start, Token3 colon, Checkpoint condition, List<ElementEntry> entries, ParseContext parseContext)
        {
            Token3 firstSeparator = CurrentToken();
            Expect(Token3.TokenKind.None2);
            Checkpoint test = null;
            if (CurrentTokenKind() != Token3.TokenKind.None2)
            {
                test = ParseBinary(0, true, false);
            }
            Token3 secondSeparator = CurrentToken();
            Expect(Token3.TokenKind.None2);
            Checkpoint step = null;
            // The step is captured as raw tokens rather than parsed, and it stays null when the
            // header closes immediately.
            if (CurrentTokenKind() != Token3.TokenKind.Close)
            {
                step = CaptureTokens();
            }
            Token3 close = CurrentToken();
            Expect(Token3.TokenKind.Close);
            INode body = ParseExpression(new ParseContext(parseContext.Entries, true, parseContext.IsOptional));
            if (entries != null)
            {
                return new EntryLeafNode(entries, test, step, body, CreateSpan(start, body.Span), CreateSpan(start, close), CreateLocation(firstSeparator), CreateLocation(secondSeparator), CreateLocation(colon), CreateLocation(close));
            }
            return new ExpressionLeafNode(condition, test, step, body, CreateSpan(start, body.Span), CreateSpan(start, close), CreateLocation(firstSeparator), CreateLocation(secondSeparator), CreateLocation(colon), CreateLocation(close));
        }

        /// <summary>
        /// Parses a named section: keyword, optional identifier name, Colon, comma-separated
        /// identifier parameters, Close, Begin2, then a body up to Separator. A missing name
        /// records ExpectedToken only when nameRequired is true.
        /// </summary>
        private SectionNode ParseSection(bool nameRequired)
        {
            Token3 start = CurrentToken();
            Advance();
            Token3 nameToken = null;
            Identifier name = null;
            if (CurrentTokenKind() == Token3.TokenKind.Open2)
            {
                nameToken = CurrentToken();
                name = ((IdentifierToken)CurrentToken()).Identifier;
                Advance();
            }
            else if (nameRequired)
            {
                MarkPending(ErrorKind.ExpectedToken);
            }
            Token3 colon = CurrentToken();
            Expect(Token3.TokenKind.Colon);
            List<ParameterNode> parameters = new List<ParameterNode>();
            Token3 close, begin;
            Scope savedScope;
            Binding body;
            // A non-identifier in the parameter list records ExpectedToken and ends the list
            // without consuming the token, leaving it for the Close check.
            if (CurrentTokenKind() != Token3.TokenKind.Close)
            {
                bool done = false;
                do
                {
                    if (CurrentTokenKind() != Token3.TokenKind.Open2)
                    {
                        MarkPending(ErrorKind.ExpectedToken);
                        done = true;
                    }
                    else
                    {
                        // The parameter's location is taken from the token after the identifier,
                        // which is the following Comma or Close.
                        ParameterNode parameter = new ParameterNode(((IdentifierToken)CurrentToken()).Identifier, CreateSpan(CurrentToken()), CreateLocation(NextAfter(CurrentToken())));
                        parameters.Add(parameter);
                        Advance();
                        if (CurrentTokenKind() != Token3.TokenKind.Comma)
                        {
                            done = true;
                        }
                        else
                        {
                            Advance();
                        }
                    }
                } while (!done);
            }
            close = CurrentToken();
            Expect(Token3.TokenKind.Close);
            begin = CurrentToken();
            Expect(Token3.TokenKind.Begin2);
            // The body is parsed under a fresh Scope so that sections nested inside it register
            // there. The SectionNode must capture that scope before the caller's scope is
            // restored, and the Separator is consumed only after the restore.
            savedScope = context;
            context = new Scope();
            body = new Binding(ParseUntil(Token3.TokenKind.Separator), CreateSpan(begin, CurrentToken()));
            SectionNode section = new SectionNode(name, parameters, body, context, CreateSpan(start, CurrentToken()), CreateSpan(start, close), CreateLocation(nameToken), CreateLocation(colon), CreateLocation(close));
            context = savedScope;
            Expect(Token3.TokenKind.Separator);
            return section;
        }

        /// <summary>
        /// Works like ParseSection but has no leading keyword and no name, and the Colon and Close
        /// are optional. The header must end with Pipe then Arrow before Begin2. Because colon is
        /// read before the check, it may refer to a token of another kind.
        /// </summary>
        private SectionNode ParseTail()
        {
            Token3 start = CurrentToken();
            Token3 nameToken = null;
            Identifier name = null;
            Token3 colon = CurrentToken();
            if (CurrentToken().Kind == Token3.TokenKind.Colon)
            {
                Expect(Token3.TokenKind.Colon);
            }
            List<ParameterNode> parameters = new List<ParameterNode>();
            Token3 close, begin;
            Scope savedScope;
            Binding body;
            if (CurrentTokenKind() != Token3.TokenKind.Close)
            {
                // A header that starts directly with Close or Pipe has no parameters.
                if (CurrentTokenKind() != Token3.TokenKind.Pipe)
                {
                    bool done = false;
                    do
                    {
                        if (CurrentTokenKind() != Token3.TokenKind.Open2)
                        {
                            MarkPending(ErrorKind.ExpectedToken);
                            done = true;
                        }
                        else
                        {
                            ParameterNode parameter = new ParameterNode(((IdentifierToken)CurrentToken()).Identifier, CreateSpan(CurrentToken()), CreateLocation(NextAfter(CurrentToken())));
                            parameters.Add(parameter);
                            Advance();
                            // A Pipe not followed by Arrow is skipped together with the token
                            // after it. For example, with tokens Open2, Pipe, X, Comma, Open2,
                            // Pipe, Arrow, the first Pipe and X are skipped and the Comma
                            // continues the list. The second Pipe is left in place because Arrow
                            // follows it, which ends the list.
                            if (CurrentTokenKind() == Token3.TokenKind.Pipe)
                            {
                                if (NextAfter(CurrentToken()).Kind != Token3.TokenKind.Arrow)
                                {
                                    Advance();
                                    Advance();
                                }
                            }
                            if (CurrentTokenKind() != Token3.TokenKind.Comma)
                            {
                                done = true;
                            }
                            else
                            {
                                Advance();
                            }
                        }
                    } while (!done);
                }
            }
            close = CurrentToken();
            if (CurrentToken().Kind == Token3.TokenKind.Close)
            {
                Expect(Token3.TokenKind.Close);
            }
            // These Expect calls make the Pipe then Arrow sequence mandatory even when no Close
            // was present.
            Expect(Token3.TokenKind.Pipe);
            Expect(Token3.TokenKind.Arrow);
            begin = CurrentToken();
            Expect(Token3.TokenKind.Begin2);
            savedScope = context;
            context = new Scope();
            body = new Binding(ParseUntil(Token3.TokenKind.Separator), CreateSpan(begin, CurrentToken()));
            SectionNode section = new SectionNode(name, parameters, body, context, CreateSpan(start, CurrentToken()), CreateSpan(start, close), CreateLocation(nameToken), CreateLocation(colon), CreateLocation(close));
            context = savedScope;
            Expect(Token3.TokenKind.Separator);
            return section;
        }

        /// <summary>
        /// Used by ParseUntil on an End token. The section must have a name, and it is added to the
        /// sections of whichever scope is current, which is the enclosing section's scope while a
        /// body is being parsed.
        /// </summary>
        private INode ParseNested()
        {
            Section section = new Section(ParseSection(true));
            context.Sections.Add(section);
            return section;
        }

        private INode ParseValueNode(ParseContext parseContext)
        {
            Token3 start = CurrentToken();
            Advance();
            Token3 colon = CurrentToken();
            Expect(Token3.TokenKind.Colon);
            Checkpoint value = CaptureTokens();
            Token3 close = CurrentToken();
            Expect(Token3.TokenKind.Close);
            // The body uses the caller's context unchanged, so it does not get the forced flag
            // that element and leaf bodies receive.
            INode body = ParseExpression(parseContext);
            Token3 loopToken = null;
            INode loopBody = null;
            BinaryNode end = body.Span;
            // When an optional Loop clause is present, the node's full span is extended to the end
            // of the loop body.
            if (CurrentTokenKind() == Token3.TokenKind.Loop)
            {
                loopToken = CurrentToken();
                Advance();
                loopBody = ParseExpression(parseContext);
                end = loopBody.Span;
            }
            return new ValueNode(value, body, loopBody, CreateSpan(start, end), CreateSpan(start, close), CreateLocation(colon), CreateLocation(close), CreateLocation(loopToken));
        }

        #endregion

        #region parser functions

        /// <summary>
        /// Parses everything up to Terminator, then hands back the builder's units and the
        /// outermost scope through the ref parameters. This works because every section body
        /// restores the scope it replaced.
        /// </summary>
        public NodeBuilder<INode, Binding> ParseDocument(ref List<ParseUnit> units, ref Scope scope)
        {
            NodeBuilder<INode, Binding> nodes = ParseUntil(Token3.TokenKind.Terminator);
            units = builder.GetUnits();
            scope = context;
            return nodes;
        }

        private INode ParseDeclaration()
        {
            Token3 start = CurrentToken();
            Advance();
            // After the keyword is consumed, a value is captured unless a None2 follows at once,
            // in which case the value stays null.
            AdvanceIfNeeded();
            Checkpoint value = null;
            if (CurrentTokenKind() != Token3.TokenKind.None2)
            {
                value = CaptureTokens();
            }
            // As in ParseBlock, the span ends at the lookahead token before Expect consumes the
            // None2.
            DeclarationNode declaration = new DeclarationNode(INode.NodeKind.Document2, value, CreateSpan(start, LookaheadToken()));
            Expect(Token3.TokenKind.None2);
            return declaration;
        }

        /// <summary>
        /// Collects nodes until endKind or Terminator, so a missing end token cannot run the loop
        /// past the end of input. Null results from the item parsers are dropped.
        /// </summary>
        private NodeBuilder<INode, Binding> ParseUntil(Token3.TokenKind endKind)
        {
            INode node;
            NodeBuilder<INode, Binding> nodes = new NodeBuilder<INode, Binding>();
            ParseContext parseContext = new ParseContext();
            while (CurrentTokenKind() != endKind && CurrentTokenKind() != Token3.TokenKind.Terminator)
            {
                // inGenerator is cleared before every item so a setting made while parsing one
                // item does not change how ParseBlock treats the next.
                inGenerator = false;
                // Each item gets the same fresh ParseContext for this level, and End starts a
                // nested named section instead of an expression.
                node = CurrentTokenKind() != Token3.TokenKind.End ? ParseExpression(parseContext) : ParseNested();
                if (node != null)
                {
                    nodes.Add(node);
                }
            }
            return nodes;
        }

        #endregion
    }
}
