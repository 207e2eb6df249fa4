/*
 * Parses primary expressions for a recursive-descent parser that reads tokens from the shared
 * CompilationUnit cursor. ParsePrimary2 picks one sub-parse from the next token plus lookahead. In
 * most branches the result goes into a child ExpressionNode3, which is appended to
 * InnerExpressions; control then passes to ParsePostfixChain. ParsePostfixChain consumes trailing
 * tokens and calls itself after each one it handles, so repeated postfix forms nest as recursion.
 * ParseArrayInitializer walks bracketed groups and stores one rank per dimension group in a new
 * ReturnTypeRef. Every method advances the same cursor through Step, so each must start with the
 * cursor on the token it tests.
 */
namespace CodeParsing
{
    #region Using Directives

    using System.Collections;
    using TalreLio.CodeObjectModel.Reflection;

    #endregion

    internal sealed partial class ExpressionNode3 : ExpressionBase
    {
        /// <summary>
        /// Examines one postfix token and dispatches. The Operator14, Operator15, Operator34 and
        /// await branches call this method again after consuming input. The identifier,
        /// Punctuation2 and Punctuation4 branches do not call it again here. If nothing matches, it
        /// returns without stepping.
        /// </summary>
        internal void ParsePostfixChain()
        {
            IToken token = CompilationUnit.NextToken;
            if (token.Equals(Token2.Operator13))
            {
                // Operator13 is consumed only when Punctuation6 or Punctuation4 follows it.
                // Otherwise token stays Operator13, which no branch below tests, so the method
                // returns and leaves it in the stream.
                if (CompilationUnit.LookUpToken(1).Equals(Token2.Punctuation6) || CompilationUnit.LookUpToken(1).Equals(Token2.Punctuation4))
                {
                    CompilationUnit.Step(Token2.Operator13);
                    token = CompilationUnit.NextToken;
                }
            }

            if (token.Equals(Token2.Punctuation6) || token.Equals(Token2.Operator35))
            {
                ParseIdentifierAccess();
            }

            else if (token.Equals(Token2.Punctuation2))
            {
                ParseNewExpression();
            }

            else if (token.Equals(Token2.Punctuation4))
            {
                ParseElementAccess();
            }

            else if (token.Equals(Token2.Operator14))
            {
                // Operator14 and Operator15 are stepped over and add nothing to the tree. For
                // example, two Operator14 tokens in a row are consumed by two nested calls.
                CompilationUnit.Step(Token2.Operator14);
                ParsePostfixChain();
            }

            else if (token.Equals(Token2.Operator15))
            {
                CompilationUnit.Step(Token2.Operator15);
                ParsePostfixChain();
            }

            else if (token.Equals(Token2.Operator34))
            {
                // Operator34 is consumed first, then the qualified name that follows becomes a
                // child node, before the chain continues.
                CompilationUnit.Step(Token2.Operator34);
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ParseQualified();
                InnerExpressions.Add(expression);
                ParsePostfixChain();
            }

            else if (token.Equals(Token2.ContextualAwait) && TryParseChild())
            {
                // Because && short-circuits, TryParseChild runs only when the token is
                // ContextualAwait. If it returns false, nothing else is consumed and the chain
                // ends.
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ParseParenthesized();
                InnerExpressions.Add(expression);
                ParsePostfixChain();
            }
        }

