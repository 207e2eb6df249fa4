/*
 * Parses several keyword-led expression forms for the partial ExpressionParser2: array and object
 * creation after the type, TypeOf...Is checks, parenthesized type operands, cast and conversion
 * calls, and simple names. Each method sets _type, consumes tokens from the shared Context cursor,
 * and attaches sub-expressions as child ExpressionParser2 instances in InnerExpressions.
 * Identifiers found in parsed type references get this expression as their parent and are appended
 * to Identifiers. Callers must position Context at the first token of the construct. Context must
 * be a VbCodeParser at runtime, or the casts used for SkipNewLines throw InvalidCastException.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using System.Collections;

namespace Parsing {
    internal sealed partial class ExpressionParser2 : ExpressionBase {

        /// <summary>
        /// Parses the part of a creation expression after the optional leading keyword: a type,
        /// optional bounds or arguments in parentheses, an optional rank specifier, and then a From
        /// collection initializer, a With member initializer or a brace array initializer. Returns
        /// the parsed type reference, or the empty TypeReference2 created below when no type was
        /// parsed.
        /// </summary>
        internal IReturnType ParseArrayType() {
            // Stays Method unless a brace initializer follows, which switches it to ArrayCreation.
            _type = ExpressionType.Method;

            IReturnType abstractReturnType = new TypeReference2();

            if (Context.NextToken.Equals(LexToken.LeadingKeyword)) {
                bool skip = Context.Step(LexToken.LeadingKeyword);
            }

            // A type name is parsed only when the next token is not (, { or With, so a form that
            // goes straight to an initializer leaves ReturnType unset until the end of the method.
            if (!Context.NextToken.Equals(LexToken.OpenParenthesis)) {
                if (!Context.NextToken.Equals(LexToken.OpenBrace)) {
                    if (!Context.NextToken.Equals(LexToken.WithKeyword)) {
                        abstractReturnType = new TypeReference2();
                        ((TypeReference2) abstractReturnType).Parse(Context, false, true);

                        base.ReturnType = abstractReturnType;

                        ((IDeclarationIdentifiers) abstractReturnType).DeclarationIdentifiers.SetIdentifierParent(this);
                        IdentifierCollection returnTypeIdentifiers = abstractReturnType.GetAllIdentifiers();

                        Identifiers.AddRange(returnTypeIdentifiers);
                    }
                }
            }

            // At most one rank is ever stored: the comma count below adds one entry, and
            // firstArraySize is added only while the list is still empty.
            ArrayList arrayRanks = new ArrayList();
            int currentRank = 0;
            int firstArraySize = 0;

            if (Context.NextToken.Equals(LexToken.OpenParenthesis)) 
            {
                // look ahead yet another token
                if (Context.LookUpToken(1).IsLiteral() && Token4.AreEqual(Context.LookUpToken(1).OriginalValue, "0") && Context.LookUpToken(2).Equals(LexToken.ToKeyword)) 
                {
                    // Matches the "(0 To n)" bound form: steps over the parenthesis, the 0 literal
                    // and To, then parses only the upper bound as a child expression, which counts
                    // as one dimension.
                    bool skip1 = Context.Step(LexToken.OpenParenthesis);

                    skip1 = Context.Step();
                    bool skip = Context.Step(LexToken.ToKeyword);
                    ExpressionParser2 expressionBefore = new ExpressionParser2(Context, this);
                    expressionBefore.ParseSuffixChain();
                    base.InnerExpressions.Add(expressionBefore);

                    currentRank++;
                    ((VbCodeParser) Context).SkipNewLines();
                    bool skip2 = Context.Step(LexToken.CloseParenthesis);
                }
                else
                {
                    // Otherwise the parenthesized content is parsed as a list, and its element
                    // count is kept as a possible array size.
                    ExpressionParser2 innerExpressionBefore = new ExpressionParser2(Context, this);
                    innerExpressionBefore.ParseBraceList();
                    base.InnerExpressions.Add(innerExpressionBefore);

                    // A list child with null InnerExpressions counts as a single element, so "(x)"
                    // yields 1.
                    firstArraySize = (innerExpressionBefore.InnerExpressions != null) ? innerExpressionBefore.InnerExpressions.Count : 1;
                }

                // A second parenthesis is a rank specifier: each comma adds one dimension to
                // currentRank. For "(0 To n)(,)" the bound gives 1 and the comma gives 2, so 2 is
                // stored.
                if (Context.NextToken.Equals(LexToken.OpenParenthesis)) 
                {
                    bool skip = Context.Step(LexToken.OpenParenthesis);

                    while (Context.NextToken.Equals(LexToken.Comma)) 
                    {
                        currentRank++;
                        bool skip2 = Context.Step(LexToken.Comma);
                    }

                    int skip1 = arrayRanks.Add(currentRank);

                    ((VbCodeParser) Context).SkipNewLines();
                    skip = Context.Step(LexToken.CloseParenthesis);
                }
            }

            IToken temp = Context.NextToken;
            // "From" counts only if the lookahead reaches an opening brace, so From in any other
            // role is not consumed here.
            if (IsFromClauseAhead())
            {
                ((VbCodeParser) Context).SkipNewLines();
                // Steps over the From token itself; the newline skips around it allow a line break
                // on either side.
                bool skip = Context.Step();
                ((VbCodeParser) Context).SkipNewLines();

                ExpressionParser2 expression = new ExpressionParser2(Context, this);
                base.InnerExpressions.Add(expression);

                expression.ParseCollectionInitializer();
            } else if (Context.NextToken.Equals(LexToken.WithKeyword)) { 
                bool skip = Context.Step(LexToken.WithKeyword);

                ((VbCodeParser) Context).SkipNewLines();

                ExpressionParser2 expression = new ExpressionParser2(Context, this);
                base.InnerExpressions.Add(expression);

                // This expression is pushed onto Context.WithExpressions before the initializer is
                // parsed, so members inside the initializer can resolve against it; it is popped
                // afterwards.
                ExpressionListHelper.Push(Context.WithExpressions, this);
                expression.ParseInitializer();

                // The pop runs only on a non-empty stack, so an initializer that already emptied
                // it causes no second removal.
                if (ListCounter.Count(Context.WithExpressions) > 0) {
                    object withExpr = ListItemAccessor.Pop(Context.WithExpressions);
                }

            } else if (Context.NextToken.Equals(LexToken.OpenBrace)) 
            {
                // With no rank specifier, the argument count from the first parentheses becomes
                // the size. For "(a, b, c) {...}" firstArraySize is 3, giving dimensions [3].
                if (firstArraySize > 0)
                {
                    if (CollectionCounter.Count(arrayRanks) == 0)
                    {
                        int skip = arrayRanks.Add(firstArraySize);
                    }
                }
                this._type = ExpressionType.ArrayCreation;
                ExpressionParser2 expression = new ExpressionParser2(Context, this);
                expression.ParseInitializer();
                // Unlike the From and With branches, the child is added after its initializer is
                // parsed.
                base.InnerExpressions.Add(expression);
            }

            // The rank list becomes an int array, or null when no rank was recorded; given the
            // single-entry rule above, the array has length 0 or 1 and is never empty.
            var arrayRanksAr = CollectionCounter.Count(arrayRanks) > 0 ? new int[CollectionCounter.Count(arrayRanks)] : null;

            for (var i = 0; i < CollectionCounter.Count(arrayRanks); i++) {
                arrayRanksAr[i] = (int)Decoder.GetAt(arrayRanks, i);
            }

            // Ensures SetArrayDimensions has a target when no type name was parsed; this new
            // object is a different instance from the one returned.
            if (base.ReturnType == null) {
                base.ReturnType = new TypeReference2();
            }
            base.ReturnType.SetArrayDimensions(arrayRanksAr);

            return abstractReturnType;
        }

        /// <summary>
        /// Peeks without consuming: true only when the next token's text matches "From" and the
        /// first following token not accepted by Logger.IsType with 12 is an opening brace.
        /// </summary>
        private bool IsFromClauseAhead() {
            string previousToken = Context.NextToken.OriginalValue;  
            if (TextEquals(previousToken, "From")) { 
                int i = 1;
                int tokenType = Context.LookUpToken(i).Type;
                // i moves forward across the skipped tokens, so the brace test below checks the
                // first token that stops the loop.
                while (Logger.IsType(ref tokenType, 12)) {
                    tokenType = Context.LookUpToken(++i).Type;
                }
                //if the next expression is starting with {, we assume an object creation
                return Context.LookUpToken(i).Equals(LexToken.OpenBrace);
            }
            return false;
        }

        /// <summary>
        /// Parses a TypeOf operand as this expression's own suffix chain and, when Is or IsNot
        /// follows, the type being tested. The tested type contributes identifiers only; ReturnType
        /// is not set here.
        /// </summary>
        internal void ParseTypeCheck() {
            _type = ExpressionType.Typeof;
            bool skip = Context.Step(LexToken.TypeOfKeyword);

            this.ParseSuffixChain();

            // Without Is or IsNot the method returns after the operand, leaving only the TypeOf
            // part.
            if(Context.NextToken.Equals(LexToken.IsKeyword) || 
                Context.NextToken.Equals(LexToken.IsNotKeyword)) { 
                bool skip1 = Context.Step(2);

                TypeReference2 abstractReturnType = new TypeReference2();
                ((TypeReference2) abstractReturnType).Parse(Context);
                ((IDeclarationIdentifiers) abstractReturnType).DeclarationIdentifiers.SetIdentifierParent(this);
                IdentifierCollection typeIdentifiers = ((IReturnType) abstractReturnType).GetAllIdentifiers();

                Identifiers.AddRange(typeIdentifiers);
            }
        }

        /// <summary>
        /// Parses a keyword followed by a parenthesized type, recording the type's identifiers; the
        /// keyword token is stepped over without checking which one it is.
        /// </summary>
        internal void ParseTypeOf2() {
            _type = ExpressionType.Default;
            bool skip = Context.Step();
            skip = Context.Step(LexToken.OpenParenthesis);
            TypeReference2 abstractReturnType = new TypeReference2();
            ((TypeReference2) abstractReturnType).Parse(Context);
            ((IDeclarationIdentifiers) abstractReturnType).DeclarationIdentifiers.SetIdentifierParent(this);
            IdentifierCollection typeIdentifiers = ((IReturnType) abstractReturnType).GetAllIdentifiers();

            Identifiers.AddRange(typeIdentifiers);
            ((VbCodeParser) Context).SkipNewLines();
            skip = Context.Step(LexToken.CloseParenthesis);
        }

        /// <summary>
        /// Same token sequence as ParseTypeOf2, differing only in the Sizeof expression type.
        /// </summary>
        internal void ParseSizeOf() {
            this._type = ExpressionType.Sizeof;
            bool skip = Context.Step();
            skip = Context.Step(LexToken.OpenParenthesis);
            TypeReference2 returnType = new TypeReference2();
            ((TypeReference2) returnType).Parse(Context);
            ((IDeclarationIdentifiers) returnType).DeclarationIdentifiers.SetIdentifierParent(this);
            IdentifierCollection typeIdentifiers = ((IReturnType) returnType).GetAllIdentifiers();

            Identifiers.AddRange(typeIdentifiers);
            ((VbCodeParser) Context).SkipNewLines();
            skip = Context.Step(LexToken.CloseParenthesis);
        }

        internal void Reset() {
        }

        internal void Finish() {
        }

        /// <summary>
        /// Parses either a keyword cast with an explicit target type, keyword(expr, type), or a
        /// fixed-type conversion, keyword(expr). Any other next token throws ParserException.
        /// </summary>
        internal void ParseCastExpression() {
            _type = ExpressionType.Cast;

            IToken next = Context.NextToken;
            if (next.Equals(LexToken.CastKeyword1)  || 
                next.Equals(LexToken.CastKeyword2) || 
                next.Equals(LexToken.CastKeyword3)) {

                // The operand is parsed as a child expression, then the comma and the target type
                // follow.
                bool skip = Context.Step();
                skip = Context.Step(LexToken.OpenParenthesis);

                ExpressionParser2 expression = new ExpressionParser2(Context, this);
                expression.ParseSuffixChain();
                base.InnerExpressions.Add(expression);

                skip = Context.Step(LexToken.Comma);
                TypeReference2 abstractReturnType = new TypeReference2();
                ((TypeReference2) abstractReturnType).Parse(Context);
                // Only this branch sets ReturnType; the conversion branch records its target
                // solely in _castType.
                base.ReturnType = abstractReturnType;
                // _castType is taken from the type reference's declaration identifiers before
                // their parent is set to this expression.
                _castType = Queue.GetValue(((IDeclarationIdentifiers) abstractReturnType).DeclarationIdentifiers);
                ((IDeclarationIdentifiers) abstractReturnType).DeclarationIdentifiers.SetIdentifierParent(this);
                IdentifierCollection returnTypeIdentifiers = ((IReturnType) abstractReturnType).GetAllIdentifiers();

                Identifiers.AddRange(returnTypeIdentifiers);

                ((VbCodeParser) Context).SkipNewLines();
                skip = Context.Step(LexToken.CloseParenthesis);                
            } else if (next.Equals(LexToken.ConversionKeyword1) ||
                       next.Equals(LexToken.ConversionKeyword2) ||
                       next.Equals(LexToken.ConversionKeyword3) ||
                       next.Equals(LexToken.ConversionKeyword4) ||
                       next.Equals(LexToken.ConversionKeyword5) ||
                       next.Equals(LexToken.ConversionKeyword6) ||
                       next.Equals(LexToken.ConversionKeyword7) ||
                       next.Equals(LexToken.ConversionKeyword8) ||
                       next.Equals(LexToken.ConversionKeyword9) ||
                       next.Equals(LexToken.ConversionKeyword10) ||
                       next.Equals(LexToken.ConversionKeyword11) ||
                       next.Equals(LexToken.ConversionKeyword12) ||
                       next.Equals(LexToken.ConversionKeyword13) ||
                       next.Equals(LexToken.ConversionKeyword14) ||
                       next.Equals(LexToken.ConversionKeyword15) ||
                       next.Equals(LexToken.ConversionKeyword16)) { 

                // Runs while the conversion keyword is still the next token, before it is stepped
                // over.
                _castType = GetPrimitiveTypeName();
                bool skip1 = Context.Step();
                bool skip = Context.Step(LexToken.OpenParenthesis);

                ExpressionParser2 expression = new ExpressionParser2(Context, this);
                expression.ParseSuffixChain();
                base.InnerExpressions.Add(expression);

                ((VbCodeParser) Context).SkipNewLines();
                bool skip2 = Context.Step(LexToken.CloseParenthesis);
            } else {
                throw new ParserException("error: cast keyword expected", Context);
            }
        }

        /// <summary>
        /// True exactly for the three cast keywords and sixteen conversion keywords that
        /// ParseCastExpression accepts, so a true result means that method will not throw on its
        /// first token.
        /// </summary>
        private bool IsIdentifierToken() {
            return Context.NextToken.Equals(LexToken.CastKeyword1)  ||
                   Context.NextToken.Equals(LexToken.CastKeyword2)  || 
                   Context.NextToken.Equals(LexToken.CastKeyword3)  || 
                   Context.NextToken.Equals(LexToken.ConversionKeyword1)  ||
                   Context.NextToken.Equals(LexToken.ConversionKeyword2)  ||
                   Context.NextToken.Equals(LexToken.ConversionKeyword3)  ||
                   Context.NextToken.Equals(LexToken.ConversionKeyword4)  ||
                   Context.NextToken.Equals(LexToken.ConversionKeyword5)  ||
                   Context.NextToken.Equals(LexToken.ConversionKeyword6)  ||
                   Context.NextToken.Equals(LexToken.ConversionKeyword7)  ||
                   Context.NextToken.Equals(LexToken.ConversionKeyword8)  ||
                   Context.NextToken.Equals(LexToken.ConversionKeyword9)  ||
                   Context.NextToken.Equals(LexToken.ConversionKeyword10)  ||
                   Context.NextToken.Equals(LexToken.ConversionKeyword11)  ||
                   Context.NextToken.Equals(LexToken.ConversionKeyword12)  ||
                   Context.NextToken.Equals(LexToken.ConversionKeyword13)  ||
                   Context.NextToken.Equals(LexToken.ConversionKeyword14)  ||
                   Context.NextToken.Equals(LexToken.ConversionKeyword15)  ||
                   Context.NextToken.Equals(LexToken.ConversionKeyword16);
        }

        /// <summary>
        /// Decides by the token after the next one: ?, ! or a token whose text is "@" sends parsing
        /// to ParseNameExpression. Otherwise the name is handled as a NotNull identifier followed
        /// by trailing operators.
        /// </summary>
        internal void ParseSimpleName() {
            if (Context.LookUpToken(1).Equals(LexToken.QuestionMark) ||
                Token4.AreEqual(Context.LookUpToken(1).OriginalValue, "@") || 
                Context.LookUpToken(1).Equals(LexToken.ExclamationMark)) {
                ParseNameExpression();
            } else {
                // The type is Unary while the identifier is added and the region end is updated,
                // then becomes Conditional before the trailing operators are parsed.
                ChangeType(ExpressionType.Unary);

                AddIdentifier(LexToken.ExclamationMark, IdentifierType.NotNull);

                Context.CurrentToken.UpdateEndOfRegion(CurrentScope);

                ChangeType(ExpressionType.Conditional);

                ParseTrailingOperators();
            }
        }
    }
}
