/*
 * Parses the operand level of an expression by recursive descent. Each method sets this node's
 * ExpressionType and peeks at the next token and a few lookahead tokens on the shared
 * compilationUnit. It then either handles the tokens itself or builds a child ExpressionParser
 * linked to this node and appends it to InnerExpressions. ParsePrefix peels prefix tokens into
 * nested nodes before it falls back to ParseOperand. ParseArgumentList, ParsePattern and
 * ParseConditionalPair read a keyword-opened list of arms, and each arm has a head, an optional
 * "when" guard and a result after Plus and CloseAngle. All methods move the one token cursor held
 * by compilationUnit, so the order of the Step calls decides what each later test sees.
 */
namespace Parsing
{
    using TalreLio.CodeObjectModel.Reflection;

    #region Partial class 'ExpressionParser'

    internal sealed partial class ExpressionParser : ExpressionBase
    {
        #region Methods

        /// <summary>
        /// Branches are tested top to bottom, so a more specific lookahead test must stay above a
        /// general one that would also match. NextToken is only peeked at here, and the chosen
        /// parser consumes the tokens.
        /// </summary>
        internal void ParseOperand()
        {
            expressionType = ExpressionType.Primary;
            IToken NToken = compilationUnit.NextToken;
            if (NToken.Equals(TokenKinds.Identifier))
            {
                // Identifier tokens end in one of these two children: ParseQueryPart when
                // IsCastAhead reports true, otherwise ParseSubscript.
                if (IsCastAhead())
                {
                    ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                    NewExpr.ParseQueryPart();
                    InnerExpressions.Add(NewExpr);
                }
                else
                {
                    ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                    NewExpr.ParseSubscript();
                    InnerExpressions.Add(NewExpr);
                }
            }
            else if (IsQueryFromClause())
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseQueryExpression();
                InnerExpressions.Add(NewExpr);
            }
            else if (HasTokenType(NToken, 2) && ExpressionMatcher.ValuesEqual(NToken.Value, 25))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseUnaryExpression();
                InnerExpressions.Add(NewExpr);
            }
            else if (NToken.Equals(TokenKinds.AsyncKeyword) && HasTokenType(compilationUnit.LookUpToken(1), 1) &&
                     compilationUnit.LookUpToken(2).Equals(TokenKinds.Plus) && compilationUnit.LookUpToken(3).Equals(TokenKinds.CloseAngle))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseRoot();
                InnerExpressions.Add(NewExpr);
            }
            else if (HasTokenType(NToken, 1) && compilationUnit.LookUpToken(1).Equals(TokenKinds.Plus) &&
                     compilationUnit.LookUpToken(2).Equals(TokenKinds.CloseAngle))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseRoot();
                InnerExpressions.Add(NewExpr);
            }
            else if (NToken.Equals(TokenKinds.DeclarationKeyword))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseVariableDeclaration();
                InnerExpressions.Add(NewExpr);
            }
            else if (NToken.Equals(TokenKinds.OperatorKeyword) && compilationUnit.LookUpToken(1).Equals(TokenKinds.Keyword2))
            {
                ParseOperatorHeader();
            }
            else if (NToken.Equals(TokenKinds.AsyncKeyword) && compilationUnit.LookUpToken(1).Equals(TokenKinds.DelegateKeyword))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseAnonymousMethod();
                InnerExpressions.Add(NewExpr);
            }
            else if (NToken.Equals(TokenKinds.DelegateKeyword))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseAnonymousMethod();
                InnerExpressions.Add(NewExpr);
            }
            else if (TextEquals(NToken.OriginalValue, "nameof") && compilationUnit.LookUpToken(1).Equals(TokenKinds.Identifier))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseQualifiedName();
                InnerExpressions.Add(NewExpr);
            }
            else if (NToken.Equals(TokenKinds.RefKeyword) && HasTokenType(compilationUnit.LookUpToken(1), 1))
            {
                bool StepRefKeyword = compilationUnit.Step(TokenKinds.RefKeyword);
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseTypeCast();
                InnerExpressions.Add(NewExpr);
            }
            else if (NToken.Equals(TokenKinds.Comma))
            {
                ParseMemberChain();
            }
            else if (HasTokenType(NToken, 1) || compilationUnit.IsPredefinedType(NToken))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseTypeCast();
                InnerExpressions.Add(NewExpr);
            }
            else if (NToken.Equals(TokenKinds.CloseParen) && compilationUnit.LookUpToken(1).Equals(TokenKinds.CloseParen))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseMemberChain();
                InnerExpressions.Add(NewExpr);
            }
            else if (NToken.IsLiteral())
            {
                ExpressionParser LiteralExpr = new ExpressionParser(compilationUnit, this);
                LiteralExpr.ExpressionType = ExpressionType.LiteralExpression;
                InnerExpressions.Add(LiteralExpr);
                AssignToken(NToken, LiteralExpr);
                compilationUnit.Step();
            }
            else if (NToken.Equals(TokenKinds.OpenGroupToken))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseOpenGroup();
                InnerExpressions.Add(NewExpr);
                return;
            }
            else if (NToken.Equals(TokenKinds.CloseGroupToken))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseClosingGroup();
                InnerExpressions.Add(NewExpr);
                return;
            }
            else if (NToken.Equals(TokenKinds.CastToken) || compilationUnit.CurrentToken.Equals(TokenKinds.Plus) && NToken.Equals(TokenKinds.Keyword))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseCastOrType();
                InnerExpressions.Add(NewExpr);
                return;
            }
            else if (NToken.Equals(TokenKinds.TypeDeclarationToken))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseTypeDeclaration();
                InnerExpressions.Add(NewExpr);
            }
            else if (NToken.Equals(TokenKinds.TypeOfKeyword))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseTypeOfExpression();
                InnerExpressions.Add(NewExpr);
            }
            else if (NToken.Equals(TokenKinds.ParenthesizedBlockToken))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseParenthesizedBlock();
                InnerExpressions.Add(NewExpr);
            }
            else if (NToken.Equals(TokenKinds.SecondaryBlockToken))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseSecondaryBlock();
                InnerExpressions.Add(NewExpr);
            }
            else if (NToken.Equals(TokenKinds.BracedExpressionsToken))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseBracedExpressions();
                InnerExpressions.Add(NewExpr);
            }
            else if (NToken.Equals(TokenKinds.InitializerListToken))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseInitializerList();
                InnerExpressions.Add(NewExpr);
            }
            else if (compilationUnit.NextToken.Equals(TokenKinds.Keyword))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseConditionalPair();
                InnerExpressions.Add(NewExpr);
            }
            else
            {
                // Any token that fails every test above stops parsing with this exception.
                throw new ParserException("error: unspecified error", compilationUnit);
            }

            // Extends this node's region first, then updates the end of region on the last
            // consumed token.
            UpdateEndOfRegion();
            compilationUnit.CurrentToken.UpdateEndOfRegion(region);
        }

        /// <summary>
        /// Each modifier, PrefixOperator or Tilde token is consumed and then parsed again in a
        /// nested child, giving one Unary node per prefix token. For example, Tilde,
        /// PrefixOperator, Identifier steps Tilde, then the child steps PrefixOperator, then the
        /// grandchild sees the Identifier and calls Parse on itself.
        /// </summary>
        internal void ParsePrefix()
        {
            expressionType = ExpressionType.Unary;
            IToken NToken = compilationUnit.NextToken;
            if (IsModifierToken(NToken))
            {
                compilationUnit.Step();
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParsePrefix();
                InnerExpressions.Add(NewExpr);
            }
            else if (NToken.Equals(TokenKinds.PrefixOperator))
            {
                bool StepPrefixOperator = compilationUnit.Step(TokenKinds.PrefixOperator);
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParsePrefix();
                InnerExpressions.Add(NewExpr);
            }
            else if (NToken.Equals(TokenKinds.Tilde))
            {
                bool StepTilde = compilationUnit.Step(TokenKinds.Tilde);
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParsePrefix();
                InnerExpressions.Add(NewExpr);
            }
            else if (NToken.Equals(TokenKinds.AsyncKeyword) && compilationUnit.LookUpToken(1).Equals(TokenKinds.Identifier))
            {
                bool StepAsyncKeyword = compilationUnit.Step(TokenKinds.AsyncKeyword);
                Parse();
            }
            else if (NToken.Equals(TokenKinds.Identifier))
            {
                Parse();
            }
            else if (NToken.Equals(TokenKinds.OpenParenthesis) && TryParse())
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseOperand3();
                InnerExpressions.Add(NewExpr);
            }
            else
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseOperand();
                InnerExpressions.Add(NewExpr);
            }

            compilationUnit.CurrentToken.UpdateEndOfRegion(region);
        }

        /// <summary>
        /// Consumes the SwitchKeyword and the opening Keyword token, then parses arms until
        /// EndOfStatement, so an immediate EndOfStatement yields no children. Each ParsePattern
        /// call must consume at least one token, otherwise the loop does not advance. With tokens
        /// arm, OpenBracket, arm, EndOfStatement, two arm children are added and the OpenBracket is
        /// skipped as a separator.
        /// </summary>
        internal void ParseArgumentList()
        {
            ExpressionType = ExpressionType.SwitchExpression;
            bool StepSwitchKeyword = compilationUnit.Step(TokenKinds.SwitchKeyword);
            bool StepOpenBrace = compilationUnit.Step(TokenKinds.Keyword);

            while (!compilationUnit.NextToken.Equals(TokenKinds.EndOfStatement))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParsePattern();
                InnerExpressions.Add(NewExpr);
                // The separator is optional, so the last arm needs no OpenBracket before
                // EndOfStatement.
                if (compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
                {
                    bool StepSeparator = compilationUnit.Step(TokenKinds.OpenBracket);
                }
            }

            bool StepCloseBrace = compilationUnit.Step(TokenKinds.EndOfStatement);
            compilationUnit.CurrentToken.UpdateEndOfRegion(region);
        }

        /// <summary>
        /// The head of an arm is chosen by the next token: a Keyword opens a nested pair, an
        /// arithmetic operator goes to ParseAdditiveTail, and anything else is an operand.
        /// </summary>
        internal void ParsePattern()
        {
            ExpressionType = ExpressionType.SwitchSectionExpression;

            if (compilationUnit.NextToken.Equals(TokenKinds.Keyword))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseConditionalPair();
                InnerExpressions.Add(NewExpr);
            }
            else if (IsArithmeticOperator(compilationUnit.NextToken))
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseAdditiveTail();
                InnerExpressions.Add(NewExpr);
            }
            else
            {
                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseOperand();
                InnerExpressions.Add(NewExpr);
            }

            // Compares Type directly rather than going through HasTokenType. The token is consumed
            // only when its text equals "when", and a ParseConditionalExpression child is then
            // added as the guard.
            if (compilationUnit.NextToken.Type == 1)
            {
                if (TextEquals(compilationUnit.NextToken.OriginalValue, "when"))
                {
                    compilationUnit.Step();
                    ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                    NewExpr.ParseConditionalExpression();
                    InnerExpressions.Add(NewExpr);
                }
            }
            // The arm's result follows Plus and then CloseAngle. If Plus is not followed by
            // CloseAngle, the Plus is still consumed and no result child is added.
            if (compilationUnit.NextToken.Equals(TokenKinds.Plus))
            {
                bool StepPlus = compilationUnit.Step(TokenKinds.Plus);
                if (compilationUnit.NextToken.Equals(TokenKinds.CloseAngle))
                {
                    bool StepCloseAngle = compilationUnit.Step(TokenKinds.CloseAngle);
                    ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                    NewExpr.ParseConditionalExpression();
                    InnerExpressions.Add(NewExpr);
                }
            }
        }

        /// <summary>
        /// Parses one keyword-opened pair: an operand, an Arrow2 token, then a conditional
        /// expression, closed by EndOfStatement. When the closing token comes straight after the
        /// opener, no children are added, and both delimiters are still stepped.
        /// </summary>
        internal void ParseConditionalPair()
        {
            bool StepOpenBrace = compilationUnit.Step(TokenKinds.Keyword);
            if (!compilationUnit.NextToken.Equals(TokenKinds.EndOfStatement))
            {
                ExpressionParser NewExpr1 = new ExpressionParser(compilationUnit, this);
                NewExpr1.ParseOperand();
                InnerExpressions.Add(NewExpr1);
                bool StepArrow = compilationUnit.Step(TokenKinds.Arrow2);

                ExpressionParser NewExpr = new ExpressionParser(compilationUnit, this);
                NewExpr.ParseConditionalExpression();
                InnerExpressions.Add(NewExpr);
            }

            bool StepCloseBrace = compilationUnit.Step(TokenKinds.EndOfStatement);
        }

        /// <summary>
        /// The token's Type is copied to a local so it can be passed by ref to Logger.Matches, and
        /// any change Matches makes stays in that local.
        /// </summary>
        private static bool HasTokenType(IToken token, int tokenType)
        {
            int Type = token.Type;
            return Logger.Matches(ref Type, tokenType);
        }

        #endregion
    }
    #endregion
}
