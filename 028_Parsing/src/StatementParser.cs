/*
 * Reads Visual Basic statements from the shared compilation unit's token stream and builds a tree
 * of StatementParser nodes, each holding a type, header expressions, child statements and source
 * regions. ParseStatement looks at the next token and hands the work to one Read method. Simple
 * statements collect ExpressionParser2 results. Compound statements read a header, let a
 * VbMethodBlock parse body statements until their closing keywords or IsBlockEnd, and add clause
 * parsers such as ElseIf, Case, Catch or Finally as children. Every parser advances the same unit
 * cursor, and nested parsers share the unit's WithExpressions list and For loops'
 * sharedNextRegion.
 */
namespace Parsing
{
    using TalreLio.CodeObjectModel.Reflection;

    /// <summary>Contains the functionality for reading Visual Basic statements into the statement object model.</summary>
    internal sealed class StatementParser : StatementParserBase
    {
        /// <summary>The token kind of an identifier.</summary>
        private const int IdentifierKind = 1;

        /// <summary>The token kind of a keyword.</summary>
        private const int KeywordKind = 2;

        /// <summary>The token kind that ends a statement.</summary>
        private const int StatementEndKind = 12;

        /// <summary>The token kind that ends the input.</summary>
        private const int EndOfFileKind = 13;

        /// <summary>The value of the End keyword.</summary>
        private const int EndKeywordValue = 41;

        /// <summary>The value of the Exit keyword.</summary>
        private const int ExitKeywordValue = 47;

        /// <summary>The value of the GoTo keyword.</summary>
        private const int GoToKeywordValue = 56;

        /// <summary>The value of the Return keyword.</summary>
        private const int ReturnKeywordValue = 104;

        /// <summary>The value of the Stop keyword.</summary>
        private const int StopKeywordValue = 113;

        /// <summary>The value of the Continue keyword.</summary>
        private const int ContinueKeywordValue = 138;

        /// <summary>Contains a compilation unit.</summary>
        private ICompilationUnit compilationUnit;

        /// <summary>
        /// Set on a For loop whose Next an inner For's Next line read along with its own, as in
        /// "Next j, i": the region of that shared Next.
        /// </summary>
        private IRegion sharedNextRegion;

        /// <summary>Initializes a new instance of the <see cref="StatementParser" /> class.</summary>
        /// <param name="member">A member.</param>
        /// <param name="compilationUnit">A compilation unit.</param>
        /// <param name="parentStatement">A parent statement.</param>
        public StatementParser(IMember member, ICompilationUnit compilationUnit, IStatement parentStatement)
        {
            // StartRegion is the region of the first token this parser will read, taken before
            // anything is stepped, or null when the unit has no next token. The Read methods clone
            // it as headerRegion, and the clause readers later stretch its end to the token that
            // follows their body.
            this.StartRegion = compilationUnit.NextToken == null ? null : compilationUnit.NextToken.Region;
            this.member = member;
            this.compilationUnit = compilationUnit;
            this.parentStatement = parentStatement;
            // Block is the type kept by parsers that never run a Read method, such as the body
            // parsers that ReadIfStatement, ReadCatchStatement and ReadUsingStatement create only
            // to serve as the parent of a VbMethodBlock.
            this.Type = StatementType.Block;
        }

        /// <summary>Checks a token type against a token kind.</summary>
        /// <param name="tokenType">A token type.</param>
        /// <param name="kind">A token kind.</param>
        /// <returns>True when the type is of the kind.</returns>
        private static bool IsTokenKind(int tokenType, int kind)
        {
            // tokenType is a by-value copy, so whatever Logger.IsKind does through its ref
            // parameter never reaches the caller's value.
            return Logger.IsKind(ref tokenType, kind);
        }

        /// <summary>Reads an if statement.</summary>
        private void ReadIfStatement()
        {
            // SetStartToken is given the If token before anything is stepped; the comma path below
            // sets it to the same token again before parsing one more expression.
            this.commentCount++;
            IToken startToken = this.compilationUnit.NextToken;
            this.compilationUnit.SetStartToken(startToken);
            this.Type = StatementType.If;
            // headerRegion starts from a clone of the If token's region and, when Then is present,
            // is extended to end at the Then token.
            this.headerRegion = this.StartRegion.Clone();
            this.compilationUnit.Step(LexToken.If);

            ExpressionParser2 condition = new ExpressionParser2(this.compilationUnit, this);
            condition.Parse();
            this.Expressions.Add(condition);

            // Each further comma-separated expression after the condition is parsed and added in
            // order, so the condition stays first; for "a, b, c" Expressions holds three entries.
            while (this.compilationUnit.NextToken.Equals(LexToken.Comma))
            {
                this.compilationUnit.Step(LexToken.Comma);
                ExpressionParser2 argument = new ExpressionParser2(this.compilationUnit, this);
                argument.Parse();
                this.Expressions.Add(argument);
            }

            // A close parenthesis right after the expressions ends the statement here: it is
            // stepped, and no Then, body or End If is read.
            if (this.compilationUnit.NextToken.Equals(LexToken.CloseParenthesis))
            {
                this.compilationUnit.Step(LexToken.CloseParenthesis);
                return;
            }

            // When the last token read is a comma, the start token is reset to the If token and
            // one more expression is parsed and added, again with no body.
            if (this.compilationUnit.CurrentToken.Equals(LexToken.Comma))
            {
                this.compilationUnit.SetStartToken(startToken);
                ExpressionParser2 expression = new ExpressionParser2(this.compilationUnit, this);
                expression.Parse();
                this.Expressions.Add(expression);
                return;
            }

            // Then followed by more tokens in the same statement means a single-line If; Then at a
            // terminator falls through to the multi-line form below, as does a header with no
            // Then.
            if (this.compilationUnit.NextToken.Equals(LexToken.Then))
            {
                this.compilationUnit.Step(LexToken.Then);
                this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);

                if (!this.compilationUnit.IsStatementTerminator())
                {
                    this.Type = StatementType.LineIf;

                    // The Then part collects statements until a terminator, an Else, or until the
                    // token just before the cursor, LookUpToken(-1), is of the statement-end kind.
                    // Each statement is a child StatementParser whose parent is this If.
                    while (!this.compilationUnit.IsStatementTerminator() && !this.compilationUnit.NextToken.Equals(LexToken.Else) && !IsTokenKind(this.compilationUnit.LookUpToken(-1).Type, StatementEndKind))
                    {
                        StatementParser statement = new StatementParser(this.member, this.compilationUnit, this);
                        statement.ParseStatement();
                        this.Statements.Add(statement);
                    }

                    // Without Else, elseStatement stays this If, so whatever the second loop reads
                    // joins the If's own Statements. With Else, a child parser of type Else is
                    // added before its statements are read, so the children appear in source
                    // order: Then statements first, then the Else node.
                    StatementParser elseStatement = this;
                    if (this.compilationUnit.NextToken.Equals(LexToken.Else))
                    {
                        elseStatement = new StatementParser(this.member, this.compilationUnit, this);
                        elseStatement.Type = StatementType.Else;
                        this.Statements.Add(elseStatement);
                        this.compilationUnit.Step(LexToken.Else);
                    }

                    // The Else part stops on the same rules as the Then part, except that an Else
                    // token no longer stops it.
                    while (!this.compilationUnit.IsStatementTerminator() && !IsTokenKind(this.compilationUnit.LookUpToken(-1).Type, StatementEndKind))
                    {
                        StatementParser statement = new StatementParser(this.member, this.compilationUnit, elseStatement);
                        statement.ParseStatement();
                        elseStatement.Statements.Add(statement);
                    }

                    // A single-line If has no End If, so nothing more is stepped.
                    return;
                }
            }

