/*
 * Parse chooses, by looking ahead through the compilation unit's tokens, what kind of child
 * expression starts at the current position, then builds exactly one child ExpressionParser on the
 * same compilation unit and appends it to InnerExpressions. There are five outcomes: a type
 * reference after Using, a ParseRoot parse, bracket arguments, a type reference treated as a
 * member, or a plain operand. Shape checks read tokens by index from 1 through LookUpToken. The
 * speculative parses record NextToken first and restore it with SetStartToken when they throw, so
 * a failed attempt leaves the position where the next strategy expects it.
 */
namespace Parsing
{
    using System;
    using TalreLio.CodeObjectModel.Reflection;

    internal sealed partial class ExpressionParser : ExpressionBase
    {
        private void Parse()
        {
            // Tests one flag bit of a token's Type through Logger.HasFlag. The Type is copied into
            // a local first because a property cannot be passed by ref. The flag arguments 1, 2
            // and 15 are used below only as opaque bit tests.
            Func<IToken, int, bool> isKind = (candidate, flag) =>
            {
                int type = candidate.Type;
                return Logger.HasFlag(ref type, flag);
            };

            // Lookahead indexes start at 1, so token1 is the next token to be parsed.
            IToken token1 = this.compilationUnit.LookUpToken(1);
            IToken token2 = this.compilationUnit.LookUpToken(2);
            IToken token3 = this.compilationUnit.LookUpToken(3);

            #region using

            // A Using prefix gets one try at a type reference. If that attempt fails, the method
            // falls through to the general checks below.
            if (token1.Equals(TokenKinds.Using))
            {
                ExpressionParser element = new ExpressionParser(this.compilationUnit, this);
                IToken nextToken1 = this.compilationUnit.NextToken;
                bool parsed;

                // Any exception from ParseTypeReference counts as "not a type reference" rather
                // than an error.
                try
                {
                    element.ParseTypeReference();
                    this.InnerExpressions.Add(element);
                    parsed = true;
                }
                catch (Exception)
                {
                    // Rewinds to the token that was next before the attempt, so the later checks
                    // and parses start from the Using token again.
                    this.compilationUnit.SetStartToken(nextToken1);
                    element = new ExpressionParser(this.compilationUnit, this);
                    parsed = false;
                }

                if (parsed)
                {
                    return;
                }
            }

            #endregion

            #region modifiers

            int token = 1;
            bool isType = false;

            // The type checks below should start after a single leading modifier. This happens
            // only when the modifier is followed by a token with flag 2 or flag 1; otherwise the
            // window stays at index 1.
            if (token1.Equals(TokenKinds.Modifier1) || token1.Equals(TokenKinds.Modifier2) || token1.Equals(TokenKinds.Modifier3))
            {
                if (isKind(token2, 2) || isKind(token2, 1))
                {
                    token++;

                    // Slides the three-token window one place right. For example, token1 becomes
                    // LookUpToken(2) and token3 becomes LookUpToken(4).
                    token1 = this.compilationUnit.LookUpToken(token);
                    token2 = this.compilationUnit.LookUpToken(token + 1);
                    token3 = this.compilationUnit.LookUpToken(token + 2);
                }
            }

            #endregion

            #region type

            // Covers the case where the window starts with the Colon, Plus, CloseAngle sequence
            // directly.
            if (token1.Equals(TokenKinds.Colon) && token2.Equals(TokenKinds.Plus) && token3.Equals(TokenKinds.CloseAngle))
            {
                isType = true;
            }
            else if (isKind(token1, 1) && (token2.Equals(TokenKinds.OpenBracket) || token2.Equals(TokenKinds.Colon)))
            {
                // Walks pairs of a flag-1 token and an OpenBracket or Colon, two tokens per step.
                // For example, with [id, Colon, id, OpenBracket, Plus, CloseAngle] and token = 1,
                // the index goes 1 → 3 → 5 and stops at Plus. Only token1 and token2 are refreshed
                // here, so token3 is stale after the loop and is not read again in this branch.
                while (isKind(token1, 1) && (token2.Equals(TokenKinds.OpenBracket) || token2.Equals(TokenKinds.Colon)))
                {
                    token += 2;

                    token1 = this.compilationUnit.LookUpToken(token);
                    token2 = this.compilationUnit.LookUpToken(token + 1);
                }

                // After the pairs, a Plus followed by a CloseAngle marks the sequence as a type.
                if (this.compilationUnit.LookUpToken(token).Equals(TokenKinds.Plus) && this.compilationUnit.LookUpToken(token + 1).Equals(TokenKinds.CloseAngle))
                {
                    isType = true;
                }
            }
            else if (this.IsMemberStart(token1, token2))
            {
                isType = true;
            }

            #endregion

            // A detected type is handed whole to ParseRoot, and nothing else in Parse runs for it.
            if (isType)
            {
                ExpressionParser element = new ExpressionParser(this.compilationUnit, this);
                element.ParseRoot();
                this.InnerExpressions.Add(element);
            }
            else
            {
                // Resets the window to indexes 1 to 3, dropping the modifier shift, because the
                // member checks below always read from the true start.
                token1 = this.compilationUnit.LookUpToken(1);
                token2 = this.compilationUnit.LookUpToken(2);
                token3 = this.compilationUnit.LookUpToken(3);

                // parseMember decides between ParseTypeReference and ParseOperand at the end.
                // Every branch below either sets it, leaves it false, or returns early.
                bool parseMember = false;

                // A flag-2 token that Keywords.IsType accepts, directly followed by Colon or
                // Arrow, is taken as a member. The next four branches extend this to OpenParen or
                // Star before a Colon or Arrow.
                if (isKind(token1, 2) && this.compilationUnit.Analyzer.Keywords.IsType((int)token1.Value) &&
                    (token2.Equals(TokenKinds.Colon) || token2.Equals(TokenKinds.Arrow)))
                {
                    parseMember = true;
                }
                else if (isKind(token1, 1) && token2.Equals(TokenKinds.Arrow2))
                {
                    // A flag-1 token followed by Arrow2 is parsed as bracket arguments, and the
                    // method returns at once.
                    ExpressionParser element = new ExpressionParser(this.compilationUnit, this);
                    element.ParseBracketArguments();
                    this.InnerExpressions.Add(element);
                    return;
                }
                else if (isKind(token1, 2) && this.compilationUnit.Analyzer.Keywords.IsType((int)token1.Value) && token2.Equals(TokenKinds.OpenParen) && token3.Equals(TokenKinds.Colon))
                {
                    parseMember = true;
                }
                else if (isKind(token1, 2) && this.compilationUnit.Analyzer.Keywords.IsType((int)token1.Value) && token2.Equals(TokenKinds.OpenParen) && token3.Equals(TokenKinds.Arrow))
                {
                    parseMember = true;
                }
                else if (isKind(token1, 2) && this.compilationUnit.Analyzer.Keywords.IsType((int)token1.Value) && token2.Equals(TokenKinds.Star) && token3.Equals(TokenKinds.Colon))
                {
                    parseMember = true;
                }
                else if (isKind(token1, 2) && this.compilationUnit.Analyzer.Keywords.IsType((int)token1.Value) && token2.Equals(TokenKinds.Star) && token3.Equals(TokenKinds.Star))
                {
                    // Skips a run of Star tokens starting at index 3. For example, with [kw, Star,
                    // Star, Star, Colon], the index moves 3 → 4 → 5 and stops on the Colon, so the
                    // tokens count as a member. The scan also stops at any Star carrying flag 15.
                    int i = 3;

                    while (this.compilationUnit.LookUpToken(i).Equals(TokenKinds.Star) && !isKind(this.compilationUnit.LookUpToken(i), 15))
                    {
                        i++;
                    }

                    if (this.compilationUnit.LookUpToken(i).Equals(TokenKinds.Colon))
                    {
                        parseMember = true;
                    }
                }
                else if (isKind(token1, 1) || token1.Equals(TokenKinds.Qualifier) && token2.Equals(TokenKinds.Keyword2))
                {
                    // Because && binds tighter than ||, this branch is entered for any flag-1
                    // token1, or for a Qualifier followed by Keyword2. The loop then scans forward
                    // from index 1 until it reaches a Colon or breaks.
                    int i = 1;

                    // The loop ends once token i is a Colon. The Colon check at the bottom
                    // therefore always ends the loop on the next test, whatever it decides.
                    while (!this.compilationUnit.LookUpToken(i).Equals(TokenKinds.Colon))
                    {
                        token1 = this.compilationUnit.LookUpToken(i);
                        token2 = this.compilationUnit.LookUpToken(i + 1);

                        // Two adjacent flag-1 tokens before an OpenBracket or Colon are handed to
                        // ParseRoot instead, and the method returns.
                        if (isKind(token1, 1) && isKind(token2, 1))
                        {
                            if (this.compilationUnit.LookUpToken(i + 2).Equals(TokenKinds.OpenBracket) || this.compilationUnit.LookUpToken(i + 2).Equals(TokenKinds.Colon))
                            {
                                ExpressionParser element = new ExpressionParser(this.compilationUnit, this);
                                element.ParseRoot();
                                this.InnerExpressions.Add(element);

                                return;
                            }
                        }

                        // The same ParseRoot shortcut applies when a LeadingKeyword comes before
                        // the two flag-1 tokens, so the lookahead reaches index i + 3.
                        if (token1.Equals(TokenKinds.LeadingKeyword) && isKind(token2, 1) && isKind(this.compilationUnit.LookUpToken(i + 2), 1))
                        {
                            if (this.compilationUnit.LookUpToken(i + 3).Equals(TokenKinds.OpenBracket) || this.compilationUnit.LookUpToken(i + 3).Equals(TokenKinds.Colon))
                            {
                                ExpressionParser element = new ExpressionParser(this.compilationUnit, this);
                                element.ParseRoot();
                                this.InnerExpressions.Add(element);

                                return;
                            }
                        }

                        // Each branch of this chain advances i past one recognised piece, sets
                        // parseMember, or breaks out of the scan.
                        if (isKind(token1, 1) && (token2.Equals(TokenKinds.CloseParen) || token2.Equals(TokenKinds.Keyword2)))
                        {
                            i += 2;
                        }
                        else if (token1.Equals(TokenKinds.Qualifier) && token2.Equals(TokenKinds.Keyword2))
                        {
                            i += 2;
                        }
                        else if (isKind(token1, 1) && token2.Equals(TokenKinds.OpenAngle))
                        {
                            // TryParseTypeReference advances next by ref past the generic part. If
                            // it fails, the scan stops with parseMember false, and the speculative
                            // fallback below then runs.
                            int next = i + 1;
                            bool b;

                            if (!this.TryParseTypeReference(this.compilationUnit, ref next, out b))
                            {
                                parseMember = false;
                                break;
                            }

                            i = next;
                        }
                        else if (isKind(token1, 1) && token2.Equals(TokenKinds.OpenParen))
                        {
                            i += 2;
                        }
                        else if (isKind(token1, 1) && token2.Equals(TokenKinds.Star) && this.compilationUnit.LookUpToken(i + 2).Equals(TokenKinds.Colon))
                        {
                            parseMember = true;
                        }
                        else if (isKind(token1, 1) && token2.Equals(TokenKinds.Star))
                        {
                            i += 2;
                        }
                        else if (isKind(token1, 1) && token2.Equals(TokenKinds.Arrow))
                        {
                            // Skips the flag-1 token and its Arrow, then any OpenBracket tokens.
                            // After that it skips Dot tokens, taking a Dot together with a
                            // following Arrow as one step of two.
                            i += 2;

                            while (this.compilationUnit.LookUpToken(i).Equals(TokenKinds.OpenBracket))
                            {
                                i++;
                            }

                            while (this.compilationUnit.LookUpToken(i).Equals(TokenKinds.Dot))
                            {
                                if (this.compilationUnit.LookUpToken(i + 1).Equals(TokenKinds.Arrow))
                                {
                                    i += 2;
                                }
                                else
                                {
                                    i++;
                                }
                            }
                        }
                        else if (isKind(token1, 1))
                        {
                            i++;
                        }
                        else
                        {
                            // A token that is neither flag-1 nor Arrow ends the scan. An Arrow is
                            // skipped up to the next Dot or flag-15 token, then past that Dot, and
                            // a Colon there marks a member.
                            if (!token1.Equals(TokenKinds.Arrow))
                            {
                                break;
                            }

                            while (!this.compilationUnit.LookUpToken(i).Equals(TokenKinds.Dot) && !isKind(this.compilationUnit.LookUpToken(i), 15))
                            {
                                i++;
                            }

                            if (this.compilationUnit.LookUpToken(i).Equals(TokenKinds.Dot))
                            {
                                i++;
                            }

                            if (this.compilationUnit.LookUpToken(i).Equals(TokenKinds.Colon))
                            {
                                parseMember = true;
                            }
                        }

                        // Stops before the Colon check so that a member found by a branch above is
                        // not reconsidered.
                        if (parseMember)
                        {
                            break;
                        }

                        token1 = this.compilationUnit.LookUpToken(i);
                        token2 = this.compilationUnit.LookUpToken(i + 1);

                        // Decides the member case by what follows the Colon: a flag-1 word,
                        // ValueKeyword1, ValueKeyword2, Identifier, a literal, or a flag-2 keyword
                        // other than the two excluded ones.
                        if (token1.Equals(TokenKinds.Colon))
                        {
                            if (isKind(token2, 1))
                            {
                                string value = token2.OriginalValue;

                                // Inside a query, a Colon followed by a clause word such as where
                                // or select is not taken as a member.
                                if (this.IsInsideQuery(this))
                                {
                                    if (this.IsSameText(value, "select") || this.IsSameText(value, "from") || this.IsSameText(value, "into") || this.IsSameText(value, "let") || this.IsSameText(value, "where") || this.IsSameText(value, "join") || this.IsSameText(value, "orderby") || this.IsSameText(value, "by") || this.IsSameText(value, "group"))
                                    {
                                        parseMember = false;
                                        // i still points at the Colon, so continue re-tests the
                                        // loop condition and leaves the loop with parseMember
                                        // false.
                                        continue;
                                    }
                                }

                                parseMember = true;
                            }
                            else if (token2.Equals(TokenKinds.ValueKeyword1) || token2.Equals(TokenKinds.ValueKeyword2) || token2.Equals(TokenKinds.Identifier) || token2.IsLiteral())
                            {
                                parseMember = true;
                            }
                            else if (isKind(token2, 2) && !token2.Equals(TokenKinds.ExcludedKeyword1) && !token2.Equals(TokenKinds.ExcludedKeyword2))
                            {
                                parseMember = true;
                            }
                        }
                    } // while
                }

                // Records the position before any speculative parse. The fallback check and the
                // failed type-reference path both rewind to this same token.
                IToken previous = this.compilationUnit.NextToken;

                if (!parseMember)
                {
                    // Tries a second test when the scan did not settle on a member. It steps over
                    // an Identifier, checks for a valid return type followed by a Colon, and then
                    // classifies the token after that Colon.
                    try
                    {
                        this.compilationUnit.Step(TokenKinds.Identifier);
                        ParsedReturnType returnType = new ParsedReturnType();

                        if (returnType.IsValidType(this.compilationUnit) && this.compilationUnit.NextToken.Equals(TokenKinds.Colon))
                        {
                            if (isKind(this.compilationUnit.LookUpToken(1), 1))
                            {
                                string value = this.compilationUnit.LookUpToken(1).OriginalValue;

                                // The query clause words are excluded here with the same rule as
                                // in the scan. A Semicolon after the Colon also rules out a
                                // member, and any other token confirms one.
                                if (this.IsInsideQuery(this) && (this.IsSameText(value, "select") || this.IsSameText(value, "from") || this.IsSameText(value, "into") || this.IsSameText(value, "let") || this.IsSameText(value, "where") || this.IsSameText(value, "join") || this.IsSameText(value, "orderby") || this.IsSameText(value, "by") || this.IsSameText(value, "group")))
                                {
                                    parseMember = false;
                                }
                                else
                                {
                                    parseMember = true;
                                }
                            }
                            else if (this.compilationUnit.LookUpToken(1).Equals(TokenKinds.Semicolon))
                            {
                                parseMember = false;
                            }
                            else
                            {
                                parseMember = true;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Runs whether the test succeeded, returned false or threw, so the
                        // position always returns to previous. Exceptions in the test are
                        // swallowed and leave parseMember unchanged.
                        this.compilationUnit.SetStartToken(previous);
                    }
                }

                ExpressionParser expression = new ExpressionParser(this.compilationUnit, this);

                if (parseMember)
                {
                    try
                    {
                        // The member path parses a type reference. If that throws, the code
                        // rewinds to previous, uses a fresh child and switches to the operand
                        // path.
                        expression.ParseTypeReference();
                    }
                    catch (Exception)
                    {
                        parseMember = false;
                        this.compilationUnit.SetStartToken(previous);
                        expression = new ExpressionParser(this.compilationUnit, this);
                    }
                }

                if (!parseMember)
                {
                    expression.ParseOperand();
                }

                // The child is appended in every non-returning case, whether it was parsed as a
                // type reference or as an operand.
                this.InnerExpressions.Add(expression);
            }
        }
    }
}
