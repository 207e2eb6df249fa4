using System.Collections.Generic;

namespace CodeParsing
{
    /// <summary>
    /// The entry point of the script parser: a recursive-descent walk over the lexeme chain that
    /// builds the statement and expression nodes the statement builder reads.
    /// </summary>
    internal sealed partial class TokenCursor
    {
        // The lexeme under the cursor.
        private Lexicon current;
        private Lexicon previous;
        private readonly bool recover;
        private readonly List<ScriptParseError> errors = new List<ScriptParseError>();
        private SymbolTable symbols;

        /// <summary>
        /// With recover set, parsing goes on after a syntax error; otherwise it stops at the first.
        /// </summary>
        public TokenCursor(Lexicon stream, bool recover)
        {
            current = stream;
            this.recover = recover;
        }

        public List<ScriptParseError> GetErrors()
        {
            return errors;
        }

        /// <summary>
        /// Moves the comments out of the chain into directives, then parses the statements of the
        /// program; top-level declarations go to symbols.
        /// </summary>
        public LinkedChain<Node, RootNode> ParseProgram(ref List<ScriptDirective> directives, ref SymbolTable symbols)
        {
            Lexicon head = null, tail = null;
            for (Lexicon lexeme = current; lexeme != null; lexeme = lexeme.Next())
            {
                if (lexeme.Type == Lexicon.Kind.LineComment || lexeme.Type == Lexicon.Kind.BlockComment)
                {
                    directives.Add(new ScriptDirective(lexeme.Text, lexeme.Line, lexeme.Line + lexeme.Text.Split('\n').Length - 1));
                    continue;
                }
                if (head == null) head = lexeme; else tail.SetNext(lexeme);
                tail = lexeme;
            }
            current = head;
            this.symbols = symbols;
            Lexicon first = head;
            LinkedChain<Node, RootNode> chain = ParseStatements(Lexicon.Kind.EndOfInput);
            new RootNode(chain, Span(first, current));
            return chain;
        }

        private Lexicon.Kind Type
        {
            get { return current.Type; }
        }

        private Lexicon PeekStart()
        {
            return current;
        }

        private Lexicon NextOf(Lexicon lexeme)
        {
            return lexeme.HasNext() ? lexeme.Next() : lexeme;
        }

        private Lexicon Take()
        {
            previous = current;
            if (previous.Type != Lexicon.Kind.EndOfInput)
                Advance();
            return previous;
        }

        private void Expect(Lexicon.Kind kind, string what)
        {
            if (Type == kind) Take();
            else Error("Expected " + what);
        }

        private void Error(string message)
        {
            errors.Add(new ScriptParseError(message, current));
        }

        private bool Stopped
        {
            get { return Type == Lexicon.Kind.EndOfInput || (!recover && errors.Count > 0); }
        }

        private static Handle At(Lexicon lexeme)
        {
            return new Handle(lexeme.Offset);
        }

        private LinkedChain<Node, RootNode> ParseStatements(Lexicon.Kind end)
        {
            LinkedChain<Node, RootNode> chain = new LinkedChain<Node, RootNode>();
            while (Type != end && !Stopped)
            {
                Lexicon before = current;
                Node node = ParseStatement();
                if (node != null) chain.Append(node);
                if (current == before)
                {
                    Error("Unexpected '" + before.Text + "'");
                    Take();
                }
            }
            return chain;
        }

        private RootNode ParseBlock()
        {
            Lexicon open = current;
            Expect(Lexicon.Kind.OpenBrace, "'{'");
            LinkedChain<Node, RootNode> chain = ParseStatements(Lexicon.Kind.CloseBrace);
            Expect(Lexicon.Kind.CloseBrace, "'}'");
            return new RootNode(chain, Span(open, previous));
        }

        private void Semicolon()
        {
            if (Type == Lexicon.Kind.Semicolon) Take();
        }

        private bool IsLet()
        {
            return Type == Lexicon.Kind.Identifier && current.Text == "let" && NextOf(current).Type == Lexicon.Kind.Identifier;
        }