            // Multi-line form: the header must be closed by a terminator before the body starts.
            this.compilationUnit.MatchStatementTerminator();

            // bodyStatement is an extra child that holds the Then body: the VbMethodBlock gets it
            // as parent, and it is added to Statements only after the body loop, ahead of any
            // ElseIf and Else children.
            StatementParser bodyStatement = new StatementParser(this.member, this.compilationUnit, this);
            VbMethodBlock block = new VbMethodBlock(this.member, this.compilationUnit, bodyStatement);
            IToken token = this.compilationUnit.NextToken;

            // The Then body stops at Else, ElseIf, End If, or at a block end such as End Sub or
            // end of file; End If is recognised as End plus a following If token.
            while (!token.Equals(LexToken.Else) && !token.Equals(LexToken.ElseIf) && !(token.Equals(LexToken.End) && this.compilationUnit.LookUpToken(1).Equals(LexToken.If)) && !this.IsBlockEnd())
            {
                block.ParseStatement(this.StartRegion);
                token = this.compilationUnit.NextToken;
            }

            this.Statements.Add(bodyStatement);

            while (token.Equals(LexToken.ElseIf) || (token.Equals(LexToken.Else) && this.compilationUnit.LookUpToken(1).Equals(LexToken.If) && token.Region.StartLine == this.compilationUnit.LookUpToken(1).Region.StartLine))
            {
                StatementParser elseIfStatement = new StatementParser(this.member, this.compilationUnit, this);
                elseIfStatement.ReadElseIfStatement();
                this.Statements.Add(elseIfStatement);
                token = this.compilationUnit.NextToken;
            }

            // At most one Else clause is read, and only after all ElseIf clauses.
            if (token.Equals(LexToken.Else))
            {
                StatementParser elseStatement = new StatementParser(this.member, this.compilationUnit, this);
                elseStatement.ReadElseStatement();
                this.Statements.Add(elseStatement);
            }

