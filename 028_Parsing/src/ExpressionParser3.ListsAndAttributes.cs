/*
 * Parses the list-like and conditional parts of an expression: colon-introduced blocks of
 * comma-separated items, lists closed by a separator, single element nodes, runs of attributes,
 * and conditional sections. Each method starts at the current token, consumes what it recognises
 * through Advance and Expect, and builds a node whose span starts at its first token. Errors such
 * as unknown identifiers are recorded through MarkPending or AddPendingItem instead of being
 * thrown, so parsing goes on. The ParseContext passed down holds the known identifier entries and
 * the nested and optional flags that decide which errors apply.
 */
namespace Parsing
{
    using System.Collections.Generic;

    internal sealed partial class ExpressionParser3
    {
        /// <summary>
        /// A block is expected to start at a colon; if it does not, the error is recorded and
        /// parsing continues as if it did.
        /// </summary>
        private Block ParseBlock(bool allowNested)
        {
            if (this.CurrentTokenKind() != Token3.TokenKind.Colon)
            {
                this.MarkPending(ErrorKind.ColonExpected);
            }

            Token3 startToken = this.CurrentToken();
            List<ParamItem> list = SingletonHolder1212.CreateList();
            // NextAfter peeks one token past the current one without consuming it; a Close there
            // means the block is empty, so a single Advance moves onto the Close.
            if (this.NextAfter(this.CurrentToken()).Kind != Token3.TokenKind.Close)
            {
                do
                {
                    // Advance skips the colon on the first pass and the comma on later passes, so
                    // ParseBinary always starts on the item itself.
                    this.Advance();
                    Checkpoint value = this.ParseBinary(1, true, allowNested);
                    // The item's location comes from the token now current after the item, such as
                    // the comma or Close that ended it.
                    SingletonHolder109.AddItem(list, new ParamItem(value, this.CreateLocation(this.CurrentToken())));
                }
                while (this.CurrentTokenKind() == Token3.TokenKind.Comma);
            }
            else
            {
                this.Advance();
            }

            // The span is built before Expect, so it ends on the Close token that Expect then
            // consumes.
            Block result = new Block(list, this.CreateSpan(startToken, this.CurrentToken()));
            this.Expect(Token3.TokenKind.Close);
            return result;
        }

        private Binding ParseList(ExpressionParser3.ParseContext parseContext)
        {
            Token3 startToken = this.CurrentToken();
            this.Expect(Token3.TokenKind.Begin2);
            NodeBuilder<INode, Binding> nodes = new NodeBuilder<INode, Binding>();
            // A terminator or end of text also ends the list, so a missing separator cannot loop
            // forever; Expect then reports the missing separator.
            while (this.CurrentTokenKind() != Token3.TokenKind.Separator && this.CurrentTokenKind() != Token3.TokenKind.Terminator && this.CurrentTokenKind() != Token3.TokenKind.EndOfText)
            {
                INode node = this.ParseExpression(parseContext);
                if (node != null)
                {
                    nodes.Add(node);
                }
            }

            // Expressions that parse to null are dropped, so the binding holds only real nodes;
            // its span ends on the separator if one was found.
            Binding result = new Binding(nodes, this.CreateSpan(startToken, this.CurrentToken()));
            this.Expect(Token3.TokenKind.Separator);
            return result;
        }

