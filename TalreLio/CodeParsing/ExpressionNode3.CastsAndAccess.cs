/*
 * Parses several expression forms into this node by driving the shared CompilationUnit token
 * cursor: each method steps over the tokens it expects and builds child ExpressionNode3 nodes,
 * with this node as parent, through ParsePrimary, ParseBlock, ParseList, ParseSequence or
 * ParseDeclarationList, then adds them to InnerExpressions. Several methods first call
 * WrapExpression to set this node's kind, and some later wrap it again as Primary and call
 * ParsePostfixChain so that further postfix forms chain onto the result. The cursor is shared
 * state: SetStartToken moves it back to a saved token so the same tokens can be parsed again
 * another way. Most methods finish by extending SourceRegion to the current token.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal sealed partial class ExpressionNode3 : ExpressionBase
    {
        /// <summary>
        /// Sets the kind to Cast and reads a type name after Punctuation2, then picks a branch from
        /// the token after the type. Branches that accept the cast add the type's identifiers to
        /// this node and parse an operand. The others parse a block child and a postfix chain
        /// instead, and two of them rewind first.
        /// </summary>
        internal void ParseQualifiedName()
        {
            ExpressionKind = ExpressionType.Cast;
            CompilationUnit.Step(Token2.Punctuation2);
            // Kept so the fallback branches can rewind to the token right after Punctuation2 and
            // reparse from there as a block.
            var currentStartToken = CompilationUnit.NextToken;
            var typeParser = new ReturnTypeParser();
            typeParser.ParseTypeName(CompilationUnit, false, true);
            IReturnType type = typeParser;
            this.ReturnTypeRef = type;
            // The identifiers are tagged here, but they reach base.Identifiers only in the
            // branches that add them explicitly; the rewinding branches drop them.
            var identifiers = type.GetAllIdentifiers();
            identifiers.SetIdentifierParent(this);
            identifiers.SetIdentifierType(IdentifierType.Local);
            // The flag is OR-ed in, so any bits the last identifier already has stay set.
            identifiers.LastItem.Type |= IdentifierType.Incremented;
            if (CompilationUnit.NextToken.Equals(Token2.Operator2))
            {
                // A second Operator2 or a Punctuation3 right after the first Operator2 means the
                // whole run of Operator2 tokens belongs to the type. Any other token rewinds to
                // the start of the name and sends it into a block parse.
                if (CompilationUnit.LookUpToken(1).Equals(Token2.Operator2) || CompilationUnit.LookUpToken(1).Equals(Token2.Punctuation3))
                {
                    base.Identifiers.AddRange(identifiers);
                    while (CompilationUnit.NextToken.Equals(Token2.Operator2))
                    {
                        CompilationUnit.Step(Token2.Operator2);
                    }
                    CompilationUnit.Step(Token2.Punctuation3);
                    ExpressionNode3 exp = new ExpressionNode3(CompilationUnit, this);
                    exp.ParsePrimary();
                    base.InnerExpressions.Add(exp);
                }
                else
                {
                    CompilationUnit.SetStartToken(currentStartToken);
                    ExpressionNode3 exp = new ExpressionNode3(CompilationUnit, this);
                    exp.ParseBlock();
                    base.InnerExpressions.Add(exp);
                    CompilationUnit.Step(Token2.Punctuation3);
                    ParsePostfixChain();
                }
            }
            else if (CompilationUnit.NextToken.Equals(Token2.Punctuation4))
            {
                // A Punctuation4 followed by Punctuation7 or Punctuation5 is read as a run of
                // bracket groups on the type.
                base.Identifiers.AddRange(identifiers);

                if ((CompilationUnit.LookUpToken(1).Equals(Token2.Punctuation7)) ||
                    (CompilationUnit.LookUpToken(1).Equals(Token2.Punctuation5)))
                {
                    // Each group is one Punctuation4, any number of Punctuation7 and one
                    // Punctuation5. For example, Punctuation4 Punctuation7 Punctuation5
                    // Punctuation4 Punctuation5 Operator2 Punctuation3 consumes two groups and one
                    // Operator2, then the closing Punctuation3.
                    while (CompilationUnit.NextToken.Equals(Token2.Punctuation4))
                    {
                        CompilationUnit.Step(Token2.Punctuation4);
                        while (CompilationUnit.NextToken.Equals(Token2.Punctuation7))
                        {
                            CompilationUnit.Step(Token2.Punctuation7);
                        }
                        CompilationUnit.Step(Token2.Punctuation5);
                    }
                    while (CompilationUnit.NextToken.Equals(Token2.Operator2))
                    {
                        CompilationUnit.Step(Token2.Operator2);
                    }
                    CompilationUnit.Step(Token2.Punctuation3);
                    ExpressionNode3 exp = new ExpressionNode3(CompilationUnit, this);
                    exp.ParsePrimary();
                    base.InnerExpressions.Add(exp);
                }
                else
                {
                    // Unlike the other block fallbacks, this one does not rewind, so the block
                    // child starts at the Punctuation4 after the type, and the type's identifiers
                    // stay on this node.
                    ExpressionNode3 exp = new ExpressionNode3(CompilationUnit, this);
                    exp.ParseBlock();
                    base.InnerExpressions.Add(exp);
                    CompilationUnit.Step(Token2.Punctuation3);
                    ParsePostfixChain();
                }
            }
            else if (CompilationUnit.NextToken.Equals(Token2.Punctuation3))
            {
                base.Identifiers.AddRange(identifiers);
                CompilationUnit.Step(Token2.Punctuation3);
                // A cast operand is parsed only when the next token can start one: a predefined
                // type, a literal, a token whose Type is 1, Punctuation2, or one of the listed
                // keywords and operators.
                if (
                   (CompilationUnit.IsPredefinedType(CompilationUnit.NextToken)) || (CompilationUnit.NextToken.IsLiteral()) ||
                   (CompilationUnit.NextToken.Type == 1) || (CompilationUnit.NextToken.Equals(Token2.Punctuation2))
                   || (CompilationUnit.NextToken.Equals(Token2.Keyword0)) || (CompilationUnit.NextToken.Equals(Token2.Keyword1)) ||
                   (CompilationUnit.NextToken.Equals(Token2.Keyword4)) || (CompilationUnit.NextToken.Equals(Token2.Keyword6)) ||
                   (CompilationUnit.NextToken.Equals(Token2.Keyword21)) || (CompilationUnit.NextToken.Equals(Token2.Keyword5)) ||
                   (CompilationUnit.NextToken.Equals(Token2.Keyword28)) || (CompilationUnit.NextToken.Equals(Token2.Keyword29)) ||
                   (CompilationUnit.NextToken.Equals(Token2.Operator8)) || (CompilationUnit.NextToken.Equals(Token2.Operator9)) ||
                   (CompilationUnit.NextToken.Equals(Token2.Keyword49)) || (CompilationUnit.NextToken.Equals(Token2.Operator14)) ||
                   CompilationUnit.NextToken.Equals(Token2.Operator15))
                {
                    ExpressionNode3 exp = new ExpressionNode3(CompilationUnit, this);
                    exp.ParsePrimary();
                    base.InnerExpressions.Add(exp);
                }
                else
                {
                    // With no operand token, no child is added and the rest is parsed as postfix
                    // forms.
                    ParsePostfixChain();
                }
            }
            else
            {
                // Any other token after the type rewinds to just after Punctuation2 and reparses
                // the whole run as a block child, which must be closed by Punctuation3.
                CompilationUnit.SetStartToken(currentStartToken);
                ExpressionNode3 exp = new ExpressionNode3(CompilationUnit, this);
                exp.ParseBlock();
                base.InnerExpressions.Add(exp);
                CompilationUnit.Step(Token2.Punctuation3);
                ParsePostfixChain();
            }

            CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
        }

        internal void ParseIdentifierAccess()
        {
            // Simple and compound names, this and base (which hold their member's name, as the
            // Visual Basic parser builds Me and MyBase) are left unwrapped here. Every other kind
            // is first wrapped as a member-access node.
            if (ExpressionKind != ExpressionType.SimpleName && ExpressionKind != ExpressionType.CompoundName && ExpressionKind != ExpressionType.ThisAccess && ExpressionKind != ExpressionType.BaseAccess)
            {
                WrapExpression(ExpressionType.MemberAccess);
            }
            // NextToken is the separator, so lookahead 1 is the member name and lookahead 2 is
            // checked for Operator11 to decide whether type arguments might follow.
            if (CompilationUnit.LookUpToken(1).Type == 1 && (CompilationUnit.LookUpToken(2).Equals(Token2.Operator11)))
            {
                if (CompilationUnit.NextToken.Equals(Token2.Punctuation6))
                {
                    ParseIdentifier(Token2.Punctuation6, IdentifierType.Undefined);
                }
                else
                {
                    ParseIdentifier(Token2.Operator35, IdentifierType.Undefined);
                }
                Int32 stepValue = 0;
                // When TryParseTypeArguments returns true, the tokens that follow are parsed by
                // ParseList into a single child.
                if (TryParseTypeArguments(CompilationUnit, ref stepValue))
                {
                    ExpressionNode3 exp = new ExpressionNode3(CompilationUnit, this);
                    exp.ParseList();
                    base.InnerExpressions.Add(exp);
                }
            }
            else if (CompilationUnit.NextToken.Equals(Token2.Punctuation6))
            {
                ParseIdentifier(Token2.Punctuation6, IdentifierType.Undefined);
            }
            else
            {
                ParseIdentifier(Token2.Operator35, IdentifierType.Undefined);
            }

            // After the member name is read, the node is wrapped as Primary so that postfix
            // parsing starts from a primary node.
            WrapExpression(ExpressionType.Primary);
            ParsePostfixChain();
        }

        internal void ParseCollectionInitializer()
        {
            // Sets the kind to InterpolatedString and saves the analyzer state before stepping
            // over DollarChar and one more token, which is not checked.
            ExpressionKind = ExpressionType.InterpolatedString;
            ((TokenAnalyzerBase)CompilationUnit.Analyzer).PushState();
            CompilationUnit.Step(Token2.DollarChar);
            CompilationUnit.Step();
            if (CompilationUnit.NextToken.Equals(Token2.OpenBraceChar))
            {
                // Each brace group is read as block children until CloseBraceChar. For example,
                // OpenBraceChar a Punctuation7 b Punctuation8 t CloseBraceChar gives two block
                // children, and the single token t is stepped over without becoming a child.
                while (CompilationUnit.NextToken.Equals(Token2.OpenBraceChar))
                {
                    CompilationUnit.Step(Token2.OpenBraceChar);
                    while (!CompilationUnit.NextToken.Equals(Token2.CloseBraceChar))
                    {
                        ExpressionNode3 exp = new ExpressionNode3(CompilationUnit, this);
                        exp.ParseBlock();
                        base.InnerExpressions.Add(exp);
                        if (CompilationUnit.NextToken.Equals(Token2.Punctuation8))
                        {
                            CompilationUnit.Step(Token2.Punctuation8);
                            // Only one token after Punctuation8 is consumed; it is stepped over
                            // and no node is built from it.
                            CompilationUnit.Step();
                        }
                        else if (CompilationUnit.NextToken.Equals(Token2.Punctuation7))
                        {
                            CompilationUnit.Step(Token2.Punctuation7);
                            ExpressionNode3 next = new ExpressionNode3(CompilationUnit, this);
                            next.ParseBlock();
                            base.InnerExpressions.Add(next);
                        }
                    }
                    CompilationUnit.Step(Token2.CloseBraceChar);
                }
            }
            else
            {
                ((TokenAnalyzerBase)CompilationUnit.Analyzer).PopState();
            }
            CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
        }

        internal void ParseNewExpression()
        {
            // Simple and compound names are wrapped as a primary first, so the invocation wrapper
            // always sits on a primary node.
            if (ExpressionKind == ExpressionType.SimpleName || ExpressionKind == ExpressionType.CompoundName)
            {
                WrapExpression(ExpressionType.Primary);
            }
            // The invocation wrapper is applied before Punctuation2 is stepped over, so the
            // ParseDeclarationList child becomes its inner expression.
            WrapExpression(ExpressionType.Invocation);
            CompilationUnit.Step(Token2.Punctuation2);
            ExpressionNode3 exp = new ExpressionNode3(CompilationUnit, this);
            exp.ParseDeclarationList();
            base.InnerExpressions.Add(exp);
            // The region end is set before the final Primary wrap, while the node still has the
            // invocation kind.
            CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
            WrapExpression(ExpressionType.Primary);
            ParsePostfixChain();
        }

        /// <summary>
        /// Trial parse: it steps one token past NextToken and runs ParsePrimary on a child that is
        /// never attached. It returns true on success and false on ParserException. The finally
        /// block always sets the start token back, so the cursor is where it began either way, even
        /// when some other exception propagates.
        /// </summary>
        private Boolean TryParseChild()
        {
            IToken startToken = CompilationUnit.NextToken;
            CompilationUnit.SetStartToken(startToken);
            CompilationUnit.Step();
            try
            {
                ExpressionNode3 exp = new ExpressionNode3(CompilationUnit, this);
                exp.ParsePrimary();
                return true;
            }
            catch (ParserException)
            {
                return false;
            }
            finally
            {
                CompilationUnit.SetStartToken(startToken);
            }
        }

        internal void ParseParenthesized()
        {
            // The kind is Await whether or not a ContextualAwait token is present; the token is
            // consumed only when it is there.
            ExpressionKind = ExpressionType.Await;
            if (CompilationUnit.NextToken.Equals(Token2.ContextualAwait))
            {
                CompilationUnit.Step(Token2.ContextualAwait);
            }
            ExpressionNode3 pr = new ExpressionNode3(CompilationUnit, this);
            // Exactly one operand is parsed, by ParsePrimary, and no postfix chain follows it
            // here.
            pr.ParsePrimary();
            base.InnerExpressions.Add(pr);
            CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
        }

        internal void ParseElementAccess()
        {
            if (ExpressionKind == ExpressionType.SimpleName || ExpressionKind == ExpressionType.CompoundName)
            {
                WrapExpression(ExpressionType.Primary);
            }
            // Same ordering as ParseNewExpression: primary wrap for simple and compound names,
            // then the element-access wrapper, then another primary wrap before postfix parsing.
            WrapExpression(ExpressionType.ElementAccess);
            CompilationUnit.Step(Token2.Punctuation4);
            ExpressionNode3 exp = new ExpressionNode3(CompilationUnit, this);
            // The bracket contents become one child parsed by ParseSequence, and Punctuation5 must
            // follow it.
            exp.ParseSequence();
            base.InnerExpressions.Add(exp);
            CompilationUnit.Step(Token2.Punctuation5);
            WrapExpression(ExpressionType.Primary);
            ParsePostfixChain();
        }
    }
}
