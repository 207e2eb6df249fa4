/*
 * Builds an expression tree from a token stream by recursive descent. Each parse method sets this
 * node's expressionType, reads and consumes tokens through the shared compilationUnit cursor
 * (NextToken, LookUpToken, Step), and creates child ExpressionParser nodes that are appended to
 * InnerExpressions. Because every node shares one compilation unit, the order of the calls is the
 * order in which tokens are consumed, and a caller continues from wherever the callee left the
 * cursor. The list methods parse one argument with ParseParameter and repeat while the next token
 * is OpenBracket. Regions start at the first token and are widened through UpdateEndOfRegion on
 * the current token.
 */
namespace Parsing
{
    #region Imports

    using TalreLio.CodeObjectModel.Reflection;

    #endregion

    /// <summary>
    /// Represents an expression in the code object model.
    /// </summary>
    internal sealed partial class ExpressionParser : ExpressionBase
    {
        /// <summary>
        /// The token source is shared with the parent rather than copied, so child nodes advance
        /// the same cursor; declarationMember becomes the parent node.
        /// </summary>
        public ExpressionParser(ICompilationUnit tokens, object declarationMember)
        {
            this.compilationUnit =
                tokens;
            this.parentNode =
                declarationMember;
            // When no token remains, the region is left null instead of failing.
            this.region =
                tokens.NextToken == null ? null : tokens.NextToken.Region;
        }

        /// <summary>
        /// Reports a leaf unconditionally, whether or not InnerExpressions holds children.
        /// </summary>
        protected internal override bool IsLeaf
        {
            get
            {
                return true;
            }
        }

        #region IExpression Members

        /// <summary>
        /// Clones an instance of the structure.
        /// </summary>
        /// <returns>
        /// A clone (a deep copy) of an instance.
        /// </returns>
        public override object Clone()
        {
            // The copy is given this instance as its parent node, not this node's own parent, and
            // it reads tokens from the same compilation unit.
            ExpressionParser expression =
                new ExpressionParser(this.compilationUnit, this);
            expression.ExpressionType = this.expressionType;
            expression.Region = this.region.Clone();
            // The identifier collection is cloned before being added, while inner expressions are
            // added from the existing list.
            expression.Identifiers.AddRange((IdentifierCollection)this.Identifiers.Clone());
            expression.InnerExpressions.AddRange(this.InnerExpressions);
            expression.ReturnType = this.returnType;
            return expression;
        }

        #endregion

        #region Conventional methods

