/*
 * Consumes the trailing parts of an expression and XML literal markup, building a tree of nested
 * ExpressionParser2 instances that all read one shared TokenStream. TryParseElement examines the
 * next token and, for a parenthesized tail, an index or call, a binary operator, New, a cast or
 * '!', parses that part and attaches the result; it returns false when no case applies.
 * ParseIteratorBody parses an anonymous method through an AnonymousMethodNode and registers it on
 * the nearest enclosing member that is not itself anonymous. ParseTextContent walks XML literal
 * tokens while a stack of open-construct markers is non-empty, with the lexer switched into XML
 * literal mode for the whole walk.
 */
namespace Parsing
{
    internal sealed partial class ExpressionParser2
    {
        /// <summary>
        /// Returns true once a suffix has been consumed and attached to this node. When the next
        /// token is EmptyTagEnd, and in the final else, it returns false without taking a Step
        /// here.
        /// </summary>
        internal bool TryParseElement()
        {
            // The token is captured once and compared in the later branch tests, while the Assign,
            // OpenParenthesis and shift checks read TokenStream.NextToken afresh.
            var nextToken = TokenStream.NextToken;
            // A pending EmptyTagEnd is reported as no suffix and is not consumed.
            if (TokenStream.NextToken.Equals(LexToken.EmptyTagEnd))
            {                
                return false;
            }
            if (IsExpressionEnd())
            {                
                // The token is stepped over and Parenthesized wrapping is applied before the child
                // is created, so the child parser lands in InnerExpressions after the wrap.
                TokenStream.Step();                
                ((VbCodeParser)TokenStream).SkipNewLines();                
                WrapInnerExpressions(TalreLio.CodeObjectModel.Reflection.ExpressionType.Parenthesized);                
                var innerParser = new ExpressionParser2(TokenStream, this);                
                innerParser.ParseSuffixChain();                
                InnerExpressions.Add(innerParser);            
            }            
            else if (IsNonTerminatingToken())
            {
                // AndAlso and OrElse raise operatorCount. Other operators reach the same branches
                // below without being counted.
                if (nextToken.Equals(LexToken.AndAlso) || nextToken.Equals(LexToken.OrElse))
                {                    
                    operatorCount += 1;                
                }                
                // An Assign makes the last parsed expression an IndexOrCollectionInitializer: the
                // right-hand side is parsed as a unary expression and attached under that wrapper,
                // not under this parser.
                if (TokenStream.NextToken.Equals(LexToken.Assign))
                {                    
                    TokenStream.Step();                    
                    ((VbCodeParser)TokenStream).SkipNewLines();                    
                    var indexExpression = InnerExpressions[InnerExpressions.Count - 1];                    
                    WrapInnerExpressions(indexExpression, TalreLio.CodeObjectModel.Reflection.ExpressionType.IndexOrCollectionInitializer);                    
                    // The last entry is read again after wrapping, so the parser below hangs off
                    // whatever WrapInnerExpressions left at the end of the list, not the entry
                    // captured before it.
                    indexExpression = InnerExpressions[InnerExpressions.Count - 1];                    
                    var indexParser = new ExpressionParser2(TokenStream, indexExpression);                    
                    indexParser.ParseUnaryExpression();                    
                    indexExpression.InnerExpressions.Add(indexParser);                    
                    // The wrapper's region is extended to end at the current token, so it covers
                    // the right-hand side that was just parsed.
                    TokenStream.CurrentToken.UpdateEndOfRegion(((TalreLio.CodeObjectModel.Reflection.IScope) indexExpression).Region);                
                }                
                else if (TokenStream.NextToken.Equals(LexToken.OpenParenthesis))
                {                    
                    // This follows the same pattern as the Assign case, with Function as the
                    // wrapper type, so the argument parser is nested inside the call expression.
                    TokenStream.Step();                    
                    ((VbCodeParser)TokenStream).SkipNewLines();                    
                    var functionExpression = InnerExpressions[InnerExpressions.Count - 1];                    
                    WrapInnerExpressions(functionExpression, TalreLio.CodeObjectModel.Reflection.ExpressionType.Function);                    
                    functionExpression = InnerExpressions[InnerExpressions.Count - 1];                    
                    var argumentParser = new ExpressionParser2(TokenStream, functionExpression);                    
                    argumentParser.ParseUnaryExpression();                    
                    functionExpression.InnerExpressions.Add(argumentParser);                    
                    TokenStream.CurrentToken.UpdateEndOfRegion(((TalreLio.CodeObjectModel.Reflection.IScope) functionExpression).Region);                
                }                
                else
                {                    
                    // A shift operator followed by Assign forms a compound assignment over two
                    // tokens, and both are stepped so the operand parse starts after the Assign.
                    // Any other operator is a single token.
                    if ((TokenStream.NextToken.Equals(LexToken.ShiftLeft) || TokenStream.NextToken.Equals(LexToken.ShiftRight))
                        && TokenStream.LookUpToken(1).Equals(LexToken.Assign))
                    {
                        TokenStream.Step();                            
                        TokenStream.Step(LexToken.Assign);                        
                    }                    
                    else
                    {
                        TokenStream.Step();                    
                    }
                    ((VbCodeParser)TokenStream).SkipNewLines();                    
                    // The right operand is parsed only as a unary expression and appended as a
                    // sibling of the left operand in this parser's list.
                    var operandParser = new ExpressionParser2(TokenStream, this);                    
                    operandParser.ParseUnaryExpression();                    
                    InnerExpressions.Add(operandParser);                
                }            
            }            
            else if (nextToken.Equals(LexToken.NewKeyword))
            {                
                // New and cast expressions are handled by child parsers that start at the keyword
                // itself, because the stream is not stepped before them.
                var newParser = new ExpressionParser2(TokenStream, this);                
                newParser.ParseNewExpression();                
                InnerExpressions.Add(newParser);            
            }            
            else if (nextToken.Equals(LexToken.CastKeyword))
            {                
                var castParser = new ExpressionParser2(TokenStream, this);                
                castParser.ParseCastExpression();                
                InnerExpressions.Add(castParser);            
            }            
            else if (nextToken.Equals(LexToken.Exclamation))
            {                
                // An exclamation mark is parsed as an identifier tagged XmlCData on this parser
                // itself, and no child parser is created.
                this.ParseIdentifier(LexToken.Exclamation, TalreLio.CodeObjectModel.Reflection.IdentifierType.XmlCData);            
            }            
            else
                return false;
            return true;
        }

