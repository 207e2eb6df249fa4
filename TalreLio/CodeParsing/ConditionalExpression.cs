/*
 * Parses and evaluates a boolean preprocessing condition by recursive descent over a token list,
 * building a tree of ConditionalExpression nodes while computing each node's value.
 * ParseExpression handles OR over ParseConjunction, which handles AND over ParseEquality, which
 * handles == and != over ParseUnary and ParsePrimary, so AND binds tighter than OR and equality
 * tighter than AND. Every nested parser shares the same ITokenList, so tokens consumed by an inner
 * node are gone for its parent. When an operator follows an operand, AddChildToParent turns the
 * current node into the operator node and moves the parsed operand into a child.
 */
using System.Globalization;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal sealed class ConditionalExpression : PreprocessingExpression
    {
        /// <summary>
        /// Token type code that ParsePrimary treats as an identifier to look up among the define
        /// constants.
        /// </summary>
        private const int IdentifierTokenType = 1;

        private readonly ICompilationUnit mCompilationUnit;
        /// <summary>
        /// Shared cursor: reading through CurrentToken does not consume, and only ExpectToken and
        /// ExpectTokenType move past a token.
        /// </summary>
        private readonly ITokenList mTokenLis;

        public IToken CurrentToken
        {
            get { return this.mTokenLis.Lookup(0); }
        }

        public ConditionalExpression(ICompilationUnit compilationUnit,
            ITokenList tokenList)
        {
            this.mCompilationUnit = compilationUnit;
            this.mTokenLis = tokenList;
            // Starts as false, so an identifier found in neither define table leaves the value
            // false unless something else has changed it.
            this.value = false;
        }

        public override void ProcessExpression()
        {
            this.ParseExpression();
        }

        internal void ParseParenthesized()
        {
            // Moves whatever this node already holds into a child before the opening token is
            // consumed.
            this.AddChildToParent(PreprocessingExpressionType.ParenthesizedExpression);
            this.ExpectToken(Token2.Punctuation2);

            ConditionalExpression inner = new ConditionalExpression(
                this.mCompilationUnit, this.mTokenLis);

            inner.ProcessExpression();
            // The parenthesized node takes the value of the whole inner expression; the closing
            // token must follow it, or ExpectToken throws.
            this.value = inner.Value;
            this.InnerExpressions.Add(inner);
            this.ExpectToken(Token2.Punctuation3);
        }

        internal void ParsePrimary()
        {
            IToken token = this.CurrentToken;
            // The first token alone chooses the branch; any token that matches none of them ends
            // in a ParserException.
            if (token.Equals(Token2.Punctuation2))
            {
                this.ParseParenthesized();
            }
            else if (token.Equals(Token2.Keyword7))
            {
                this.ExpectToken(Token2.Keyword7);
                this.value = true;
            }
            else if (token.Equals(Token2.Keyword8))
            {
                this.ExpectToken(Token2.Keyword8);
                this.value = false;
            }
            else if (token.Type == IdentifierTokenType)
            {
                this.identifier = IdentifierFactory.CreateIdentifier(token.Value.ToString(), null, null,
                    IdentifierType.Undefined);

                this.ExpectTokenType(IdentifierTokenType);

                string keyword = token.Value.ToString();
                // The compilation unit's own constants are checked first and win over the
                // project's active configuration; each stored value must be a bool, or the cast
                // throws InvalidCastException.
                if (this.mCompilationUnit.DefineConstants.ContainsKey(keyword))
                {
                    this.value = (bool)this.mCompilationUnit.DefineConstants[keyword];
                }
                else if (this.mCompilationUnit.Project != null
                     && this.mCompilationUnit.Project.ActiveConfiguration != null
                     && this.mCompilationUnit.Project.ActiveConfiguration.DefineConstants.ContainsKey(keyword))
                {
                    this.value = (bool)this.mCompilationUnit.Project.ActiveConfiguration.DefineConstants[keyword];
                }
            }
            else
            {
                throw new ParserException("error: unspecified error",
                    this.mCompilationUnit);
            }
        }

        internal void ParseUnary()
        {
            IToken token = this.CurrentToken;
            // Set before parsing, so the node is marked Identifier even when the primary turns out
            // to be a keyword or a parenthesized group.
            this.expressionType = PreprocessingExpressionType.Identifier;
            if (token.Equals(Token2.Operator8))
            {
                this.ExpectToken(Token2.Operator8);
                this.ParsePrimary();
                // Only one negation token is consumed before ParsePrimary, so a second one in a
                // row is not a valid primary and throws. A bool value is inverted, and a null
                // value afterwards becomes true.
                if (this.value != null && this.value is bool)
                {
                    this.value = !(bool)this.value;
                }
                if (this.value == null)
                {
                    this.value = true;
                }
            }
            else
            {
                this.ParsePrimary();
            }
        }

        internal void ParseExpression()
        {
            // Each level parses its tighter operand first and then checks for its own operator,
            // which gives the precedence order.
            this.ParseConjunction();
            this.ParseOrRest();
        }

        internal void ParseConjunction()
        {
            this.ParseEquality();
            this.ParseAndRest();
        }

        internal void ParseEquality()
        {
            this.ParseUnary();
            this.ParseEqualityRest();
        }

        internal IPreprocessingExpression CloneExpression()
        {
            ConditionalExpression expression = new ConditionalExpression(
                this.mCompilationUnit, this.mTokenLis);

            expression.ExpressionType = this.expressionType;
            // The child nodes themselves are shared with this node, not copied, and the clone gets
            // the same token list.
            expression.InnerExpressions.AddRange(this.InnerExpressions);
            expression.Identifier = this.Identifier;
            expression.Value = this.Value;

            return expression;
        }

        /// <summary>
        /// checks if the next token present
        /// </summary>
        internal void RequireNextToken()
        {
            // Fails when no token follows the one just matched, so the token list must hold
            // something after the last token of the condition.
            if (this.mTokenLis.GetNext() == null)
                throw new ParserException("error: unexpected coding error : next token is null",
                    this.mCompilationUnit);
        }

        /// <summary>
        /// checks if the next token present
        /// </summary>
        internal bool ExpectToken(IToken token)
        {
            // Compares the expected token with the current one; on a mismatch a ParserException is
            // thrown, so the returned value is true whenever the method returns.
            bool matches = token.Equals(this.CurrentToken);
            if (!matches)
            {
                throw new ParserException(string.Format(
                    CultureInfo.CurrentCulture, "error: identifier '{0}' expected",
                    token.ToString()),
                    this.mCompilationUnit);
            }
            this.RequireNextToken();
            return matches;
        }

        /// <summary>
        /// checks if the next token present
        /// </summary>
        internal bool ExpectTokenType(int type)
        {
            bool matches = type == this.CurrentToken.Type;
            if (!matches)
            {
                throw new ParserException(string.Format(
                    CultureInfo.CurrentCulture, "error: identifier type '{0}' expected",
                    Token2.TypeName(type)),
                    this.mCompilationUnit);
            }
            this.RequireNextToken();
            return matches;
        }

        private void AddChildToParent(PreprocessingExpressionType newParentType)
        {
            // The clone holds this node's type, identifier, value and children, and becomes the
            // left operand under the new operator type.
            ConditionalExpression child = (ConditionalExpression)this.CloneExpression();
            //give parents inner list to the new child 
            for (int count = this.InnerExpressions.Count, i = 0; i < count; ++i)
            {
                // Existing children are reparented to the clone, which now owns them, before Reset
                // clears this node.
                this.InnerExpressions[i].Parent = child;
            }
            this.Reset();
            this.expressionType = newParentType;
            // The left operand is added first, so InnerExpressions lists operands in source order
            // once the right side is added.
            this.InnerExpressions.Add(child);
        }

        private void ParseOrRest()
        {
            if (this.CurrentToken.Equals(Token2.Operator17))
            {
                this.AddChildToParent(PreprocessingExpressionType.OrExpression);
                this.ExpectToken(Token2.Operator17);

                ConditionalExpression inner = new ConditionalExpression(
                    this.mCompilationUnit, this.mTokenLis);

                // The right side is a full ParseExpression, so a chain nests to the right, e.g. a
                // OR b OR c becomes a OR (b OR c).
                inner.ParseExpression();
                this.InnerExpressions.Add(inner);
                // A null operand counts as false, and the two values are only combined when both
                // are bools.
                if (this.value == null)
                {
                    this.value = false;
                }
                if (inner.Value == null)
                {
                    inner.Value = false;
                }
                if (this.value is bool && inner.Value is bool)
                {
                    this.value = (bool)this.value || (bool)inner.Value;
                }
            }
        }

        private void ParseAndRest()
        {
            if (this.CurrentToken.Equals(Token2.Operator16))
            {
                this.AddChildToParent(PreprocessingExpressionType.AndExpression);
                this.ExpectToken(Token2.Operator16);

                ConditionalExpression inner = new ConditionalExpression(
                    this.mCompilationUnit, this.mTokenLis);

                // Right operand is a full conjunction, so further AND tokens are consumed inside
                // this inner node.
                inner.ParseConjunction();
                this.InnerExpressions.Add(inner);
                // Null counts as false, e.g. null AND true gives false.
                if (this.value == null)
                {
                    this.value = false;
                }
                if (inner.Value == null)
                {
                    inner.Value = false;
                }
                if (this.value is bool && inner.Value is bool)
                {
                    this.value = (bool)this.value && (bool)inner.Value;
                }
            }
        }

        private void ParseEqualityRest()
        {
            if (this.CurrentToken.Equals(Token2.Operator20))
            {
                this.AddChildToParent(PreprocessingExpressionType.EqualityExpression);
                this.ExpectToken(Token2.Operator20);

                ConditionalExpression inner = new ConditionalExpression(
                    this.mCompilationUnit, this.mTokenLis);

                // Nests to the right: a == b != c is parsed as a == (b != c).
                inner.ParseEquality();
                this.InnerExpressions.Add(inner);
                if (this.value == null)
                {
                    this.value = false;
                }
                if (inner.Value == null)
                {
                    inner.Value = false;
                }
                if (this.value is bool && inner.Value is bool)
                {
                    // With bool operands this gives true for true == true and for false == false.
                    this.value = (bool)this.value == (bool)inner.Value;
                }
            }
            else if (this.CurrentToken.Equals(Token2.Operator21))
            {
                // Same steps as the == branch, with the result inverted, e.g. true != false gives
                // true.
                this.AddChildToParent(PreprocessingExpressionType.EqualityExpression);
                this.ExpectToken(Token2.Operator21);

                ConditionalExpression inner = new ConditionalExpression(
                    this.mCompilationUnit, this.mTokenLis);

                inner.ParseEquality();
                this.InnerExpressions.Add(inner);
                if (this.value == null)
                {
                    this.value = false;
                }
                if (inner.Value == null)
                {
                    inner.Value = false;
                }
                if (this.value is bool && inner.Value is bool)
                {
                    this.value = (bool)this.value != (bool)inner.Value;
                }
            }
        }
    }
}
