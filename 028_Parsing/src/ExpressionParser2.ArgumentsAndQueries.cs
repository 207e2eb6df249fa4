namespace Parsing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TalreLio.CodeObjectModel;
    using TalreLio.CodeObjectModel.Reflection;
    
    /// <summary>
    /// Parser implementation
    /// </summary>
    internal sealed partial class ExpressionParser2 : ExpressionBase
    {
        internal void ParseBody3()
        {
            this.expressionType = ExpressionType.AnonymousMethod;

            bool hadFunction = this.parser.Step(LexToken.Function);
            bool hadSub = this.parser.Step(LexToken.Sub);
             
            TypeReference2 vdCounter = new TypeReference2();
            vdCounter.Parse(this.parser);
            ((IDeclarationIdentifiers)vdCounter).DeclarationIdentifiers.SetIdentifierParent(this);
            IdentifierCollection identifiersCounter = ((IReturnType)vdCounter).GetAllIdentifiers();
            this.Identifiers.AddRange(identifiersCounter);

            ((VbCodeParser)this.parser).SkipNewLines();
            bool goOn = this.parser.Step(LexToken.LambdaEnd);
        }
 
        internal void ParseUnknownCallParameter()
        {
            bool hadModifier = this.parser.Step(LexToken.ParameterModifier);
            
            ExpressionParser2 partialExpr = new ExpressionParser2(this.parser, this);
            partialExpr.ParseBody();
            this.InnerExpressions.Add(partialExpr);
            
            if (this.parser.NextToken.Equals(LexToken.ParameterSeparator)) { bool hadParam = this.parser.Step(LexToken.ParameterSeparator); }
        }

        internal void ParseUnknownCallParameter2()
        {
            bool hadModifier = this.parser.Step(LexToken.ParameterModifier2);

            ExpressionParser2 partialExpr = new ExpressionParser2(this.parser, this);
            partialExpr.ParseBody();
            this.InnerExpressions.Add(partialExpr);

            if (this.parser.NextToken.Equals(LexToken.ParameterSeparator)) { bool hadParam = this.parser.Step(LexToken.ParameterSeparator); }
        }

        internal void ParseCallArguments()
        {
            this.expressionType = ExpressionType.Invocation;

            bool hadLeftParanthesis = this.parser.Step(LexToken.LeftParanthesis);
            ((VbCodeParser)this.parser).SkipNewLines();

            if (!this.parser.NextToken.Equals(LexToken.RightParanthesis))
            {
                if (this.parser.NextToken.Equals(LexToken.LeftParanthesis))
                {
                    this.ParseCallArguments();
                }
                else
                {
                    this.ParseCallParameter();
                }

                while (this.parser.NextToken.Equals(LexToken.Comma))
                {
                    bool hadComma = this.parser.Step(LexToken.Comma);
                    ((VbCodeParser)this.parser).SkipNewLines();
                    this.ParseCallParameter();
                }
            }

            ((VbCodeParser)this.parser).SkipNewLines();
            bool hadRightParanthesis = this.parser.Step(LexToken.RightParanthesis);
        }

        internal void ParseArguments()
        {       
            this.expressionType = ExpressionType.Invocation;
            
            bool hadLeftParanthesis = this.parser.Step(LexToken.LeftParanthesis);

            if (!this.parser.NextToken.Equals(LexToken.RightParanthesis))
            {                
                this.ReadArguments();
                
                while (this.parser.NextToken.Equals(LexToken.Comma))
                {
                    bool hadComma = this.parser.Step(LexToken.Comma);
                    this.ReadArguments();
                }
            }

            ((VbCodeParser)this.parser).SkipNewLines();
            bool hadRightParanthesis = this.parser.Step(LexToken.RightParanthesis);
        }

        internal void ReadArguments()
        {
            ExpressionParser2 partialExpr = new ExpressionParser2(this.parser, this);
            partialExpr.ParseBody();
            this.InnerExpressions.Add(partialExpr);
        }

        internal void ParseCallParameter()
        {
            if (this.parser.NextToken.Value != null)
            {
                if (IsSameText(Queue.ToText(this.parser.NextToken.Value), "key"))
                {
                    if (this.parser.LookUpToken(1).Equals(LexToken.Dot))
                    {
                        // object init parameter
                        int lookup1 = this.parser.LookUpToken(2).Type;
                        int lookup1Again = this.parser.LookUpToken(2).Type;

                        if (Logger.IsKind(ref lookup1, 1) || Logger.IsKind(ref lookup1Again, 2))
                        {
                            if (this.parser.LookUpToken(3).Equals(LexToken.Eq))
                            {
                                // interpret as object init parameter
                                ExpressionParser2 partialExpr2 = new ExpressionParser2(this.parser, this);
                                partialExpr2.ParseObjectCreation2();
                                this.InnerExpressions.Add(partialExpr2);

                                return;
                            }
                        }
                    }
                }
            }            

            if (this.parser.NextToken.Equals(LexToken.Dot))
            {
                int lookup1 = this.parser.LookUpToken(1).Type;
                int lookup1Again = this.parser.LookUpToken(1).Type;

                if (Logger.IsKind(ref lookup1, 1) || Logger.IsKind(ref lookup1Again, 2))
                {
                    if (this.parser.LookUpToken(2).Equals(LexToken.Eq))
                    {
                        ExpressionParser2 partialExpr2 = new ExpressionParser2(this.parser, this);
                        partialExpr2.ParseObjectCreation2();
                        this.InnerExpressions.Add(partialExpr2);

                        return;
                    }
                }
            }
      
            ExpressionParser2 partialExpr = new ExpressionParser2(this.parser, this);
            partialExpr.ParseBody();
            this.InnerExpressions.Add(partialExpr);
        }

        internal void ParseObjectCreation2()
        {
            this.expressionType = ExpressionType.Creation;
            
            if (this.parser.NextToken.Value != null)
            {
                if (IsSameText(Queue.ToText(this.parser.NextToken.Value), "key"))
                {
                    this.parser.Step();
                }
            }
            
            this.AddDeclaration(LexToken.Dot, IdentifierType.PropertyOrFieldWrite);
            bool hadEq = this.parser.Step(LexToken.Eq);

            ((VbCodeParser)this.parser).SkipNewLines();

            // parse the rest
            ExpressionParser2 partialExpr = new ExpressionParser2(this.parser, this);
            partialExpr.ParseBody();
            this.InnerExpressions.Add(partialExpr);
        }

        private void AddDeclaration(IToken token, IdentifierType identifierType)
        {
            if (token != null)
            {
                bool hadToken = this.parser.Step(token);
            }

            IToken nextToken = this.parser.NextToken;
            IIdentifier identifier = null;
            int type = nextToken.Type;
            if (Logger.IsKind(ref type, 1))
            {
                identifier = IdentifierFactory2.CreateForDeclaration(Queue.ToText(nextToken.Value), nextToken.Region, this, identifierType);
            }
            else
            {
                type = nextToken.Type;
                if (Logger.IsKind(ref type, 2))
                {
                    identifier = IdentifierFactory2.CreateForDeclaration(ExpressionWrapper.ToName(NameFormatter.Format(Queue.ToText(nextToken.Value), CultureHelper.GetCulture())), nextToken.Region, this, identifierType);
                }
            }
            this.Identifiers.Add(identifier);

            this.parser.IdentifierOrKeyword();
        }

        private void ParseSpecialMethod()
        {
            this.ExpressionType = ExpressionType.Query;
            
            ((VbCodeParser)this.parser).SkipNewLines();

            string value = this.parser.NextToken.OriginalValue;

            if (IsSameText(value, "From"))
            {
                ExpressionParser2 linqExprCollFrom = new ExpressionParser2(this.parser, this);
                linqExprCollFrom.ParseLinqBody();
                this.InnerExpressions.Add(linqExprCollFrom);
                ((VbCodeParser)this.parser).SkipNewLines();

                while (this.parser.NextToken.Equals(LexToken.Comma))
                {
                    int type = this.parser.NextToken.Type;
                    if (Logger.IsKind(ref type, 13))
                    {
                        break;
                    }

                    bool hadComma = this.parser.Step(LexToken.Comma);
                    ExpressionParser2 linqExprCollFrom2 = new ExpressionParser2(this.parser, this);
                    linqExprCollFrom2.ParseLinqBody();
                    this.InnerExpressions.Add(linqExprCollFrom2);                    
                }
            }
            else if (IsSameText(value, "Aggregate"))
            {
                ExpressionParser2 linqExprCollAggr = new ExpressionParser2(this.parser, this);
                linqExprCollAggr.ParseLinqBodyAggregate();
                this.InnerExpressions.Add(linqExprCollAggr);
            }

            while (this.DoIterateWhenParsingMethod())
            {
                int type = this.parser.NextToken.Type;
                if (Logger.IsKind(ref type, 13))
                {
                    break;
                }

                this.ParseQueryClause();
            }
        }

        private void ParseQueryClause()
        {
            ((VbCodeParser)this.parser).SkipNewLines();

            IToken token = this.parser.NextToken;
            string parameterTokenName = token.OriginalValue;

            if (IsSameText(parameterTokenName, "From"))
            {
                ExpressionParser2 linqExpr = new ExpressionParser2(this.parser, this);
                linqExpr.ParseLinqBody();
                this.InnerExpressions.Add(linqExpr);

                while (this.parser.NextToken.Equals(LexToken.Comma))
                {
                    int type = this.parser.NextToken.Type;
                    if (Logger.IsKind(ref type, 13))
                    {
                        return;
                    }

                    bool isComma = this.parser.Step(LexToken.Comma);
                    ExpressionParser2 linqExprAppend = new ExpressionParser2(this.parser, this);
                    linqExprAppend.ParseLinqBody();
                    this.InnerExpressions.Add(linqExprAppend);
                }
            }
            else if (IsSameText(parameterTokenName, "Aggregate"))
            {
                ExpressionParser2 partialExprLambda = new ExpressionParser2(this.parser, this);
                partialExprLambda.ParseLinqBodyAggregate();
                this.InnerExpressions.Add(partialExprLambda);
            }
            else if (token.Equals(LexToken.Select))
            {
                ExpressionParser2 selectClause = new ExpressionParser2(this.parser, this);
                selectClause.ParseSelectBody();
                this.InnerExpressions.Add(selectClause);
            }
            else if (IsSameText(parameterTokenName, "Distinct"))
            {
                this.ParseDistinct();
            }
            else if (IsSameText(parameterTokenName, "Where"))
            {
                ExpressionParser2 whereClause = new ExpressionParser2(this.parser, this);
                whereClause.ParseWhereBody();
                this.InnerExpressions.Add(whereClause);
            }
            else if (IsSameText(parameterTokenName, "Order") &&
                     IsSameText(this.parser.LookUpToken(1).OriginalValue, "By"))
            {
                ExpressionParser2 orderByClause = new ExpressionParser2(this.parser, this);
                orderByClause.ParseOrderByBody();
                this.InnerExpressions.Add(orderByClause);
            }
            else if (IsSameText(parameterTokenName, "Take") ||
                     IsSameText(parameterTokenName, "Skip"))
            {
                this.ParseTakeSkip();
            }
            else if (token.Equals(LexToken.Into))
            {
                ExpressionParser2 intoExpr = new ExpressionParser2(this.parser, this);
                intoExpr.ParseIntoBody();
                this.InnerExpressions.Add(intoExpr);
            }
            else if (IsSameText(parameterTokenName, "Group"))
            {
                if (IsSameText(this.parser.LookUpToken(1).OriginalValue, "Join"))
                {
                    ExpressionParser2 groupJoinExpr = new ExpressionParser2(this.parser, this);
                    groupJoinExpr.ParseGroupJoinBody();
                    this.InnerExpressions.Add(groupJoinExpr);
                }
                else
                {
                    ExpressionParser2 groupByExpr = new ExpressionParser2(this.parser, this);
                    groupByExpr.ParseGroupByBody();
                    this.InnerExpressions.Add(groupByExpr);
                }
            }
            else if (IsSameText(parameterTokenName, "Join"))
            {
                ExpressionParser2 joinExpr1 = new ExpressionParser2(this.parser, this);
                joinExpr1.ParseJoinBody();
                this.InnerExpressions.Add(joinExpr1);
            }
        }

        private void ParseLinqParameterBody()
        {
            this.ParseParameterClauses();

            while (this.parser.NextToken.Equals(LexToken.Comma))
            {
                int type = this.parser.NextToken.Type;
                if (Logger.IsKind(ref type, 13))
                {
                    break;
                }

                bool hadComma = this.parser.Step(LexToken.Comma);
                this.ParseParameterClauses();
            }
        }

        internal void ParseParameterClauses()
        {
            int type = this.parser.NextToken.Type;

            if (Logger.IsKind(ref type, 1))
            {
                if (this.parser.LookUpToken(1).Equals(LexToken.In) ||
                    this.parser.LookUpToken(1).Equals(LexToken.Eq))
                {
                    IVariable declarationType = null;
                    IStatement ret = this.ReadVariableDeclaration(null, out declarationType, false);
                    return;
                }
            }

            ExpressionParser2 partialExpr = new ExpressionParser2(this.parser, this);
            partialExpr.ParseBody();
            this.InnerExpressions.Add(partialExpr);
        }

        /// <summary>
        /// from clause
        /// </summary>
        internal void ParseLinqBody()
        {
            this.ExpressionType = ExpressionType.LinqFrom;
            ((VbCodeParser)this.parser).SkipNewLines();
            
            string value = this.parser.NextToken.OriginalValue;                       

            if (IsSameText(value, "From"))
            {
                this.parser.Step();
                ((VbCodeParser)this.parser).SkipNewLines();
            }

            IVariable declarationType = null;
            IStatement ret = this.ReadVariableDeclaration(out declarationType);
            this.localVarDeclarationType = declarationType;
            this.cachedReturnType = ((IReturnTypeContent)declarationType).ReturnType;
        }

        /// <summary>
        /// aggregate clause
        /// </summary>
        internal void ParseLinqBodyAggregate()
        {
            ((VbCodeParser)this.parser).SkipNewLines();
            this.parser.Step();
            ((VbCodeParser)this.parser).SkipNewLines();

            IVariable declarationType = null;
            IStatement ret = this.ReadVariableDeclaration(out declarationType);

            while (this.DoIterateWhenParsingMethod())
            {
                int type = this.parser.NextToken.Type;
                if (Logger.IsKind(ref type, 13))
                {
                    break;
                }

                this.ParseQueryClause();
            }

            this.parser.Step();
            ((VbCodeParser)this.parser).SkipNewLines();
            this.ParseLinqParameterBody();
        }
    }
}
