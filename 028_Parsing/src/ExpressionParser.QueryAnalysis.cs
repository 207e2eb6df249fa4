/*
 * Parses braced and argument forms and C#-style query expressions for ExpressionParser, adding
 * child ExpressionParser nodes to InnerExpressions and turning query clauses into call expressions
 * such as "SelectMany" and "Select". ParseQueryExpression resets the shared depth and runs
 * ParseQueryHeader, which declares the first range variable, stores it in designerVariable and
 * sets expressionType to Query. ParseQueryClauses then loops while IsQueryClauseStart holds,
 * dispatching each clause through ParseQueryClause, and ends with select or group, an optional
 * into continuation and an optional where. The clause parsers read designerVariable as the current
 * range variable and throw ParserException when it is not an IVariable. Every method advances the
 * one compilationUnit token stream, so the order of Step, NextToken and LookUpToken calls decides
 * what each parser sees.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
    internal sealed partial class ExpressionParser : ExpressionBase
    {
        /// <summary>
        /// Picks one of three forms from the next token: a LessThan-introduced typed form, a
        /// keyword-introduced list, or a plain argument or expression. Each parsed piece becomes a
        /// child in InnerExpressions, and the method recurses for list elements.
        /// </summary>
        internal void ParseBracedExpressions()
        {
            IReturnType typeParameter;
            ExpressionParser aux;
            
            // LessThan form: parse a type, expect Arrow, parse one conditional expression as a
            // child, then expect Dot.
            if(compilationUnit.NextToken.Equals(TokenKinds.LessThan))
            {
                compilationUnit.Step(TokenKinds.LessThan);				
                typeParameter = new ParsedReturnType();
                ((ParsedReturnType)typeParameter).Parse(compilationUnit, false, true);
                ((IDeclarationIdentifiers)typeParameter).DeclarationIdentifiers.SetIdentifierParent(this);
                // The type's declaration identifiers get this parser as parent first and are then
                // copied into this node's Identifiers, so lookups from this node can find them.
                Identifiers.AddRange((((IDeclarationIdentifiers)typeParameter)).DeclarationIdentifiers);
                compilationUnit.Step(TokenKinds.Arrow);
                aux = new ExpressionParser(compilationUnit, this);
                aux.ParseConditionalExpression();
                InnerExpressions.Add(aux);
                compilationUnit.Step(TokenKinds.Dot);				
            }			
            else if(compilationUnit.NextToken.Equals(TokenKinds.Keyword))
            {
                // Keyword form: elements are separated by OpenBracket tokens and the list ends at
                // EndOfStatement. For the tokens keyword, a, [, b, [, EndOfStatement, a and b are
                // parsed by recursion, the trailing OpenBracket ends the loop through the break,
                // and EndOfStatement is then consumed.
                compilationUnit.Step(TokenKinds.Keyword);
                
                // A keyword followed directly by EndOfStatement is an empty list, and no element
                // is parsed.
                if(!compilationUnit.NextToken.Equals(TokenKinds.EndOfStatement))
                {
                    // The recursion allows each element to be any of the three forms, including a
                    // nested keyword list.
                    ParseBracedExpressions();
                    while(compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
                    {
                        compilationUnit.Step(TokenKinds.OpenBracket);
                        if(compilationUnit.NextToken.Equals(TokenKinds.EndOfStatement))
                        {
                            break;
                        }
                        ParseBracedExpressions();
                    }
                }
                
                // Consumed on every keyword path, including the empty list and the break after a
                // trailing OpenBracket.
                compilationUnit.Step(TokenKinds.EndOfStatement);
            }			
            else
            {
                int tokenType = compilationUnit.NextToken.Type;
                // Call arguments are chosen for a leading Arrow, or for a token of kind 1 (per
                // Logger.IsKind) followed by Plus. The early return keeps the fallback parsing
                // below from running on the same tokens.
                if(compilationUnit.NextToken.Equals(TokenKinds.Arrow) ||
                   (Logger.IsKind(ref tokenType, 1) && compilationUnit.LookUpToken(1).Equals(TokenKinds.Plus)))
                {
                    aux = new ExpressionParser(compilationUnit, this);
                    aux.ParseCallArguments();
                    InnerExpressions.Add(aux);
                    return;
                }

                // Bracket arguments need three tokens: an Identifier, a token of kind 1, then
                // Arrow2. These are only peeked at, so nothing is consumed before aux is chosen.
                bool isBracketArguments = false;
                if(compilationUnit.NextToken.Equals(TokenKinds.Identifier))
                {
                    tokenType = compilationUnit.LookUpToken(1).Type;
                    isBracketArguments = Logger.IsKind(ref tokenType, 1) && compilationUnit.LookUpToken(2).Equals(TokenKinds.Arrow2);
                }

                aux = new ExpressionParser(compilationUnit, this);
                if(isBracketArguments)
                {
                    aux.ParseBracketArguments();
                }
                else
                {
                    aux.ParseConditionalExpression();
                }
                InnerExpressions.Add(aux);
            }
        }

        /// <summary>
        /// Optionally consumes startToken, then builds an identifier from the next token. Tokens of
        /// kind 1 use their text as given. Tokens of kind 2 are formatted by NameFormatter with the
        /// culture from CultureHelper and normalized by KeywordTable first. The token is then
        /// consumed, and the region end of the current token is updated from this node's region.
        /// </summary>
        private void ParseIdentifier(IToken startToken, IdentifierType idType)
        {
            if(startToken != null)
            {
                compilationUnit.Step(startToken);
            }
            
            IToken token = compilationUnit.NextToken;
            IIdentifier identifier = null;
            int tokenType = token.Type;
            if(Logger.IsKind(ref tokenType, 1))
            {
                identifier = IdentifierFactory2.Create(Queue.ToText(token.Value), token.Region, this, idType);
            }
            else
            {
                // IsKind takes tokenType by ref, so the first call may have changed it. It is
                // reloaded from the token before every later test, and the same reload is repeated
                // throughout this file.
                tokenType = token.Type;
                if(Logger.IsKind(ref tokenType, 2))
                {
                    identifier = IdentifierFactory2.Create(KeywordTable.NormalizeKeyword(NameFormatter.Format(Queue.ToText(token.Value), CultureHelper.GetCulture())), token.Region, this, idType);
                }
            }

            Identifiers.Add(identifier);
            compilationUnit.IdentifierOrKeyword();
            compilationUnit.CurrentToken.UpdateEndOfRegion(region);
        }

        /// <summary>
        /// Returns true only for Generic, Colon, Ordinate, Range, Join or Let token kinds. It reads
        /// nothing but its argument.
        /// </summary>
        private static bool IsModifierToken(IToken lookUpToken)
        {
            if(lookUpToken.Equals(TokenKinds.Generic) || lookUpToken.Equals(TokenKinds.Colon) ||
               lookUpToken.Equals(TokenKinds.Ordinate) || lookUpToken.Equals(TokenKinds.Range) ||
               lookUpToken.Equals(TokenKinds.Join) || lookUpToken.Equals(TokenKinds.Let))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks up the Parent chain and returns the first parent that is an IBlock. For expr,
        /// whose parent expr2 has a block as its parent, the second pass returns that block. The
        /// walk ends with null at a root, for a null argument, or when a parent is neither IBlock
        /// nor IExpression, because the as-cast then yields null.
        /// </summary>
        private static IBlock GetEnclosingBlock(IExpression expression)
        {
            IExpression currentDescendant = expression;
            while(currentDescendant != null && currentDescendant.Parent != null)
            {
                if(currentDescendant.Parent is IBlock)
                {
                    return (IBlock) currentDescendant.Parent;
                }

                currentDescendant = currentDescendant.Parent as IExpression;
            }

            return null;
        }

        /// <summary>
        /// Decides by lookahead whether a contextual "from" starts a query. It returns true for
        /// from x in, from &lt;type keyword&gt; x in, from x ) y, and from x y in. Anything else is
        /// settled by trying a trial parse.
        /// </summary>
        internal bool IsQueryFromClause()
        {
            IToken nextToken = compilationUnit.NextToken;
            string nextTokenOriginalValue = nextToken.OriginalValue;
            int tokenType = nextToken.Type;
            
            if(Logger.IsKind(ref tokenType, 1) && IsContextualKeyword(nextTokenOriginalValue, "from"))
            {
                tokenType = compilationUnit.LookUpToken(1).Type;
                bool isTypeOrIdentifier = Logger.IsKind(ref tokenType, 1);
                if(!isTypeOrIdentifier)
                {
                    tokenType = compilationUnit.LookUpToken(1).Type;
                    // A keyword token counts here only when the analyzer's keyword table reports
                    // it as a type, for example a predefined type name.
                    isTypeOrIdentifier = Logger.IsKind(ref tokenType, 2) && compilationUnit.Analyzer.Keywords.IsType((int) compilationUnit.LookUpToken(1).Value);
                }

                // "from" used as an ordinary name, as in from; or from + 1 or from[...], is
                // rejected before any query pattern is tried.
                if(isTypeOrIdentifier &&
                   (compilationUnit.LookUpToken(2).Equals(TokenKinds.Semicolon) || compilationUnit.LookUpToken(2).Equals(TokenKinds.Plus) ||
                    compilationUnit.LookUpToken(2).Equals(TokenKinds.OpenBracket)))
                {
                    return false;
                }
                
                tokenType = compilationUnit.LookUpToken(1).Type;
                if(Logger.IsKind(ref tokenType, 1))
                {
                    if(compilationUnit.LookUpToken(2).Equals(TokenKinds.In))
                    {
                        return true;
                    }
                }
                
                tokenType = compilationUnit.LookUpToken(1).Type;
                if(Logger.IsKind(ref tokenType, 2))
                {
                    if(compilationUnit.Analyzer.Keywords.IsType((int) compilationUnit.LookUpToken(1).Value))
                    {
                        tokenType = compilationUnit.LookUpToken(2).Type;
                        if(Logger.IsKind(ref tokenType, 1) && compilationUnit.LookUpToken(3).Equals(TokenKinds.In))
                        {
                            return true;
                        }
                    }
                }
                
                tokenType = compilationUnit.LookUpToken(1).Type;
                if(Logger.IsKind(ref tokenType, 1) && compilationUnit.LookUpToken(2).Equals(TokenKinds.CloseParen))
                {
                    tokenType = compilationUnit.LookUpToken(3).Type;
                    if(Logger.IsKind(ref tokenType, 1))
                    {
                        return true;
                    }
                }
                
                tokenType = compilationUnit.LookUpToken(1).Type;
                if(Logger.IsKind(ref tokenType, 1))
                {
                    tokenType = compilationUnit.LookUpToken(2).Type;
                    if(Logger.IsKind(ref tokenType, 1) && compilationUnit.LookUpToken(3).Equals(TokenKinds.In))
                    {
                        return true;
                    }
                }
                
                tokenType = compilationUnit.LookUpToken(1).Type;
                // Trial parse: moves the start to the "from" token, steps past it, and parses a
                // type and then a local declaration. Success means a query, and ParserException
                // means not a query. The finally block puts the start back at "from" in both
                // cases, and any other exception also passes through that reset.
                if(Logger.IsKind(ref tokenType, 1) || compilationUnit.IsPredefinedType(compilationUnit.LookUpToken(1)))
                {
                    compilationUnit.SetStartToken(nextToken);
                    compilationUnit.Step();
                    try
                    {
                        ParsedReturnType testType = new ParsedReturnType();
                        testType.Parse(compilationUnit);
                        // Only whether ParseLocal completes without ParserException matters here.
                        IStatement testStatement = ParseLocal(testType);
                        return true;
                    }
                    catch(ParserException)
                    {
                        return false;
                    }
                    finally
                    {
                        compilationUnit.SetStartToken(nextToken);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// ExpressionBase.depth is reached through the type, so the reset affects all parsers. The
        /// header must run before the clauses because it sets designerVariable and expressionType,
        /// which the clause parsers read.
        /// </summary>
        internal void ParseQueryExpression()
        {
            ExpressionBase.depth = 0;
            ParseQueryHeader();
            ParseQueryClauses();
        }

        private void ParseQueryClauses()
        {
            IToken nextToken;
            string nextTokenOriginalValue;
            int tokenType;

            // Loops over from, let, where, join and orderby clauses. Select and group are not
            // clause starts, so the loop stops in front of them.
            while(IsQueryClauseStart())
            {
                tokenType = compilationUnit.NextToken.Type;
                // A next token of kind 15 ends the clause loop early, before the final select or
                // group checks.
                if(Logger.IsKind(ref tokenType, 15))
                {
                    break;
                }

                ParseQueryClause();
                // A clause may change expressionType away from Query. The method then returns at
                // once and skips the select, group, into and where handling below.
                if(expressionType != ExpressionType.Query)
                {
                    return;
                }
            }

            nextToken = compilationUnit.NextToken;
            nextTokenOriginalValue = nextToken.OriginalValue;
            tokenType = nextToken.Type;

            // The closing clause is select if present, otherwise group. Both checks use the same
            // token read before either one runs.
            if(Logger.IsKind(ref tokenType, 1) && IsContextualKeyword(nextTokenOriginalValue, "select"))
            {
                ParseSelectClause();
            }
            else
            {
                tokenType = nextToken.Type;
                if(Logger.IsKind(ref tokenType, 1) && IsContextualKeyword(nextTokenOriginalValue, "group"))
                {
                    ParseGroupClause();
                }
            }
            
            nextToken = compilationUnit.NextToken;
            nextTokenOriginalValue = nextToken.OriginalValue;
            tokenType = nextToken.Type;

            // The token is re-read because select or group parsing has advanced the stream.
            if(Logger.IsKind(ref tokenType, 1) && IsContextualKeyword(nextTokenOriginalValue, "into"))
            {
                ParseQueryContinuation();
            }

            nextToken = compilationUnit.NextToken;
            nextTokenOriginalValue = nextToken.OriginalValue;

            // This check tests only the token text, not its kind, unlike the checks above.
            if(IsContextualKeyword(nextTokenOriginalValue, "where"))
            {
                ParseWhereClause();
            }
        }

        /// <summary>
        /// Lookahead-only test, and nothing is consumed. from and join need a following token of
        /// kind 1 or 2, let needs a kind 1 token followed by Plus, and where and orderby need
        /// nothing after them.
        /// </summary>
        private bool IsQueryClauseStart()
        {
            IToken nextToken = compilationUnit.NextToken;
            string nextTokenOriginalValue = nextToken.OriginalValue;
            int tokenType = nextToken.Type;
            
            if(Logger.IsKind(ref tokenType, 1) && IsContextualKeyword(nextTokenOriginalValue, "from"))
            {
                tokenType = compilationUnit.LookUpToken(1).Type;
                if(Logger.IsKind(ref tokenType, 1))
                {
                    return true;
                }

                tokenType = compilationUnit.LookUpToken(1).Type;
                if(Logger.IsKind(ref tokenType, 2))
                {
                    return true;
                }
            }
            
            tokenType = nextToken.Type;
            if(Logger.IsKind(ref tokenType, 1) && IsContextualKeyword(nextTokenOriginalValue, "let"))
            {
                tokenType = compilationUnit.LookUpToken(1).Type;
                if(Logger.IsKind(ref tokenType, 1))
                {
                    if(compilationUnit.LookUpToken(2).Equals(TokenKinds.Plus))
                    {
                        return true;
                    }
                }
            }
            
            tokenType = nextToken.Type;
            if(Logger.IsKind(ref tokenType, 1) && IsContextualKeyword(nextTokenOriginalValue, "where"))
            {
                return true;
            }
            
            tokenType = nextToken.Type;
            if(Logger.IsKind(ref tokenType, 1) && IsContextualKeyword(nextTokenOriginalValue, "join"))
            {
                tokenType = compilationUnit.LookUpToken(1).Type;
                if(Logger.IsKind(ref tokenType, 1))
                {
                    return true;
                }

                tokenType = compilationUnit.LookUpToken(1).Type;
                if(Logger.IsKind(ref tokenType, 2))
                {
                    return true;
                }
            }
            
            tokenType = nextToken.Type;
            if(Logger.IsKind(ref tokenType, 1) && IsContextualKeyword(nextTokenOriginalValue, "orderby"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Dispatches on the token text alone, because IsQueryClauseStart has already checked the
        /// kinds. If no keyword matches, nothing is consumed.
        /// </summary>
        private void ParseQueryClause()
        {
            string nextTokenOriginalValue = compilationUnit.NextToken.OriginalValue;

            if(IsContextualKeyword(nextTokenOriginalValue, "from"))
            {
                ParseFromClause();
                return;
            }
            
            if(IsContextualKeyword(nextTokenOriginalValue, "let"))
            {
                ParseLetClause();
                return;
            }
            
            if(IsContextualKeyword(nextTokenOriginalValue, "where"))
            {
                ParseWhereClause();
                return;
            }
            
            if(IsContextualKeyword(nextTokenOriginalValue, "join"))
            {
                ParseJoinClause();
                return;
            }
            
            if(IsContextualKeyword(nextTokenOriginalValue, "orderby"))
            {
                ParseOrderByClause();
            }
        }

        /// <summary>
        /// Step consumes the leading "from" keyword. An identifier followed directly by In means
        /// the range variable has no explicit type, so the ParsedReturnType stays unparsed. For
        /// from c in xs only c is read, while for from Customer c in xs the type Customer is parsed
        /// first.
        /// </summary>
        internal void ParseQueryHeader()
        {
            expressionType = ExpressionType.Query;
            compilationUnit.Step();
            
            IReturnType localVariableTypeDefinition = null;
            IVariable localVariable;
            int tokenType = compilationUnit.NextToken.Type;
            if(Logger.IsKind(ref tokenType, 1) && compilationUnit.LookUpToken(1).Equals(TokenKinds.In))
            {
                localVariableTypeDefinition = new ParsedReturnType();
            }
            else
            {
                localVariableTypeDefinition = new ParsedReturnType();
                ((ParsedReturnType)localVariableTypeDefinition).Parse(compilationUnit);
            }
            
            localVariable = null;
            // ParseLocal supplies the declared variable through its out parameter. Its
            // QueryExpression is replaced by the GetQueryOwner result, and the variable becomes
            // the range variable and return type for the later clauses.
            IStatement localVariableEnumeration = ParseLocal(localVariableTypeDefinition, out localVariable);
            localVariable.QueryExpression = GetQueryOwner(localVariable.QueryExpression);
            designerVariable = localVariable;
            returnType = ((IReturnTypeContent)localVariable).ReturnType;
        }

        /// <summary>
        /// Handles a later from clause. The region of the "from" token is kept for the SelectMany
        /// call, and the optional type is detected the same way as in ParseQueryHeader.
        /// </summary>
        internal void ParseFromClause()
        {
            IRegion r = compilationUnit.NextToken.Region;
            compilationUnit.Step();

            IReturnType localVariableTypeDefinition = null;
            IVariable localVariableDisposable;
            int tokenType = compilationUnit.NextToken.Type;
            if(Logger.IsKind(ref tokenType, 1) && compilationUnit.LookUpToken(1).Equals(TokenKinds.In))
            {
                localVariableTypeDefinition = new ParsedReturnType();
            }
            else
            {
                localVariableTypeDefinition = new ParsedReturnType();
                ((ParsedReturnType)localVariableTypeDefinition).Parse(compilationUnit);
            }
            
            localVariableDisposable = null;
            IStatement localVariableDisposableEnumeration = ParseLocal(localVariableTypeDefinition, out localVariableDisposable);
            
            string nextTokenOriginalValue = compilationUnit.NextToken.OriginalValue;
            // A select right after this from is folded into the same SelectMany call, so the range
            // variable and the following select are read together.
            bool hasSelect = IsContextualKeyword(nextTokenOriginalValue, "select");
            IVariable variableData = designerVariable as IVariable;
            if(variableData != null)
            {
                IExpression innerType1;
                IExpression innerType2;
                IExpression owner;
                // With a following select, the two AnonymousMethod children are parented to this
                // node. Without one, they are parented to the current range variable's
                // QueryExpression.
                if(!hasSelect)
                {
                    owner = variableData.QueryExpression;
                }
                else
                {
                    owner = this;
                }
                
                innerType1 = new ExpressionParser(compilationUnit, owner);
                innerType1.ExpressionType = ExpressionType.AnonymousMethod;
                if(!hasSelect)
                {
                    owner = variableData.QueryExpression;
                }
                else
                {
                    owner = this;
                }
                
                innerType2 = new ExpressionParser(compilationUnit, owner);
                innerType2.ExpressionType = ExpressionType.AnonymousMethod;
                // innerType1 is bound to the new local's QueryExpression. innerType2 is bound
                // below, either to the parsed select expression or to the ConfirmQueryExpression
                // result.
                SetVariableInnerType(variableData, innerType1, localVariableDisposable.QueryExpression);
                if(hasSelect)
                {
                    // Consumes "select" and parses its projection as a child of this node.
                    compilationUnit.Step();
                    ExpressionParser localVariablesEnumeration = new ExpressionParser(compilationUnit, this);
                    localVariablesEnumeration.ParseConditionalExpression();
                    SetSelectorInnerType(variableData, localVariableDisposable, innerType2, localVariablesEnumeration);
                    // The extra true argument picks the CreateCallExpression overload also used by
                    // ParseSelectClause, and the no-select path below uses the overload without
                    // it.
                    CreateCallExpression(variableData, variableData, r, "SelectMany", true, new IExpression[]{innerType1, innerType2});
                    IToken nextToken = compilationUnit.NextToken;
                    nextTokenOriginalValue = nextToken.OriginalValue;
                    tokenType = nextToken.Type;
                    // An into continuation may directly follow the folded select. The return then
                    // skips the no-select path.
                    if(Logger.IsKind(ref tokenType, 1) && IsContextualKeyword(nextTokenOriginalValue, "into"))
                    {
                        ParseQueryContinuation();
                    }
                    return;
                }
                
                // Without a select, ConfirmQueryExpression supplies the expression for innerType2,
                // and ResolveQueryExpression gives the variable the SelectMany call is created on.
                IExpression expression = ConfirmQueryExpression(variableData, localVariableDisposable);
                SetSelectorInnerType(variableData, localVariableDisposable, innerType2, expression);
                IVariable variableRepeatedData = ResolveQueryExpression(variableData);
                CreateCallExpression(variableRepeatedData, variableData, r, "SelectMany", new IExpression[]{innerType1, innerType2});
                return;
            }
            
            // Reached only when designerVariable is not an IVariable, for example when no header
            // has set it.
            throw new ParserException("error: invalid query 'from' clause", compilationUnit);
        }

        /// <summary>
        /// Records the region of the "select" token and consumes it. The projection is parsed as a
        /// child, wrapped in an AnonymousMethod expression, and turned into a "Select" call on the
        /// range variable.
        /// </summary>
        private void ParseSelectClause()
        {
            IRegion r = compilationUnit.NextToken.Region;
            compilationUnit.Step();
            ExpressionParser localVariablesEnumeration = new ExpressionParser(compilationUnit, this);
            localVariablesEnumeration.ParseConditionalExpression();
            IExpression localVariable2 = new ExpressionParser(compilationUnit, this);
            localVariable2.ExpressionType = ExpressionType.AnonymousMethod;
            IVariable variable = designerVariable as IVariable;
            if(variable != null)
            {
                // The projection becomes the inner type of the AnonymousMethod wrapper, which is
                // the single argument of the call.
                SetVariableInnerType(variable, localVariable2, localVariablesEnumeration);
                CreateCallExpression(variable, variable, r, "Select", true, new IExpression[]{localVariable2});
                return;
            }
            
            // Reached only when designerVariable is not an IVariable, and the select tokens have
            // already been consumed by then.
            throw new ParserException("error: invalid query 'select' clause", compilationUnit);
        }
    }
}