        private INode ParseNode(ExpressionParser3.ParseContext parseContext)
        {
            Token3 startToken = this.CurrentToken();
            this.Advance();
            // The leading token has already been consumed; only a ReferenceMarker makes the
            // element a reference, and any other leading token gives a value.
            INode.NodeKind kind = INode.NodeKind.Value;
            if (startToken.Kind == Token3.TokenKind.ReferenceMarker)
            {
                kind = INode.NodeKind.Reference;
            }

            this.AdvanceIfNeeded();
            Token3 nameToken = null;
            Identifier name = null;
            if (this.CurrentTokenKind() == Token3.TokenKind.Open2)
            {
                nameToken = this.CurrentToken();
                name = ((IdentifierToken)nameToken).Identifier;
                // The name must appear in the context's entries, and a reference also needs the
                // matching entry's IsMatch flag.
                ExpressionParser3.IdentifierState state = ExpressionParser3.IdentifierState.FindByKey(parseContext.Entries, name);
                if (state == null)
                {
                    this.AddPendingItem(ErrorKind.UnknownIdentifier);
                }
                else if (kind == INode.NodeKind.Reference && !state.IsMatch)
                {
                    this.AddPendingItem(ErrorKind.InvalidReference);
                }

                this.Advance();
            }
            else if (kind == INode.NodeKind.Value)
            {
                // A nameless value is an error only at top level outside an optional context. A
                // nameless reference is an error only outside a nested context, so a nested
                // nameless reference passes.
                if (!parseContext.IsNested && !parseContext.IsOptional)
                {
                    this.AddPendingItem(ErrorKind.MissingIdentifier);
                }
            }
            else if (kind == INode.NodeKind.Reference && !parseContext.IsNested)
            {
                this.AddPendingItem(ErrorKind.ReferenceNotAllowed);
            }

            // When no name was read, both the name and its token stay null and are passed on that
            // way.
            ElementNode result = new ElementNode(kind, name, this.CreateSpan(startToken, this.LookaheadToken()), this.CreateLocation(nameToken));
            this.Expect(Token3.TokenKind.None2);
            return result;
        }

        private NodeBuilder<INode, AttributeNode> ParseAttributes(ExpressionParser3.ParseContext parseContext)
        {
            NodeBuilder<INode, AttributeNode> attributes = new NodeBuilder<INode, AttributeNode>();
            bool done = false;
            do
            {
                Token3.TokenKind kind = this.CurrentTokenKind();
                // The four stop tokens are not consumed, so the caller still sees the token that
                // ended the attributes. If one is current at once, the result is empty.
                switch (kind)
                {
                    case Token3.TokenKind.Terminator:
                    case Token3.TokenKind.Separator:
                    case Token3.TokenKind.EndOfText:
                    case Token3.TokenKind.RightBracket:
                        done = true;
                        break;
                    default:
                        INode node = this.ParseExpression(parseContext);
                        if (node != null)
                        {
                            attributes.Add(node);
                        }

                        break;
                }
            }
            while (!done);

            return attributes;
        }

        private INode ParseSection(ExpressionParser3.ParseContext parseContext)
        {
            Token3 startToken = this.CurrentToken();
            this.Advance();
            // The condition is parsed with IsNested set, so nameless elements inside it escape the
            // checks in ParseNode that apply only outside nesting.
            INode condition = this.ParseExpression(new ExpressionParser3.ParseContext(parseContext.Entries, true, parseContext.IsOptional));
            Token3 questionToken = this.CurrentToken();
            this.Expect(Token3.TokenKind.Question);
            Token3 colonToken = this.CurrentToken();
            this.Expect(Token3.TokenKind.Colon);
            Checkpoint body = this.CaptureTokens();
            Token3 closeToken = this.CurrentToken();
            this.Expect(Token3.TokenKind.Close);
            // Two spans are kept: one for the whole section and one running from the question mark
            // to the Close.
            ComponentNode result = new ComponentNode(condition, body, this.CreateSpan(startToken, this.LookaheadToken()), this.CreateSpan(questionToken, closeToken), this.CreateLocation(questionToken), this.CreateLocation(colonToken), this.CreateLocation(closeToken));
            this.Expect(Token3.TokenKind.None2);
            return result;
        }

        public Checkpoint CaptureTokens(ref List<ParseUnit> units, ref Scope scope)
        {
            // Units and scope are read only after the capture, so they reflect the builder and
            // context as the capture left them.
            Checkpoint checkpoint = this.CaptureTokens();
            units = this.builder.GetUnits();
            scope = this.context;
            return checkpoint;
        }

        private Checkpoint CaptureTokens()
        {
            // Captures use level 0 with both flags set, while block items use level 1 and pass
            // allowNested on.
            return this.ParseBinary(0, true, true);
        }
    }
}
