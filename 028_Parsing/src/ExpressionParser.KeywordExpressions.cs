/*
 * These ExpressionParser methods each parse one keyword-led or group-led construct from the token
 * stream in the shared compilationUnit, and each sets expressionType. Every decision reads
 * NextToken (and once LookUpToken(1)), and Step advances the cursor, so each method assumes the
 * cursor sits just before its leading token. Parsed types go through ParsedReturnType: its
 * declaration identifiers are parented to this parser and its identifiers are appended to
 * Identifiers. Sub-expressions become child ExpressionParser instances, parented to this one and
 * added to InnerExpressions.
 */
using System;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;


namespace Parsing
{
    internal sealed partial class ExpressionParser : ExpressionBase
    {
        #region Methods (11)

        // Internal Methods (11) 


        internal void ParseOpenGroup()
        {
            // After the OpenGroup token is consumed, the next token picks one of three
            // continuations. If it is none of CloseParen, Identifier or Arrow, nothing more is
            // consumed and the expression stays typed OpenGroup.
            this.expressionType = ExpressionType.OpenGroup;
            this.compilationUnit.Step(TokenKinds.OpenGroup);
            IToken next = this.compilationUnit.NextToken;
            if (next.Equals(TokenKinds.CloseParen))
            {
                ParseAssignmentTarget();
                // Only this CloseParen branch extends the region's end to the current token, after
                // ParseAssignmentTarget has run.
                this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
                return;
            }
            if (next.Equals(TokenKinds.Identifier))
            {
                ParseCastOperand2();
                return;
            }
            if (next.Equals(TokenKinds.Arrow))
            {
                ParseElementAccess();
            }
        }

        /// <summary>
        /// Only the ForKeyword is consumed unconditionally. The identifier, type and colon are
        /// parsed only when an Identifier follows the keyword.
        /// </summary>
        internal void ParseVariableDeclaration()
        {
            this.expressionType = ExpressionType.ForExpr;
            this.compilationUnit.Step(TokenKinds.ForKeyword);
            if (this.compilationUnit.NextToken.Equals(TokenKinds.Identifier))
            {
                this.compilationUnit.Step(TokenKinds.Identifier);
                ParsedReturnType rt = new ParsedReturnType();
                rt.Parse(this.compilationUnit);
                // The type's declaration identifiers are parented to this expression before all of
                // its identifiers are copied into Identifiers.
                rt.DeclarationIdentifiers.SetIdentifierParent(this);
                IdentifierCollection idcc = rt.GetAllIdentifiers();
                this.Identifiers.AddRange(idcc);
                this.compilationUnit.Step(TokenKinds.Colon);
            }
        }

        /// <summary>
        /// Mirrors ParseOpenGroup but starts from a CloseGroup token, and its CloseParen branch
        /// does not update the region's end.
        /// </summary>
        internal void ParseClosingGroup()
        {
            this.expressionType = ExpressionType.CloseGroup;
            this.compilationUnit.Step(TokenKinds.CloseGroup);
            IToken next = this.compilationUnit.NextToken;
            if (next.Equals(TokenKinds.CloseParen))
            {
                ParseAssignmentTarget();
                return;
            }
            if (next.Equals(TokenKinds.Identifier))
            {
                ParseCastOperand2();
                return;
            }
            if (next.Equals(TokenKinds.Arrow))
            {
                ParseElementAccess();
            }
        }

