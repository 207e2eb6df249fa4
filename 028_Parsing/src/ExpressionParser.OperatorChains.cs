/*
 * Parses operator chains for the expression parser by reading tokens from the shared
 * compilationUnit, where Step consumes the next token and LookUpToken peeks ahead without
 * consuming. ParseExpression either takes one leading operator and a single operand, or runs a
 * fixed sequence of tail parsers. Each tail parser checks the next token and, on a match, steps
 * past it, parses the next piece and calls itself again. Child ExpressionParser nodes go into
 * InnerExpressions, and ItemCount counts the separators seen. The static helpers from
 * TryParseTypeReference on only look ahead: they move a local index or briefly move the unit's
 * start token, and they always put that start token back.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
    internal sealed partial class ExpressionParser : ExpressionBase
    {
        /// <summary>
        /// Builds a member chain on this node: a child tagged CompoundName, then an optional
        /// argument expression, then an optional trailing expression. The child added first is not
        /// parsed further here, so it only marks the chain's kind and position in InnerExpressions.
        /// </summary>
        internal void ParseMemberChain()
        {
            var qualifiedName = new ExpressionParser(compilationUnit, this);
            qualifiedName.ExpressionType = ExpressionType.CompoundName;
            InnerExpressions.Add(qualifiedName);
            // A comma between the name and the argument is optional and is simply skipped.
            if (compilationUnit.NextToken.Equals(TokenKinds.Comma))
            {
                compilationUnit.Step(TokenKinds.Comma);
            }
            // The argument is parsed only when the chain is not closed at once, so "( )" adds no
            // argument child.
            if (!compilationUnit.NextToken.Equals(TokenKinds.CloseParen))
            {
                var argument = new ExpressionParser(compilationUnit, this);
                argument.ParseConditionalExpression();
                InnerExpressions.Add(argument);
            }
            // Close parens are consumed only as a pair. A single CloseParen is left for the
            // enclosing parser, which is expected to match it against its own open paren.
            if (compilationUnit.NextToken.Equals(TokenKinds.CloseParen))
            {
                if (compilationUnit.LookUpToken(1).Equals(TokenKinds.CloseParen))
                {
                    compilationUnit.Step(TokenKinds.CloseParen);
                    compilationUnit.Step(TokenKinds.CloseParen);
                }
            }
            // A trailing expression is parsed only when none of these four tokens follows. Each of
            // them ends the chain or hands control to a caller, so parsing past it would swallow
            // the caller's token.
            if (!compilationUnit.NextToken.Equals(TokenKinds.Semicolon))
            {
                if (!compilationUnit.NextToken.Equals(TokenKinds.Dot))
                {
                    if (!compilationUnit.NextToken.Equals(TokenKinds.Colon))
                    {
                        if (!compilationUnit.NextToken.Equals(TokenKinds.EndOfStatement))
                        {
                            var trailing = new ExpressionParser(compilationUnit, this);
                            trailing.ParseConditionalExpression();
                            InnerExpressions.Add(trailing);
                        }
                    }
                }
            }
            // The region end is moved only after all children are consumed, so the region covers
            // the whole chain, including any close parens stepped above.
            compilationUnit.CurrentToken.UpdateEndOfRegion(region);
        }

        /// <summary>
        /// Consumes at most one binary operator and reports whether it did, checking the kinds in a
        /// fixed order. Every kind takes one token, except "?" followed by "+", which takes both
        /// tokens. A "?" without a following "+" consumes nothing and returns false.
        /// ParseExpression then runs its tail parsers, and ParseOptionalCast picks that "?" up.
        /// </summary>
        internal bool TryConsumeOperator()
        {
            IToken nextToken = compilationUnit.NextToken;
            if (nextToken.Equals(TokenKinds.Plus))
            {
                compilationUnit.Step(TokenKinds.Plus);
                return true;
            }
            else
            {
                if (nextToken.Equals(TokenKinds.Minus))
                {
                    compilationUnit.Step(TokenKinds.Minus);
                    return true;
                }
                else
                {
                    if (nextToken.Equals(TokenKinds.Star))
                    {
                        compilationUnit.Step(TokenKinds.Star);
                        return true;
                    }
                    else
                    {
                        if (nextToken.Equals(TokenKinds.Slash))
                        {
                            compilationUnit.Step(TokenKinds.Slash);
                            return true;
                        }
                        else
                        {
                            if (nextToken.Equals(TokenKinds.Percent))
                            {
                                compilationUnit.Step(TokenKinds.Percent);
                                return true;
                            }
                            else
                            {
                                if (nextToken.Equals(TokenKinds.Ampersand3))
                                {
                                    compilationUnit.Step(TokenKinds.Ampersand3);
                                    return true;
                                }
                                else
                                {
                                    if (nextToken.Equals(TokenKinds.Pipe))
                                    {
                                        compilationUnit.Step(TokenKinds.Pipe);
                                        return true;
                                    }
                                    else
                                    {
                                        if (nextToken.Equals(TokenKinds.Caret))
                                        {
                                            compilationUnit.Step(TokenKinds.Caret);
                                            return true;
                                        }
                                        else
                                        {
                                            if (nextToken.Equals(TokenKinds.ShiftLeft))
                                            {
                                                compilationUnit.Step(TokenKinds.ShiftLeft);
                                                return true;
                                            }
                                            else
                                            {
                                                if (nextToken.Equals(TokenKinds.ShiftRight))
                                                {
                                                    compilationUnit.Step(TokenKinds.ShiftRight);
                                                    return true;
                                                }
                                                else
                                                {
                                                    if (nextToken.Equals(TokenKinds.Equals))
                                                    {
                                                        compilationUnit.Step(TokenKinds.Equals);
                                                        return true;
                                                    }
                                                    else
                                                    {
                                                        if (nextToken.Equals(TokenKinds.Question))
                                                        {
                                                            if (compilationUnit.LookUpToken(1).Equals(TokenKinds.Plus))
                                                            {
                                                                compilationUnit.Step(TokenKinds.Question);
                                                                compilationUnit.Step(TokenKinds.Plus);
                                                                return true;
                                                            }
                                                        }
                                                        return false;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A leading operator turns this node into an AliasDefinition with exactly one operand
        /// child, and none of the tail parsers run. At EndMarker nothing is parsed and the node
        /// stays empty.
        /// </summary>
        internal void ParseExpression()
        {
            if (TryConsumeOperator())
            {
                ApplyExpressionType(ExpressionType.AliasDefinition);
                var operand = new ExpressionParser(compilationUnit, this);
                operand.ParseConditionalExpression();
                InnerExpressions.Add(operand);
                return;
            }
            else
            {
                if (compilationUnit.NextToken.Equals(TokenKinds.EndMarker))
                {
                    return;
                }
            }
            // The order of these calls sets which constructs can follow which at this level. Each
            // call consumes its token kind only while that kind is next. For example, in "a ~ b ,
            // c" ParseRepeatedUnits takes "~ b" and then ParseOperatorChain takes ", c". A "~"
            // that appears after the comma is reached only through the recursion inside
            // ParseOperatorChain.
            ParseSequenceTail();
            ParseUnaryTail();
            ParseMultiplicativeTail();
            ParseAdditiveTail();
            ParsePostfixOperators();
            ParseRepeatedUnits();
            ParseOperatorChain();
            ParseRepeatedTerms();
            ParseTail();
            ParseAdditionalItems();
            ParseOptionalCast();
            ParseCommaSeparated();
        }

        /// <summary>
        /// Checks, by index only, whether an angle-bracketed type list starts at index. On true,
        /// index ends just past the matching CloseAngle, or just past the OpenAngle when the early
        /// generic-argument check succeeds. The out flag holds whatever value the last call,
        /// including any nested call, assigned to it. Example, assuming the lookahead declines at
        /// each identifier: for tokens "&lt;" "B" "&lt;" "C" "&gt;" "&gt;" from index 0, B is
        /// followed by "&lt;", so the nested call runs from 2 and returns 5. The outer loop then
        /// stops at 5 and returns index 6.
        /// </summary>
        internal static bool TryParseTypeReference(ICompilationUnit unit, ref int index, out bool hasGenericArguments)
        {
            hasGenericArguments = false;
            if (!unit.LookUpToken(index).Equals(TokenKinds.OpenAngle))
            {
                return false;
            }
            // From here on, index points at the first token inside the angle brackets.
            index++;
            // On this early exit, index is left just past the OpenAngle rather than past the
            // closing bracket. The nested-call check below depends on that position.
            if (unit.LookUpToken(index).Equals(TokenKinds.Identifier) && LooksLikeGenericArguments(unit, index))
            {
                hasGenericArguments = true;
                return true;
            }
            while (!unit.LookUpToken(index).Equals(TokenKinds.CloseAngle))
            {
                int tokenType = unit.LookUpToken(index).Type;
                // A type-1 token followed by "<" starts a nested list. index is moved onto that
                // "<" before the recursive call, because the recursion expects to start on an
                // OpenAngle.
                if (Logger.IsTokenType(ref tokenType, 1) && unit.LookUpToken(index + 1).Equals(TokenKinds.OpenAngle))
                {
                    index++;
                    int openIndex = index;
                    if (!TryParseTypeReference(unit, ref index, out hasGenericArguments))
                    {
                        return false;
                    }
                    // An index of exactly openIndex + 1 means the nested call took its early exit.
                    // In that case the nested list's closing bracket has not been passed yet, so
                    // it is skipped here by counting depth.
                    if (index == openIndex + 1)
                    {
                        index = SkipPastCloseAngle(unit, index);
                    }
                }
                else
                {
                    // Any other element must be a token of type 1 or type 2. Anything else makes
                    // the whole check fail.
                    tokenType = unit.LookUpToken(index).Type;
                    if (!Logger.IsTokenType(ref tokenType, 1))
                    {
                        tokenType = unit.LookUpToken(index).Type;
                        if (!Logger.IsTokenType(ref tokenType, 2))
                        {
                            return false;
                        }
                    }
                    index++;
                }
                // After each element, at most one of these suffixes is skipped. An OpenParen fails
                // the check when the token after it is of type 1 or type 2. Otherwise index stays
                // on that token for the next loop pass.
                if (unit.LookUpToken(index).Equals(TokenKinds.OpenBracket))
                {
                    index++;
                }
                else
                {
                    if (unit.LookUpToken(index).Equals(TokenKinds.OpenParen))
                    {
                        index++;
                        tokenType = unit.LookUpToken(index).Type;
                        if (Logger.IsTokenType(ref tokenType, 1))
                        {
                            return false;
                        }
                        tokenType = unit.LookUpToken(index).Type;
                        if (Logger.IsTokenType(ref tokenType, 2))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (unit.LookUpToken(index).Equals(TokenKinds.CloseParen))
                        {
                            index++;
                        }
                        else
                        {
                            if (unit.LookUpToken(index).Equals(TokenKinds.Keyword2))
                            {
                                index++;
                            }
                            else
                            {
                                // After an Arrow, any run of OpenBrackets is skipped. Then each
                                // Dot is skipped, together with the Arrow that directly follows
                                // it, if any.
                                if (unit.LookUpToken(index).Equals(TokenKinds.Arrow))
                                {
                                    index++;
                                    while (unit.LookUpToken(index).Equals(TokenKinds.OpenBracket))
                                    {
                                        index++;
                                    }
                                    while (unit.LookUpToken(index).Equals(TokenKinds.Dot))
                                    {
                                        if (unit.LookUpToken(index + 1).Equals(TokenKinds.Arrow))
                                        {
                                            index += 2;
                                        }
                                        else
                                        {
                                            index++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // An OpenBracket may also follow the suffix, and at most one is skipped here.
                if (unit.LookUpToken(index).Equals(TokenKinds.OpenBracket))
                {
                    index++;
                }
            }
            // Moves past the CloseAngle that ended the loop.
            index++;
            return true;
        }

        /// <summary>
        /// Returns the index just past the CloseAngle that balances an already-open "&lt;",
        /// counting nested angles along the way. Example: from "X" "&gt;" depth goes 1, 1, 0, and
        /// the index after "&gt;" is returned. If EndMarker comes first, its index is returned
        /// instead.
        /// </summary>
        private static int SkipPastCloseAngle(ICompilationUnit unit, int index)
        {
            int depth = 1;
            while (depth > 0 && !unit.LookUpToken(index).Equals(TokenKinds.EndMarker))
            {
                if (unit.LookUpToken(index).Equals(TokenKinds.OpenAngle))
                {
                    depth++;
                }
                else if (unit.LookUpToken(index).Equals(TokenKinds.CloseAngle))
                {
                    depth--;
                }
                index++;
            }
            return index;
        }

        /// <summary>
        /// Trial-parses a type starting at index by moving the unit's start token there. It
        /// succeeds only when a valid type is followed by CloseAngle or OpenBracket.
        /// </summary>
        private static bool LooksLikeGenericArguments(ICompilationUnit unit, int index)
        {
            IToken savedToken = unit.NextToken;
            try
            {
                unit.SetStartToken(unit.LookUpToken(index));
                if (!unit.NextToken.Equals(TokenKinds.Identifier))
                {
                    return false;
                }
                ParsedReturnType parsedType = new ParsedReturnType();
                if (parsedType.IsValidType(unit))
                {
                    if (unit.NextToken.Equals(TokenKinds.CloseAngle) || unit.NextToken.Equals(TokenKinds.OpenBracket))
                    {
                        return true;
                    }
                }
            }
            finally
            {
                // Restoring the saved token in finally leaves the unit where it was on every
                // return path, including the false returns inside try. Callers continue to use
                // index-based LookUpToken calls that rely on that position.
                unit.SetStartToken(savedToken);
            }
            return false;
        }

        /// <summary>
        /// Works like LooksLikeGenericArguments but accepts any valid type, whatever token follows
        /// it. The start token is restored the same way.
        /// </summary>
        private static bool IsTypeArgumentsAhead(ICompilationUnit unit, int index)
        {
            IToken savedToken = unit.NextToken;
            try
            {
                unit.SetStartToken(unit.LookUpToken(index));
                if (!unit.NextToken.Equals(TokenKinds.Identifier))
                {
                    return false;
                }
                ParsedReturnType parsedType = new ParsedReturnType();
                if (parsedType.IsValidType(unit))
                {
                    return true;
                }
            }
            finally
            {
                unit.SetStartToken(savedToken);
            }
            return false;
        }

        /// <summary>
        /// Parses a Keyword followed by groups of braced expressions, separated by OpenBrackets and
        /// ended by EndOfStatement. An OpenBracket followed directly by EndOfStatement ends the
        /// loop. EndOfStatement is stepped in every case, including right after the keyword.
        /// </summary>
        private void ParseAttributeList()
        {
            expressionType = ExpressionType.LookUpExpression;
            compilationUnit.Step(TokenKinds.Keyword);
            if (!compilationUnit.NextToken.Equals(TokenKinds.EndOfStatement))
            {
                ParseBracedExpressions();
                while (compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
                {
                    compilationUnit.Step(TokenKinds.OpenBracket);
                    if (compilationUnit.NextToken.Equals(TokenKinds.EndOfStatement))
                    {
                        break;
                    }
                    ParseBracedExpressions();
                }
            }
            compilationUnit.Step(TokenKinds.EndOfStatement);
        }

        /// <summary>
        /// Each parenthesized pair "left Arrow2 right" adds two children and increments ItemCount
        /// by one. For example, two such groups in a row add four children and increase ItemCount
        /// by 2. A missing Arrow2 is left to Step to handle.
        /// </summary>
        private void ParseCommaSeparated()
        {
            if (compilationUnit.NextToken.Equals(TokenKinds.OpenParen))
            {
                compilationUnit.Step(TokenKinds.OpenParen);
                var left = new ExpressionParser(compilationUnit, this);
                left.ParseConditionalExpression();
                InnerExpressions.Add(left);
                compilationUnit.Step(TokenKinds.Arrow2);
                var right = new ExpressionParser(compilationUnit, this);
                right.ParseConditionalExpression();
                InnerExpressions.Add(right);
                ItemCount++;
                ParseCommaSeparated();
            }
        }

        /// <summary>
        /// Each Ampersand2 increments ItemCount and parses a term plus its Bar tail directly into
        /// this node, not into a new child.
        /// </summary>
        private void ParseAdditionalItems()
        {
            if (compilationUnit.NextToken.Equals(TokenKinds.Ampersand2))
            {
                compilationUnit.Step(TokenKinds.Ampersand2);
                ItemCount++;
                ParseItemWithTail();
                ParseAdditionalItems();
            }
        }

        private void ParseItemWithTail()
        {
            ParseTerm();
            ParseTail();
        }

        /// <summary>
        /// Each Bar adds one to ItemCount, so "a | b | c" increases it by 2. The terms are parsed
        /// into this same node.
        /// </summary>
        private void ParseTail()
        {
            if (compilationUnit.NextToken.Equals(TokenKinds.Bar))
            {
                compilationUnit.Step(TokenKinds.Bar);
                ItemCount++;
                ParseTerm();
                ParseTail();
            }
        }

        /// <summary>
        /// The "+" after "?" is optional and is dropped. The operand that follows becomes one
        /// child, and ItemCount increments once whether or not the "+" is present.
        /// </summary>
        private void ParseOptionalCast()
        {
            if (compilationUnit.NextToken.Equals(TokenKinds.Question))
            {
                compilationUnit.Step(TokenKinds.Question);
                ItemCount++;
                if (compilationUnit.NextToken.Equals(TokenKinds.Plus))
                {
                    compilationUnit.Step(TokenKinds.Plus);
                }
                var operand = new ExpressionParser(compilationUnit, this);
                operand.ParseConditionalExpression();
                InnerExpressions.Add(operand);
            }
        }

        private void ParseRoot()
        {
            ParseAnonymousMethod();
        }

        /// <summary>
        /// These mutually recursive methods set the binding order inside a term. "~" binds
        /// tightest, then ",", then "&amp;". Each matched operator adds one stack frame through
        /// self-recursion, so a long chain deepens the call stack in step.
        /// </summary>
        private void ParseTerm()
        {
            ParseFactor();
            ParseRepeatedTerms();
        }

        private void ParseRepeatedTerms()
        {
            if (compilationUnit.NextToken.Equals(TokenKinds.Ampersand))
            {
                compilationUnit.Step(TokenKinds.Ampersand);
                ParseFactor();
                ParseRepeatedTerms();
            }
        }

        private void ParseFactor()
        {
            ParseUnit();
            ParseOperatorChain();
        }

        /// <summary>
        /// Commas chain units here. ParseMemberChain consumes a comma differently, as an optional
        /// separator.
        /// </summary>
        private void ParseOperatorChain()
        {
            if (compilationUnit.NextToken.Equals(TokenKinds.Comma))
            {
                compilationUnit.Step(TokenKinds.Comma);
                ParseUnit();
                ParseOperatorChain();
            }
        }

        private void ParseUnit()
        {
            ParseBase();
            ParseRepeatedUnits();
        }

        private void ParseRepeatedUnits()
        {
            if (compilationUnit.NextToken.Equals(TokenKinds.Tilde))
            {
                compilationUnit.Step(TokenKinds.Tilde);
                ParseBase();
                ParseRepeatedUnits();
            }
        }

        /// <summary>
        /// A base is an arithmetic expression followed by any postfix operators. This is the lowest
        /// level the chain methods reach.
        /// </summary>
        private void ParseBase()
        {
            ParseArithmetic();
            ParsePostfixOperators();
        }
    }
}
