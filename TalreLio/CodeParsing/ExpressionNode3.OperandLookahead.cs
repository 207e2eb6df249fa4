/*
 * Decides by token lookahead how the next operand of this node is parsed, then parses it into a
 * child ExpressionNode3 that is appended to InnerExpressions. The method first tests token
 * patterns that send the operand to ParseNestedOperand. Failing those, it scans ahead for shapes
 * that set isQualifiedName, and if none is found it tries a speculative Step plus TryParseType.
 * That attempt is always rewound to the saved start token through SetStartToken. The child then
 * runs ParseQualifiedName, and if that throws, the position is rewound again and ParsePrimary2
 * runs on a fresh child.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal sealed partial class ExpressionNode3 : ExpressionBase
    {
        /// <summary>
        /// On every path that returns normally exactly one child is added to InnerExpressions,
        /// either by an early return after ParseNestedOperand or by the final Add at the end.
        /// </summary>
        private void ParseQueryExpression()
        {
            var token = CompilationUnit.LookUpToken(1);
            var token2 = CompilationUnit.LookUpToken(2);
            var token3 = CompilationUnit.LookUpToken(3);
            // end is the lookahead index of the token under test; LookUpToken(1) is the first
            // token examined, and the prefix check below may shift the window to start at 2.
            int end = 1;

            bool flag = false;

            // A leading Keyword57, or a Keyword58 followed by a keyword or identifier, is skipped
            // so the patterns below test the tokens after it; for Keyword58 then identifier x, end
            // becomes 2 and token is x.
            if (token.Equals(Token2.Keyword57) ||
                (token.Equals(Token2.Keyword58) &&
                 (token2.Type == TokenKind.Keyword || token2.Type == TokenKind.Identifier)))
            {
                end++;
                token = CompilationUnit.LookUpToken(end);
                token2 = CompilationUnit.LookUpToken(end + 1);
                token3 = CompilationUnit.LookUpToken(end + 2);
            }

            // Three shapes set flag: Punctuation3, Operator10, Operator12 in a row; a chain of
            // identifiers each followed by Punctuation7 or Punctuation3 that ends in Operator10
            // Operator12; or a pair that MayBeLambdaParameters accepts.
            if (token.Equals(Token2.Punctuation3) &&
                token2.Equals(Token2.Operator10) &&
                token3.Equals(Token2.Operator12))
            {
                flag = true;
            }
            else if (token.Type == TokenKind.Identifier &&
                (token2.Equals(Token2.Punctuation7) || token2.Equals(Token2.Punctuation3)))
            {
                // Steps over identifier and separator pairs two tokens at a time; for a P7 b P3
                // Operator10 Operator12 starting at end 1, end goes 1 to 3 to 5, where Operator10
                // stops the loop and the check below succeeds.
                while (token.Type == TokenKind.Identifier &&
                    (token2.Equals(Token2.Punctuation7) || token2.Equals(Token2.Punctuation3)))
                {
                    end += 2;
                    token = CompilationUnit.LookUpToken(end);
                    token2 = CompilationUnit.LookUpToken(end + 1);
                }

                if (CompilationUnit.LookUpToken(end).Equals(Token2.Operator10) &&
                    CompilationUnit.LookUpToken(end + 1).Equals(Token2.Operator12))
                {
                    flag = true;
                }
            }
            else if (this.MayBeLambdaParameters(token, token2))
            {
                flag = true;
            }

            if (flag)
            {
                // The child gets this node as its parent and consumes the operand itself, so
                // nothing further is tested here.
                var operand = new ExpressionNode3(CompilationUnit, this);
                operand.ParseNestedOperand();
                InnerExpressions.Add(operand);
                return;
            }

            // Re-reads from index 1 because the first block may have shifted token, token2 and
            // token3 past a leading keyword.
            token = CompilationUnit.LookUpToken(1);
            token2 = CompilationUnit.LookUpToken(2);
            token3 = CompilationUnit.LookUpToken(3);
            bool isQualifiedName = false;

            // IsType is queried with the keyword's Value cast to int; every branch of the chain
            // below requires this flag except the identifier and ContextualGlobal branch.
            bool isTypeKeyword = token.Type == TokenKind.Keyword &&
                CompilationUnit.Analyzer.Keywords.IsType((int)token.Value);

            if (isTypeKeyword &&
                (token2.Equals(Token2.Punctuation3) || token2.Equals(Token2.Punctuation4)))
            {
                isQualifiedName = true;
            }
            else if (isTypeKeyword &&
                token2.Equals(Token2.Operator13) &&
                token3.Equals(Token2.Punctuation3))
            {
                isQualifiedName = true;
            }
            else if (isTypeKeyword &&
                token2.Equals(Token2.Operator13) &&
                token3.Equals(Token2.Punctuation4))
            {
                isQualifiedName = true;
            }
            else if (isTypeKeyword &&
                token2.Equals(Token2.Operator2) &&
                token3.Equals(Token2.Punctuation3))
            {
                isQualifiedName = true;
            }
            else if (isTypeKeyword &&
                token2.Equals(Token2.Operator2) &&
                token3.Equals(Token2.Operator2))
            {
                // For a type keyword followed by a run of Operator2, end scans from index 3 to the
                // first token that is not Operator2 or is end of file; with kw Op2 Op2 Op2 P3, end
                // stops at 5 and the name is qualified.
                end = 3;
                while (CompilationUnit.LookUpToken(end).Equals(Token2.Operator2) &&
                    CompilationUnit.LookUpToken(end).Type != TokenKind.EndOfFile)
                {
                    end++;
                }

                if (CompilationUnit.LookUpToken(end).Equals(Token2.Punctuation3))
                {
                    isQualifiedName = true;
                }
            }
            else if (token.Type == TokenKind.Identifier ||
                (token.Equals(Token2.ContextualGlobal) && token2.Equals(Token2.Operator35)))
            {
                int index = 1;
                while (!CompilationUnit.LookUpToken(index).Equals(Token2.Punctuation3))
                {
                    token = CompilationUnit.LookUpToken(index);
                    token2 = CompilationUnit.LookUpToken(index + 1);

                    // Two identifiers in a row followed by Punctuation7 or Punctuation3 are handed
                    // to ParseNestedOperand instead of being treated as a name.
                    if (token.Type == TokenKind.Identifier &&
                        token2.Type == TokenKind.Identifier &&
                        (CompilationUnit.LookUpToken(index + 2).Equals(Token2.Punctuation7) ||
                         CompilationUnit.LookUpToken(index + 2).Equals(Token2.Punctuation3)))
                    {
                        var operand = new ExpressionNode3(CompilationUnit, this);
                        operand.ParseNestedOperand();
                        InnerExpressions.Add(operand);
                        return;
                    }

                    // The same hand-off applies when ContextualAsync precedes the two identifiers,
                    // so the separator is checked one token further on.
                    if (token.Equals(Token2.ContextualAsync) &&
                        token2.Type == TokenKind.Identifier &&
                        CompilationUnit.LookUpToken(index + 2).Type == TokenKind.Identifier &&
                        (CompilationUnit.LookUpToken(index + 3).Equals(Token2.Punctuation7) ||
                         CompilationUnit.LookUpToken(index + 3).Equals(Token2.Punctuation3)))
                    {
                        var operand = new ExpressionNode3(CompilationUnit, this);
                        operand.ParseNestedOperand();
                        InnerExpressions.Add(operand);
                        return;
                    }

                    if (token.Type == TokenKind.Identifier &&
                        (token2.Equals(Token2.Punctuation6) || token2.Equals(Token2.Operator35)))
                    {
                        index += 2;
                    }
                    else if (token.Equals(Token2.ContextualGlobal) &&
                        token2.Equals(Token2.Operator35))
                    {
                        index += 2;
                    }
                    else if (token.Type == TokenKind.Identifier &&
                        token2.Equals(Token2.Operator11))
                    {
                        // next starts at the Operator11 token and is advanced by
                        // TryParseTypeArguments through ref; on failure the walk stops with
                        // isQualifiedName false and the speculative type parse below decides.
                        int next = index + 1;
                        if (!TryParseTypeArguments(CompilationUnit, ref next))
                        {
                            isQualifiedName = false;
                            break;
                        }
                        index = next;
                    }
                    else if (token.Type == TokenKind.Identifier &&
                        token2.Equals(Token2.Operator13))
                    {
                        index += 2;
                    }
                    else if (token.Type == TokenKind.Identifier &&
                        token2.Equals(Token2.Operator2) &&
                        CompilationUnit.LookUpToken(index + 2).Equals(Token2.Punctuation3))
                    {
                        // index is not advanced here; the isQualifiedName check after the branches
                        // breaks out at once, which keeps the loop from revisiting the same
                        // position.
                        isQualifiedName = true;
                    }
                    else if (token.Type == TokenKind.Identifier &&
                        token2.Equals(Token2.Operator2))
                    {
                        index += 2;
                    }
                    else if (token.Type == TokenKind.Identifier &&
                        token2.Equals(Token2.Punctuation4))
                    {
                        // Skips the identifier and Punctuation4, any run of Punctuation7, then
                        // Punctuation5 tokens, taking two at a time when Punctuation4 follows; id
                        // P4 P7 P5 P3 moves index from 1 to 3, 4, then 5.
                        index += 2;
                        while (CompilationUnit.LookUpToken(index).Equals(Token2.Punctuation7))
                        {
                            index++;
                        }
                        while (CompilationUnit.LookUpToken(index).Equals(Token2.Punctuation5))
                        {
                            if (CompilationUnit.LookUpToken(index + 1).Equals(Token2.Punctuation4))
                            {
                                index += 2;
                            }
                            else
                            {
                                index++;
                            }
                        }
                    }
                    else if (token.Type == TokenKind.Identifier)
                    {
                        index++;
                    }
                    else
                    {
                        // Any other token ends the walk unless it is Punctuation4, in which case
                        // tokens are skipped up to Punctuation5 or end of file.
                        if (!token.Equals(Token2.Punctuation4))
                        {
                            break;
                        }

                        while (!CompilationUnit.LookUpToken(index).Equals(Token2.Punctuation5) &&
                            CompilationUnit.LookUpToken(index).Type != TokenKind.EndOfFile)
                        {
                            index++;
                        }

                        if (CompilationUnit.LookUpToken(index).Equals(Token2.Punctuation5))
                        {
                            index++;
                        }

                        if (CompilationUnit.LookUpToken(index).Equals(Token2.Punctuation3))
                        {
                            isQualifiedName = true;
                        }
                    }

                    if (isQualifiedName)
                    {
                        break;
                    }

                    // After each step, a Punctuation3 at index decides from the token after it
                    // whether a qualified name follows.
                    token = CompilationUnit.LookUpToken(index);
                    token2 = CompilationUnit.LookUpToken(index + 1);

                    if (token.Equals(Token2.Punctuation3))
                    {
                        if (token2.Type == TokenKind.Identifier)
                        {
                            // Query clause words after Punctuation3 inside a query expression keep
                            // the name unqualified; continue re-tests the loop condition, which
                            // fails because the token at index is Punctuation3, so the walk ends.
                            if (IsInQueryExpression(this) &&
                                (IsSameName(token2.OriginalValue, "select") ||
                                 IsSameName(token2.OriginalValue, "from") ||
                                 IsSameName(token2.OriginalValue, "into") ||
                                 IsSameName(token2.OriginalValue, "let") ||
                                 IsSameName(token2.OriginalValue, "where") ||
                                 IsSameName(token2.OriginalValue, "join") ||
                                 IsSameName(token2.OriginalValue, "orderby") ||
                                 IsSameName(token2.OriginalValue, "by") ||
                                 IsSameName(token2.OriginalValue, "group")))
                            {
                                isQualifiedName = false;
                                continue;
                            }

                            isQualifiedName = true;
                        }
                        else if (token2.Equals(Token2.Operator9) ||
                            token2.Equals(Token2.Operator8) ||
                            token2.Equals(Token2.Punctuation2) ||
                            token2.IsLiteral())
                        {
                            isQualifiedName = true;
                        }
                        else if (token2.Type == TokenKind.Keyword &&
                            !token2.Equals(Token2.Keyword3) &&
                            !token2.Equals(Token2.Keyword2))
                        {
                            isQualifiedName = true;
                        }
                    }
                }
            }

            // Saved before any consuming step so that both the speculative type parse and a failed
            // ParseQualifiedName can rewind to the same token.
            var startToken = CompilationUnit.NextToken;
            if (!isQualifiedName)
            {
                try
                {
                    // The attempt succeeds only if a type parses right after Punctuation2 and is
                    // followed by Punctuation3; the token after that separator then decides, with
                    // query clause words and Punctuation9 leaving the name unqualified.
                    CompilationUnit.Step(Token2.Punctuation2);
                    var typeParser = new ReturnTypeParser();
                    if (typeParser.TryParseType(CompilationUnit) &&
                        CompilationUnit.NextToken.Equals(Token2.Punctuation3))
                    {
                        if (CompilationUnit.LookUpToken(1).Type == TokenKind.Identifier)
                        {
                            string name = CompilationUnit.LookUpToken(1).OriginalValue;
                            if (IsInQueryExpression(this) &&
                                (IsSameName(name, "select") ||
                                 IsSameName(name, "from") ||
                                 IsSameName(name, "into") ||
                                 IsSameName(name, "let") ||
                                 IsSameName(name, "where") ||
                                 IsSameName(name, "join") ||
                                 IsSameName(name, "orderby") ||
                                 IsSameName(name, "by") ||
                                 IsSameName(name, "group")))
                            {
                                isQualifiedName = false;
                            }
                            else
                            {
                                isQualifiedName = true;
                            }
                        }
                        else if (CompilationUnit.LookUpToken(1).Equals(Token2.Punctuation9))
                        {
                            isQualifiedName = false;
                        }
                        else
                        {
                            isQualifiedName = true;
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Runs on success, failure and exceptions alike, so the chosen parse below
                    // always starts from startToken; a swallowed exception leaves isQualifiedName
                    // at whatever value it had when thrown.
                    CompilationUnit.SetStartToken(startToken);
                }
            }

            // Created before the branch so the qualified-name path and the primary path share the
            // final Add.
            var parser = new ExpressionNode3(CompilationUnit, this);
            if (isQualifiedName)
            {
                try
                {
                    parser.ParseQualifiedName();
                }
                catch (Exception)
                {
                    // The partly built child is dropped and a fresh one parses from the rewound
                    // position with ParsePrimary2.
                    isQualifiedName = false;
                    CompilationUnit.SetStartToken(startToken);
                    parser = new ExpressionNode3(CompilationUnit, this);
                }
            }

            if (!isQualifiedName)
            {
                parser.ParsePrimary2();
            }

            InnerExpressions.Add(parser);
        }
    }
}