        internal void ParseCastOrType()
        {
            this.expressionType = ExpressionType.AnonymousMethod;
            // The delegate keyword is optional. When it is absent, parsing starts directly at the
            // next token.
            if (this.compilationUnit.NextToken.Equals(TokenKinds.DelegateKeyword))
            {
                this.compilationUnit.Step(TokenKinds.DelegateKeyword);
            }
            bool IsReturnTypeBuilt = false;
            // A leading token that is not an Arrow, Identifier or Keyword is taken as an explicit
            // type. It is parsed with the flags false, true, stored in returnType, and its
            // identifiers are registered.
            if (!this.compilationUnit.NextToken.Equals(TokenKinds.Arrow) && 
                !this.compilationUnit.NextToken.Equals(TokenKinds.Identifier) && 
                !this.compilationUnit.NextToken.Equals(TokenKinds.Keyword))
            {
                ParsedReturnType rt = new ParsedReturnType();
                rt.Parse(this.compilationUnit, false, true);
                IsReturnTypeBuilt = true;
                this.returnType = rt;
                rt.DeclarationIdentifiers.SetIdentifierParent(this);

                IdentifierCollection idc = rt.GetAllIdentifiers();
                this.Identifiers.AddRange(idc);
            }
            if (!IsReturnTypeBuilt)
            {
                // A leading Identifier is ambiguous. IsTypeArgumentsAhead at offset 0 decides
                // whether to parse it as a type or as a conditional expression held as a child.
                if (this.compilationUnit.NextToken.Equals(TokenKinds.Identifier))
                {
                    if (IsTypeArgumentsAhead(this.compilationUnit, 0))
                    {
                        ParsedReturnType rt = new ParsedReturnType();
                        rt.Parse(this.compilationUnit, false, true);
                        this.returnType = rt;
                    }
                    else
                    {
                        ExpressionParser method = new ExpressionParser(compilationUnit, this);
                        method.ParseConditionalExpression();
                        this.InnerExpressions.Add(method);
                    }
                }
            }
            // Three tails can follow. An Identifier is stepped over, then an expression list is
            // parsed as a child, plus an attribute list if a Keyword comes next. An Arrow makes
            // this a ReturnExpression. A Keyword gives an attribute-list child.
            if (this.compilationUnit.NextToken.Equals(TokenKinds.Identifier))
            {
                this.compilationUnit.Step(TokenKinds.Identifier);
                ExpressionParser statement = new ExpressionParser(this.compilationUnit, this);
                statement.ParseExpressionList();
                this.InnerExpressions.Add(statement);
                if (this.compilationUnit.NextToken.Equals(TokenKinds.Keyword))
                {
                    ExpressionParser statementExpr = new ExpressionParser(this.compilationUnit, this);
                    statementExpr.ParseAttributeList();
                    this.InnerExpressions.Add(statementExpr);
                }
            }
            else if (this.compilationUnit.NextToken.Equals(TokenKinds.Arrow))
            {
                this.expressionType = ExpressionType.ReturnExpression;
                ExpressionParser statement = new ExpressionParser(this.compilationUnit, this);
                statement.CheckReturnStatement();
                this.InnerExpressions.Add(statement);
                // returnType is still null here when no type was parsed before the Arrow. A blank
                // one is created so the child's array dimensions can be copied onto it.
                if (this.returnType == null)
                {
                    this.returnType = new ParsedReturnType();
                }
                this.returnType.SetArrayDimensions(statement.ReturnType.GetArrayDimensions());
            }
            else if(this.compilationUnit.NextToken.Equals(TokenKinds.Keyword))
            {
                ExpressionParser statement = new ExpressionParser(this.compilationUnit, this);
                statement.ParseAttributeList();
                this.InnerExpressions.Add(statement);
            }
            // Reached on every path, including when no tail matched.
            this.CheckAnonymousForSemiColonOrOthers();
        }

        internal void ParseAnonymousMethod()
        {
            // The anonymous keyword is optional, just as the delegate keyword is in
            // ParseCastOrType.
            if (this.compilationUnit.NextToken.Equals(TokenKinds.AnonymousKeyword))
            {
                this.compilationUnit.Step(TokenKinds.AnonymousKeyword);
            }
            this.expressionType = ExpressionType.AnonymousMethod;
            IMember obj = this.ParentMember;
            IMember tempMember = obj;
            // Climbs ParentMember through nested anonymous methods to the first member that is not
            // one, or to null. Nested anonymous methods therefore register on that outer member.
            // The immediate parent is passed separately, and only if it is itself an anonymous
            // method, because the as cast yields null otherwise.
            while (tempMember is IAnonymousMethod)
            {
                tempMember = ((IAnonymousMethod)tempMember).ParentMember;
            }
            MethodParser amc = new MethodParser(this.compilationUnit, tempMember, GetNameSpace(), this, obj as IAnonymousMethod);
            this.anonymousMethod = amc;
            amc.Parse();
            if (tempMember != null)
            {
                if (tempMember.AnonymousMethods != null)
                {
                    // Index is taken before Add, so it equals the entry's zero-based list
                    // position. For example, with two entries already present the new method gets
                    // index 2. When the member or its list is null, the method is still parsed but
                    // not registered.
                    amc.Index = tempMember.AnonymousMethods.Count;
                    tempMember.AnonymousMethods.Add(amc);
                }
            }
            this.CheckAnonymousForSemiColonOrOthers();
        }