        private Node ParseStatement()
        {
            Lexicon start = current;
            switch (Type)
            {
                case Lexicon.Kind.OpenBrace:
                    return ParseBlock();
                case Lexicon.Kind.Semicolon:
                    Take();
                    return null;
                case Lexicon.Kind.Function:
                    FunctionNode function = new FunctionNode(ParseFunction());
                    symbols.Functions.Add(function);
                    return function;
                case Lexicon.Kind.Var:
                case Lexicon.Kind.Const:
                    {
                        List<ArgumentEntry> entries = ParseDeclarations();
                        Semicolon();
                        return new ArgumentListNode(entries, Span(start, previous));
                    }
                case Lexicon.Kind.If:
                    {
                        Take();
                        Token3 condition = ParseCondition();
                        Node thenBranch = ParseStatement();
                        Node elseBranch = null;
                        if (Type == Lexicon.Kind.Else)
                        {
                            Take();
                            elseBranch = ParseStatement();
                        }
                        return new IfNode(condition, elseBranch, thenBranch, Span(start, previous), Span(start), At(start), At(start), At(previous));
                    }
                case Lexicon.Kind.While:
                    {
                        Take();
                        Token3 condition = ParseCondition();
                        Node body = ParseStatement();
                        return new GuardNode(body, condition, Span(start, previous), Span(start), At(start), At(start), At(previous));
                    }
                case Lexicon.Kind.Do:
                    {
                        Take();
                        Node body = ParseStatement();
                        Expect(Lexicon.Kind.While, "'while'");
                        Token3 condition = ParseCondition();
                        Semicolon();
                        return new OrderNode(condition, body, Span(start, previous));
                    }
                case Lexicon.Kind.For:
                    return ParseFor(start);
                case Lexicon.Kind.Return:
                    {
                        Take();
                        Token3 value = IsStatementEnd(start) ? null : ParseExpression();
                        Semicolon();
                        return new ValueNode(value, Span(start, previous));
                    }
                case Lexicon.Kind.Break:
                case Lexicon.Kind.Continue:
                    {
                        Take();
                        Variable label = null;
                        if (Type == Lexicon.Kind.Identifier && !IsStatementEnd(start)) label = Take().Name;
                        Semicolon();
                        return new ConstantNode(label, Span(start, previous));
                    }
                case Lexicon.Kind.Try:
                    {
                        Take();
                        RootNode guarded = ParseBlock();
                        Node handler = null;
                        if (Type == Lexicon.Kind.Catch)
                        {
                            Take();
                            if (Type == Lexicon.Kind.OpenParen)
                            {
                                Take();
                                if (Type == Lexicon.Kind.Identifier) Take();
                                Expect(Lexicon.Kind.CloseParen, "')'");
                            }
                            handler = ParseBlock();
                        }
                        if (Type == Lexicon.Kind.Finally)
                        {
                            Take();
                            RootNode final = ParseBlock();
                            if (handler == null) handler = final;
                        }
                        return new LambdaNode(handler, new FunctionInfo(null, guarded, guarded.Symbol, guarded.Symbol, At(start), At(previous)), Span(start, previous));
                    }
                case Lexicon.Kind.Switch:
                    return ParseSwitch(start);
                case Lexicon.Kind.With:
                    {
                        Take();
                        Token3 source = ParseCondition();
                        Node body = ParseStatement();
                        return new JoinNode(source, body, Span(start, previous), At(start), At(previous));
                    }
                case Lexicon.Kind.Identifier:
                    if (IsLet()) goto case Lexicon.Kind.Var;
                    if (NextOf(start).Type == Lexicon.Kind.Colon)
                    {
                        Take();
                        Take();
                        Node labeled = ParseStatement();
                        return new AssignNode(start.Name, labeled, Span(start, previous), At(start));
                    }
                    break;
            }
            // A throw is kept as the expression it throws.
            if (Type == Lexicon.Kind.Throw) Take();
            Token3 expression = ParseExpression();
            Semicolon();
            return expression == null ? null : new LiteralNode(expression, Span(start, previous));
        }

        /// <summary>
        /// A return, break or continue ends at a semicolon, a closing brace, the end, or a line end.
        /// </summary>
        private bool IsStatementEnd(Lexicon keyword)
        {
            return Type == Lexicon.Kind.Semicolon || Type == Lexicon.Kind.CloseBrace || Type == Lexicon.Kind.EndOfInput || current.Line != keyword.Line;
        }

