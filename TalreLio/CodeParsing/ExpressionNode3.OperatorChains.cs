/*
 * Parses expressions by recursive descent over the token stream held by CompilationUnit. It peeks
 * with NextToken and LookUpToken and consumes tokens with Step. ParsePrimary picks a branch from
 * the next token and hangs child nodes off InnerExpressions, while ParseUnaryExpression either
 * takes a prefix operator and builds an Assignment wrapper or runs a fixed sequence of
 * operator-chain parsers. The chain parsers come in operand/tail pairs: the operand parser reads
 * the tighter level, and the tail parser recurses on itself while its operator token keeps
 * appearing. TryParseTypeArguments is a static lookahead that only moves an index and never calls
 * Step.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeObjectModel;

namespace CodeParsing
{
    internal sealed partial class ExpressionNode3 : ExpressionBase
    {
        /// <summary>
        /// Sets the kind to Unary before branching. Every branch either adds exactly one child or
        /// runs ParseQueryExpression on this node itself. The region end is updated only after all
        /// children are consumed.
        /// </summary>
        internal void ParsePrimary()
        {
            this.ExpressionKind = ExpressionType.Unary;
            IToken token = this.CompilationUnit.NextToken;

            // The operator is consumed with a plain Step, then the operand is read by recursion. A
            // run of such prefix tokens therefore nests one node per token.
            if (IsBinaryOperatorToken(token))
            {
                this.CompilationUnit.Step();
                ExpressionNode3 memberAccess = new ExpressionNode3(this.CompilationUnit, this);
                memberAccess.ParsePrimary();
                this.InnerExpressions.Add(memberAccess);
            }
            else if (token.Equals(Token2.Operator9))
            {
                this.CompilationUnit.Step(Token2.Operator9);
                ExpressionNode3 numberLiteral = new ExpressionNode3(this.CompilationUnit, this);
                numberLiteral.ParsePrimary();
                this.InnerExpressions.Add(numberLiteral);
            }
            else if (token.Equals(Token2.Operator5))
            {
                this.CompilationUnit.Step(Token2.Operator5);
                ExpressionNode3 characterLiteral = new ExpressionNode3(this.CompilationUnit, this);
                characterLiteral.ParsePrimary();
                this.InnerExpressions.Add(characterLiteral);
            }
            else if (token.Equals(Token2.ContextualAsync))
            {
                // Uses one token of lookahead. ContextualAsync is consumed only when
                // LookUpToken(1) is Punctuation2; otherwise it stays in the stream for the child's
                // ParsePrimary2 to read.
                if (this.CompilationUnit.LookUpToken(1).Equals(Token2.Punctuation2))
                {
                    this.CompilationUnit.Step(Token2.ContextualAsync);
                    this.ParseQueryExpression();
                }
                else
                {
                    ExpressionNode3 primaryExpr = new ExpressionNode3(this.CompilationUnit, this);
                    primaryExpr.ParsePrimary2();
                    this.InnerExpressions.Add(primaryExpr);
                }
            }
            else if (token.Equals(Token2.Punctuation2))
            {
                this.ParseQueryExpression();
            }
            else if (token.Equals(Token2.ContextualAwait))
            {
                // When TryParseChild succeeds, the child is read by ParseParenthesized; otherwise
                // this branch falls back to the same ParsePrimary2 child as the final else.
                if (this.TryParseChild())
                {
                    ExpressionNode3 typeIs = new ExpressionNode3(this.CompilationUnit, this);
                    typeIs.ParseParenthesized();
                    this.InnerExpressions.Add(typeIs);
                }
                else
                {
                    ExpressionNode3 primaryExpr = new ExpressionNode3(this.CompilationUnit, this);
                    primaryExpr.ParsePrimary2();
                    this.InnerExpressions.Add(primaryExpr);
                }
            }
            else
            {
                ExpressionNode3 primaryExpr = new ExpressionNode3(this.CompilationUnit, this);
                primaryExpr.ParsePrimary2();
                this.InnerExpressions.Add(primaryExpr);
            }

            // The end is taken from CurrentToken here, after the children, so this node's region
            // spans everything they consumed.
            this.CompilationUnit.CurrentToken.UpdateEndOfRegion(this.SourceRegion);
        }

        /// <summary>
        /// Tests eleven specific tokens in order, consumes the first one that matches and returns
        /// true. The Step result is not consulted. On false, nothing has been consumed.
        /// </summary>
        internal bool TryConsumeUnaryOperator()
        {
            IToken token = this.CompilationUnit.NextToken;
            if (token.Equals(Token2.Operator10))
            {
                bool result = this.CompilationUnit.Step(Token2.Operator10);
                return true;
            }
            if (token.Equals(Token2.Operator24))
            {
                bool result = this.CompilationUnit.Step(Token2.Operator24);
                return true;
            }
            if (token.Equals(Token2.Operator25))
            {
                bool result = this.CompilationUnit.Step(Token2.Operator25);
                return true;
            }
            if (token.Equals(Token2.Operator26))
            {
                bool result = this.CompilationUnit.Step(Token2.Operator26);
                return true;
            }
            if (token.Equals(Token2.Operator27))
            {
                bool result = this.CompilationUnit.Step(Token2.Operator27);
                return true;
            }
            if (token.Equals(Token2.Operator28))
            {
                bool result = this.CompilationUnit.Step(Token2.Operator28);
                return true;
            }
            if (token.Equals(Token2.Operator29))
            {
                bool result = this.CompilationUnit.Step(Token2.Operator29);
                return true;
            }
            if (token.Equals(Token2.Operator30))
            {
                bool result = this.CompilationUnit.Step(Token2.Operator30);
                return true;
            }
            if (token.Equals(Token2.Operator31))
            {
                bool result = this.CompilationUnit.Step(Token2.Operator31);
                return true;
            }
            if (token.Equals(Token2.Operator32))
            {
                bool result = this.CompilationUnit.Step(Token2.Operator32);
                return true;
            }
            if (token.Equals(Token2.Operator33))
            {
                bool result = this.CompilationUnit.Step(Token2.Operator33);
                return true;
            }
            return false;
        }

        internal void ParseUnaryExpression()
        {
            if (this.TryConsumeUnaryOperator())
            {
                // The Assignment wrap happens before the right-hand side is read, so the
                // ParseBlock child is added after the wrap.
                this.WrapExpression(ExpressionType.Assignment);
                ExpressionNode3 assignedValue = new ExpressionNode3(this.CompilationUnit, this);
                assignedValue.ParseBlock();
                this.InnerExpressions.Add(assignedValue);
            }
            else
            {
                // A Punctuation3 next means there is nothing to parse here: the method returns
                // without running any chain parser and without consuming the token.
                if (this.CompilationUnit.NextToken.Equals(Token2.Punctuation3))
                {
                    return;
                }
                // Runs every chain parser once in this fixed order, each reading into this node. A
                // parser whose operator token is absent returns without consuming anything.
                this.ParseMultiplicativeOperators();
                this.ParseAdditiveOperators();
                this.ParseShiftOperators();
                this.ParseRelationalExpression();
                this.ParsePostfixOperators();
                this.ParseMultiplicativeTail();
                this.ParseAdditiveTail();
                this.ParseShiftTail();
                this.ParseEqualityTail();
                this.ParseLogicalOrTail();
                this.ParseCoalesceTail();
                this.ParseRangePairs();
            }
        }

        /// <summary>
        /// Pure lookahead over LookUpToken(index): on success index ends just past the closing
        /// Operator12, on failure it stays where the scan stopped and is not restored. Example:
        /// Operator11, a type-1 token and Operator12 starting at i gives index i+3 and true.
        /// </summary>
        internal static bool TryParseTypeArguments(ICompilationUnit compilationUnit, ref int index)
        {
            if (!compilationUnit.LookUpToken(index).Equals(Token2.Operator11))
            {
                return false;
            }
            index++;
            while (true)
            {
                if (compilationUnit.LookUpToken(index).Equals(Token2.Operator12))
                {
                    break;
                }
                int type = compilationUnit.LookUpToken(index).Type;
                // A type-1 token followed by Operator11 opens a nested list. Index steps onto that
                // Operator11, and the recursive call consumes through its closing Operator12, so
                // nesting of any depth is matched by recursion.
                if ((type == 1) &&
                    compilationUnit.LookUpToken(index + 1).Equals(Token2.Operator11))
                {
                    index++;
                    if (!TryParseTypeArguments(compilationUnit, ref index))
                    {
                        return false;
                    }
                }
                else
                {
                    int nameType = compilationUnit.LookUpToken(index).Type;
                    int keywordType = compilationUnit.LookUpToken(index).Type;
                    // Any element other than a nested list must have token type 1 or 2, or the
                    // whole lookahead fails.
                    if (!(nameType == 1) &&
                        !(keywordType == 2))
                    {
                        return false;
                    }
                    index++;
                }

                // After an element, at most one of these suffix tokens is skipped.
                if (compilationUnit.LookUpToken(index).Equals(Token2.Punctuation7))
                {
                    index++;
                }
                else if (compilationUnit.LookUpToken(index).Equals(Token2.Operator13))
                {
                    index++;
                }
                else if (compilationUnit.LookUpToken(index).Equals(Token2.Punctuation6))
                {
                    index++;
                }
                else if (compilationUnit.LookUpToken(index).Equals(Token2.Operator35))
                {
                    index++;
                }
                else if (compilationUnit.LookUpToken(index).Equals(Token2.Punctuation4))
                {
                    ++index;
                    // Skips a run of Punctuation7 tokens that follows Punctuation4.
                    while (compilationUnit.LookUpToken(index).Equals(Token2.Punctuation7))
                    {
                        ++index;
                    }
                    // Each Punctuation5 is skipped. When it is followed by Punctuation4 the pair
                    // is skipped together, so index grows by 2; otherwise by 1.
                    while (compilationUnit.LookUpToken(index).Equals(Token2.Punctuation5))
                    {
                        if (compilationUnit.LookUpToken(index + 1).Equals(Token2.Punctuation4))
                        {
                            index += 2;
                        }
                        else
                        {
                            index++;
                        }
                    }
                }
                // A single Punctuation7 separating this element from the next one is consumed
                // here.
                if (compilationUnit.LookUpToken(index).Equals(Token2.Punctuation7))
                {
                    index++;
                }
            }
            // The loop is left only through the break at Operator12 or through a return false.
            if (!compilationUnit.LookUpToken(index).Equals(Token2.Operator12))
            {
                return false;
            }
            index++;
            return true;
        }

        /// <summary>
        /// Marks this node as an ArgumentList and consumes Punctuation0. An immediate Punctuation1
        /// means an empty list. Otherwise expressions separated by Punctuation7 are parsed until
        /// Punctuation1. Example: Punctuation0, x, Punctuation7, Punctuation1 parses one
        /// expression, because the trailing separator ends the loop.
        /// </summary>
        private void ParseArgumentList()
        {
            this.ExpressionKind = ExpressionType.ArgumentList;
            bool opened = this.CompilationUnit.Step(Token2.Punctuation0);
            if (!this.CompilationUnit.NextToken.Equals(Token2.Punctuation1))
            {
                this.ParseExpression();
                while (this.CompilationUnit.NextToken.Equals(Token2.Punctuation7))
                {
                    bool result = this.CompilationUnit.Step(Token2.Punctuation7);

                    // Tolerates a separator just before the closing token instead of parsing an
                    // empty expression.
                    if (this.CompilationUnit.NextToken.Equals(Token2.Punctuation1))
                    {
                        break;
                    }
                    this.ParseExpression();
                }
            }
            bool result2 = this.CompilationUnit.Step(Token2.Punctuation1);
        }

        /// <summary>
        /// Each Operator13 starts a pair of ParseBlock children separated by Punctuation8, adding
        /// two children and one complexity point. Self-recursion takes further pairs: two pairs
        /// give four children and a score raised by 2.
        /// </summary>
        private void ParseRangePairs()
        {
            if (this.CompilationUnit.NextToken.Equals(Token2.Operator13))
            {
                bool result = this.CompilationUnit.Step(Token2.Operator13);
                ExpressionNode3 firstPart = new ExpressionNode3(this.CompilationUnit, this);
                firstPart.ParseBlock();
                this.InnerExpressions.Add(firstPart);

                bool separator = this.CompilationUnit.Step(Token2.Punctuation8);
                ExpressionNode3 secondPart = new ExpressionNode3(this.CompilationUnit, this);
                secondPart.ParseBlock();
                this.InnerExpressions.Add(secondPart);

                this.ComplexityScore++;
                this.ParseRangePairs();
            }
        }

        /// <summary>
        /// Each Operator17 adds one complexity point. Its right operand is parsed into this node
        /// through ParseLogicalAndOperand, not into a new child, and recursion takes the next
        /// Operator17.
        /// </summary>
        private void ParseLogicalOrTail()
        {
            if (this.CompilationUnit.NextToken.Equals(Token2.Operator17))
            {
                bool result = this.CompilationUnit.Step(Token2.Operator17);
                this.ComplexityScore++;
                this.ParseLogicalAndOperand();
                this.ParseLogicalOrTail();
            }
        }

        /// <summary>
        /// Reads a relational operand followed by any Operator16 chain, so those chains bind
        /// tighter than Operator17.
        /// </summary>
        private void ParseLogicalAndOperand()
        {
            this.ParseRelationalOperand();
            this.ParseEqualityTail();
        }

        /// <summary>
        /// Each Operator16 adds one complexity point, and the operand after it is read by
        /// ParseRelationalOperand into this node.
        /// </summary>
        private void ParseEqualityTail()
        {
            if (this.CompilationUnit.NextToken.Equals(Token2.Operator16))
            {
                bool result = this.CompilationUnit.Step(Token2.Operator16);
                this.ComplexityScore++;
                this.ParseRelationalOperand();
                this.ParseEqualityTail();
            }
        }

        /// <summary>
        /// Unlike the other tails this one does not recurse. A single Operator36 is consumed here,
        /// and everything after it is parsed as one ParseBlock child, scoring one point.
        /// </summary>
        private void ParseCoalesceTail()
        {
            if (this.CompilationUnit.NextToken.Equals(Token2.Operator36))
            {
                bool result = this.CompilationUnit.Step(Token2.Operator36);
                this.ComplexityScore++;
                ExpressionNode3 defaultKeyword = new ExpressionNode3(this.CompilationUnit, this);
                defaultKeyword.ParseBlock();
                this.InnerExpressions.Add(defaultKeyword);
            }
        }

        private void ParseNestedOperand()
        {
            this.ParseAnonymousMethod();
        }

        /// <summary>
        /// Reads a shift operand and then any Operator6 chain.
        /// </summary>
        private void ParseRelationalOperand()
        {
            this.ParseShiftOperand();
            this.ParseShiftTail();
        }

        /// <summary>
        /// Operator6 chains add no complexity points. Each right operand goes through
        /// ParseShiftOperand, so Operator7 chains bind tighter.
        /// </summary>
        private void ParseShiftTail()
        {
            if (this.CompilationUnit.NextToken.Equals(Token2.Operator6))
            {
                bool result = this.CompilationUnit.Step(Token2.Operator6);
                this.ParseShiftOperand();
                this.ParseShiftTail();
            }
        }

        private void ParseShiftOperand()
        {
            this.ParseMultiplicativeOperand();
            this.ParseAdditiveTail();
        }

        /// <summary>
        /// Operator7 chains also add no score. Their right operands go through
        /// ParseMultiplicativeOperand, so Operator5 binds tighter still.
        /// </summary>
        private void ParseAdditiveTail()
        {
            if (this.CompilationUnit.NextToken.Equals(Token2.Operator7))
            {
                bool result = this.CompilationUnit.Step(Token2.Operator7);
                this.ParseMultiplicativeOperand();
                this.ParseAdditiveTail();
            }
        }

        private void ParseMultiplicativeOperand()
        {
            this.ParseUnaryOperand();
            this.ParseMultiplicativeTail();
        }

        /// <summary>
        /// ParsePrimary also accepts Operator5 as a prefix. Here it is taken only after an operand
        /// has been read, as a chain operator with no score.
        /// </summary>
        private void ParseMultiplicativeTail()
        {
            if (this.CompilationUnit.NextToken.Equals(Token2.Operator5))
            {
                bool result = this.CompilationUnit.Step(Token2.Operator5);
                this.ParseUnaryOperand();
                this.ParseMultiplicativeTail();
            }
        }

        /// <summary>
        /// Reads an access operand and then at most one Operator20 or Operator21 postfix form.
        /// </summary>
        private void ParseUnaryOperand()
        {
            this.ParseAccessOperand();
            this.ParsePostfixOperators();
        }

        /// <summary>
        /// Precondition: InnerExpressions already holds at least one child, since the last one is
        /// taken as the operand.
        /// </summary>
        private void ParsePostfixOperators()
        {
            if (this.CompilationUnit.NextToken.Equals(Token2.Operator20))
            {
                bool result = this.CompilationUnit.Step(Token2.Operator20);
                IExpression operand = this.InnerExpressions[this.InnerExpressions.Count - 1];
                // Once the wrap is done, the last child is read again, so operand now refers to
                // the Equality wrapper that receives the type expression.
                this.WrapExpression(operand, ExpressionType.Equality);
                operand = this.InnerExpressions[this.InnerExpressions.Count - 1];
                // The type operand is parented to the wrapper, so its region and nesting sit under
                // the equality node rather than this node.
                ExpressionNode3 typeExpression = new ExpressionNode3(this.CompilationUnit, operand);
                // The type expression is parsed with ParsePostfixChain2, which runs
                // ParsePostfixOperators on that child. Any further Operator20 or Operator21
                // therefore nests inside the type expression.
                typeExpression.ParsePostfixChain2();
                operand.InnerExpressions.Add(typeExpression);
                // The wrapper's region, not this node's, is extended to the current token.
                this.CompilationUnit.CurrentToken.UpdateEndOfRegion(operand.Region);
                // Returning here means one call handles only one of the two postfix forms.
                return;
            }
            if (this.CompilationUnit.NextToken.Equals(Token2.Operator21))
            {
                bool result = this.CompilationUnit.Step(Token2.Operator21);
                IExpression operand = this.InnerExpressions[this.InnerExpressions.Count - 1];
                // Mirrors the Operator20 branch, using a NotEquality wrapper.
                this.WrapExpression(operand, ExpressionType.NotEquality);
                operand = this.InnerExpressions[this.InnerExpressions.Count - 1];
                ExpressionNode3 typeExpression = new ExpressionNode3(this.CompilationUnit, operand);
                typeExpression.ParsePostfixChain2();
                operand.InnerExpressions.Add(typeExpression);
                this.CompilationUnit.CurrentToken.UpdateEndOfRegion(operand.Region);
            }
        }

        /// <summary>
        /// Same steps as ParseUnaryOperand, reachable from outside this class.
        /// ParsePostfixOperators uses it on the type-expression child.
        /// </summary>
        internal void ParsePostfixChain2()
        {
            this.ParseAccessOperand();
            this.ParsePostfixOperators();
        }

        /// <summary>
        /// Runs the shift and relational parsers, in that order, as the tightest operand level of
        /// these chains.
        /// </summary>
        private void ParseAccessOperand()
        {
            this.ParseShiftExpression();
            this.ParseRelationalExpression();
        }
    }
}