        internal void ParseUnaryExpression()
        {
            this.expressionType = ExpressionType.Unary;
            // Step with no argument consumes the operator token without naming a kind. A single
            // conditional expression is then parsed as the only child.
            this.compilationUnit.Step();
            ExpressionParser sExpr = new ExpressionParser(this.compilationUnit,this);
            sExpr.ParseConditionalExpression();
            this.InnerExpressions.Add(sExpr);
        }

        internal void ParseTypeDeclaration()
        {
            // Same sequence as ParseVariableDeclaration's Identifier branch, but unconditional and
            // typed Foreach: keyword, Identifier, type, colon.
            this.expressionType = ExpressionType.Foreach;
            this.compilationUnit.Step(TokenKinds.ForEachKeyword);
            this.compilationUnit.Step(TokenKinds.Identifier);

            ParsedReturnType rt = new ParsedReturnType();
            rt.Parse(this.compilationUnit);
            rt.DeclarationIdentifiers.SetIdentifierParent(this);
            IdentifierCollection idcc = rt.GetAllIdentifiers();
            this.Identifiers.AddRange(idcc);

            this.compilationUnit.Step(TokenKinds.Colon);
        }

        internal void ParseTypeOfExpression()
        {
            // Same keyword, Identifier, type, colon sequence as ParseTypeDeclaration, typed
            // Typeof.
            this.expressionType = ExpressionType.Typeof;
            this.compilationUnit.Step(TokenKinds.TypeOfKeyword);
            this.compilationUnit.Step(TokenKinds.Identifier);

            ParsedReturnType rt = new ParsedReturnType();
            rt.Parse(this.compilationUnit);
            rt.DeclarationIdentifiers.SetIdentifierParent(this);
            IdentifierCollection idcc = rt.GetAllIdentifiers();
            this.Identifiers.AddRange(idcc);

            this.compilationUnit.Step(TokenKinds.Colon);
        }

        internal void ParseQualifiedName()
        {
            this.expressionType = ExpressionType.CompoundName;
            this.compilationUnit.Step(1);
            this.compilationUnit.Step(TokenKinds.Identifier);
            // If NextToken is an OpenGroup or CloseGroup and LookUpToken(1) is a CloseParen, the
            // two are consumed as a pair before the type. Without that CloseParen, the group token
            // is left for the type parser.
            if (this.compilationUnit.NextToken.Equals(TokenKinds.OpenGroup) &&
                this.compilationUnit.LookUpToken(1).Equals(TokenKinds.CloseParen))
            {
                this.compilationUnit.Step(TokenKinds.OpenGroup);
                this.compilationUnit.Step(TokenKinds.CloseParen);
            }
            else if (this.compilationUnit.NextToken.Equals(TokenKinds.CloseGroup) &&
                this.compilationUnit.LookUpToken(1).Equals(TokenKinds.CloseParen))
            {
                this.compilationUnit.Step(TokenKinds.CloseGroup);
                this.compilationUnit.Step(TokenKinds.CloseParen);
            }

            // The type, its identifier registration and the closing colon follow the same pattern
            // as ParseTypeOfExpression.
            ParsedReturnType rt = new ParsedReturnType();
            rt.Parse(this.compilationUnit);
            rt.DeclarationIdentifiers.SetIdentifierParent(this);
            IdentifierCollection idcc = rt.GetAllIdentifiers();
            this.Identifiers.AddRange(idcc);

            this.compilationUnit.Step(TokenKinds.Colon);
        }

        internal void ParseParenthesizedBlock()
        {
            this.expressionType =
                ExpressionType.WhileExpr;
            this.compilationUnit.Step(TokenKinds.WhileKeyword);
            this.compilationUnit.Step(TokenKinds.Identifier);
            // The condition is parsed into this parser itself rather than into a child, and a
            // colon must then follow it.
            ParseConditionalExpression();
            this.compilationUnit.Step(TokenKinds.Colon);
        }

        internal void ParseSecondaryBlock()
        {
            this.expressionType =
                ExpressionType.SwitchExpr;
            this.compilationUnit.Step(TokenKinds.SwitchKeyword);
            this.compilationUnit.Step(TokenKinds.Identifier);
            // Same shape as ParseParenthesizedBlock, starting from a SwitchKeyword and typed
            // SwitchExpr.
            ParseConditionalExpression();
            this.compilationUnit.Step(TokenKinds.Colon);
        }
        #endregion


    }
}