        private Token3 ParseCondition()
        {
            Expect(Lexicon.Kind.OpenParen, "'('");
            Token3 condition = ParseExpression();
            Expect(Lexicon.Kind.CloseParen, "')'");
            return condition;
        }

        private Node ParseFor(Lexicon start)
        {
            Take();
            Expect(Lexicon.Kind.OpenParen, "'('");
            List<ArgumentEntry> entries = null;
            Token3 init = null;
            if (Type == Lexicon.Kind.Var || Type == Lexicon.Kind.Const || IsLet())
                entries = ParseDeclarations(true);
            else if (Type != Lexicon.Kind.Semicolon)
                init = ParseBinary(4);
            if (Type == Lexicon.Kind.In || (Type == Lexicon.Kind.Identifier && current.Text == "of"))
            {
                Take();
                Token3 value = ParseExpression();
                Expect(Lexicon.Kind.CloseParen, "')'");
                Node loopBody = ParseStatement();
                if (entries != null && entries.Count > 0)
                    return new NamedNode(entries[0].Argument, value, loopBody, Span(start, previous), Span(start), At(start), At(start), At(previous));
                return new WrapperNode(init, value, loopBody, Span(start, previous), Span(start), At(start), At(start), At(previous));
            }
            if (init != null && IsPrimary(Type))
            {
                Take();
                init = new BinaryNode2(init, ParseAssignment(), Token3.TokenKind.Kind12, Span(init.Span, previous));
            }
            Expect(Lexicon.Kind.Semicolon, "';'");
            Token3 test = Type == Lexicon.Kind.Semicolon ? null : ParseExpression();
            Expect(Lexicon.Kind.Semicolon, "';'");
            Token3 update = Type == Lexicon.Kind.CloseParen ? null : ParseExpression();
            Expect(Lexicon.Kind.CloseParen, "')'");
            Node body = ParseStatement();
            if (entries != null)
                return new BlockNode(entries, test, update, body, Span(start, previous), Span(start), At(start), At(start), At(start), At(previous));
            return new SequenceNode(init, test, update, body, Span(start, previous), Span(start), At(start), At(start), At(start), At(previous));
        }

        private Node ParseSwitch(Lexicon start)
        {
            Take();
            Token3 value = ParseCondition();
            Expect(Lexicon.Kind.OpenBrace, "'{'");
            LinkedChain<ChildNode, ContainerNode> sections = new LinkedChain<ChildNode, ContainerNode>();
            while ((Type == Lexicon.Kind.Case || Type == Lexicon.Kind.Default) && !Stopped)
            {
                Lexicon label = Take();
                if (label.Type == Lexicon.Kind.Case) ParseExpression();
                Expect(Lexicon.Kind.Colon, "':'");
                LinkedChain<Node, ChildNode> statements = new LinkedChain<Node, ChildNode>();
                while (Type != Lexicon.Kind.Case && Type != Lexicon.Kind.Default && Type != Lexicon.Kind.CloseBrace && !Stopped)
                {
                    Lexicon before = current;
                    Node node = ParseStatement();
                    if (node != null) statements.Append(node);
                    if (current == before) { Error("Unexpected '" + before.Text + "'"); Take(); }
                }
                sections.Append(new OwnedChildNode(statements, Span(label, previous), Span(label), At(label)));
            }
            Expect(Lexicon.Kind.CloseBrace, "'}'");
            return new ContainerNode(value, sections, Span(start, previous));
        }

        private List<ArgumentEntry> ParseDeclarations(bool inHead = false)
        {
            Take();
            List<ArgumentEntry> entries = new List<ArgumentEntry>();
            do
            {
                if (entries.Count > 0) Take();
                if (Type != Lexicon.Kind.Identifier)
                {
                    Error("Expected a variable name");
                    break;
                }
                Lexicon name = Take();
                NamedItem item;
                if (Type == Lexicon.Kind.Assign)
                {
                    Take();
                    item = new TypedItem(name.Name, inHead ? ParseBinary(4) : ParseAssignment(), Span(name), At(name));
                }
                else
                {
                    item = new NamedItem(name.Name, Span(name));
                }
                symbols.Items.Add(item);
                entries.Add(new ArgumentEntry(item));
            } while (Type == Lexicon.Kind.Comma);
            return entries;
        }