        /// <summary>
        /// The Terminator token is required and consumed, then a primary expression is parsed into
        /// this same parser.
        /// </summary>
        internal void ParseTerminator()
        {
            TokenStream.Step(LexToken.Terminator);
            this.ParsePrimaryExpression();
        }

        /// <summary>
        /// This is a thin entry point that delegates to ParseIteratorBody.
        /// </summary>
        internal void ParseIterator()
        {
            this.ParseIteratorBody();
        }

        internal void ParseIteratorBody()
        {
            // The expression is marked as an anonymous method before any token is read. An
            // optional leading 'Iterator' word or Function keyword is skipped, then the body is
            // parsed by an AnonymousMethodNode.
            this.expressionType = TalreLio.CodeObjectModel.Reflection.ExpressionType.AnonymousMethod;
            // The 'Iterator' test compares the raw token text case-insensitively instead of
            // comparing a token kind.
            if (EqualsIgnoreCase(TokenStream.NextToken.OriginalValue, "Iterator"))
            {                
                TokenStream.Step();            
            }            
            else if (TokenStream.NextToken.Equals(LexToken.FunctionKeyword))
            {
                TokenStream.Step(LexToken.FunctionKeyword);            
            }            
            var parentMember = ParentMember;            
            var ownerMember = parentMember;            
            // The loop walks up through nested anonymous methods to the first enclosing member
            // that is not one. It also stops at null, since null fails the is test. Example: a
            // lambda inside a lambda inside a method resolves ownerMember to the method.
            while (ownerMember is TalreLio.CodeObjectModel.Reflection.IAnonymousMethod)
            {                
                ownerMember = ((TalreLio.CodeObjectModel.Reflection.IAnonymousMethod) ownerMember).ParentMember;            
            }            
            // The node receives both the resolved owner and the immediate parent. The parent is
            // passed only when it is itself an anonymous method; otherwise the as cast yields
            // null.
            this.anonymousMethod = new AnonymousMethodNode(TokenStream, ownerMember, GetParentScope(), this, parentMember as TalreLio.CodeObjectModel.Reflection.IAnonymousMethod);            
            ((AnonymousMethodNode) this.anonymousMethod).Parse();            
            if (ownerMember != null)
            {
                if (ownerMember.AnonymousMethods != null)
                {                    
                    // Index is the zero-based position in the owner's list: with two methods
                    // already registered, the new one gets 2. When the owner or its list is null,
                    // the method is parsed but not registered, and Index is not set here.
                    this.anonymousMethod.Index = ownerMember.AnonymousMethods.Count;                    
                    ownerMember.AnonymousMethods.Add(this.anonymousMethod);                
                }            
            }        
        }