        /// <summary>
        /// Must be entered on Punctuation4. Produces one rank entry per dimension group. Which path
        /// runs depends on whether the group opens with a size expression or directly with
        /// Punctuation7, Punctuation5 or another Punctuation4.
        /// </summary>
        internal void ParseArrayInitializer()
        {
            ArrayList indices = new ArrayList();

            CompilationUnit.Step(Token2.Punctuation4);
            int index = 1;
            if (!CompilationUnit.NextToken.Equals(Token2.Punctuation7) &&
                !CompilationUnit.NextToken.Equals(Token2.Punctuation5) &&
                !CompilationUnit.NextToken.Equals(Token2.Punctuation4))
            {
                // Size path. The first rank is the number of expressions ParseSequence stored, or
                // 1 if it stored none (InnerExpressions null). A sequence of two sizes gives 2.
                ExpressionNode3 sizes = new ExpressionNode3(CompilationUnit, this);
                sizes.ParseSequence();
                InnerExpressions.Add(sizes);
                index = sizes.InnerExpressions != null ? sizes.InnerExpressions.Count : 1;
                indices.Add(index);
                CompilationUnit.Step(Token2.Punctuation5);

                // Each further Punctuation4 … Punctuation5 group adds its own rank: 1 plus its
                // Punctuation7 count. For example, two sizes followed by a group holding one
                // Punctuation7 yields indices [2, 2].
                while (CompilationUnit.NextToken.Equals(Token2.Punctuation4))
                {
                    index = 1;
                    CompilationUnit.Step(Token2.Punctuation4);
                    while (CompilationUnit.NextToken.Equals(Token2.Punctuation7))
                    {
                        index++;
                        CompilationUnit.Step(Token2.Punctuation7);
                    }

                    indices.Add(index);
                    CompilationUnit.Step(Token2.Punctuation5);
                }
            }

            else
            {
                // No-size path. A single index starts at 1 and counts Punctuation7 tokens. Tokens
                // P4 P7 P5 give index 2 and indices [2].
                while (CompilationUnit.NextToken.Equals(Token2.Punctuation7))
                {
                    index++;
                    CompilationUnit.Step(Token2.Punctuation7);
                }

                // A nested Punctuation4 group here adds its Punctuation7 tokens to the same index
                // instead of starting a new entry. Its own Punctuation5 is stepped inside the
                // loop; the outer Punctuation5 is stepped after the single Add.
                while (CompilationUnit.NextToken.Equals(Token2.Punctuation4))
                {
                    CompilationUnit.Step(Token2.Punctuation4);
                    while (CompilationUnit.NextToken.Equals(Token2.Punctuation7))
                    {
                        index++;
                        CompilationUnit.Step(Token2.Punctuation7);
                    }

                    CompilationUnit.Step(Token2.Punctuation5);
                }

                indices.Add(index);
                CompilationUnit.Step(Token2.Punctuation5);
            }

            // An argument list may appear both before and after the trailing groups. It is parsed
            // only when Punctuation0 is next.
            if (CompilationUnit.NextToken.Equals(Token2.Punctuation0))
            {
                ParseArgumentList();
            }

            // Trailing bracket groups add no rank. An empty group (P4 P5) is just stepped.
            // Otherwise ParseBlock runs unless the group starts with Punctuation7, then any
            // Punctuation7 tokens are skipped and Punctuation5 is required.
            while (CompilationUnit.NextToken.Equals(Token2.Punctuation4))
            {
                CompilationUnit.Step(Token2.Punctuation4);
                if (CompilationUnit.NextToken.Equals(Token2.Punctuation5))
                {
                    CompilationUnit.Step(Token2.Punctuation5);
                }

                else
                {
                    if (!CompilationUnit.NextToken.Equals(Token2.Punctuation7))
                    {
                        ParseBlock();
                    }

                    while (CompilationUnit.NextToken.Equals(Token2.Punctuation7))
                    {
                        CompilationUnit.Step(Token2.Punctuation7);
                    }

                    CompilationUnit.Step(Token2.Punctuation5);
                }
            }

            if (CompilationUnit.NextToken.Equals(Token2.Punctuation0))
            {
                ParseArgumentList();
            }

            // Copies the boxed ints from the ArrayList into an int array in recorded order. Both
            // paths above add at least one entry. The result replaces any earlier ReturnTypeRef
            // with a new ReturnTypeParser.
            int[] stackIndices = indices.Count > 0 ? new int[indices.Count] : null;
            for (int i = 0; i < indices.Count; i++)
                stackIndices[i] = (int)indices[i];

            ReturnTypeRef = new ReturnTypeParser();
            ReturnTypeRef.SetArrayDimensions(stackIndices);
        }