        private FunctionDefinition ParseFunction()
        {
            Lexicon start = Take();
            Lexicon name = Type == Lexicon.Kind.Identifier ? Take() : null;
            List<ScopeContext> parameters = new List<ScopeContext>();
            Expect(Lexicon.Kind.OpenParen, "'('");
            while (Type == Lexicon.Kind.Identifier)
            {
                Lexicon parameter = Take();
                parameters.Add(new ScopeContext(parameter.Name, Span(parameter)));
                if (Type == Lexicon.Kind.Assign) { Take(); ParseAssignment(); }
                if (Type != Lexicon.Kind.Comma) break;
                Take();
            }
            Expect(Lexicon.Kind.CloseParen, "')'");
            SymbolTable outer = symbols;
            SymbolTable table = new SymbolTable();
            symbols = table;
            RootNode body = ParseBlock();
            symbols = outer;
            // The label's start offset is that of the name's line, so the name's column is its
            // offset (the depth) less the label's.
            Lexicon at = name ?? start;
            Bounds label = new Bounds(at.Line, 0, at.Line, 0, at.Offset - at.Column, at.Offset - at.Column);
            return new FunctionDefinition(name == null ? null : name.Name, parameters, body, table, Span(start, previous), label, new Handle(name == null ? 0 : name.Offset), At(start), At(previous));
        }

        private Token3 ParseExpression()
        {
            Token3 left = ParseAssignment();
            while (Type == Lexicon.Kind.Comma && left != null)
            {
                Lexicon comma = Take();
                Token3 right = ParseAssignment();
                left = new BinaryToken(left, right, Token3.TokenKind.BinaryOperator, Span(left.Span, previous), At(comma));
            }
            return left;
        }

        private Token3 ParseAssignment()
        {
            Token3 target = ParseConditional();
            if (target != null && IsPrimary(Type))
            {
                Take();
                Token3 value = ParseAssignment();
                return new BinaryNode2(target, value, Token3.TokenKind.Kind12, Span(target.Span, previous));
            }
            return target;
        }

        private Bounds Span(Bounds first, Lexicon last)
        {
            return Span(first, Span(last));
        }

        private Token3 ParseConditional()
        {
            Token3 test = ParseBinary(4);
            if (test == null || Type != Lexicon.Kind.Question)
                return test;
            Take();
            Token3 whenTrue = ParseAssignment();
            Expect(Lexicon.Kind.Colon, "':'");
            Token3 whenFalse = ParseAssignment();
            return new TernaryNode(test, whenTrue, whenFalse, Span(test.Span, previous));
        }

        /// <summary>
        /// Binary operators by the ranks of Precedence, 4 (||) to 13 (* / %); "in" and "instanceof"
        /// rank with the other relational operators.
        /// </summary>
        private Token3 ParseBinary(int minimum)
        {
            Token3 left = ParseUnary();
            while (left != null)
            {
                int rank = Type == Lexicon.Kind.In || Type == Lexicon.Kind.InstanceOf ? Precedence(Lexicon.Kind.Kind55) : Precedence(Type);
                if (rank < 4 || rank < minimum)
                    break;
                Lexicon op = Take();
                Token3 right = ParseBinary(rank + 1);
                left = new BinaryToken(left, right, Token3.TokenKind.BinaryOperator, Span(left.Span, previous), At(op));
            }
            return left;
        }

        private Token3 ParseUnary()
        {
            switch (Type)
            {
                case Lexicon.Kind.Not:
                case Lexicon.Kind.BitwiseNot:
                case Lexicon.Kind.Plus:
                case Lexicon.Kind.Minus:
                case Lexicon.Kind.Increment:
                case Lexicon.Kind.Decrement:
                case Lexicon.Kind.TypeOf:
                case Lexicon.Kind.Void:
                case Lexicon.Kind.Delete:
                    Lexicon op = Take();
                    Token3 operand = ParseUnary();
                    return new UnaryNode(operand, Token3.TokenKind.UnaryOperator, Span(op, previous));
            }
            Token3 value = ParseCallOrMember();
            if (value != null && (Type == Lexicon.Kind.Increment || Type == Lexicon.Kind.Decrement) && current.Line == previous.Line)
            {
                Take();
                return new UnaryNode(value, Token3.TokenKind.UnaryOperator, Span(value.Span, previous));
            }
            return value;
        }

