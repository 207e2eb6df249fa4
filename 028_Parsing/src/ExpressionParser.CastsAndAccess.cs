/*
 * Parses several expression forms into the current ExpressionParser node: a type that may or may
 * not turn out to be a cast target, assignment targets, initializer lists with braced blocks,
 * argument lists, unary operands, attribute sections and element access. Each method advances the
 * shared compilationUnit token stream with Step, builds child ExpressionParser instances over that
 * same stream with this as parent, and appends them to InnerExpressions. Several methods first
 * call WrapExpression so the node parsed so far becomes nested under the new form, then end with
 * ParsePostfix to continue a trailing chain. Where the first reading of the tokens is rejected,
 * SetStartToken rewinds to a saved token so the same tokens are parsed again as an expression.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
    internal sealed partial class ExpressionParser : ExpressionBase
    {
        /// <summary>
        /// Reads a type after an Identifier token, then uses the following tokens to decide between
        /// a cast and an ordinary expression. expressionType stays Cast in every branch. In the
        /// cast branches the type's identifiers go into Identifiers and a prefix operand follows
        /// the Colon. In the fallback branches an inner conditional expression is parsed, a Colon
        /// is required, and parsing continues with ParsePostfix on this node.
        /// </summary>
        internal void ParseTypeReference()
        {
            expressionType = ExpressionType.Cast;
            compilationUnit.Step(TokenKinds.Identifier);
            // Saved before the type is read so that the fallback branches can rewind and read the
            // same tokens again as an expression.
            IToken startToken = compilationUnit.NextToken;
            IReturnType parsedType = new ParsedReturnType();
            ((ParsedReturnType)parsedType).Parse(compilationUnit, false, true);
            returnType = parsedType;
            // The identifiers are tagged Type, and the last one is also marked CastTarget. They
            // reach Identifiers only in the branches that accept the cast.
            IdentifierCollection typeIdentifiers = parsedType.GetAllIdentifiers();
            typeIdentifiers.SetIdentifierParent(this);
            typeIdentifiers.SetIdentifierType(IdentifierType.Type);
            typeIdentifiers.LastItem.Type |= IdentifierType.CastTarget;
            if (compilationUnit.NextToken.Equals(TokenKinds.Asterisk))
            {
                // A second '*' or a Colon right after the first '*' marks a pointer type, so the
                // type identifiers stay and a prefix operand is read. Otherwise the '*' is taken
                // as a binary operator and an expression is parsed from the start of the type.
                if (compilationUnit.LookUpToken(1).Equals(TokenKinds.Asterisk) ||
                    compilationUnit.LookUpToken(1).Equals(TokenKinds.Colon))
                {
                    Identifiers.AddRange(typeIdentifiers);
                    // Any number of further Asterisk tokens is consumed before the mandatory
                    // Colon.
                    while (compilationUnit.NextToken.Equals(TokenKinds.Asterisk))
                    {
                        compilationUnit.Step(TokenKinds.Asterisk);
                    }
                    compilationUnit.Step(TokenKinds.Colon);
                    ExpressionParser operand = new ExpressionParser(compilationUnit, this);
                    operand.ParsePrefix();
                    InnerExpressions.Add(operand);
                }
                else
                {
                    // After the rewind the operand reads the type tokens again as the start of an
                    // expression. The type identifiers collected above are not added to
                    // Identifiers on this path.
                    compilationUnit.SetStartToken(startToken);
                    ExpressionParser operand = new ExpressionParser(compilationUnit, this);
                    operand.ParseConditionalExpression();
                    InnerExpressions.Add(operand);
                    compilationUnit.Step(TokenKinds.Colon);
                    ParsePostfix();
                }
            }
            else if (compilationUnit.NextToken.Equals(TokenKinds.Arrow))
            {
                // After an Arrow the type identifiers are kept in both sub-branches.
                Identifiers.AddRange(typeIdentifiers);
                // Arrow followed by OpenBracket or Dot is treated as a suffix on the type. Each
                // Arrow, any OpenBrackets after it and one Dot are skipped, then any Asterisks and
                // the Colon, and a prefix operand follows.
                if (compilationUnit.LookUpToken(1).Equals(TokenKinds.OpenBracket) ||
                    compilationUnit.LookUpToken(1).Equals(TokenKinds.Dot))
                {
                    while (compilationUnit.NextToken.Equals(TokenKinds.Arrow))
                    {
                        compilationUnit.Step(TokenKinds.Arrow);
                        while (compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
                        {
                            compilationUnit.Step(TokenKinds.OpenBracket);
                        }
                        compilationUnit.Step(TokenKinds.Dot);
                    }
                    while (compilationUnit.NextToken.Equals(TokenKinds.Asterisk))
                    {
                        compilationUnit.Step(TokenKinds.Asterisk);
                    }
                    compilationUnit.Step(TokenKinds.Colon);
                    ExpressionParser operand = new ExpressionParser(compilationUnit, this);
                    operand.ParsePrefix();
                    InnerExpressions.Add(operand);
                }
                else
                {
                    // No rewind happens here, so the inner conditional expression starts at the
                    // Arrow token itself.
                    ExpressionParser operand = new ExpressionParser(compilationUnit, this);
                    operand.ParseConditionalExpression();
                    InnerExpressions.Add(operand);
                    compilationUnit.Step(TokenKinds.Colon);
                    ParsePostfix();
                }
            }
            else if (!compilationUnit.NextToken.Equals(TokenKinds.Colon))
            {
                // The next token is not Asterisk, Arrow or Colon, so the type is not taken as a
                // cast target. The stream rewinds and the tokens are parsed as an expression,
                // which must still be followed by a Colon.
                compilationUnit.SetStartToken(startToken);
                ExpressionParser operand = new ExpressionParser(compilationUnit, this);
                operand.ParseConditionalExpression();
                InnerExpressions.Add(operand);
                compilationUnit.Step(TokenKinds.Colon);
                ParsePostfix();
            }
            else
            {
                // A Colon directly after the type accepts the cast.
                Identifiers.AddRange(typeIdentifiers);
                compilationUnit.Step(TokenKinds.Colon);
                IToken next = compilationUnit.NextToken;
                // A prefix operand is parsed as the cast's child only when the token after the
                // Colon is one of the listed kinds. Otherwise ParsePostfix continues on this node,
                // which then has no operand child.
                if (compilationUnit.IsPredefinedType(next) ||
                    next.IsLiteral() ||
                    next.Type == 1 ||
                    next.Equals(TokenKinds.Identifier) ||
                    next.Equals(TokenKinds.OpenParen) ||
                    next.Equals(TokenKinds.LogicalNot) ||
                    next.Equals(TokenKinds.BitwiseNot) ||
                    next.Equals(TokenKinds.Plus) ||
                    next.Equals(TokenKinds.Minus) ||
                    next.Equals(TokenKinds.Increment) ||
                    next.Equals(TokenKinds.Decrement) ||
                    next.Equals(TokenKinds.Ampersand) ||
                    next.Equals(TokenKinds.ThisKeyword) ||
                    next.Equals(TokenKinds.BaseKeyword) ||
                    next.Equals(TokenKinds.NewKeyword) ||
                    next.Equals(TokenKinds.TypeofKeyword) ||
                    next.Equals(TokenKinds.SizeofKeyword))
                {
                    ExpressionParser operand = new ExpressionParser(compilationUnit, this);
                    operand.ParsePrefix();
                    InnerExpressions.Add(operand);
                }
                else
                {
                    ParsePostfix();
                }
            }
            // Extends the node's region to the last consumed token.
            compilationUnit.CurrentToken.UpdateEndOfRegion(region);
        }

        /// <summary>
        /// Any node that is not already a SimpleName or CompoundName is first wrapped as
        /// MemberAccess. Names are extended directly.
        /// </summary>
        internal void ParseAssignmentTarget()
        {
            if (!(expressionType.Equals(ExpressionType.CompoundName) ||
                expressionType.Equals(ExpressionType.SimpleName)))
            {
                WrapExpression(ExpressionType.MemberAccess);
            }
            int tokenType = compilationUnit.LookUpToken(1).Type;
            // The type-argument branch is taken only when Logger.Matches accepts the type of the
            // token one ahead and the token two ahead is OpenAngle.
            if (Logger.Matches(ref tokenType, 1) &&
                compilationUnit.LookUpToken(2).Equals(TokenKinds.OpenAngle))
            {
                // The name is read with CloseParen as the expected kind when the next token is
                // CloseParen, and with Keyword2 otherwise. This is the same choice as in the outer
                // else branches.
                if (compilationUnit.NextToken.Equals(TokenKinds.CloseParen))
                {
                    ParseIdentifier(TokenKinds.CloseParen, IdentifierType.Undefined);
                }
                else
                {
                    ParseIdentifier(TokenKinds.Keyword2, IdentifierType.Undefined);
                }
                // position starts at 0 and is passed by ref. Only the return value of
                // TryParseTypeReference decides whether ParseInitializerList2 runs as a child;
                // isTypeReference is not read.
                int position = 0;
                bool isTypeReference;
                if (TryParseTypeReference(compilationUnit, ref position, out isTypeReference))
                {
                    ExpressionParser typeArguments = new ExpressionParser(compilationUnit, this);
                    typeArguments.ParseInitializerList2();
                    InnerExpressions.Add(typeArguments);
                }
            }
            else if (compilationUnit.NextToken.Equals(TokenKinds.CloseParen))
            {
                ParseIdentifier(TokenKinds.CloseParen, IdentifierType.Undefined);
            }
            else
            {
                ParseIdentifier(TokenKinds.Keyword2, IdentifierType.Undefined);
            }
            // Wrapping the finished target as Primary lets ParsePostfix chain onto it.
            WrapExpression(ExpressionType.Primary);
            ParsePostfix();
        }

        /// <summary>
        /// Marks the node as InitializerList and calls BeginDeclaration on the analyzer, cast to
        /// BaseLexer. It expects DeclarationKeyword and then takes the next token, whatever its
        /// kind, as a Literal child. If no OpenBrace follows, the declaration is ended with
        /// CancelDeclaration instead.
        /// </summary>
        internal void ParseInitializerList()
        {
            expressionType = ExpressionType.InitializerList;
            ((BaseLexer)compilationUnit.Analyzer).BeginDeclaration();
            compilationUnit.Step(TokenKinds.DeclarationKeyword);
            ExpressionParser literal = new ExpressionParser(compilationUnit, this);
            literal.ExpressionType = ExpressionType.Literal;
            InnerExpressions.Add(literal);
            SetLiteral(compilationUnit.NextToken, literal);
            // Step with no kind consumes the literal token without checking it.
            compilationUnit.Step();
            if (compilationUnit.NextToken.Equals(TokenKinds.OpenBrace))
            {
                // Consecutive braced blocks are all accepted, and their items go into the same
                // InnerExpressions.
                while (compilationUnit.NextToken.Equals(TokenKinds.OpenBrace))
                {
                    compilationUnit.Step(TokenKinds.OpenBrace);
                    // Each item is a conditional expression. After Arrow2, tokens are skipped
                    // unparsed up to CloseBrace or OpenBracket, and an OpenBracket then adds
                    // another child. For example, items a Arrow2 x y OpenBracket b give children a
                    // and b, and x and y are dropped.
                    while (!compilationUnit.NextToken.Equals(TokenKinds.CloseBrace))
                    {
                        ExpressionParser item = new ExpressionParser(compilationUnit, this);
                        item.ParseConditionalExpression();
                        InnerExpressions.Add(item);
                        if (compilationUnit.NextToken.Equals(TokenKinds.Arrow2))
                        {
                            compilationUnit.Step(TokenKinds.Arrow2);
                            while (!compilationUnit.NextToken.Equals(TokenKinds.CloseBrace) &&
                                !compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
                            {
                                compilationUnit.Step();
                            }
                            if (compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
                            {
                                compilationUnit.Step(TokenKinds.OpenBracket);
                                ExpressionParser nextItem = new ExpressionParser(compilationUnit, this);
                                nextItem.ParseConditionalExpression();
                                InnerExpressions.Add(nextItem);
                            }
                        }
                        else if (compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
                        {
                            compilationUnit.Step(TokenKinds.OpenBracket);
                            ExpressionParser nextItem = new ExpressionParser(compilationUnit, this);
                            nextItem.ParseConditionalExpression();
                            InnerExpressions.Add(nextItem);
                            if (compilationUnit.NextToken.Equals(TokenKinds.Arrow2))
                            {
                                compilationUnit.Step(TokenKinds.Arrow2);
                                while (!compilationUnit.NextToken.Equals(TokenKinds.CloseBrace) &&
                                    !compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
                                {
                                    compilationUnit.Step();
                                }
                            }
                        }
                    }
                    // The next token here is the CloseBrace, because the loop above stopped on it.
                    // One more Literal child is added when its LiteralToken and Value are non-null
                    // and SingletonHolder113.IsNullOrEmpty returns false for Queue.ToText of that
                    // Value.
                    if (compilationUnit.NextToken.LiteralToken != null)
                    {
                        if (compilationUnit.NextToken.LiteralToken.Value != null)
                        {
                            if (!SingletonHolder113.IsNullOrEmpty(
                                Queue.ToText(compilationUnit.NextToken.LiteralToken.Value)))
                            {
                                literal = new ExpressionParser(compilationUnit, this);
                                literal.ExpressionType = ExpressionType.Literal;
                                InnerExpressions.Add(literal);
                                SetLiteral(compilationUnit.NextToken.LiteralToken, literal);
                            }
                        }
                    }
                    compilationUnit.Step(TokenKinds.CloseBrace);
                }
            }
            else
            {
                ((BaseLexer)compilationUnit.Analyzer).CancelDeclaration();
            }
            compilationUnit.CurrentToken.UpdateEndOfRegion(region);
        }

        /// <summary>
        /// Names are wrapped as Primary first, and the node then becomes an Invocation. The
        /// argument list after an Identifier token is parsed by ParseExpressionList into a single
        /// child. region is updated before the last WrapExpression.
        /// </summary>
        internal void ParseCastOperand2()
        {
            if (expressionType.Equals(ExpressionType.CompoundName) ||
                expressionType.Equals(ExpressionType.SimpleName))
            {
                WrapExpression(ExpressionType.Primary);
            }
            WrapExpression(ExpressionType.Invocation);
            compilationUnit.Step(TokenKinds.Identifier);
            ExpressionParser arguments = new ExpressionParser(compilationUnit, this);
            arguments.ParseExpressionList();
            InnerExpressions.Add(arguments);
            compilationUnit.CurrentToken.UpdateEndOfRegion(region);
            // The Primary wrap lets ParsePostfix continue the chain, for example with further
            // access after the call.
            WrapExpression(ExpressionType.Primary);
            ParsePostfix();
        }

        /// <summary>
        /// Speculative check that skips one token of any kind and then tries ParsePrefix on a
        /// throwaway child that is never added to InnerExpressions. It returns false only on
        /// ParserException; other exceptions propagate. The finally block always rewinds to
        /// startToken, so the stream position is unchanged after every outcome.
        /// </summary>
        private bool TryParse()
        {
            IToken startToken = compilationUnit.NextToken;
            compilationUnit.SetStartToken(startToken);
            compilationUnit.Step();
            try
            {
                ExpressionParser probe = new ExpressionParser(compilationUnit, this);
                probe.ParsePrefix();
                return true;
            }
            catch (ParserException)
            {
                return false;
            }
            finally
            {
                compilationUnit.SetStartToken(startToken);
            }
        }

        /// <summary>
        /// Builds a Unary node. An optional UnaryPrefix token is consumed, then one prefix operand
        /// becomes the only child. When the token is absent, the operand starts at the current
        /// token.
        /// </summary>
        internal void ParseOperand3()
        {
            expressionType = ExpressionType.Unary;
            if (compilationUnit.NextToken.Equals(TokenKinds.UnaryPrefix))
            {
                compilationUnit.Step(TokenKinds.UnaryPrefix);
            }
            ExpressionParser operand = new ExpressionParser(compilationUnit, this);
            operand.ParsePrefix();
            InnerExpressions.Add(operand);
            compilationUnit.CurrentToken.UpdateEndOfRegion(region);
        }

        /// <summary>
        /// Builds an AttributeSection node. The opening token is skipped without checking its kind,
        /// and the rest is handed to ParseAttributeList as a single child.
        /// </summary>
        internal void ParsePrefixOperator()
        {
            expressionType = ExpressionType.AttributeSection;
            compilationUnit.Step();
            ExpressionParser attributes = new ExpressionParser(compilationUnit, this);
            attributes.ParseAttributeList();
            InnerExpressions.Add(attributes);
            compilationUnit.CurrentToken.UpdateEndOfRegion(region);
        }

        /// <summary>
        /// Uses the same wrapping pattern as ParseCastOperand2. Names become Primary and the node
        /// then becomes ElementAccess. The indexes between an Arrow token and a Dot token are
        /// parsed by ParseCommaList into one child, then the node is wrapped as Primary and
        /// ParsePostfix continues.
        /// </summary>
        internal void ParseElementAccess()
        {
            if (expressionType.Equals(ExpressionType.CompoundName) ||
                expressionType.Equals(ExpressionType.SimpleName))
            {
                WrapExpression(ExpressionType.Primary);
            }
            WrapExpression(ExpressionType.ElementAccess);
            compilationUnit.Step(TokenKinds.Arrow);
            ExpressionParser indexes = new ExpressionParser(compilationUnit, this);
            indexes.ParseCommaList();
            InnerExpressions.Add(indexes);
            compilationUnit.Step(TokenKinds.Dot);
            WrapExpression(ExpressionType.Primary);
            ParsePostfix();
        }
    }
}