        internal void ParsePrimary2()
        {
            // Marks this node as Primary before dispatching. The first matching branch wins, so
            // order matters. The async and identifier forms followed by Operator10 and Operator12
            // are tested before the general identifier branch, which would otherwise take the
            // identifier through ParseQualified.
            ExpressionKind = ExpressionType.Primary;
            IToken token = CompilationUnit.NextToken;

            if (token.Equals(Token2.Punctuation2))
            {
                // For Punctuation2, IsLambdaAhead chooses between a parenthesized list and an
                // ordinary conditional expression.
                if (IsLambdaAhead())
                {
                    ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                    expression.ParseParenthesizedList();
                    InnerExpressions.Add(expression);
                }

                else
                {
                    ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                    expression.ParseConditional();
                    InnerExpressions.Add(expression);
                }
            }

            else if (IsFromClauseAhead())
            {
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ParseQuery();
                InnerExpressions.Add(expression);
            }

            else if (IsTokenType(token, 2) && object.Equals(token.Value, 25))
            {
                // Matches a type-2 token whose Value equals 25 under object.Equals. A boxed int 25
                // matches; a value of another numeric type does not.
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ParseUnaryPrefix();
                InnerExpressions.Add(expression);
            }

            else if (token.Equals(Token2.ContextualAsync) &&
                IsTokenType(CompilationUnit.LookUpToken(1), 1) &&
                CompilationUnit.LookUpToken(2).Equals(Token2.Operator10) &&
                CompilationUnit.LookUpToken(3).Equals(Token2.Operator12))
            {
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ParseNestedOperand();
                InnerExpressions.Add(expression);
            }

            else if (IsTokenType(token, 1) &&
                CompilationUnit.LookUpToken(1).Equals(Token2.Operator10) &&
                CompilationUnit.LookUpToken(2).Equals(Token2.Operator12))
            {
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ParseNestedOperand();
                InnerExpressions.Add(expression);
            }

            else if (token.Equals(Token2.Keyword21))
            {
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ParseConversion();
                InnerExpressions.Add(expression);
            }

            else if (token.Equals(Token2.ContextualGlobal) && CompilationUnit.LookUpToken(1).Equals(Token2.Operator35))
            {
                // The global-qualified form is parsed by ParseHeader on this node itself, with no
                // child created.
                ParseHeader();
            }

            else if (token.Equals(Token2.ContextualAsync) && CompilationUnit.LookUpToken(1).Equals(Token2.Keyword49))
            {
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ParseAnonymousMethod();
                InnerExpressions.Add(expression);
            }

            else if (token.Equals(Token2.Keyword49))
            {
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ParseAnonymousMethod();
                InnerExpressions.Add(expression);
            }

            else if (IsSameName(token.OriginalValue, "nameof") && CompilationUnit.LookUpToken(1).Equals(Token2.Punctuation2))
            {
                // nameof is recognized by IsSameName on OriginalValue and only when Punctuation2
                // follows. Otherwise the token falls through to later branches, such as the
                // identifier branch for a type-1 token.
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ParseQualifiedType();
                InnerExpressions.Add(expression);
            }

            else if (token.Equals(Token2.Keyword57) && IsTokenType(CompilationUnit.LookUpToken(1), 1))
            {
                // Keyword57 is consumed only when a type-1 token follows; the qualified name after
                // it becomes the child.
                CompilationUnit.Step(Token2.Keyword57);
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ParseQualified();
                InnerExpressions.Add(expression);
            }

            else if (IsTokenType(token, 1) || CompilationUnit.IsPredefinedType(token))
            {
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ParseQualified();
                InnerExpressions.Add(expression);
            }

            else if (token.IsLiteral())
            {
                // A literal gets a child marked Literal with no sub-parse. RegisterLiteral runs
                // before the argument-less Step, so it still receives the literal token, and Step
                // then moves past it.
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ExpressionType = ExpressionType.Literal;
                InnerExpressions.Add(expression);

                RegisterLiteral(token, expression);

                CompilationUnit.Step();
            }

            else if (token.Equals(Token2.Keyword0))
            {
                // This branch and the Keyword1 and Keyword4 branches return early. They skip
                // ParsePostfixChain and the end-of-region update below.
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ParseAccessor();
                InnerExpressions.Add(expression);
                return;
            }

            else if (token.Equals(Token2.Keyword1))
            {
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ParseIndexerAccessor();
                InnerExpressions.Add(expression);
                return;
            }

            else if (token.Equals(Token2.Keyword4) || CompilationUnit.CurrentToken.Equals(Token2.Operator10) && token.Equals(Token2.Punctuation0))
            {
                // && binds tighter than ||, so the test is Keyword4, or CurrentToken being
                // Operator10 while Punctuation0 is next. This checks CurrentToken, not NextToken.
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ParseCreation();
                InnerExpressions.Add(expression);
                return;
            }

            else if (token.Equals(Token2.Keyword6))
            {
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ParseCastType();
                InnerExpressions.Add(expression);
            }

            else if (token.Equals(Token2.Keyword5))
            {
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ParseIsExpression();
                InnerExpressions.Add(expression);
            }

            else if (token.Equals(Token2.Keyword28))
            {
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ParseCheckedExpression();
                InnerExpressions.Add(expression);
            }

            else if (token.Equals(Token2.Keyword29))
            {
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ParseUncheckedExpression();
                InnerExpressions.Add(expression);
            }

            else if (token.Equals(Token2.Keyword9))
            {
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ParseExpression();
                InnerExpressions.Add(expression);
            }

            else if (token.Equals(Token2.DollarChar))
            {
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
                expression.ParseCollectionInitializer();
                InnerExpressions.Add(expression);
            }

            else
            {
                // No form matched the next token, so parsing stops with a ParserException tied to
                // the compilation unit.
                throw new ParserException("error: unspecified error", CompilationUnit);
            }

            // Postfix tokens are consumed first, so the region's end is taken from CurrentToken
            // only after the whole primary expression is read.
            ParsePostfixChain();
            CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
        }

        /// <summary>
        /// Compares the token's integer Type with kind. The callers here pass 1 and 2.
        /// </summary>
        private static bool IsTokenType(IToken token, int kind)
        {
            int type = token.Type;
            return type == kind;
        }
    }
}