            // EndRegion begins as the End token's region; after End and the following If token are
            // stepped, it is extended to end at that second token.
            this.EndRegion = this.compilationUnit.NextToken.Region;
            this.compilationUnit.Step(LexToken.End);
            this.compilationUnit.Step();
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.EndRegion);
        }

        /// <summary>Reads an else if statement.</summary>
        private void ReadElseIfStatement()
        {
            this.commentCount++;
            this.Type = StatementType.ElseIf;
            // Called on a fresh child parser whose StartRegion is the ElseIf or Else token, so
            // both spellings below start from the clause keyword.
            this.headerRegion = this.StartRegion.Clone();

            // Both spellings are accepted: ElseIf as one token, or Else then If as two.
            if (this.compilationUnit.NextToken.Equals(LexToken.ElseIf))
            {
                this.compilationUnit.Step(LexToken.ElseIf);
            }
            else
            {
                this.compilationUnit.Step(LexToken.Else);
                this.compilationUnit.Step(LexToken.If);
            }

            ExpressionParser2 condition = new ExpressionParser2(this.compilationUnit, this);
            condition.Parse();
            this.Expressions.Add(condition);

            // Then is optional here; only when it is present does headerRegion extend to it.
            IToken token = this.compilationUnit.NextToken;
            if (token.Equals(LexToken.Then))
            {
                this.compilationUnit.Step(LexToken.Then);
                this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
            }

            this.compilationUnit.MatchStatementTerminator();

            VbMethodBlock block = new VbMethodBlock(this.member, this.compilationUnit, this);
            token = this.compilationUnit.NextToken;

            while (!token.Equals(LexToken.Else) && !token.Equals(LexToken.ElseIf) && !(token.Equals(LexToken.End) && this.compilationUnit.LookUpToken(1).Equals(LexToken.If)) && !this.IsBlockEnd())
            {
                block.ParseStatement(this.StartRegion);
                token = this.compilationUnit.NextToken;
            }

            this.StartRegion.EndColumn = this.compilationUnit.NextToken.Region.StartColumn;
            this.StartRegion.EndLine = this.compilationUnit.NextToken.Region.EndLine;
        }

        /// <summary>Reads an else statement.</summary>
        private void ReadElseStatement()
        {
            this.commentCount++;
            this.Type = StatementType.Else;
            this.headerRegion = this.StartRegion.Clone();

            this.compilationUnit.Step(LexToken.Else);
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
            this.compilationUnit.MatchStatementTerminator();

            VbMethodBlock block = new VbMethodBlock(this.member, this.compilationUnit, this);
            IToken token = this.compilationUnit.NextToken;

            // An Else body stops only at End If or a block end; ElseIf or Else tokens here do not
            // stop it.
            while (!(token.Equals(LexToken.End) && this.compilationUnit.LookUpToken(1).Equals(LexToken.If)) && !this.IsBlockEnd())
            {
                block.ParseStatement(this.StartRegion);
                token = this.compilationUnit.NextToken;
            }

            this.StartRegion.EndColumn = this.compilationUnit.NextToken.Region.StartColumn;
            this.StartRegion.EndLine = this.compilationUnit.NextToken.Region.EndLine;
        }

        /// <summary>Reads a select statement.</summary>
        private void ReadSelectStatement()
        {
            this.commentCount++;
            this.Type = StatementType.Switch;
            this.headerRegion = this.StartRegion.Clone();

            this.compilationUnit.Step(LexToken.Select);

            // Case after Select is optional, so "Select x" and "Select Case x" both read the same
            // single selector expression.
            if (this.compilationUnit.NextToken.Equals(LexToken.Case))
            {
                this.compilationUnit.Step(LexToken.Case);
            }

            ExpressionParser2 expression = new ExpressionParser2(this.compilationUnit, this);
            expression.Parse();
            this.Expressions.Add(expression);

            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
            this.compilationUnit.MatchStatementTerminator();

            IToken token = this.compilationUnit.NextToken;

            // Each pass reads one Case clause as a child; the clause's own body stops at the next
            // Case token, so this loop advances clause by clause until Case Else, End Select or a
            // block end.
            while (!(token.Equals(LexToken.Case) && this.compilationUnit.LookUpToken(1).Equals(LexToken.Else)) && !(token.Equals(LexToken.End) && this.compilationUnit.LookUpToken(1).Equals(LexToken.Select)) && !this.IsBlockEnd())
            {
                StatementParser caseStatement = new StatementParser(this.member, this.compilationUnit, this);
                caseStatement.ReadCaseStatement();
                this.Statements.Add(caseStatement);
                token = this.compilationUnit.NextToken;
            }

            // Case Else, when present, is read last and adds one more child.
            if (token.Equals(LexToken.Case) && this.compilationUnit.LookUpToken(1).Equals(LexToken.Else))
            {
                StatementParser caseElseStatement = new StatementParser(this.member, this.compilationUnit, this);
                caseElseStatement.ReadCaseElseStatement();
                this.Statements.Add(caseElseStatement);
            }

            // End and the following Select token are stepped, and EndRegion is extended to end at
            // the Select token.
            this.EndRegion = this.compilationUnit.NextToken.Region;
            this.compilationUnit.Step(LexToken.End);
            this.compilationUnit.Step();
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.EndRegion);
        }

        /// <summary>Reads a case statement.</summary>
        private void ReadCaseStatement()
        {
            this.commentCount++;
            this.Type = StatementType.Case;
            this.headerRegion = this.StartRegion.Clone();

            this.compilationUnit.Step(LexToken.Case);

            // The loop reads the comma-separated case items until the statement terminator.
            // Example: "Case 1 To 3, 7" adds 1, 3 and 7 to Expressions in that order, with ranges
            // and single values not marked apart.
            while (!this.compilationUnit.IsStatementTerminator())
            {
                // Is is optional and not recorded.
                if (this.compilationUnit.NextToken.Equals(LexToken.Is))
                {
                    this.compilationUnit.Step(LexToken.Is);
                }

                ExpressionParser2 expression = new ExpressionParser2(this.compilationUnit, this);
                if (expression.IsComparisonOperator())
                {
                    // For a comparison such as "Is > 5", the operator token is stepped and new
                    // lines after it are skipped through the VbCodeParser cast, and only the
                    // operand 5 is parsed and added; the operator itself is not kept in
                    // Expressions.
                    this.compilationUnit.Step();
                    ((VbCodeParser)this.compilationUnit).SkipNewLines();
                }

                expression.Parse();
                this.Expressions.Add(expression);

                // To adds the upper bound as a separate expression right after the lower bound.
                if (this.compilationUnit.NextToken.Equals(LexToken.To))
                {
                    this.compilationUnit.Step(LexToken.To);

                    ExpressionParser2 upperBound = new ExpressionParser2(this.compilationUnit, this);
                    upperBound.Parse();
                    this.Expressions.Add(upperBound);
                }

                if (this.compilationUnit.NextToken.Equals(LexToken.Comma))
                {
                    this.compilationUnit.Step(LexToken.Comma);
                }
            }

            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
            this.compilationUnit.MatchStatementTerminator();

            VbMethodBlock block = new VbMethodBlock(this.member, this.compilationUnit, this);
            IToken token = this.compilationUnit.NextToken;

            // The clause body stops at any Case token, which covers both the next Case and Case
            // Else, or at End Select or a block end.
            while (!token.Equals(LexToken.Case) && !(token.Equals(LexToken.Case) && this.compilationUnit.LookUpToken(1).Equals(LexToken.Else)) && !(token.Equals(LexToken.End) && this.compilationUnit.LookUpToken(1).Equals(LexToken.Select)) && !this.IsBlockEnd())
            {
                block.ParseStatement(this.StartRegion);
                token = this.compilationUnit.NextToken;
            }

            this.StartRegion.EndColumn = this.compilationUnit.NextToken.Region.StartColumn;
            this.StartRegion.EndLine = this.compilationUnit.NextToken.Region.EndLine;
        }

        /// <summary>Reads a case else statement.</summary>
        private void ReadCaseElseStatement()
        {
            this.commentCount++;
            // Case Else gets the same Case type as an ordinary clause; it differs only by having
            // no expressions.
            this.Type = StatementType.Case;
            this.headerRegion = this.StartRegion.Clone();

            this.compilationUnit.Step(LexToken.Case);
            this.compilationUnit.Step(LexToken.Else);
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
            this.compilationUnit.MatchStatementTerminator();

            VbMethodBlock block = new VbMethodBlock(this.member, this.compilationUnit, this);
            IToken token = this.compilationUnit.NextToken;

            while (!(token.Equals(LexToken.End) && this.compilationUnit.LookUpToken(1).Equals(LexToken.Select)) && !this.IsBlockEnd())
            {
                block.ParseStatement(this.StartRegion);
                token = this.compilationUnit.NextToken;
            }

            this.StartRegion.EndColumn = this.compilationUnit.NextToken.Region.StartColumn;
            this.StartRegion.EndLine = this.compilationUnit.NextToken.Region.EndLine;
        }

        /// <summary>Reads a while statement.</summary>
        private void ReadWhileStatement()
        {
            this.commentCount++;
            this.Type = StatementType.While;
            this.headerRegion = this.StartRegion.Clone();

            this.compilationUnit.Step(LexToken.While);

            ExpressionParser2 condition = new ExpressionParser2(this.compilationUnit, this);
            condition.Parse();
            this.Expressions.Add(condition);

            this.compilationUnit.MatchStatementTerminator();

            VbMethodBlock block = new VbMethodBlock(this.member, this.compilationUnit, this);
            IToken token = this.compilationUnit.NextToken;

            // The body ends at End While or a block end; End plus While is the pair the closing
            // steps below consume.
            while (!(token.Equals(LexToken.End) && this.compilationUnit.LookUpToken(1).Equals(LexToken.While)) && !this.IsBlockEnd())
            {
                block.ParseStatement(this.StartRegion);
                token = this.compilationUnit.NextToken;
            }

            // EndRegion spans from the End token to the While token stepped after it.
            this.EndRegion = this.compilationUnit.NextToken.Region;
            this.compilationUnit.Step(LexToken.End);
            this.compilationUnit.Step();
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.EndRegion);
        }

        /// <summary>Reads a do statement.</summary>
        private void ReadDoStatement()
        {
            this.commentCount++;
            this.Type = StatementType.Do;
            this.headerRegion = this.StartRegion.Clone();

            this.compilationUnit.Step(LexToken.Do);

            IToken token = this.compilationUnit.NextToken;
            // A leading While or Until condition is optional; the keyword is stepped and only the
            // condition expression is added, so which of the two keywords was used is not kept.
            if (token.Equals(LexToken.While) || token.Equals(LexToken.Until))
            {
                this.compilationUnit.Step();
                ExpressionParser2 condition = new ExpressionParser2(this.compilationUnit, this);
                condition.Parse();
                this.Expressions.Add(condition);
            }

            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
            this.compilationUnit.MatchStatementTerminator();

            VbMethodBlock block = new VbMethodBlock(this.member, this.compilationUnit, this);
            token = this.compilationUnit.NextToken;

            // Unlike the other blocks, the body check looks only for Loop, not for an End pair;
            // IsBlockEnd still stops it at End Sub, End Function and the like, or at end of file.
            while (!token.Equals(LexToken.Loop) && !this.IsBlockEnd())
            {
                block.ParseStatement(this.StartRegion);
                token = this.compilationUnit.NextToken;
            }

            this.EndRegion = this.compilationUnit.NextToken.Region;

            // When the body stopped at a block end rather than Loop, End and the token after it
            // are stepped in place of Loop.
            if (token.Equals(LexToken.End))
            {
                this.compilationUnit.Step(LexToken.End);
                this.compilationUnit.Step();
            }
            else
            {
                this.compilationUnit.Step(LexToken.Loop);
            }

            // A trailing While or Until condition is added after any leading one. Example: "Do
            // While a ... Loop Until b" gives Expressions [a, b], and "Do ... Loop While b" gives
            // [b].
            token = this.compilationUnit.NextToken;
            if (token.Equals(LexToken.While) || token.Equals(LexToken.Until))
            {
                this.compilationUnit.Step();
                ExpressionParser2 condition = new ExpressionParser2(this.compilationUnit, this);
                condition.Parse();
                this.Expressions.Add(condition);
            }

            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.EndRegion);
        }

        /// <summary>Reads a for statement.</summary>
        private void ReadForStatement()
        {
            this.commentCount++;
            this.Type = StatementType.For;
            this.headerRegion = this.StartRegion.Clone();

            this.compilationUnit.Step(LexToken.For);

            // An identifier followed by As, or by ? and As, marks an inline declaration such as
            // "For i As Integer = 0 To 9" or "For i? As Integer = 0 To 9", read as a child
            // declaration statement. Anything else, as in "For i = 0 To 9", is read as a counter
            // expression added to Expressions.
            if ((IsTokenKind(this.compilationUnit.NextToken.Type, IdentifierKind) && this.compilationUnit.LookUpToken(1).Equals(LexToken.As)) || (IsTokenKind(this.compilationUnit.NextToken.Type, IdentifierKind) && this.compilationUnit.LookUpToken(1).Equals(LexToken.QuestionMark) && this.compilationUnit.LookUpToken(2).Equals(LexToken.As)))
            {
                StatementParser declaration = new StatementParser(this.member, this.compilationUnit, this);
                declaration.ReadDeclaration();
                this.Statements.Add(declaration);
            }
            else
            {
                ExpressionParser2 counter = new ExpressionParser2(this.compilationUnit, this);
                counter.Parse();
                this.Expressions.Add(counter);
            }

            // To is required; the limit and, when Step is present, the increment follow. For "For
            // i = 1 To 10 Step 2", Expressions ends with the limit and then the increment.
            this.compilationUnit.Step(LexToken.To);

            ExpressionParser2 limit = new ExpressionParser2(this.compilationUnit, this);
            limit.Parse();
            this.Expressions.Add(limit);

            if (this.compilationUnit.NextToken.Equals(LexToken.Step))
            {
                this.compilationUnit.Step(LexToken.Step);
                ExpressionParser2 increment = new ExpressionParser2(this.compilationUnit, this);
                increment.Parse();
                this.Expressions.Add(increment);
            }

            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
            this.compilationUnit.MatchStatementTerminator();

            VbMethodBlock block = new VbMethodBlock(this.member, this.compilationUnit, this);
            IToken token = this.compilationUnit.NextToken;

            // The check runs after each block.ParseStatement call, so the body loop ends as soon
            // as a nested statement sets sharedNextRegion on this parser.
            while (!token.Equals(LexToken.Next) && this.sharedNextRegion == null && !this.IsBlockEnd())
            {
                block.ParseStatement(this.StartRegion);
                token = this.compilationUnit.NextToken;
            }

            // An inner loop's Next that also named this loop's counter has closed this loop.
            if (this.sharedNextRegion != null)
            {
                // EndRegion is a clone of the shared Next region, and no token is stepped, because
                // the inner loop has already consumed the Next line.
                this.EndRegion = this.sharedNextRegion.Clone();
                return;
            }

            // When the body stopped at a block end instead of Next, End and the following token
            // are stepped in its place.
            this.EndRegion = this.compilationUnit.NextToken.Region;

            if (token.Equals(LexToken.End))
            {
                this.compilationUnit.Step(LexToken.End);
                this.compilationUnit.Step();
            }
            else
            {
                this.compilationUnit.Step(LexToken.Next);
            }

            // Next may name counters, possibly several, as in "Next j, i". Each one becomes
            // another expression, and each one after the first closes the next enclosing For.
            if (!this.compilationUnit.IsStatementTerminator())
            {
                ExpressionParser2 nextCounter = new ExpressionParser2(this.compilationUnit, this);
                nextCounter.Parse();
                this.Expressions.Add(nextCounter);

                // outerLoop moves up parentStatement one level per extra counter. For "Next k, j,
                // i" closing the k loop, the first comma marks this loop's parentStatement and the
                // second comma that parser's parentStatement, each given this loop's EndRegion,
                // when each is a StatementParser.
                StatementParser outerLoop = this;
                while (this.compilationUnit.NextToken.Equals(LexToken.Comma))
                {
                    this.compilationUnit.Step(LexToken.Comma);
                    ExpressionParser2 otherCounter = new ExpressionParser2(this.compilationUnit, this);
                    otherCounter.Parse();
                    this.Expressions.Add(otherCounter);

                    outerLoop = outerLoop.parentStatement as StatementParser;
                    if (outerLoop != null)
                    {
                        outerLoop.sharedNextRegion = this.EndRegion;
                    }
                }
            }

            // EndRegion is extended to the last token read, which includes any counters named
            // after Next.
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.EndRegion);
        }

        /// <summary>Reads a for each statement.</summary>
        private void ReadForEachStatement()
        {
            this.commentCount++;
            this.Type = StatementType.ForEach;
            this.headerRegion = this.StartRegion.Clone();

            this.compilationUnit.Step(LexToken.For);
            this.compilationUnit.Step(LexToken.Each);

            // Same inline declaration test as in ReadForStatement, for forms such as "For Each
            // item As T In list".
            if ((IsTokenKind(this.compilationUnit.NextToken.Type, IdentifierKind) && this.compilationUnit.LookUpToken(1).Equals(LexToken.As)) || (IsTokenKind(this.compilationUnit.NextToken.Type, IdentifierKind) && this.compilationUnit.LookUpToken(1).Equals(LexToken.QuestionMark) && this.compilationUnit.LookUpToken(2).Equals(LexToken.As)))
            {
                StatementParser declaration = new StatementParser(this.member, this.compilationUnit, this);
                declaration.ReadDeclaration();
                this.Statements.Add(declaration);
            }
            else
            {
                ExpressionParser2 element = new ExpressionParser2(this.compilationUnit, this);
                element.Parse();
                this.Expressions.Add(element);
            }

            // In and the collection are optional; when present, the collection is added after the
            // element.
            if (this.compilationUnit.NextToken.Equals(LexToken.In))
            {
                this.compilationUnit.Step(LexToken.In);
                ExpressionParser2 collection = new ExpressionParser2(this.compilationUnit, this);
                collection.Parse();
                this.Expressions.Add(collection);
            }

            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
            this.compilationUnit.MatchStatementTerminator();

            VbMethodBlock block = new VbMethodBlock(this.member, this.compilationUnit, this);
            IToken token = this.compilationUnit.NextToken;

            // There is no sharedNextRegion check here: For Each reads only its own Next and never
            // marks enclosing loops.
            while (!token.Equals(LexToken.Next) && !this.IsBlockEnd())
            {
                block.ParseStatement(this.StartRegion);
                token = this.compilationUnit.NextToken;
            }

            this.EndRegion = this.compilationUnit.NextToken.Region;

            if (token.Equals(LexToken.End))
            {
                this.compilationUnit.Step(LexToken.End);
                this.compilationUnit.Step();
            }
            else
            {
                this.compilationUnit.Step(LexToken.Next);
            }

            // A name after Next is parsed and added; only one name is read here.
            if (!this.compilationUnit.IsStatementTerminator())
            {
                ExpressionParser2 nextElement = new ExpressionParser2(this.compilationUnit, this);
                nextElement.Parse();
                this.Expressions.Add(nextElement);
            }

            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.EndRegion);
        }

        /// <summary>Checks whether a token starts a branch statement.</summary>
        /// <param name="token">A token.</param>
        /// <returns>True when the token starts a branch statement.</returns>
        private bool IsBranchStatement(IToken token)
        {
            // The kind test reads the unit's NextToken while the switch reads the value of the
            // token argument; ParseStatement passes its own copy of NextToken, so both refer to
            // the same token on that path.
            if (!IsTokenKind(this.compilationUnit.NextToken.Type, KeywordKind))
            {
                return false;
            }

            // Token values are matched against the six keyword constants declared at the top of
            // the class.
            switch ((int)token.Value)
            {
                case EndKeywordValue:
                case ExitKeywordValue:
                case GoToKeywordValue:
                case ReturnKeywordValue:
                case StopKeywordValue:
                case ContinueKeywordValue:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Reads a branch statement.</summary>
        private void ReadBranchStatement()
        {
            if (!IsTokenKind(this.compilationUnit.NextToken.Type, KeywordKind))
            {
                throw new ParserException("error: branch statement expected", this.compilationUnit);
            }

            // Dispatch by keyword value; a value matching none of the cases leaves the type unset
            // and steps nothing.
            switch ((int)this.compilationUnit.NextToken.Value)
            {
                case GoToKeywordValue:
                    this.ReadGoToStatement();
                    break;
                case ExitKeywordValue:
                    this.ReadExitStatement();
                    break;
                case ContinueKeywordValue:
                    this.ReadContinueStatement();
                    break;
                case ReturnKeywordValue:
                    this.ReadReturnStatement();
                    break;
                // End and Stop carry no operands: the keyword is stepped and the statement is
                // typed as an expression.
                case EndKeywordValue:
                case StopKeywordValue:
                    this.Type = StatementType.Expression;
                    this.compilationUnit.Step();
                    break;
            }

            // ParseStatement returns straight after this method, skipping its own region update
            // and terminator match, so StartRegion is extended to the last token read here
            // instead.
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.StartRegion);

            // The terminator is matched only when the next token's value equals the End or Stop
            // keyword value; otherwise nothing after the branch statement is consumed here.
            object tokenValue = this.compilationUnit.NextToken.Value;
            if (tokenValue != null)
            {
                if (ExpressionMatcher.AreEqual(tokenValue, EndKeywordValue) || ExpressionMatcher.AreEqual(tokenValue, StopKeywordValue))
                {
                    this.compilationUnit.MatchStatementTerminator();
                }
            }
        }

        /// <summary>Reads a return statement.</summary>
        private void ReadReturnStatement()
        {
            this.commentCount++;
            this.Type = StatementType.Return;

            this.compilationUnit.Step(LexToken.Return);

            // A bare Return at a terminator has no expression.
            if (!this.compilationUnit.IsStatementTerminator())
            {
                // The condition groups as "not anonymous, or next is neither ) nor ,". In an
                // anonymous method, a Return directly followed by a close parenthesis or comma
                // adds no expression and leaves that token for the enclosing expression; outside
                // anonymous methods the expression is always parsed.
                if (!(this.Member is IAnonymousMethod) || !this.compilationUnit.NextToken.Equals(LexToken.CloseParenthesis) && !this.compilationUnit.NextToken.Equals(LexToken.Comma))
                {
                    ExpressionParser2 expression = new ExpressionParser2(this.compilationUnit, this);
                    expression.Parse();
                    this.Expressions.Add(expression);
                }
            }
        }

        /// <summary>Reads a resume statement.</summary>
        private void ReadResumeStatement()
        {
            this.commentCount++;
            this.Type = StatementType.Resume;

            this.compilationUnit.Step(LexToken.Resume);

            // Resume Next is stepped without storing anything.
            if (this.compilationUnit.NextToken.Equals(LexToken.Next))
            {
                this.compilationUnit.Step(LexToken.Next);
                return;
            }

            // An identifier-kind token after Resume is parsed as a label expression; otherwise the
            // statement ends with no expression.
            if (IsTokenKind(this.compilationUnit.NextToken.Type, IdentifierKind))
            {
                ExpressionParser2 label = new ExpressionParser2(this.compilationUnit, this);
                label.Parse();
                this.Expressions.Add(label);
            }
        }

        /// <summary>Reads a throw statement.</summary>
        private void ReadThrowStatement()
        {
            this.commentCount++;
            this.Type = StatementType.Throw;

            this.compilationUnit.Step(LexToken.Throw);

            // A Throw followed directly by a statement-end token has no expression. ParseStatement
            // returns right after this method, so StartRegion is extended here.
            if (!IsTokenKind(this.compilationUnit.NextToken.Type, StatementEndKind))
            {
                ExpressionParser2 expression = new ExpressionParser2(this.compilationUnit, this);
                expression.Parse();
                this.Expressions.Add(expression);
            }

            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.StartRegion);
        }

        /// <summary>Reads a try statement.</summary>
        private void ReadTryStatement()
        {
            this.commentCount++;
            this.Type = StatementType.Try;
            this.headerRegion = this.StartRegion.Clone();

            this.compilationUnit.Step(LexToken.Try);
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
            this.compilationUnit.MatchStatementTerminator();

            VbMethodBlock block = new VbMethodBlock(this.member, this.compilationUnit, this);
            IToken token = this.compilationUnit.NextToken;

            // The Try body ends at the first Catch, Finally, End Try or block end.
            while (!token.Equals(LexToken.Catch) && !token.Equals(LexToken.Finally) && !(token.Equals(LexToken.End) && this.compilationUnit.LookUpToken(1).Equals(LexToken.Try)) && !this.IsBlockEnd())
            {
                block.ParseStatement(this.StartRegion);
                token = this.compilationUnit.NextToken;
            }

            // Each pass reads one Catch clause as a child; that clause's body stops at the next
            // Catch, so the loop advances clause by clause until Finally, End Try or a block end.
            while (!token.Equals(LexToken.Finally) && !(token.Equals(LexToken.End) && this.compilationUnit.LookUpToken(1).Equals(LexToken.Try)) && !this.IsBlockEnd())
            {
                StatementParser catchStatement = new StatementParser(this.member, this.compilationUnit, this);
                catchStatement.ReadCatchStatement();
                this.Statements.Add(catchStatement);
                token = this.compilationUnit.NextToken;
            }

            // Finally, when present, is read after all Catch clauses; End Try then closes the
            // statement and EndRegion is extended to the Try token.
            if (token.Equals(LexToken.Finally))
            {
                StatementParser finallyStatement = new StatementParser(this.member, this.compilationUnit, this);
                finallyStatement.ReadFinallyStatement();
                this.Statements.Add(finallyStatement);
            }

            this.EndRegion = this.compilationUnit.NextToken.Region;
            this.compilationUnit.Step(LexToken.End);
            this.compilationUnit.Step();
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.EndRegion);
        }

        /// <summary>Reads a catch statement.</summary>
        private void ReadCatchStatement()
        {
            this.commentCount++;
            this.Type = StatementType.Catch;
            this.headerRegion = this.StartRegion.Clone();

            this.compilationUnit.Step(LexToken.Catch);

            IToken token = this.compilationUnit.NextToken;
            // "Catch ex As Exception" is read as a variable declaration through this Catch parser
            // itself, not a child; "Catch ex" is read as an expression; a bare Catch reads
            // neither.
            if (IsTokenKind(token.Type, IdentifierKind) && this.compilationUnit.LookUpToken(1).Equals(LexToken.As))
            {
                this.ReadVariableDeclaration();
            }
            else if (IsTokenKind(token.Type, IdentifierKind))
            {
                ExpressionParser2 variable = new ExpressionParser2(this.compilationUnit, this);
                variable.Parse();
                this.Expressions.Add(variable);
            }

            // A When filter is added as the last header expression.
            if (this.compilationUnit.NextToken.Equals(LexToken.When))
            {
                this.compilationUnit.Step(LexToken.When);
                ExpressionParser2 filter = new ExpressionParser2(this.compilationUnit, this);
                filter.Parse();
                this.Expressions.Add(filter);
            }

            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
            this.compilationUnit.MatchStatementTerminator();

            // As in ReadIfStatement, the body goes under a separate Block child, which is added to
            // Statements only after the body has been read.
            StatementParser bodyStatement = new StatementParser(this.member, this.compilationUnit, this);
            VbMethodBlock block = new VbMethodBlock(this.member, this.compilationUnit, bodyStatement);
            token = this.compilationUnit.NextToken;

            while (!token.Equals(LexToken.Catch) && !token.Equals(LexToken.Finally) && !(token.Equals(LexToken.End) && this.compilationUnit.LookUpToken(1).Equals(LexToken.Try)) && !this.IsBlockEnd())
            {
                block.ParseStatement(this.StartRegion);
                token = this.compilationUnit.NextToken;
            }

            this.Statements.Add(bodyStatement);

            this.StartRegion.EndColumn = this.compilationUnit.NextToken.Region.StartColumn;
            this.StartRegion.EndLine = this.compilationUnit.NextToken.Region.EndLine;
        }

        /// <summary>Reads a finally statement.</summary>
        private void ReadFinallyStatement()
        {
            this.commentCount++;
            this.Type = StatementType.Finally;
            this.headerRegion = this.StartRegion.Clone();

            this.compilationUnit.Step(LexToken.Finally);
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
            this.compilationUnit.MatchStatementTerminator();

            VbMethodBlock block = new VbMethodBlock(this.member, this.compilationUnit, this);
            IToken token = this.compilationUnit.NextToken;

            // A Finally body ends only at End Try or a block end.
            while (!(token.Equals(LexToken.End) && this.compilationUnit.LookUpToken(1).Equals(LexToken.Try)) && !this.IsBlockEnd())
            {
                block.ParseStatement(this.StartRegion);
                token = this.compilationUnit.NextToken;
            }

            this.StartRegion.EndColumn = this.compilationUnit.NextToken.Region.StartColumn;
            this.StartRegion.EndLine = this.compilationUnit.NextToken.Region.EndLine;
        }

        /// <summary>Reads an error statement.</summary>
        private void ReadErrorStatement()
        {
            this.commentCount++;
            this.Type = StatementType.Expression;

            // Error takes one expression, as in "Error 5", and is typed as an expression
            // statement.
            this.compilationUnit.Step(LexToken.Error);

            ExpressionParser2 expression = new ExpressionParser2(this.compilationUnit, this);
            expression.Parse();
            this.Expressions.Add(expression);
        }

        /// <summary>Reads an on error statement.</summary>
        private void ReadOnErrorStatement()
        {
            this.commentCount++;
            this.Type = StatementType.OnError;

            this.compilationUnit.Step(LexToken.On);
            this.compilationUnit.Step(LexToken.Error);

            // "On Error GoTo target" stores whatever follows GoTo as one parsed expression.
            if (this.compilationUnit.NextToken.Equals(LexToken.GoTo))
            {
                this.compilationUnit.Step(LexToken.GoTo);
                ExpressionParser2 target = new ExpressionParser2(this.compilationUnit, this);
                target.Parse();
                this.Expressions.Add(target);
                return;
            }

            // "On Error Resume Next" requires both Resume and Next and stores nothing.
            if (this.compilationUnit.NextToken.Equals(LexToken.Resume))
            {
                this.compilationUnit.Step(LexToken.Resume);
                this.compilationUnit.Step(LexToken.Next);
                return;
            }

            // Any other form after On Error raises a ParserException.
            throw new ParserException("error: jump statement expected", this.compilationUnit);
        }

        /// <summary>Reads a go to statement.</summary>
        private void ReadGoToStatement()
        {
            this.commentCount++;
            this.Type = StatementType.GoTo;

            this.compilationUnit.Step(LexToken.GoTo);

            // The label may be an identifier or a literal, as in "GoTo 100"; it is stepped over
            // and not stored.
            if (IsTokenKind(this.compilationUnit.NextToken.Type, IdentifierKind) || this.compilationUnit.NextToken.IsLiteral())
            {
                this.compilationUnit.Step();
                return;
            }

            throw new ParserException("error: jump statement expected", this.compilationUnit);
        }

        /// <summary>Reads an exit statement.</summary>
        private void ReadExitStatement()
        {
            this.commentCount++;
            this.Type = StatementType.Break;

            this.compilationUnit.Step(LexToken.Exit);

            IToken token = this.compilationUnit.NextToken;
            // Exit accepts eight block keywords; the keyword is stepped and not stored, so "Exit
            // For" and "Exit Sub" give the same Break statement.
            if (token.Equals(LexToken.Do) || token.Equals(LexToken.For) || token.Equals(LexToken.While) || token.Equals(LexToken.Select) || token.Equals(LexToken.Function) || token.Equals(LexToken.Sub) || token.Equals(LexToken.Property) || token.Equals(LexToken.Try))
            {
                this.compilationUnit.Step();
                return;
            }

            throw new ParserException("error: identifier or keyword expected", this.compilationUnit);
        }

        /// <summary>Reads a continue statement.</summary>
        private void ReadContinueStatement()
        {
            this.commentCount++;
            this.Type = StatementType.Continue;

            this.compilationUnit.Step(LexToken.Continue);

            IToken token = this.compilationUnit.NextToken;
            // Continue accepts only Do, For or While; anything else raises a ParserException.
            if (token.Equals(LexToken.Do) || token.Equals(LexToken.For) || token.Equals(LexToken.While))
            {
                this.compilationUnit.Step();
                return;
            }

            throw new ParserException("error: identifier or keyword expected", this.compilationUnit);
        }

        /// <summary>Reads a redim statement.</summary>
        private void ReadReDimStatement()
        {
            this.commentCount++;
            this.Type = StatementType.Expression;

            this.compilationUnit.Step(LexToken.ReDim);

            // Preserve is optional and not recorded.
            if (this.compilationUnit.NextToken.Equals(LexToken.Preserve))
            {
                this.compilationUnit.Step(LexToken.Preserve);
            }

            ExpressionParser2 expression = new ExpressionParser2(this.compilationUnit, this);
            expression.Parse();
            this.Expressions.Add(expression);

            // Each comma-separated operand becomes its own expression; "ReDim a(5), b(3)" gives
            // two.
            while (this.compilationUnit.NextToken.Equals(LexToken.Comma))
            {
                this.compilationUnit.Step(LexToken.Comma);
                ExpressionParser2 nextExpression = new ExpressionParser2(this.compilationUnit, this);
                nextExpression.Parse();
                this.Expressions.Add(nextExpression);
            }
        }

        /// <summary>Reads an erase statement.</summary>
        private void ReadEraseStatement()
        {
            this.commentCount++;
            this.Type = StatementType.Expression;

            this.compilationUnit.Step(LexToken.Erase);

            ExpressionParser2 expression = new ExpressionParser2(this.compilationUnit, this);
            expression.Parse();
            this.Expressions.Add(expression);

            while (this.compilationUnit.NextToken.Equals(LexToken.Comma))
            {
                this.compilationUnit.Step(LexToken.Comma);
                ExpressionParser2 nextExpression = new ExpressionParser2(this.compilationUnit, this);
                nextExpression.Parse();
                this.Expressions.Add(nextExpression);
            }
        }

        /// <summary>Reads a with statement.</summary>
        private void ReadWithStatement()
        {
            this.commentCount++;
            this.Type = StatementType.With;
            this.headerRegion = this.StartRegion.Clone();

            this.compilationUnit.Step(LexToken.With);

            ExpressionParser2 expression = new ExpressionParser2(this.compilationUnit, this);
            expression.Parse();
            this.Expressions.Add(expression);
            // The With expression is added to the unit's WithExpressions list before the body is
            // parsed, so it is in that list while the body's statements are read.
            ExpressionListHelper.Add(this.compilationUnit.WithExpressions, expression);

            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
            this.compilationUnit.MatchStatementTerminator();

            VbMethodBlock block = new VbMethodBlock(this.member, this.compilationUnit, this);
            IToken token = this.compilationUnit.NextToken;

            while (!(token.Equals(LexToken.End) && this.compilationUnit.LookUpToken(1).Equals(LexToken.With)) && !this.IsBlockEnd())
            {
                block.ParseStatement(this.StartRegion);
                token = this.compilationUnit.NextToken;
            }

            // After the body, Pop is called on WithExpressions when the list is not empty, pairing
            // with the Add above across nested With blocks.
            if (ListCounter.Count(this.compilationUnit.WithExpressions) > 0)
            {
                ListItemAccessor.Pop(this.compilationUnit.WithExpressions);
            }

            this.EndRegion = this.compilationUnit.NextToken.Region;
            this.compilationUnit.Step(LexToken.End);
            this.compilationUnit.Step();
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.EndRegion);
        }

        /// <summary>Reads a sync lock statement.</summary>
        private void ReadSyncLockStatement()
        {
            this.commentCount++;
            // SyncLock maps to the Lock type and follows the same header, body and End pair steps
            // as ReadWithStatement, without the WithExpressions handling.
            this.Type = StatementType.Lock;
            this.headerRegion = this.StartRegion.Clone();

            this.compilationUnit.Step(LexToken.SyncLock);

            ExpressionParser2 expression = new ExpressionParser2(this.compilationUnit, this);
            expression.Parse();
            this.Expressions.Add(expression);

            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
            this.compilationUnit.MatchStatementTerminator();

            VbMethodBlock block = new VbMethodBlock(this.member, this.compilationUnit, this);
            IToken token = this.compilationUnit.NextToken;

            while (!(token.Equals(LexToken.End) && this.compilationUnit.LookUpToken(1).Equals(LexToken.SyncLock)) && !this.IsBlockEnd())
            {
                block.ParseStatement(this.StartRegion);
                token = this.compilationUnit.NextToken;
            }

            this.EndRegion = this.compilationUnit.NextToken.Region;
            this.compilationUnit.Step(LexToken.End);
            this.compilationUnit.Step();
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.EndRegion);
        }

        /// <summary>Reads a raise event, add handler or remove handler statement.</summary>
        private void ReadEventStatement()
        {
            this.commentCount++;
            this.Type = StatementType.Expression;

            // eventExpression is used only on the RaiseEvent path.
            ExpressionParser2 eventExpression = new ExpressionParser2(this.compilationUnit, this);

            // RaiseEvent reads the event name with ParseIdentifier and, when an open parenthesis
            // follows, its arguments as a second expression.
            if (this.compilationUnit.NextToken.Equals(LexToken.RaiseEvent))
            {
                this.compilationUnit.Step(LexToken.RaiseEvent);
                eventExpression.ParseIdentifier();
                this.Expressions.Add(eventExpression);

                if (this.compilationUnit.NextToken.Equals(LexToken.OpenParenthesis))
                {
                    ExpressionParser2 arguments = new ExpressionParser2(this.compilationUnit, this);
                    arguments.ParseArguments();
                    this.Expressions.Add(arguments);
                    return;
                }
            }
            else
            {
                // AddHandler and RemoveHandler both store two expressions, the event and then the
                // handler, with a required comma between them.
                if (this.compilationUnit.NextToken.Equals(LexToken.AddHandler))
                {
                    this.compilationUnit.Step(LexToken.AddHandler);

                    ExpressionParser2 addedEvent = new ExpressionParser2(this.compilationUnit, this);
                    addedEvent.Parse();
                    this.Expressions.Add(addedEvent);

                    this.compilationUnit.Step(LexToken.Comma);

                    ExpressionParser2 addedHandler = new ExpressionParser2(this.compilationUnit, this);
                    addedHandler.Parse();
                    this.Expressions.Add(addedHandler);
                    return;
                }

                // Reached for anything that is neither RaiseEvent nor AddHandler; ParseStatement
                // calls this method only for the three event keywords, so this step handles
                // RemoveHandler.
                this.compilationUnit.Step(LexToken.RemoveHandler);

                ExpressionParser2 removedEvent = new ExpressionParser2(this.compilationUnit, this);
                removedEvent.Parse();
                this.Expressions.Add(removedEvent);

                this.compilationUnit.Step(LexToken.Comma);

                ExpressionParser2 removedHandler = new ExpressionParser2(this.compilationUnit, this);
                removedHandler.Parse();
                this.Expressions.Add(removedHandler);
            }
        }

        /// <summary>Reads a call statement.</summary>
        private void ReadCallStatement()
        {
            this.commentCount++;
            this.Type = StatementType.Expression;

            // Call is optional; the call expression is read the same way either way.
            if (this.compilationUnit.NextToken.Equals(LexToken.Call))
            {
                this.compilationUnit.Step(LexToken.Call);
            }

            ExpressionParser2 expression = new ExpressionParser2(this.compilationUnit, this);
            expression.Parse();
            this.Expressions.Add(expression);
        }

        /// <summary>Reads a using statement.</summary>
        private void ReadUsingStatement()
        {
            this.commentCount++;
            this.Type = StatementType.Using;

            this.compilationUnit.Step(LexToken.Using);

            // Three forms: "Using Await ..." is read with ParseAwait; a name, identifier or
            // keyword kind, followed by As, comma or = is read as a variable declaration, as in
            // "Using r As New T" or "Using a = x, b = y"; anything else is read as a resource
            // expression.
            if (this.compilationUnit.NextToken.Equals(LexToken.Await))
            {
                ExpressionParser2 awaitExpression = new ExpressionParser2(this.compilationUnit, this);
                awaitExpression.ParseAwait();
                this.Expressions.Add(awaitExpression);
            }
            else if ((IsTokenKind(this.compilationUnit.NextToken.Type, IdentifierKind) || IsTokenKind(this.compilationUnit.NextToken.Type, KeywordKind)) && (this.compilationUnit.LookUpToken(1).Equals(LexToken.As) || this.compilationUnit.LookUpToken(1).Equals(LexToken.Comma) || this.compilationUnit.LookUpToken(1).Equals(LexToken.Assign)))
            {
                this.ReadVariableDeclaration();
            }
            else
            {
                ExpressionParser2 resource = new ExpressionParser2(this.compilationUnit, this);
                resource.Parse();
                this.Expressions.Add(resource);
            }

            this.compilationUnit.MatchStatementTerminator();

            StatementParser bodyStatement = new StatementParser(this.member, this.compilationUnit, this);
            VbMethodBlock block = new VbMethodBlock(this.member, this.compilationUnit, bodyStatement);

            // The body runs until IsBlockEnd, which is true for End Using as well as End Sub, End
            // Function and the other pairs it lists, or for end of file.
            while (!this.IsBlockEnd())
            {
                block.ParseStatement(this.StartRegion);
            }

            this.Statements.Add(bodyStatement);
            // End and the token after it are stepped; no EndRegion is recorded for Using.
            this.compilationUnit.Step(LexToken.End);
            this.compilationUnit.Step();
        }

        /// <summary>Reads an await statement.</summary>
        private void ReadAwaitStatement()
        {
            this.commentCount++;
            this.Type = StatementType.Await;

            this.compilationUnit.Step(LexToken.Await);

            ExpressionParser2 expression = new ExpressionParser2(this.compilationUnit, this);
            expression.Parse();
            // The type is set to Await after Parse, overriding whatever type Parse gave the
            // expression.
            expression.ExpressionType = ExpressionType.Await;
            this.Expressions.Add(expression);

            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.StartRegion);
            this.compilationUnit.MatchStatementTerminator();
        }

        /// <summary>Reads a yield statement.</summary>
        private void ReadYieldStatement()
        {
            this.commentCount++;
            this.Type = StatementType.Yield;

            this.compilationUnit.Step(LexToken.Yield);

            ExpressionParser2 expression = new ExpressionParser2(this.compilationUnit, this);
            expression.Parse();
            this.Expressions.Add(expression);

            this.compilationUnit.MatchStatementTerminator();
        }

        /// <summary>Reads a declaration.</summary>
        private void ReadDeclaration()
        {
            this.commentCount++;
            this.Type = StatementType.VariableDeclaration;

            // Const goes to EmptyStatementParser and everything else, including Dim and Static, to
            // AnonymousStatementParser; both get this parser as parent, and the type is
            // VariableDeclaration in either case.
            if (this.compilationUnit.NextToken.Equals(LexToken.Const))
            {
                this.ReadConstantDeclaration();
                return;
            }

            this.ReadVariableDeclaration();
        }

        /// <summary>Reads a constant declaration.</summary>
        private void ReadConstantDeclaration()
        {
            EmptyStatementParser parser = new EmptyStatementParser(this.compilationUnit, this.member, this);
            parser.ParseStatement();
        }

        /// <summary>Reads a variable declaration.</summary>
        private void ReadVariableDeclaration()
        {
            AnonymousStatementParser parser = new AnonymousStatementParser(this.compilationUnit, this.member, this);
            parser.ParseStatement();
        }

        /// <summary>Checks whether the next token starts a declaration.</summary>
        /// <returns>True when the next token starts a declaration.</returns>
        private bool IsDeclaration()
        {
            IToken token = this.compilationUnit.NextToken;
            // Dim, Static and Const start a declaration; inline declarations in For, For Each,
            // Catch and Using are detected by their own lookahead instead.
            return token.Equals(LexToken.Dim) || token.Equals(LexToken.Static) || token.Equals(LexToken.Const);
        }

        /// <summary>Reads a statement.</summary>
        internal void ParseStatement()
        {
            IToken token = this.compilationUnit.NextToken;

            if (token.Equals(LexToken.ScriptTag))
            {
                ParserBase parserBase = this.compilationUnit as ParserBase;
                // A script tag is handled before the statement: when the unit, as a ParserBase,
                // has a parser, ProcessTag is called on it with this parser and the tag's region,
                // the start token is cleared, the terminator matched and token refreshed to what
                // follows.
                if (parserBase.GetParser() != null)
                {
                    ((PageParser)parserBase.GetParser()).ProcessTag(null, this, token.Region);
                    this.compilationUnit.TokenList.SetStartToken(null);
                    this.compilationUnit.MatchStatementTerminator();
                    token = this.compilationUnit.NextToken;
                }
            }

            // The label check comes first: an identifier or literal followed by a colon, as in
            // "Retry:" or "10:", is stepped over, and the call then goes straight to the region
            // update and terminator match below.
            if ((IsTokenKind(this.compilationUnit.NextToken.Type, IdentifierKind) || this.compilationUnit.NextToken.IsLiteral()) && this.compilationUnit.LookUpToken(1).Equals(LexToken.Colon))
            {
                this.compilationUnit.Step();
                this.compilationUnit.Step(LexToken.Colon);
            }
            else if (this.IsDeclaration())
            {
                this.ReadDeclaration();
            }
            else if (this.IsBranchStatement(token))
            {
                // Branch statements return early because ReadBranchStatement does its own region
                // update and conditional terminator match.
                this.ReadBranchStatement();
                return;
            }
            else if (token.Equals(LexToken.If))
            {
                this.ReadIfStatement();
            }
            else if (token.Equals(LexToken.RaiseEvent) || token.Equals(LexToken.AddHandler) || token.Equals(LexToken.RemoveHandler))
            {
                this.ReadEventStatement();
            }
            else if (token.Equals(LexToken.Throw))
            {
                // Throw returns early as well: ReadThrowStatement extends StartRegion itself, and
                // no terminator is matched for it here.
                this.ReadThrowStatement();
                return;
            }
            else if (token.Equals(LexToken.Try))
            {
                this.ReadTryStatement();
            }
            else if (token.Equals(LexToken.For) && this.compilationUnit.LookUpToken(1).Equals(LexToken.Each))
            {
                // This For Each test must come before the plain For test, or "For Each" would be
                // read as a For loop.
                this.ReadForEachStatement();
            }
            else if (token.Equals(LexToken.For))
            {
                this.ReadForStatement();
            }
            else if (token.Equals(LexToken.With))
            {
                this.ReadWithStatement();
            }
            else if (token.Equals(LexToken.Select))
            {
                this.ReadSelectStatement();
            }
            else if (token.Equals(LexToken.While))
            {
                this.ReadWhileStatement();
            }
            else if (token.Equals(LexToken.Do))
            {
                this.ReadDoStatement();
            }
            else if (token.Equals(LexToken.Call))
            {
                this.ReadCallStatement();
            }
            else if (token.Equals(LexToken.SyncLock))
            {
                this.ReadSyncLockStatement();
            }
            else if (token.Equals(LexToken.Error))
            {
                this.ReadErrorStatement();
            }
            else if (token.Equals(LexToken.On))
            {
                this.ReadOnErrorStatement();
            }
            else if (token.Equals(LexToken.Resume))
            {
                this.ReadResumeStatement();
            }
            else if (token.Equals(LexToken.ReDim))
            {
                this.ReadReDimStatement();
            }
            else if (token.Equals(LexToken.Erase))
            {
                this.ReadEraseStatement();
            }
            else if (token.Equals(LexToken.Using))
            {
                this.ReadUsingStatement();
            }
            else if (token.Equals(LexToken.Await))
            {
                this.ReadAwaitStatement();
            }
            else if (token.Equals(LexToken.Yield))
            {
                this.ReadYieldStatement();
            }
            else
            {
                // Anything unmatched is an expression statement, retyped to Assignment when the
                // parsed expression is an assignment, as in "x = 1"; a call such as "Foo()" stays
                // Expression.
                this.Type = StatementType.Expression;
                ExpressionParser2 expression = new ExpressionParser2(this.compilationUnit, this);
                expression.Parse();
                this.Expressions.Add(expression);
                if (expression.ExpressionType.Equals(ExpressionType.Assignment))
                {
                    this.Type = StatementType.Assignment;
                }

                this.commentCount++;
            }

            // Every path that does not return early ends here: StartRegion is extended to the last
            // token read.
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.StartRegion);
            // The terminator is matched unless the member is an anonymous method whose
            // ParentMember is a field; a null member still has its terminator matched.
            if (this.member == null || !(this.member is IAnonymousMethod) || !(((IAnonymousMethod)this.member).ParentMember is IField))
            {
                this.compilationUnit.MatchStatementTerminator();
            }
        }

        /// <summary>Checks whether the next tokens end the enclosing block.</summary>
        /// <returns>True when the enclosing block ends.</returns>
        private bool IsBlockEnd()
        {
            // followingToken is read before the checks and used only in the End case.
            IToken followingToken = this.compilationUnit.LookUpToken(1);

            // End of input ends every block, so body loops stop instead of reading past the last
            // token.
            if (IsTokenKind(this.compilationUnit.NextToken.Type, EndOfFileKind))
            {
                return true;
            }

            if (!this.compilationUnit.NextToken.Equals(LexToken.End))
            {
                return false;
            }

            // Only End followed by Function, Sub, Get, Set, Operator, Event, Using or Module
            // counts. Example: "End Sub" returns true and "End If" returns false, so each body
            // loop checks its own closing pair, such as End If, separately.
            return followingToken.Equals(LexToken.Function)
                || followingToken.Equals(LexToken.Sub)
                || followingToken.Equals(LexToken.Get)
                || followingToken.Equals(LexToken.Set)
                || followingToken.Equals(LexToken.Operator)
                || followingToken.Equals(LexToken.Event)
                || followingToken.Equals(LexToken.Using)
                || followingToken.Equals(LexToken.Module);
        }
    }
}