        internal void ParseTextContent()
        {
            // The XML literal is consumed as an Emit expression. openTags stacks a marker for each
            // construct still open: '<' for a started tag, '/' for a closing tag, '!' for a
            // declaration and "%" for an embedded expression.
            expressionType = TalreLio.CodeObjectModel.Reflection.ExpressionType.Emit;
            var openTags = SingletonHolder033.CreateStack();            
            // This helper tests the next token's Type against a numeric token type through
            // Logger.IsTokenType.
            System.Func<int, bool> nextTokenIs = tokenType =>
            {
                var type = TokenStream.NextToken.Type;
                return Logger.IsTokenType(ref type, tokenType);
            };
            // XML literal context is switched on before the first token is read and off in
            // finally, so it is reset on every exit, including the early return and exceptions.
            try
            {                
                ((VbCodeParser)TokenStream).SetXmlLiteralContext(true);                
                // The body runs at least once even with an empty stack. Every continue jumps to
                // the loop condition, so a pop that empties the stack, or a type-13 token coming
                // next, ends the literal right there.
                do
                {                    
                    if (TokenStream.NextToken.Equals(LexToken.Slash))
                    {                        
                        // A '/' followed by '>' closes an element: one marker is popped and
                        // type-12 tokens are skipped. Parsing then returns unless another '<'
                        // follows, in which case the same pass goes on to handle it.
                        if (TokenStream.LookUpToken(1).Equals(LexToken.GreaterThan))
                        {
                            TokenStream.Step(LexToken.Slash);
                            TokenStream.Step(LexToken.GreaterThan);                            
                            if (ListCounter.Count(openTags) > 0)
                            {                            
                                ListItemAccessor.Pop(openTags);                            
                            }                                                        
                            while (!nextTokenIs(13) && nextTokenIs(12))
                            {
                                TokenStream.Step(12);                                
                            }
                            if (!TokenStream.NextToken.Equals(LexToken.LessThan))                                
                                return;                                
                        }                    
                    }                    
                    // '<<' is treated as two opening brackets, so two '<' markers are pushed. The
                    // token after it is then examined by the checks below in the same pass.
                    if (TokenStream.NextToken.Equals(LexToken.ShiftLeft))
                    {                        
                        TokenStream.Step(LexToken.ShiftLeft);                        
                        ExpressionListHelper.Push(openTags, LexToken.LessThan);                        
                        ExpressionListHelper.Push(openTags, LexToken.LessThan);                    
                    }                    
                    if (TokenStream.NextToken.Equals(LexToken.LessThan))
                    {                        
                        // '</' starts a closing tag, and the '/' marker pushed here is what a
                        // later '>' pops.
                        if (TokenStream.LookUpToken(1).Equals(LexToken.Slash))
                        {
                            TokenStream.Step(LexToken.LessThan);
                            TokenStream.Step(LexToken.Slash);                            
                            ExpressionListHelper.Push(openTags, LexToken.Slash);                            
                            continue;                        
                        }                    
                    }                    
                    var valueTokenType = TokenStream.NextToken.Type;
                    // A type-4 token whose Value matches 15 is skipped without touching the stack.
                    if (Logger.IsTokenType(ref valueTokenType, 4))
                    {                        
                        if (TokenStream.NextToken.Value != null)
                        {
                            if (ExpressionMatcher.AreEqual(TokenStream.NextToken.Value, 15))
                            {                                
                                TokenStream.Step();                                
                                continue;                            
                            }                        
                        }                    
                    }                    
                    if (TokenStream.NextToken.Equals(LexToken.LessThan))
                    {                        
                        if (TokenStream.LookUpToken(1).Equals(LexToken.Exclamation))
                        {                            
                            // '<!' followed by CDATA consumes those three tokens and pushes
                            // nothing.
                            if (Token4.Matches(TokenStream.LookUpToken(2).OriginalValue, "CDATA"))
                            {
                                TokenStream.Step(LexToken.LessThan);
                                TokenStream.Step(LexToken.Exclamation);                                
                                TokenStream.Step();                                
                                continue;                            
                            }                        
                        }                    
                    }                    
                    if (TokenStream.NextToken.Equals(LexToken.LessThan))
                    {                        
                        // Any other '<!' pushes a '!' marker, which a later '>' or '?>' removes.
                        if (TokenStream.LookUpToken(1).Equals(LexToken.Exclamation))
                        {                            
                            TokenStream.Step(LexToken.LessThan);                            
                            TokenStream.Step(LexToken.Exclamation);                            
                            ExpressionListHelper.Push(openTags, LexToken.Exclamation);                            
                            continue;                        
                        }                    
                    }                    
                    // An embedded expression start pushes "%" and hands the embedded code to a
                    // child parser as a suffix chain. Control then reaches the loop condition with
                    // that marker still on the stack.
                    if (TokenStream.NextToken.Equals(LexToken.EmbeddedExpressionStart))
                    {
                        TokenStream.Step(LexToken.EmbeddedExpressionStart);                        
                        ExpressionListHelper.Push(openTags, "%");                        
                        var embeddedParser = new ExpressionParser2(TokenStream, this);                        
                        embeddedParser.ParseSuffixChain();                        
                        InnerExpressions.Add(embeddedParser);                    
                    }                    
                    else
                    {                        
                        if (TokenStream.NextToken.Equals(LexToken.LessThan))
                        {                            
                            // '<?' is stepped over up to and including the next '>', if one is
                            // found, and then one marker is popped if the stack has any.
                            if (TokenStream.LookUpToken(1).Equals(LexToken.Question))
                            {
                                TokenStream.Step(LexToken.LessThan);
                                TokenStream.Step(LexToken.Question);                                
                                if (TokenStream.NextToken.Equals(LexToken.GreaterThan))
                                {                                    
                                    TokenStream.Step(LexToken.GreaterThan);                                
                                }                                
                                else
                                {                                    
                                    TokenStream.StepToTokens(LexToken.GreaterThan);                                    
                                    if (TokenStream.NextToken.Equals(LexToken.GreaterThan))
                                    {                                        
                                        TokenStream.Step(LexToken.GreaterThan);                                    
                                    }                                
                                }                                
                                if (ListCounter.Count(openTags) > 0)
                                {                                
                                    ListItemAccessor.Pop(openTags);                                
                                }                                
                                continue;                            
                            }                        
                        }                        
                        // A plain '<' opens a tag and pushes a '<' marker.
                        if (TokenStream.NextToken.Equals(LexToken.LessThan))
                        {
                            TokenStream.Step(LexToken.LessThan);                            
                            ExpressionListHelper.Push(openTags, LexToken.LessThan);                        
                        }                        
                        else if (TokenStream.NextToken.Equals(LexToken.EmptyTagEnd))
                        {
                            // EmptyTagEnd pops one marker. Example: '<', a name and an EmptyTagEnd
                            // take three passes; the stack goes from 1 to 1 to 0, so the loop ends
                            // after the third pass.
                            TokenStream.Step(LexToken.EmptyTagEnd);                            
                            if (ListCounter.Count(openTags) > 0)
                            {                            
                                ListItemAccessor.Pop(openTags);                            
                            }                        
                        }                        
                        else
                        {                            
                            var spaceTokenType = TokenStream.NextToken.Type;
                            // A type-12 token directly before EmptyTagEnd is consumed together
                            // with it, and one marker is popped.
                            if (Logger.IsTokenType(ref spaceTokenType, 12))                            
                            {                                
                                if (TokenStream.LookUpToken(1).Equals(LexToken.EmptyTagEnd))
                                {                                    
                                    TokenStream.Step(12);
                                    TokenStream.Step(LexToken.EmptyTagEnd);                                    
                                    if (ListCounter.Count(openTags) > 0)
                                    {                                    
                                        ListItemAccessor.Pop(openTags);                                    
                                    }                                    
                                    continue;                                
                                }                            
                            }                            
                            if (TokenStream.NextToken.Equals(LexToken.Question))
                            {                                
                                // '?>' is consumed as a pair and pops one marker.
                                if (TokenStream.LookUpToken(1).Equals(LexToken.GreaterThan))
                                {
                                    TokenStream.Step(LexToken.Question);
                                    TokenStream.Step(LexToken.GreaterThan);                                    
                                    if (ListCounter.Count(openTags) > 0)
                                    {                                    
                                        ListItemAccessor.Pop(openTags);                                    
                                    }                                    
                                    continue;                                
                                }                            
                            }                            
                            // '>>' is treated as two closing brackets and pops up to two markers,
                            // mirroring the two pushes for '<<'.
                            if (TokenStream.NextToken.Equals(LexToken.ShiftRight))
                            {
                                TokenStream.Step(LexToken.ShiftRight);                                
                                if (ListCounter.Count(openTags) > 0)
                                {                                
                                    ListItemAccessor.Pop(openTags);                                
                                }                                
                                if (ListCounter.Count(openTags) > 0)
                                {
                                    ListItemAccessor.Pop(openTags);
                                }

                                continue;
                            }                            
                            if (TokenStream.NextToken.Equals(LexToken.GreaterThan))
                            {                                
                                // A '>' whose top marker is not '<' closes that construct, for
                                // example the '/' from '</' or the '!' from '<!'. The '>' is
                                // stepped and the marker popped.
                                if (SingletonHolder014.Peek(openTags) != LexToken.LessThan)                                
                                {
                                    TokenStream.Step(LexToken.GreaterThan);                                    
                                    if (ListCounter.Count(openTags) > 0)
                                    {                                    
                                        ListItemAccessor.Pop(openTags);                                    
                                    }                                    
                                    continue;                                
                                }                            
                            }                            
                            if (TokenStream.NextToken.Equals(LexToken.GreaterThan))
                            {                                
                                // A '>' ending a start tag leaves the '<' marker on the stack, so
                                // the element stays open. Instead of a Step, the analyzer state is
                                // flushed and the token list's start token is set to the token
                                // after '>'.
                                if (SingletonHolder014.Peek(openTags) == LexToken.LessThan)                                
                                {                                    
                                    ((VbCodeParser)TokenStream).FlushAnalyzerState();                                    
                                    TokenStream.TokenList.SetStartToken(TokenStream.LookUpToken(1));                                    
                                    continue;                                
                                }                            
                            }                            
                            // Any token that no rule above matched is stepped over singly, leaving
                            // the stack unchanged.
                            TokenStream.Step();                        
                        }                        
                    }                    
                } while (ListCounter.Count(openTags) > 0 && !nextTokenIs(13));            
            }            
            finally
            {                
                ((VbCodeParser)TokenStream).SetXmlLiteralContext(false);            
            }        
        }
    }
}