        private Token3 ParseCallOrMember()
        {
            Token3 value;
            if (Type == Lexicon.Kind.New)
            {
                Lexicon start = Take();
                Token3 created = ParseCallOrMember();
                value = new UnaryNode(created, Token3.TokenKind.New, Span(start, previous));
            }
            else
            {
                value = ParsePrimary();
            }
            while (value != null)
            {
                if (Type == Lexicon.Kind.Dot)
                {
                    Take();
                    Lexicon member = Take();
                    value = new BindingNode(value, member.Name, Span(value.Span, previous));
                }
                else if (Type == Lexicon.Kind.OpenBracket || Type == Lexicon.Kind.OpenParen)
                {
                    Lexicon open = Take();
                    bool call = open.Type == Lexicon.Kind.OpenParen;
                    Lexicon.Kind close = call ? Lexicon.Kind.CloseParen : Lexicon.Kind.CloseBracket;
                    List<ValueSlot> items = new List<ValueSlot>();
                    while (Type != close && !Stopped)
                    {
                        Lexicon at = current;
                        items.Add(new ValueSlot(ParseAssignment(), At(at)));
                        if (Type != Lexicon.Kind.Comma) break;
                        Take();
                    }
                    Expect(close, call ? "')'" : "']'");
                    value = new UnaryValue(value, new TokenGroup(items, Span(open, previous)), call ? Token3.TokenKind.Kind13 : Token3.TokenKind.Kind12, Span(value.Span, previous));
                }
                else
                {
                    break;
                }
            }
            return value;
        }

        private Token3 ParsePrimary()
        {
            Lexicon start = current;
            switch (Type)
            {
                case Lexicon.Kind.Identifier:
                case Lexicon.Kind.This:
                case Lexicon.Kind.Null:
                case Lexicon.Kind.True:
                case Lexicon.Kind.False:
                    Take();
                    return new ReferenceValue(start.Name, Span(start));
                case Lexicon.Kind.NumberLiteral:
                    Take();
                    return new TextNode(start.Text, Span(start));
                case Lexicon.Kind.StringLiteral:
                case Lexicon.Kind.RegExpLiteral:
                    Take();
                    return new KeyValueNode(start.Text, Span(start));
                case Lexicon.Kind.Function:
                    return new FunctionValue(ParseFunction());
                case Lexicon.Kind.OpenParen:
                    {
                        Take();
                        Token3 inner = ParseExpression();
                        Expect(Lexicon.Kind.CloseParen, "')'");
                        return inner;
                    }
                case Lexicon.Kind.OpenBracket:
                    {
                        Take();
                        List<ValueSlot> items = new List<ValueSlot>();
                        while (Type != Lexicon.Kind.CloseBracket && !Stopped)
                        {
                            Lexicon at = current;
                            items.Add(new ValueSlot(Type == Lexicon.Kind.Comma ? null : ParseAssignment(), At(at)));
                            if (Type != Lexicon.Kind.Comma) break;
                            Take();
                        }
                        Expect(Lexicon.Kind.CloseBracket, "']'");
                        return new SequenceToken(items, Span(start, previous));
                    }
                case Lexicon.Kind.OpenBrace:
                    {
                        Take();
                        List<Span> properties = new List<Span>();
                        while (Type != Lexicon.Kind.CloseBrace && !Stopped)
                        {
                            Lexicon key = Take();
                            Token3 name = new KeyValueNode(key.Text, Span(key));
                            Token3 value = name;
                            if (Type == Lexicon.Kind.Colon)
                            {
                                Take();
                                value = ParseAssignment();
                            }
                            properties.Add(new Span(name, value));
                            if (Type != Lexicon.Kind.Comma) break;
                            Take();
                        }
                        Expect(Lexicon.Kind.CloseBrace, "'}'");
                        return new SpanListNode(properties, Span(start, previous));
                    }
            }
            Error("Unexpected '" + start.Text + "'");
            return null;
        }
    }
}