        /// <summary>Parses a list of arguments.</summary>
        internal void ParseExpressionList()
        {
            // The list ends at a Colon. If Colon comes first the list stays empty; for A
            // OpenBracket B Colon, two Argument children are added and the Colon is consumed.
            this.expressionType =
                ExpressionType.ArgumentList;
            this.region =
                this.compilationUnit.NextToken.Region;
            if (!this.compilationUnit.NextToken.Equals(TokenKinds.Colon))
            {
                ExpressionParser expression =
                        new ExpressionParser(this.compilationUnit, this);
                expression.ParseParameter();
                this.InnerExpressions.Add(expression);
                while (this.compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
                {
                    this.compilationUnit.Step(TokenKinds.OpenBracket);
                    expression =
                        new ExpressionParser(this.compilationUnit, this);
                    expression.ParseParameter();
                    this.InnerExpressions.Add(expression);
                }
            }

            // The region end is taken from CurrentToken before Colon is stepped over, so the
            // closing token is not part of the region.
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
            this.compilationUnit.Step(TokenKinds.Colon);
        }

        internal void ParseParameter()
        {
            this.expressionType =
                ExpressionType.Argument;
            int tokenType =
                this.compilationUnit.NextToken.Type;
            // A named argument is detected with one token of lookahead: a token type accepted by
            // IsApprovedType with 1, followed by Arrow2. The name is recorded as an ArgumentName
            // identifier and Arrow2 is consumed.
            if (Logger.IsApprovedType(ref tokenType, 1) && this.compilationUnit.LookUpToken(1).Equals(TokenKinds.Arrow2))
            {
                this.expressionType =
                    ExpressionType.NamedArgument;
                this.ParseIdentifier(null, IdentifierType.ArgumentName);
                this.compilationUnit.Step(TokenKinds.Arrow2);
            }

            // Ref is checked first, so the in and out branches below run only when Ref is absent.
            if (this.compilationUnit.NextToken.Equals(TokenKinds.RefKeyword))
            {
                this.modifiers |= ParameterModifier.Ref;
                this.compilationUnit.Step(TokenKinds.RefKeyword);
            }
            else
            {
                bool isInArgument = false;
                // An InKeyword counts as a modifier only when the token after it passes the same
                // check or is ThisKeyword. Otherwise it is left in the stream for the expression
                // parse.
                if (this.compilationUnit.NextToken.Equals(TokenKinds.InKeyword))
                {
                    tokenType = this.compilationUnit.LookUpToken(1).Type;
                    isInArgument =
                        Logger.IsApprovedType(ref tokenType, 1) || this.compilationUnit.LookUpToken(1).Equals(TokenKinds.ThisKeyword);
                }

                if (isInArgument)
                {
                    this.modifiers |= ParameterModifier.In;
                    this.compilationUnit.Step(TokenKinds.InKeyword);
                }
                else if (this.compilationUnit.NextToken.Equals(TokenKinds.OutKeyword))
                {
                    this.modifiers |= ParameterModifier.Out;
                    this.compilationUnit.Step(TokenKinds.OutKeyword);
                    // An out discard adds no child expression. Only the region is closed before
                    // returning.
                    if (this.compilationUnit.NextToken.Equals(TokenKinds.Discard))
                    {
                        this.compilationUnit.Step(TokenKinds.Discard);
                        this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
                        return;
                    }

                    IToken startToken =
                            this.compilationUnit.NextToken;
                    // The start token is saved because IsValidType reads ahead speculatively. If
                    // the tokens turn out not to be a declaration, the cursor is rewound with the
                    // same call further down.
                    this.compilationUnit.SetStartToken(startToken);
                    ParsedReturnType returnType =
                        new ParsedReturnType();
                    bool isDeclaration = false;
                    // This branch is a declaration only when a valid type is followed by an
                    // accepted token, as in out T name. A type alone falls through to the
                    // expression parse.
                    if (returnType.IsValidType(this.compilationUnit))
                    {
                        tokenType = this.compilationUnit.NextToken.Type;
                        isDeclaration = Logger.IsApprovedType(ref tokenType, 1);
                    }

                    if (isDeclaration)
                    {
                        // A parent statement found by GetParentRoutine takes precedence and is
                        // cast to IRoutine to hold the variable. Otherwise ParentMember is used.
                        // If neither exists, the declarator is still parsed but is registered
                        // nowhere.
                        IStatement parentStatement =
                                this.GetParentRoutine();
                        IRoutine parentRoutine =
                                this.ParentMember as IRoutine;
                        VariableDeclaration variableDeclaration =
                                new VariableDeclaration(this.compilationUnit, this.ParentMember, returnType, parentStatement);
                        variableDeclaration.ParseDeclarator();
                        if (parentStatement != null)
                        {
                            ((IRoutine)parentStatement).Variables.Add(
                                variableDeclaration);
                        }
                        else if (parentRoutine != null)
                        {
                            parentRoutine.Variables.Add(
                                variableDeclaration);
                        }

                        this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
                        return;
                    }

                    // Rewinds to the saved token so the same tokens are parsed again as an
                    // ordinary expression.
                    this.compilationUnit.SetStartToken(startToken);
                }
            }

            // A params modifier is stepped over without being recorded in modifiers.
            if (this.compilationUnit.IsModifier(this.compilationUnit.NextToken) == MemberModifiers.Params)
            {
                this.compilationUnit.Step();
            }

            // The argument's value becomes the node's only child, after any name and modifier
            // tokens have been consumed.
            ExpressionParser expression =
                new ExpressionParser(this.compilationUnit, this);
            expression.ParseConditionalExpression();
            this.InnerExpressions.Add(expression);
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
        }

        internal void ParseInitializerList2()
        {
            // The caller must position the cursor at OpenAngle, which is required here. Items are
            // read until CloseAngle, and each becomes a ReferenceIdentifier child.
            this.compilationUnit.Step(TokenKinds.OpenAngle);
            this.expressionType =
                ExpressionType.TypeArgumentList;
            this.region =
                this.compilationUnit.NextToken.Region;
            IToken nextToken =
                this.compilationUnit.NextToken;
            while (!nextToken.Equals(TokenKinds.CloseAngle))
            {
                ExpressionParser expression =
                    new ExpressionParser(this.compilationUnit, this);
                expression.ParseTypeReference2();
                this.InnerExpressions.Add(
                    expression);
                // The OpenBracket between items is optional: consecutive type references are also
                // accepted.
                if (this.compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
                {
                    this.compilationUnit.Step(
                        TokenKinds.OpenBracket);
                }

                nextToken = this.compilationUnit.NextToken;
            }

            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
            // As in the other lists, the region is closed before the closing token is consumed.
            this.compilationUnit.Step(TokenKinds.CloseAngle);
        }

        internal void ParseTypeReference2()
        {
            this.expressionType =
                ExpressionType.ReferenceIdentifier;
            IReturnType returnType =
                new ParsedReturnType();
            ((ParsedReturnType)returnType).Parse(this.compilationUnit, true, true);
            this.returnType =
                returnType;
            IdentifierCollection identifierCollection =
                returnType.GetAllIdentifiers();
            identifierCollection.SetIdentifierParent(
                this);
            // Every identifier is marked as Declaration first. Then only the last one also gets
            // Referral; for a three-identifier result, only the third carries Declaration and
            // Referral.
            identifierCollection.SetIdentifierType(
                IdentifierType.Declaration);
            identifierCollection.LastItem.Type |=
                IdentifierType.Referral;
            this.Identifiers.AddRange(
                identifierCollection);
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
        }

        private void ParseOperatorHeader()
        {
            this.expressionType =
                ExpressionType.MethodCaller;
            // Requires OperatorKeyword followed by Keyword2, in that order, before the operand is
            // parsed.
            this.compilationUnit.Step(TokenKinds.OperatorKeyword);
            this.compilationUnit.Step(TokenKinds.Keyword2);
            this.ParseOperand();
        }

        /// <summary>
        /// Like ParseExpressionList, but it has no closing token and does not update the region. At
        /// least one parameter is always parsed, even if the list is empty in the source.
        /// </summary>
        internal void ParseCommaList()
        {
            this.expressionType =
                ExpressionType.ParameterList;
            ExpressionParser expression =
                new ExpressionParser(this.compilationUnit, this);
            expression.ParseParameter();
            this.InnerExpressions.Add(
                expression);
            while (this.compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
            {
                this.compilationUnit.Step(
                    TokenKinds.OpenBracket);
                expression =
                    new ExpressionParser(this.compilationUnit, this);
                expression.ParseParameter();
                this.InnerExpressions.Add(
                    expression);
            }
        }

        internal void ParseCallArguments()
        {
            // Two forms are accepted: Arrow followed by an optional parameter list ending in Dot,
            // or a single identifier recorded as a Reference.
            this.expressionType =
                ExpressionType.AnonymousMethod;
            if (this.compilationUnit.NextToken.Equals(TokenKinds.Arrow))
            {
                this.compilationUnit.Step(TokenKinds.Arrow);
                // When Dot follows Arrow directly, the parameter list is empty and only the two
                // tokens are consumed.
                if (!this.compilationUnit.NextToken.Equals(TokenKinds.Dot))
                {
                    ExpressionParser expression =
                        new ExpressionParser(this.compilationUnit, this);
                    expression.ParseParameter();
                    this.InnerExpressions.Add(expression);
                    while (this.compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
                    {
                        this.compilationUnit.Step(TokenKinds.OpenBracket);
                        expression =
                            new ExpressionParser(this.compilationUnit, this);
                        expression.ParseParameter();
                        this.InnerExpressions.Add(expression);
                    }
                }

                this.compilationUnit.Step(TokenKinds.Dot);
            }
            else
            {
                this.ParseIdentifier(null, IdentifierType.Reference);
            }

            // A body follows only after Plus. Plus then CloseAngle then Keyword starts a block;
            // any other token after Plus is parsed as a single expression child.
            if (this.compilationUnit.NextToken.Equals(TokenKinds.Plus))
            {
                this.compilationUnit.Step(TokenKinds.Plus);
                bool hasBody = false;
                if (this.compilationUnit.NextToken.Equals(TokenKinds.CloseAngle))
                {
                    this.compilationUnit.Step(TokenKinds.CloseAngle);
                    hasBody = true;
                }

                // CloseAngle without a following Keyword still sets hasBody, but control falls
                // through to the expression parse.
                if (hasBody && this.compilationUnit.NextToken.Equals(TokenKinds.Keyword))
                {
                    CSharpMethodBlock methodBlock = new CSharpMethodBlock(this.ParentMember, this.compilationUnit);
                    // The block is parsed against the parent block's region when one exists, or
                    // else this node's region. No child is added to InnerExpressions for the
                    // block.
                    methodBlock.ParseBody(this.ParentBlock != null ? this.ParentBlock.Region : this.region);
                    return;
                }

                ExpressionParser expression =
                    new ExpressionParser(this.compilationUnit, this);
                expression.ParseConditionalExpression();
                this.InnerExpressions.Add(expression);
            }
        }

        internal void ParseBracketArguments()
        {
            this.expressionType =
                ExpressionType.ArraySpecifier;
            // Without a leading Identifier, nothing is consumed and only the expression type is
            // set.
            if (this.compilationUnit.NextToken.Equals(TokenKinds.Identifier))
            {
                this.compilationUnit.Step(TokenKinds.Identifier);
                // A Colon right after the Identifier gives an empty specifier. Otherwise
                // parameters are read until Colon.
                if (!this.compilationUnit.NextToken.Equals(TokenKinds.Colon))
                {
                    ExpressionParser expression =
                        new ExpressionParser(this.compilationUnit, this);
                    expression.ParseParameter();
                    this.InnerExpressions.Add(expression);
                    while (this.compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
                    {
                        this.compilationUnit.Step(TokenKinds.OpenBracket);
                        expression =
                            new ExpressionParser(this.compilationUnit, this);
                        expression.ParseParameter();
                        this.InnerExpressions.Add(expression);
                    }
                }

                this.compilationUnit.Step(TokenKinds.Colon);
            }
        }

        internal void ParseCastOperand()
        {
            this.expressionType =
                ExpressionType.TypeOperator;
            // One Step(1) advance, then an Identifier, one conditional expression and a closing
            // Colon are consumed in that order.
            this.compilationUnit.Step(1);
            this.compilationUnit.Step(TokenKinds.Identifier);
            ExpressionParser expression =
                new ExpressionParser(this.compilationUnit, this);
            expression.ParseConditionalExpression();
            this.InnerExpressions.Add(
                expression);
            this.compilationUnit.Step(TokenKinds.Colon);
        }

        internal void ParseConditionalExpression()
        {
            this.expressionType =
                ExpressionType.Conditional;
            // The prefix part becomes the first child. ParseExpression then continues on this same
            // node, and the region is widened after each stage so it covers both.
            ExpressionParser expression =
                new ExpressionParser(this.compilationUnit, this);
            expression.ParsePrefix();
            this.InnerExpressions.Add(
                expression);
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
            this.ParseExpression();
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
        }

        internal void ParseTypeCast()
        {
            this.expressionType =
                ExpressionType.GenericName;
            int tokenType =
                this.compilationUnit.NextToken.Type;
            // The generic form needs an accepted token followed directly by OpenAngle. Both
            // branches record the name as an Undefined identifier.
            if (Logger.IsApprovedType(ref tokenType, 1) && this.compilationUnit.LookUpToken(1).Equals(TokenKinds.OpenAngle))
            {
                this.ParseIdentifier(null, IdentifierType.Undefined);
                int index = 0;
                bool isGeneric;
                // TryParseTypeReference looks ahead from index 0. Only on success is the type
                // argument list consumed as a child. When it fails, the OpenAngle is left in the
                // stream, and isGeneric is not used.
                if (TryParseTypeReference(this.compilationUnit, ref index, out isGeneric))
                {
                    ExpressionParser expression =
                        new ExpressionParser(this.compilationUnit, this);
                    expression.ParseInitializerList2();
                    this.InnerExpressions.Add(
                        expression);
                }

                return;
            }

            this.ParseIdentifier(null, IdentifierType.Undefined);
        }

        internal void ParseDeclarationIdentifiers()
        {
            this.expressionType =
                ExpressionType.Declaration;
            ParsedReturnType returnType =
                new ParsedReturnType();
            // Only the declaration identifiers get this node as parent, while all identifiers
            // returned by GetAllIdentifiers are added. No region update happens here.
            returnType.Parse(this.compilationUnit);
            ((IDeclarationIdentifiers)returnType).DeclarationIdentifiers.SetIdentifierParent(
                this);
            IdentifierCollection identifierCollection =
                ((IReturnType)returnType).GetAllIdentifiers();
            this.Identifiers.AddRange(
                identifierCollection);
        }

        internal void ParseSubscript()
        {
            this.expressionType =
                ExpressionType.Parenthesized;
            // Starts as Parenthesized with one element. A second element switches the type to
            // TupleExpression: Identifier a OpenBracket b Colon gives two children, while
            // Identifier a Colon gives one.
            this.compilationUnit.Step(TokenKinds.Identifier);
            ExpressionParser expression =
                new ExpressionParser(this.compilationUnit, this);
            expression.ParseConditionalExpression();
            this.InnerExpressions.Add(
                expression);
            while (this.compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
            {
                int tokenType =
                    this.compilationUnit.NextToken.Type;
                // The loop stops when IsApprovedType with 15 accepts the separator's type. The
                // OpenBracket is then not consumed before the Colon step.
                if (Logger.IsApprovedType(ref tokenType, 15))
                {
                    break;
                }

                this.compilationUnit.Step(TokenKinds.OpenBracket);
                this.expressionType =
                    ExpressionType.TupleExpression;
                expression =
                    new ExpressionParser(this.compilationUnit, this);
                expression.ParseConditionalExpression();
                this.InnerExpressions.Add(
                    expression);
            }

            this.compilationUnit.Step(TokenKinds.Colon);
        }

        #endregion
    }
}
