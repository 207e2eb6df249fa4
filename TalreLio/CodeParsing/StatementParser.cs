/*
 * Builds one node of a statement tree from a shared token stream. Each instance is created with
 * its owner member, the compilation unit and its parent. ParseStatement then looks at the next
 * token and dispatches to one Parse method, which sets the statement kind and records regions.
 * Each Parse method steps through the header tokens and stores expressions in Expressions and
 * nested StatementParser nodes in Statements. Compound statements hand their bodies to
 * BlockParser3 and loop until a closing token pair or IsBlockEnd stops them. Every node and every
 * ExpressionNode2 advances the same cursor in compilationUnit, so the order of calls fixes which
 * tokens each node owns.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// One class serves as the parser and as the parsed node. A fresh instance is made for each
    /// statement, each clause such as an else-if, case or catch, and each body container. It is
    /// then filled by exactly one of its Parse methods.
    /// </summary>
    internal sealed class StatementParser : StatementBase
    {
        /// <summary>
        /// The token cursor shared with the parent, the children, the ExpressionNode2 instances and
        /// the BlockParser3 instances. Stepping it anywhere moves it for all of them, so nothing
        /// here backtracks except the single rewind in ParseIf.
        /// </summary>
        private ICompilationUnit compilationUnit;

        /// <summary>
        /// Set on a For loop whose Next an inner For's Next line read along with its own, as in
        /// "Next j, i": the region of that shared Next.
        /// </summary>
        private IRegion sharedNextRegion;

        /// <summary>
        /// The node's sourceRegion is taken from the token the cursor is about to read, so the
        /// region starts at the statement's first token. The kind starts as Block and stays Block
        /// unless a Parse method replaces it.
        /// </summary>
        public StatementParser(IMember member, ICompilationUnit tokenList, IStatement parent)
        {
            StatementParser ltStatement = this;
            IRegion ltRegion;
            // At the end of the token stream there is no next token, so sourceRegion is null. The
            // Parse methods that call sourceRegion.Clone() would then fail, so they must only be
            // reached while tokens remain.
            if (tokenList.NextToken == null)
            {
                ltRegion = null;
            }
            else
            {
                ltRegion = tokenList.NextToken.Region;
            }
            // The constructor assigns sourceRegion through a local alias of this. The effect is
            // the same as assigning the field directly.
            ltStatement.sourceRegion = ltRegion;
            this.ownerMember = member;
            this.compilationUnit = tokenList;
            this.parentStatement = parent;
            // A node that no Parse method touches keeps this kind. The body containers created in
            // ParseIf, ParseCatch and ParseUsing are such nodes, and so is a statement that
            // ParseStatement read only as a label.
            this.statementKind = StatementType.Block;
        }

        /// <summary>
        /// Parses a statement that ParseStatement started at KeywordCode58. It ends in one of four
        /// ways: an early exit after SeparatorCode3, a rewind that reparses from the start token, a
        /// single-line form marked LineIf, or a block form with else-if, else and closing-token
        /// handling. The condition and any extra comma-separated expressions go into Expressions,
        /// in source order.
        /// </summary>
        private void ParseIf()
        {
            this.statementCount++;
            IToken ltStartToken = this.compilationUnit.NextToken;
            // The start token is recorded here so the branch below can rewind the cursor to it.
            // That branch reparses the whole construct as an ordinary expression.
            this.compilationUnit.SetStartToken(ltStartToken);
            this.statementKind = StatementType.If;
            this.startRegion = this.sourceRegion.Clone();
            this.compilationUnit.Step(Token.KeywordCode58);
            ExpressionNode2 ltCondition = new ExpressionNode2(this.compilationUnit, this);
            ltCondition.ParseExpression();
            this.Expressions.Add(ltCondition);
            // Additional expressions after the condition, separated by SeparatorCode5, are added
            // to Expressions in order. For "c, a, b" the list becomes c, a, b.
            while (this.compilationUnit.NextToken.Equals(Token.SeparatorCode5))
            {
                this.compilationUnit.Step(Token.SeparatorCode5);
                ExpressionNode2 ltArgument = new ExpressionNode2(this.compilationUnit, this);
                ltArgument.ParseExpression();
                this.Expressions.Add(ltArgument);
            }
            // When SeparatorCode3 follows the expressions, it is consumed and the method returns
            // at once. No body, no closing token and no end region are recorded for that node.
            while (this.compilationUnit.NextToken.Equals(Token.SeparatorCode3))
            {
                this.compilationUnit.Step(Token.SeparatorCode3);
                return;
            }
            // If the token just consumed was SeparatorCode5, the cursor is rewound to the start
            // token and everything is reparsed as one expression. The node keeps the expressions
            // it already added, and the new one is appended after them.
            if (this.compilationUnit.CurrentToken.Equals(Token.SeparatorCode5))
            {
                this.compilationUnit.SetStartToken(ltStartToken);
                ExpressionNode2 ltExpression = new ExpressionNode2(this.compilationUnit, this);
                ltExpression.ParseExpression();
                this.Expressions.Add(ltExpression);
                return;
            }
            // KeywordCode118 marks the end of the header, and the header region is stretched to
            // it. If more tokens follow on the same statement, the single-line form is used.
            // Otherwise the code falls through to the block form.
            if (this.compilationUnit.NextToken.Equals(Token.KeywordCode118))
            {
                this.compilationUnit.Step(Token.KeywordCode118);
                this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.startRegion);
                if (!this.compilationUnit.IsStatementTerminator())
                {
                    this.statementKind = StatementType.LineIf;
                    // In the single-line form, child statements are parsed one after another until
                    // a statement terminator or KeywordCode39. The loop also stops early when the
                    // token just consumed has type 12.
                    while (!this.compilationUnit.IsStatementTerminator() && !this.compilationUnit.NextToken.Equals(Token.KeywordCode39))
                    {
                        int ltPreviousType = this.compilationUnit.LookUpToken(-1).Type;
                        if (ltPreviousType == 12)
                        {
                            break;
                        }
                        StatementParser ltChild = new StatementParser(this.ownerMember, this.compilationUnit, this);
                        ltChild.ParseStatement();
                        this.Statements.Add(ltChild);
                    }
                    // An optional KeywordCode39 divides the single-line form into two runs of
                    // statements. Both runs are appended to the same Statements list, so the list
                    // alone does not show where the split was.
                    if (this.compilationUnit.NextToken.Equals(Token.KeywordCode39))
                    {
                        this.compilationUnit.Step(Token.KeywordCode39);
                    }
                    // The second run of child statements has the same stop rules as the first run,
                    // except that KeywordCode39 no longer ends it.
                    while (!this.compilationUnit.IsStatementTerminator())
                    {
                        int ltPreviousType = this.compilationUnit.LookUpToken(-1).Type;
                        if (ltPreviousType == 12)
                        {
                            break;
                        }
                        StatementParser ltChild = new StatementParser(this.ownerMember, this.compilationUnit, this);
                        ltChild.ParseStatement();
                        this.Statements.Add(ltChild);
                    }
                    return;
                }
            }
            // Block form: the header line must end with a terminator. The body then goes into an
            // extra child node of kind Block, built by BlockParser3. That node becomes
            // Statements[0], and each else-if and else clause is added after it.
            this.compilationUnit.MatchStatementTerminator();
            StatementParser ltBlockStatement = new StatementParser(this.ownerMember, this.compilationUnit, this);
            BlockParser3 ltBlock = new BlockParser3(this.ownerMember, this.compilationUnit, ltBlockStatement);
            IToken ltNext = this.compilationUnit.NextToken;
            // The body ends at KeywordCode39, at KeywordCode40, at KeywordCode41 when
            // KeywordCode58 follows it, or at IsBlockEnd. Checking IsBlockEnd keeps the loop from
            // running past the closing token of an enclosing construct.
            for (; !ltNext.Equals(Token.KeywordCode39) && !ltNext.Equals(Token.KeywordCode40) && (!ltNext.Equals(Token.KeywordCode41) || !this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode58)) && !this.IsBlockEnd(); ltNext = this.compilationUnit.NextToken)
            {
                ltBlock.ParseStatements(this.sourceRegion);
            }
            this.Statements.Add(ltBlockStatement);
            // An else-if clause starts either with KeywordCode40 or with KeywordCode39 directly
            // followed by KeywordCode58 on the same start line. If KeywordCode58 starts a new line
            // after KeywordCode39, the test below treats KeywordCode39 as a plain else, and its
            // body then begins with a new nested statement.
            for (; ltNext.Equals(Token.KeywordCode40) || (ltNext.Equals(Token.KeywordCode39) && this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode58) && ltNext.Region.StartLine == this.compilationUnit.LookUpToken(1).Region.StartLine); ltNext = this.compilationUnit.NextToken)
            {
                StatementParser ltElseIf = new StatementParser(this.ownerMember, this.compilationUnit, this);
                ltElseIf.ParseElseIf();
                this.Statements.Add(ltElseIf);
            }
            // Any KeywordCode39 still pending after the else-if loop becomes a single else clause.
            // It is appended last in Statements.
            if (ltNext.Equals(Token.KeywordCode39))
            {
                StatementParser ltElse = new StatementParser(this.ownerMember, this.compilationUnit, this);
                ltElse.ParseElse();
                this.Statements.Add(ltElse);
            }
            // endRegion starts at the closing token KeywordCode41. The code then steps over that
            // token and the one after it, which is not checked. Finally it stretches endRegion to
            // the end of that second token.
            this.endRegion = this.compilationUnit.NextToken.Region;
            this.compilationUnit.Step(Token.KeywordCode41);
            this.compilationUnit.Step();
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.endRegion);
        }

        /// <summary>
        /// Parses one else-if clause for ParseIf. The clause stores its condition as
        /// Expressions[0], and its body statements are added directly to this node by BlockParser3.
        /// The clause does not consume whatever token ends its body, so the parent ParseIf loop can
        /// read that token next.
        /// </summary>
        private void ParseElseIf()
        {
            this.statementCount++;
            this.statementKind = StatementType.ElseIf;
            this.startRegion = this.sourceRegion.Clone();
            // Two forms lead into an else-if: the single token KeywordCode40, or the pair
            // KeywordCode39 KeywordCode58. These are exactly the forms ParseIf checks before
            // calling this method.
            if (this.compilationUnit.NextToken.Equals(Token.KeywordCode40))
            {
                this.compilationUnit.Step(Token.KeywordCode40);
            }
            else
            {
                this.compilationUnit.Step(Token.KeywordCode39);
                this.compilationUnit.Step(Token.KeywordCode58);
            }
            ExpressionNode2 ltCondition = new ExpressionNode2(this.compilationUnit, this);
            ltCondition.ParseExpression();
            this.Expressions.Add(ltCondition);
            IToken ltNext = this.compilationUnit.NextToken;
            // The KeywordCode118 token is optional here. When it is present, the header region is
            // stretched to include it.
            if (ltNext.Equals(Token.KeywordCode118))
            {
                this.compilationUnit.Step(Token.KeywordCode118);
                this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.startRegion);
            }
            this.compilationUnit.MatchStatementTerminator();
            BlockParser3 ltBlock = new BlockParser3(this.ownerMember, this.compilationUnit, this);
            ltNext = this.compilationUnit.NextToken;
            for (; !ltNext.Equals(Token.KeywordCode39) && !ltNext.Equals(Token.KeywordCode40) && (!ltNext.Equals(Token.KeywordCode41) || !this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode58)) && !this.IsBlockEnd(); ltNext = this.compilationUnit.NextToken)
            {
                ltBlock.ParseStatements(this.sourceRegion);
            }
            // The clause region is cut off where the next clause or closing token begins. It takes
            // that token's start column and its end line, and that token is left unconsumed for
            // the parent.
            this.sourceRegion.EndColumn = this.compilationUnit.NextToken.Region.StartColumn;
            this.sourceRegion.EndLine = this.compilationUnit.NextToken.Region.EndLine;
        }

        /// <summary>
        /// Parses the final else clause. It consumes KeywordCode39 and the line terminator, then
        /// reads the body into this node until it reaches KeywordCode41 followed by KeywordCode58,
        /// or reaches IsBlockEnd.
        /// </summary>
        private void ParseElse()
        {
            this.statementCount++;
            this.statementKind = StatementType.Else;
            this.startRegion = this.sourceRegion.Clone();
            this.compilationUnit.Step(Token.KeywordCode39);
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.startRegion);
            this.compilationUnit.MatchStatementTerminator();
            BlockParser3 ltBlock = new BlockParser3(this.ownerMember, this.compilationUnit, this);
            IToken ltNext = this.compilationUnit.NextToken;
            // Only the closing pair or IsBlockEnd can end an else body. A further KeywordCode39 or
            // KeywordCode40 inside the body is left to the nested statement parsing.
            for (; (!ltNext.Equals(Token.KeywordCode41) || !this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode58)) && !this.IsBlockEnd(); ltNext = this.compilationUnit.NextToken)
            {
                ltBlock.ParseStatements(this.sourceRegion);
            }
            this.sourceRegion.EndColumn = this.compilationUnit.NextToken.Region.StartColumn;
            this.sourceRegion.EndLine = this.compilationUnit.NextToken.Region.EndLine;
        }

        /// <summary>
        /// Parses the statement started by KeywordCode105 and gives it kind Switch. The selector
        /// expression goes into Expressions[0], and each case clause becomes a child in Statements.
        /// The method then consumes the closing KeywordCode41 and the token after it.
        /// </summary>
        private void ParseSelect()
        {
            this.statementCount++;
            this.statementKind = StatementType.Switch;
            this.startRegion = this.sourceRegion.Clone();
            this.compilationUnit.Step(Token.KeywordCode105);
            // A KeywordCode11 right after KeywordCode105 is optional and skipped. This way the
            // selector expression starts at the next token in both spellings.
            if (this.compilationUnit.NextToken.Equals(Token.KeywordCode11))
            {
                this.compilationUnit.Step(Token.KeywordCode11);
            }
            ExpressionNode2 ltExpression = new ExpressionNode2(this.compilationUnit, this);
            ltExpression.ParseExpression();
            this.Expressions.Add(ltExpression);
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.startRegion);
            this.compilationUnit.MatchStatementTerminator();
            IToken ltNext = this.compilationUnit.NextToken;
            // Case clauses are read until one of three things is next: the pair KeywordCode11
            // KeywordCode39 (the catch-all case), the pair KeywordCode41 KeywordCode105, or
            // IsBlockEnd. Each pass creates one ParseCase child.
            for (; (!ltNext.Equals(Token.KeywordCode11) || !this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode39)) && (!ltNext.Equals(Token.KeywordCode41) || !this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode105)) && !this.IsBlockEnd(); ltNext = this.compilationUnit.NextToken)
            {
                StatementParser ltCase = new StatementParser(this.ownerMember, this.compilationUnit, this);
                ltCase.ParseCase();
                this.Statements.Add(ltCase);
            }
            // The catch-all clause is parsed only when KeywordCode11 is directly followed by
            // KeywordCode39. It is always the last child added.
            if (ltNext.Equals(Token.KeywordCode11))
            {
                if (this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode39))
                {
                    StatementParser ltCaseElse = new StatementParser(this.ownerMember, this.compilationUnit, this);
                    ltCaseElse.ParseCaseElse();
                    this.Statements.Add(ltCaseElse);
                }
            }
            this.endRegion = this.compilationUnit.NextToken.Region;
            this.compilationUnit.Step(Token.KeywordCode41);
            this.compilationUnit.Step();
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.endRegion);
        }

        /// <summary>
        /// Parses one case clause. It reads a list of tests up to the line terminator, then the
        /// body statements up to the next case or the closing pair. Every test expression,
        /// including both bounds of a range, is appended to Expressions as a flat list.
        /// </summary>
        private void ParseCase()
        {
            this.statementCount++;
            this.statementKind = StatementType.Case;
            this.startRegion = this.sourceRegion.Clone();
            this.compilationUnit.Step(Token.KeywordCode11);
            while (!this.compilationUnit.IsStatementTerminator())
            {
                // A leading KeywordCode65 before a test is skipped and not recorded. The test that
                // follows is parsed exactly as if that token were absent.
                if (this.compilationUnit.NextToken.Equals(Token.KeywordCode65))
                {
                    this.compilationUnit.Step(Token.KeywordCode65);
                }
                ExpressionNode2 ltExpression = new ExpressionNode2(this.compilationUnit, this);
                // If the test begins with a binary operator token, that operator is consumed and
                // any line ends after it are skipped, before the operand is parsed. The operator
                // itself is not stored in the node. The cast assumes the compilation unit is a
                // VisualBasicParser.
                if (ltExpression.IsBinaryOperatorToken())
                {
                    this.compilationUnit.Step();
                    ((VisualBasicParser)this.compilationUnit).SkipEndOfLines();
                }
                ltExpression.ParseExpression();
                this.Expressions.Add(ltExpression);
                // A range is written as "a KeywordCode120 b" and adds a and b as two consecutive
                // expressions. For "1 KeywordCode120 5, 9" the result is [1, 5, 9]. Nothing in the
                // list marks 1 and 5 as a pair.
                if (this.compilationUnit.NextToken.Equals(Token.KeywordCode120))
                {
                    this.compilationUnit.Step(Token.KeywordCode120);
                    ExpressionNode2 ltUpperBound = new ExpressionNode2(this.compilationUnit, this);
                    ltUpperBound.ParseExpression();
                    this.Expressions.Add(ltUpperBound);
                }
                // A SeparatorCode5 between tests is optional to this loop. Only a statement
                // terminator ends the test list.
                if (this.compilationUnit.NextToken.Equals(Token.SeparatorCode5))
                {
                    this.compilationUnit.Step(Token.SeparatorCode5);
                }
            }
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.startRegion);
            this.compilationUnit.MatchStatementTerminator();
            BlockParser3 ltBlock = new BlockParser3(this.ownerMember, this.compilationUnit, this);
            IToken ltNext = this.compilationUnit.NextToken;
            // The body ends when any KeywordCode11 comes up, which starts the next case or the
            // catch-all. It also ends at KeywordCode41 followed by KeywordCode105, or at
            // IsBlockEnd. The clause region is then cut off at that token, which is left
            // unconsumed.
            for (; !ltNext.Equals(Token.KeywordCode11) && (!ltNext.Equals(Token.KeywordCode11) || !this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode39)) && (!ltNext.Equals(Token.KeywordCode41) || !this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode105)) && !this.IsBlockEnd(); ltNext = this.compilationUnit.NextToken)
            {
                ltBlock.ParseStatements(this.sourceRegion);
            }
            this.sourceRegion.EndColumn = this.compilationUnit.NextToken.Region.StartColumn;
            this.sourceRegion.EndLine = this.compilationUnit.NextToken.Region.EndLine;
        }

        /// <summary>
        /// Parses the catch-all clause (KeywordCode11 KeywordCode39). It uses the same
        /// StatementType.Case as ParseCase but stores no expressions. Its body runs until the
        /// KeywordCode41 KeywordCode105 pair or IsBlockEnd.
        /// </summary>
        private void ParseCaseElse()
        {
            this.statementCount++;
            this.statementKind = StatementType.Case;
            this.startRegion = this.sourceRegion.Clone();
            this.compilationUnit.Step(Token.KeywordCode11);
            this.compilationUnit.Step(Token.KeywordCode39);
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.startRegion);
            this.compilationUnit.MatchStatementTerminator();
            BlockParser3 ltBlock = new BlockParser3(this.ownerMember, this.compilationUnit, this);
            IToken ltNext = this.compilationUnit.NextToken;
            for (; (!ltNext.Equals(Token.KeywordCode41) || !this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode105)) && !this.IsBlockEnd(); ltNext = this.compilationUnit.NextToken)
            {
                ltBlock.ParseStatements(this.sourceRegion);
            }
            this.sourceRegion.EndColumn = this.compilationUnit.NextToken.Region.StartColumn;
            this.sourceRegion.EndLine = this.compilationUnit.NextToken.Region.EndLine;
        }

        /// <summary>
        /// Parses the loop that starts with KeywordCode128. Its condition is Expressions[0] and its
        /// body goes straight into this node. The body ends at KeywordCode41 followed by
        /// KeywordCode128, or at IsBlockEnd. The closing token and the one after it are then
        /// consumed.
        /// </summary>
        private void ParseWhile()
        {
            this.statementCount++;
            this.statementKind = StatementType.While;
            this.startRegion = this.sourceRegion.Clone();
            this.compilationUnit.Step(Token.KeywordCode128);
            ExpressionNode2 ltCondition = new ExpressionNode2(this.compilationUnit, this);
            ltCondition.ParseExpression();
            this.Expressions.Add(ltCondition);
            this.compilationUnit.MatchStatementTerminator();
            BlockParser3 ltBlock = new BlockParser3(this.ownerMember, this.compilationUnit, this);
            IToken ltNext = this.compilationUnit.NextToken;
            for (; (!ltNext.Equals(Token.KeywordCode41) || !this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode128)) && !this.IsBlockEnd(); ltNext = this.compilationUnit.NextToken)
            {
                ltBlock.ParseStatements(this.sourceRegion);
            }
            this.endRegion = this.compilationUnit.NextToken.Region;
            this.compilationUnit.Step(Token.KeywordCode41);
            this.compilationUnit.Step();
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.endRegion);
        }

        /// <summary>
        /// Parses the loop that starts with KeywordCode36. A condition may come after the opening
        /// token, after the closing KeywordCode70, or in both places. Each condition found is
        /// appended to Expressions, so the list alone does not record whether a condition came
        /// before or after the body.
        /// </summary>
        private void ParseDo()
        {
            this.statementCount++;
            this.statementKind = StatementType.Do;
            this.startRegion = this.sourceRegion.Clone();
            this.compilationUnit.Step(Token.KeywordCode36);
            IToken ltNext = this.compilationUnit.NextToken;
            // The loop condition is introduced by either KeywordCode128 or KeywordCode124. Step()
            // with no argument consumes whichever of the two it is, and the choice is not stored.
            if (ltNext.Equals(Token.KeywordCode128) || ltNext.Equals(Token.KeywordCode124))
            {
                this.compilationUnit.Step();
                ExpressionNode2 ltCondition = new ExpressionNode2(this.compilationUnit, this);
                ltCondition.ParseExpression();
                this.Expressions.Add(ltCondition);
            }
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.startRegion);
            this.compilationUnit.MatchStatementTerminator();
            BlockParser3 ltBlock = new BlockParser3(this.ownerMember, this.compilationUnit, this);
            ltNext = this.compilationUnit.NextToken;
            // The body runs until KeywordCode70 or IsBlockEnd. KeywordCode41 pairs that IsBlockEnd
            // does not list are left to the nested statements.
            while (!ltNext.Equals(Token.KeywordCode70) && !this.IsBlockEnd())
            {
                ltBlock.ParseStatements(this.sourceRegion);
                ltNext = this.compilationUnit.NextToken;
            }
            this.endRegion = this.compilationUnit.NextToken.Region;
            // If the body stopped at KeywordCode41, that token and the one after it are consumed
            // together. Otherwise KeywordCode70 is expected at this point.
            if (ltNext.Equals(Token.KeywordCode41))
            {
                this.compilationUnit.Step(Token.KeywordCode41);
                this.compilationUnit.Step();
            }
            else
            {
                this.compilationUnit.Step(Token.KeywordCode70);
            }
            ltNext = this.compilationUnit.NextToken;
            // A trailing condition after the closing token uses the same two introducing tokens as
            // the leading one. The end region is then stretched over it.
            if (ltNext.Equals(Token.KeywordCode128) || ltNext.Equals(Token.KeywordCode124))
            {
                this.compilationUnit.Step();
                ExpressionNode2 ltLoopCondition = new ExpressionNode2(this.compilationUnit, this);
                ltLoopCondition.ParseExpression();
                this.Expressions.Add(ltLoopCondition);
            }
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.endRegion);
        }

        /// <summary>
        /// Parses a counted loop. The control variable, limit and optional step are read first,
        /// then the body. The loop then ends in one of two ways: at its own closing KeywordCode80
        /// (or a KeywordCode41 pair), or because a nested loop's closing line also named this loop,
        /// in which case sharedNextRegion is set.
        /// </summary>
        private void ParseFor()
        {
            this.statementCount++;
            this.statementKind = StatementType.For;
            this.startRegion = this.sourceRegion.Clone();
            this.compilationUnit.Step(Token.KeywordCode50);
            bool ltIsDeclaration;
            int ltType = this.compilationUnit.NextToken.Type;
            // The control variable counts as a declaration when an identifier (token type 1) is
            // followed by KeywordCode5. It also counts when the identifier is followed by
            // SeparatorCode12 and then KeywordCode5.
            if ((ltType == 1) && this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode5))
            {
                ltIsDeclaration = true;
            }
            else
            {
                int ltNextType = this.compilationUnit.NextToken.Type;
                ltIsDeclaration = (ltNextType == 1) && this.compilationUnit.LookUpToken(1).Equals(Token.SeparatorCode12) && this.compilationUnit.LookUpToken(2).Equals(Token.KeywordCode5);
            }
            // A declared control variable is parsed as a child local-declaration node in
            // Statements. Expressions then starts with the limit. An undeclared variable is
            // instead Expressions[0]. For "v KeywordCode120 10 KeywordCode112 2" the list is v,
            // 10, 2.
            if (ltIsDeclaration)
            {
                StatementParser ltDeclaration = new StatementParser(this.ownerMember, this.compilationUnit, this);
                ltDeclaration.ParseLocalDeclaration();
                this.Statements.Add(ltDeclaration);
            }
            else
            {
                ExpressionNode2 ltVariable = new ExpressionNode2(this.compilationUnit, this);
                ltVariable.ParseExpression();
                this.Expressions.Add(ltVariable);
            }
            // KeywordCode120 is required between the control variable and the limit. The step part
            // after KeywordCode112 is optional.
            this.compilationUnit.Step(Token.KeywordCode120);
            ExpressionNode2 ltLimit = new ExpressionNode2(this.compilationUnit, this);
            ltLimit.ParseExpression();
            this.Expressions.Add(ltLimit);
            if (this.compilationUnit.NextToken.Equals(Token.KeywordCode112))
            {
                this.compilationUnit.Step(Token.KeywordCode112);
                ExpressionNode2 ltStep = new ExpressionNode2(this.compilationUnit, this);
                ltStep.ParseExpression();
                this.Expressions.Add(ltStep);
            }
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.startRegion);
            this.compilationUnit.MatchStatementTerminator();
            BlockParser3 ltBlock = new BlockParser3(this.ownerMember, this.compilationUnit, this);
            IToken ltNext = this.compilationUnit.NextToken;
            // The body loop also checks sharedNextRegion after each statement. A nested loop's
            // closing line can set that field on this node while BlockParser3 is parsing the
            // nested loop. When that happens the loop stops here without looking for its own
            // closing token.
            while (!ltNext.Equals(Token.KeywordCode80) && this.sharedNextRegion == null && !this.IsBlockEnd())
            {
                ltBlock.ParseStatements(this.sourceRegion);
                ltNext = this.compilationUnit.NextToken;
            }
            // An inner loop's Next that also named this loop's variable has closed this loop.
            if (this.sharedNextRegion != null)
            {
                this.endRegion = this.sharedNextRegion.Clone();
                return;
            }
            // endRegion is taken from the closing token before it is consumed. The KeywordCode41
            // form consumes two tokens, and the other form requires KeywordCode80.
            this.endRegion = this.compilationUnit.NextToken.Region;
            if (ltNext.Equals(Token.KeywordCode41))
            {
                this.compilationUnit.Step(Token.KeywordCode41);
                this.compilationUnit.Step();
            }
            else
            {
                this.compilationUnit.Step(Token.KeywordCode80);
            }
            // Next may list several variables, separated by commas, as nested loops that share one
            // Next. All of them are appended to this For node's expressions, and each one after the
            // first closes the next enclosing For.
            if (!this.compilationUnit.IsStatementTerminator())
            {
                ExpressionNode2 ltNextVariable = new ExpressionNode2(this.compilationUnit, this);
                ltNextVariable.ParseExpression();
                this.Expressions.Add(ltNextVariable);
                // The walk starts at this loop. Each extra variable after a SeparatorCode5 moves
                // one parentStatement step outward, and the StatementParser found there receives
                // this loop's endRegion as its sharedNextRegion. For "j, i" the first variable is
                // j, and i sets sharedNextRegion on this node's parent. If the parent is not a
                // StatementParser, the walk has nothing to mark.
                StatementParser ltOuterLoop = this;
                while (this.compilationUnit.NextToken.Equals(Token.SeparatorCode5))
                {
                    this.compilationUnit.Step(Token.SeparatorCode5);
                    ExpressionNode2 ltOtherVariable = new ExpressionNode2(this.compilationUnit, this);
                    ltOtherVariable.ParseExpression();
                    this.Expressions.Add(ltOtherVariable);
                    // The walk follows parentStatement links and does not check the statement
                    // kind. The node it reaches is marked whatever kind it has.
                    ltOuterLoop = ltOuterLoop.parentStatement as StatementParser;
                    if (ltOuterLoop != null)
                        ltOuterLoop.sharedNextRegion = this.endRegion;
                }
            }
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.endRegion);
        }

        /// <summary>
        /// Parses a loop over a collection. It consumes KeywordCode50 followed by KeywordCode38. It
        /// then reads the element variable (a declaration or an expression, chosen by the same test
        /// as ParseFor) and the optional collection after KeywordCode61, then the body. The closing
        /// line may name one variable, and that variable is appended to Expressions.
        /// </summary>
        private void ParseForEach()
        {
            this.statementCount++;
            this.statementKind = StatementType.ForEach;
            this.startRegion = this.sourceRegion.Clone();
            this.compilationUnit.Step(Token.KeywordCode50);
            this.compilationUnit.Step(Token.KeywordCode38);
            bool ltIsDeclaration;
            int ltType = this.compilationUnit.NextToken.Type;
            if ((ltType == 1) && this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode5))
            {
                ltIsDeclaration = true;
            }
            else
            {
                int ltNextType = this.compilationUnit.NextToken.Type;
                ltIsDeclaration = (ltNextType == 1) && this.compilationUnit.LookUpToken(1).Equals(Token.SeparatorCode12) && this.compilationUnit.LookUpToken(2).Equals(Token.KeywordCode5);
            }
            if (ltIsDeclaration)
            {
                StatementParser ltDeclaration = new StatementParser(this.ownerMember, this.compilationUnit, this);
                ltDeclaration.ParseLocalDeclaration();
                this.Statements.Add(ltDeclaration);
            }
            else
            {
                ExpressionNode2 ltVariable = new ExpressionNode2(this.compilationUnit, this);
                ltVariable.ParseExpression();
                this.Expressions.Add(ltVariable);
            }
            // The collection expression is only added when KeywordCode61 is present. Without it,
            // Expressions holds at most the element variable and the closing variable.
            if (this.compilationUnit.NextToken.Equals(Token.KeywordCode61))
            {
                this.compilationUnit.Step(Token.KeywordCode61);
                ExpressionNode2 ltCollection = new ExpressionNode2(this.compilationUnit, this);
                ltCollection.ParseExpression();
                this.Expressions.Add(ltCollection);
            }
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.startRegion);
            this.compilationUnit.MatchStatementTerminator();
            BlockParser3 ltBlock = new BlockParser3(this.ownerMember, this.compilationUnit, this);
            IToken ltNext = this.compilationUnit.NextToken;
            // Unlike ParseFor, this loop has no sharedNextRegion check. Only KeywordCode80 or
            // IsBlockEnd ends the body.
            while (!ltNext.Equals(Token.KeywordCode80) && !this.IsBlockEnd())
            {
                ltBlock.ParseStatements(this.sourceRegion);
                ltNext = this.compilationUnit.NextToken;
            }
            this.endRegion = this.compilationUnit.NextToken.Region;
            if (ltNext.Equals(Token.KeywordCode41))
            {
                this.compilationUnit.Step(Token.KeywordCode41);
                this.compilationUnit.Step();
            }
            else
            {
                this.compilationUnit.Step(Token.KeywordCode80);
            }
            // At most one variable is read after the closing token. A following SeparatorCode5 is
            // not handled here and is left for the terminator match that follows in
            // ParseStatement.
            if (!this.compilationUnit.IsStatementTerminator())
            {
                ExpressionNode2 ltNextVariable = new ExpressionNode2(this.compilationUnit, this);
                ltNextVariable.ParseExpression();
                this.Expressions.Add(ltNextVariable);
            }
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.endRegion);
        }

        /// <summary>
        /// Decides whether ParseStatement hands the statement to ParseBranch. The next token must
        /// have type 2. The value switched on comes from the argument, and the six values listed
        /// are the ones ParseBranch dispatches on.
        /// </summary>
        private bool IsBranchStatement(IToken atoken)
        {
            int ltType = this.compilationUnit.NextToken.Type;
            if (ltType != 2)
            {
                return false;
            }
            switch ((int)atoken.Value)
            {
                case 41:
                case 47:
                case 56:
                case 104:
                case 113:
                case 138:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Handles the six values that IsBranchStatement accepts: 56 goes to ParseGoTo, 47 to
        /// ParseExit, 138 to ParseContinue and 104 to ParseReturn. Values 41 and 113 are consumed
        /// as a single token with kind Expression and no statementCount increment.
        /// </summary>
        private void ParseBranch()
        {
            object ltValue;
            int ltType = this.compilationUnit.NextToken.Type;
            if (ltType != 2)
            {
                // Any next token that is not of type 2 is reported as a parse error.
                throw new ParserException("error: branch statement expected", this.compilationUnit);
            }
            switch ((int)this.compilationUnit.NextToken.Value)
            {
                case 56:
                    this.ParseGoTo();
                    break;
                case 47:
                    this.ParseExit();
                    break;
                case 138:
                    this.ParseContinue();
                    break;
                case 104:
                    this.ParseReturn();
                    break;
                case 41:
                case 113:
                    this.statementKind = StatementType.Expression;
                    this.compilationUnit.Step();
                    break;
            }
            // ParseStatement returns right after calling this method, so the region update and
            // terminator handling it would normally do happen here instead.
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.sourceRegion);
            ltValue = this.compilationUnit.NextToken.Value;
            // A statement terminator is matched here only when the token now next has value 41 or
            // 113. The comparison uses boxed int equality, so it succeeds only if Value holds an
            // int.
            if (ltValue != null)
            {
                if (object.Equals(ltValue, 41) || object.Equals(ltValue, 113))
                {
                    this.compilationUnit.MatchStatementTerminator();
                }
            }
        }

        /// <summary>
        /// Parses the statement started by value 104. An expression follows unless the line ends.
        /// In an IAnonymousMethod, a SeparatorCode3 or SeparatorCode5 right after the keyword also
        /// leaves the return without an expression.
        /// </summary>
        private void ParseReturn()
        {
            this.statementCount++;
            this.statementKind = StatementType.Return;
            this.compilationUnit.Step(Token.KeywordCode104);
            if (!this.compilationUnit.IsStatementTerminator())
            {
                if (this.Member is IAnonymousMethod)
                {
                    if (this.compilationUnit.NextToken.Equals(Token.SeparatorCode3))
                    {
                        return;
                    }
                    if (this.compilationUnit.NextToken.Equals(Token.SeparatorCode5))
                    {
                        return;
                    }
                }
                ExpressionNode2 ltExpression = new ExpressionNode2(this.compilationUnit, this);
                ltExpression.ParseExpression();
                this.Expressions.Add(ltExpression);
            }
        }

        /// <summary>
        /// Parses the statement started by KeywordCode103. It takes one of three forms:
        /// KeywordCode80 alone (consumed, no expression), an identifier of token type 1 parsed as
        /// an expression, or nothing more.
        /// </summary>
        private void ParseResume()
        {
            this.statementCount++;
            this.statementKind = StatementType.Resume;
            this.compilationUnit.Step(Token.KeywordCode103);
            if (this.compilationUnit.NextToken.Equals(Token.KeywordCode80))
            {
                this.compilationUnit.Step(Token.KeywordCode80);
                return;
            }
            int ltType = this.compilationUnit.NextToken.Type;
            if (ltType == 1)
            {
                ExpressionNode2 ltExpression = new ExpressionNode2(this.compilationUnit, this);
                ltExpression.ParseExpression();
                this.Expressions.Add(ltExpression);
            }
        }

        /// <summary>
        /// Parses the statement started by KeywordCode119, with an optional operand that is skipped
        /// when the next token has type 12. ParseStatement returns straight after this method, so
        /// the region is stretched here and no terminator is matched for it.
        /// </summary>
        private void ParseThrow()
        {
            this.statementCount++;
            this.statementKind = StatementType.Throw;
            this.compilationUnit.Step(Token.KeywordCode119);
            int ltType = this.compilationUnit.NextToken.Type;
            if (ltType != 12)
            {
                ExpressionNode2 ltExpression = new ExpressionNode2(this.compilationUnit, this);
                ltExpression.ParseExpression();
                this.Expressions.Add(ltExpression);
            }
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.sourceRegion);
        }

        /// <summary>
        /// Parses a protected block. The try body goes directly into this node. Catch clauses and
        /// one optional finally clause follow as children, added in source order. The construct is
        /// closed by the KeywordCode41 KeywordCode122 pair, consumed together with the token after
        /// KeywordCode41.
        /// </summary>
        private void ParseTry()
        {
            this.statementCount++;
            this.statementKind = StatementType.Try;
            this.startRegion = this.sourceRegion.Clone();
            this.compilationUnit.Step(Token.KeywordCode122);
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.startRegion);
            this.compilationUnit.MatchStatementTerminator();
            BlockParser3 ltBlock = new BlockParser3(this.ownerMember, this.compilationUnit, this);
            IToken ltNext = this.compilationUnit.NextToken;
            // The try body stops at the first KeywordCode12, at KeywordCode49, at the closing
            // pair, or at IsBlockEnd.
            while (!ltNext.Equals(Token.KeywordCode12) && !ltNext.Equals(Token.KeywordCode49) && (!ltNext.Equals(Token.KeywordCode41) || !this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode122)) && !this.IsBlockEnd())
            {
                ltBlock.ParseStatements(this.sourceRegion);
                ltNext = this.compilationUnit.NextToken;
            }
            // Every pass of this loop creates a catch clause. The loop ends only at KeywordCode49,
            // the closing pair or IsBlockEnd, so anything else found here is treated as the start
            // of another catch.
            while (!ltNext.Equals(Token.KeywordCode49) && (!ltNext.Equals(Token.KeywordCode41) || !this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode122)) && !this.IsBlockEnd())
            {
                StatementParser ltCatch = new StatementParser(this.ownerMember, this.compilationUnit, this);
                ltCatch.ParseCatch();
                this.Statements.Add(ltCatch);
                ltNext = this.compilationUnit.NextToken;
            }
            if (ltNext.Equals(Token.KeywordCode49))
            {
                StatementParser ltFinally = new StatementParser(this.ownerMember, this.compilationUnit, this);
                ltFinally.ParseFinally();
                this.Statements.Add(ltFinally);
            }
            // The closing pair is consumed as KeywordCode41 plus one unchecked token, the same way
            // as in the other block statements.
            this.endRegion = this.compilationUnit.NextToken.Region;
            this.compilationUnit.Step(Token.KeywordCode41);
            this.compilationUnit.Step();
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.endRegion);
        }

        /// <summary>
        /// Parses one catch clause. It reads an optional exception variable and an optional filter
        /// after KeywordCode127, then a body. The body goes into a child node of kind Block, which
        /// is added to Statements after any declaration nodes.
        /// </summary>
        private void ParseCatch()
        {
            this.statementCount++;
            this.statementKind = StatementType.Catch;
            this.startRegion = this.sourceRegion.Clone();
            this.compilationUnit.Step(Token.KeywordCode12);
            IToken ltNext = this.compilationUnit.NextToken;
            int ltType = ltNext.Type;
            // An identifier followed by KeywordCode5 declares the variable through
            // VariableDeclaration. A bare identifier (type 1) is stored as an expression. Any
            // other token means the catch has no variable.
            if ((ltType == 1) && this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode5))
            {
                this.ParseLocalVariable();
            }
            else
            {
                int ltNextType = ltNext.Type;
                if (ltNextType == 1)
                {
                    ExpressionNode2 ltVariable = new ExpressionNode2(this.compilationUnit, this);
                    ltVariable.ParseExpression();
                    this.Expressions.Add(ltVariable);
                }
            }
            if (this.compilationUnit.NextToken.Equals(Token.KeywordCode127))
            {
                this.compilationUnit.Step(Token.KeywordCode127);
                ExpressionNode2 ltFilter = new ExpressionNode2(this.compilationUnit, this);
                ltFilter.ParseExpression();
                this.Expressions.Add(ltFilter);
            }
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.startRegion);
            this.compilationUnit.MatchStatementTerminator();
            // The body is held in a separate container node rather than in this node. This keeps
            // it apart from whatever the variable declaration added to this node.
            StatementParser ltBlockStatement = new StatementParser(this.ownerMember, this.compilationUnit, this);
            BlockParser3 ltBlock = new BlockParser3(this.ownerMember, this.compilationUnit, ltBlockStatement);
            ltNext = this.compilationUnit.NextToken;
            // A catch body ends at the next KeywordCode12 or KeywordCode49, at the closing pair,
            // or at IsBlockEnd. The clause region is then cut off at that token, which is left for
            // ParseTry.
            for (; !ltNext.Equals(Token.KeywordCode12) && !ltNext.Equals(Token.KeywordCode49) && (!ltNext.Equals(Token.KeywordCode41) || !this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode122)) && !this.IsBlockEnd(); ltNext = this.compilationUnit.NextToken)
            {
                ltBlock.ParseStatements(this.sourceRegion);
            }
            this.Statements.Add(ltBlockStatement);
            this.sourceRegion.EndColumn = this.compilationUnit.NextToken.Region.StartColumn;
            this.sourceRegion.EndLine = this.compilationUnit.NextToken.Region.EndLine;
        }

        /// <summary>
        /// Parses the finally clause. Its body goes straight into this node and runs up to the
        /// closing KeywordCode41 KeywordCode122 pair. That pair is not consumed here, so ParseTry
        /// can close the construct.
        /// </summary>
        private void ParseFinally()
        {
            this.statementCount++;
            this.statementKind = StatementType.Finally;
            this.startRegion = this.sourceRegion.Clone();
            this.compilationUnit.Step(Token.KeywordCode49);
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.startRegion);
            this.compilationUnit.MatchStatementTerminator();
            BlockParser3 ltBlock = new BlockParser3(this.ownerMember, this.compilationUnit, this);
            IToken ltNext = this.compilationUnit.NextToken;
            for (; (!ltNext.Equals(Token.KeywordCode41) || !this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode122)) && !this.IsBlockEnd(); ltNext = this.compilationUnit.NextToken)
            {
                ltBlock.ParseStatements(this.sourceRegion);
            }
            this.sourceRegion.EndColumn = this.compilationUnit.NextToken.Region.StartColumn;
            this.sourceRegion.EndLine = this.compilationUnit.NextToken.Region.EndLine;
        }

        /// <summary>
        /// Parses the statement started by KeywordCode45 as kind Expression. It stores the single
        /// expression that follows the keyword.
        /// </summary>
        private void ParseError()
        {
            this.statementCount++;
            this.statementKind = StatementType.Expression;
            this.compilationUnit.Step(Token.KeywordCode45);
            ExpressionNode2 ltExpression = new ExpressionNode2(this.compilationUnit, this);
            ltExpression.ParseExpression();
            this.Expressions.Add(ltExpression);
        }

        /// <summary>
        /// Parses the statement started by the sequence KeywordCode86 KeywordCode45. That sequence
        /// must be followed by KeywordCode56 and a target expression, or by the pair KeywordCode103
        /// KeywordCode80.
        /// </summary>
        private void ParseOnError()
        {
            this.statementCount++;
            this.statementKind = StatementType.OnError;
            this.compilationUnit.Step(Token.KeywordCode86);
            this.compilationUnit.Step(Token.KeywordCode45);
            if (this.compilationUnit.NextToken.Equals(Token.KeywordCode56))
            {
                this.compilationUnit.Step(Token.KeywordCode56);
                ExpressionNode2 ltTarget = new ExpressionNode2(this.compilationUnit, this);
                ltTarget.ParseExpression();
                this.Expressions.Add(ltTarget);
                return;
            }
            if (this.compilationUnit.NextToken.Equals(Token.KeywordCode103))
            {
                this.compilationUnit.Step(Token.KeywordCode103);
                this.compilationUnit.Step(Token.KeywordCode80);
                return;
            }
            // Any other continuation after the two opening tokens is a parse error.
            throw new ParserException("error: jump statement expected", this.compilationUnit);
        }

        /// <summary>
        /// Parses the jump started by value 56. It accepts exactly one identifier (type 1) or
        /// literal as the target. The target token is consumed but not stored in Expressions.
        /// </summary>
        private void ParseGoTo()
        {
            this.statementCount++;
            this.statementKind = StatementType.GoTo;
            this.compilationUnit.Step(Token.KeywordCode56);
            int ltType = this.compilationUnit.NextToken.Type;
            if ((ltType == 1) || this.compilationUnit.NextToken.IsLiteral())
            {
                this.compilationUnit.Step();
                return;
            }
            throw new ParserException("error: jump statement expected", this.compilationUnit);
        }

        /// <summary>
        /// Parses the statement started by value 47. It requires one of eight listed keyword tokens
        /// after it and consumes that token without storing it. Any other token raises a parse
        /// error.
        /// </summary>
        private void ParseExit()
        {
            this.statementCount++;
            this.statementKind = StatementType.Exit;
            this.compilationUnit.Step(Token.KeywordCode47);
            IToken ltNext = this.compilationUnit.NextToken;
            if (ltNext.Equals(Token.KeywordCode36) || ltNext.Equals(Token.KeywordCode50) || ltNext.Equals(Token.KeywordCode128) || ltNext.Equals(Token.KeywordCode105) || ltNext.Equals(Token.KeywordCode116) || ltNext.Equals(Token.KeywordCode52) || ltNext.Equals(Token.KeywordCode96) || ltNext.Equals(Token.KeywordCode122))
            {
                this.compilationUnit.Step();
                return;
            }
            throw new ParserException("error: identifier or keyword expected", this.compilationUnit);
        }

        /// <summary>
        /// Parses the statement started by value 138. Only KeywordCode36, KeywordCode50 or
        /// KeywordCode128 may follow.
        /// </summary>
        private void ParseContinue()
        {
            this.statementCount++;
            this.statementKind = StatementType.Continue;
            this.compilationUnit.Step(Token.KeywordCode138);
            IToken ltNext = this.compilationUnit.NextToken;
            if (ltNext.Equals(Token.KeywordCode36) || ltNext.Equals(Token.KeywordCode50) || ltNext.Equals(Token.KeywordCode128))
            {
                this.compilationUnit.Step();
                return;
            }
            throw new ParserException("error: identifier or keyword expected", this.compilationUnit);
        }

        /// <summary>
        /// Parses the statement started by KeywordCode101 as kind Expression. An optional
        /// PreserveIdentifier is skipped without being recorded. It is followed by one or more
        /// expressions separated by SeparatorCode5, each appended in order.
        /// </summary>
        private void ParseReDim()
        {
            this.statementCount++;
            this.statementKind = StatementType.Expression;
            this.compilationUnit.Step(Token.KeywordCode101);
            if (this.compilationUnit.NextToken.Equals(Token.PreserveIdentifier))
            {
                this.compilationUnit.Step(Token.PreserveIdentifier);
            }
            ExpressionNode2 ltExpression = new ExpressionNode2(this.compilationUnit, this);
            ltExpression.ParseExpression();
            this.Expressions.Add(ltExpression);
            while (this.compilationUnit.NextToken.Equals(Token.SeparatorCode5))
            {
                this.compilationUnit.Step(Token.SeparatorCode5);
                ExpressionNode2 ltNextExpression = new ExpressionNode2(this.compilationUnit, this);
                ltNextExpression.ParseExpression();
                this.Expressions.Add(ltNextExpression);
            }
        }

        /// <summary>
        /// Parses the statement started by KeywordCode44 as a comma-separated list of expressions
        /// of kind Expression. For "a, b" Expressions is [a, b].
        /// </summary>
        private void ParseErase()
        {
            this.statementCount++;
            this.statementKind = StatementType.Expression;
            this.compilationUnit.Step(Token.KeywordCode44);
            ExpressionNode2 ltExpression = new ExpressionNode2(this.compilationUnit, this);
            ltExpression.ParseExpression();
            this.Expressions.Add(ltExpression);
            while (this.compilationUnit.NextToken.Equals(Token.SeparatorCode5))
            {
                this.compilationUnit.Step(Token.SeparatorCode5);
                ExpressionNode2 ltNextExpression = new ExpressionNode2(this.compilationUnit, this);
                ltNextExpression.ParseExpression();
                this.Expressions.Add(ltNextExpression);
            }
        }

        /// <summary>
        /// Parses the statement started by KeywordCode129. Its subject expression is stored in
        /// Expressions and also pushed onto the compilation unit's WithExpressions stack. It stays
        /// on that stack while the body is parsed, so nested constructs of this kind stack in
        /// source order.
        /// </summary>
        private void ParseWith()
        {
            this.statementCount++;
            this.statementKind = StatementType.With;
            this.startRegion = this.sourceRegion.Clone();
            this.compilationUnit.Step(Token.KeywordCode129);
            ExpressionNode2 ltExpression = new ExpressionNode2(this.compilationUnit, this);
            ltExpression.ParseExpression();
            this.Expressions.Add(ltExpression);
            // The push has to come before the body is parsed and the pop after it. In between, the
            // innermost subject is on top of the stack.
            this.compilationUnit.WithExpressions.Push(ltExpression);
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.startRegion);
            this.compilationUnit.MatchStatementTerminator();
            BlockParser3 ltBlock = new BlockParser3(this.ownerMember, this.compilationUnit, this);
            IToken ltNext = this.compilationUnit.NextToken;
            for (; (!ltNext.Equals(Token.KeywordCode41) || !this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode129)) && !this.IsBlockEnd(); ltNext = this.compilationUnit.NextToken)
            {
                ltBlock.ParseStatements(this.sourceRegion);
            }
            // The pop is skipped when the stack is already empty, so an unbalanced stack does not
            // throw here.
            if (this.compilationUnit.WithExpressions.Count > 0)
            {
                this.compilationUnit.WithExpressions.Pop();
            }
            this.endRegion = this.compilationUnit.NextToken.Region;
            this.compilationUnit.Step(Token.KeywordCode41);
            this.compilationUnit.Step();
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.endRegion);
        }

        /// <summary>
        /// Parses the statement started by KeywordCode117 as kind Lock. It reads the lock
        /// expression and the body, and closes at the KeywordCode41 KeywordCode117 pair.
        /// </summary>
        private void ParseSyncLock()
        {
            this.statementCount++;
            this.statementKind = StatementType.Lock;
            this.startRegion = this.sourceRegion.Clone();
            this.compilationUnit.Step(Token.KeywordCode117);
            ExpressionNode2 ltExpression = new ExpressionNode2(this.compilationUnit, this);
            ltExpression.ParseExpression();
            this.Expressions.Add(ltExpression);
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.startRegion);
            this.compilationUnit.MatchStatementTerminator();
            BlockParser3 ltBlock = new BlockParser3(this.ownerMember, this.compilationUnit, this);
            IToken ltNext = this.compilationUnit.NextToken;
            for (; (!ltNext.Equals(Token.KeywordCode41) || !this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode117)) && !this.IsBlockEnd(); ltNext = this.compilationUnit.NextToken)
            {
                ltBlock.ParseStatements(this.sourceRegion);
            }
            this.endRegion = this.compilationUnit.NextToken.Region;
            this.compilationUnit.Step(Token.KeywordCode41);
            this.compilationUnit.Step();
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.endRegion);
        }

        /// <summary>
        /// Handles the three statements that ParseStatement sends here on KeywordCode99,
        /// KeywordCode0 or KeywordCode102. All of them get kind Expression.
        /// </summary>
        private void ParseEventStatement()
        {
            this.statementCount++;
            this.statementKind = StatementType.Expression;
            ExpressionNode2 ltExpression = new ExpressionNode2(this.compilationUnit, this);
            // With KeywordCode99, a type reference is parsed and optionally followed by an
            // argument list. That list starts at SeparatorCode2 and is read with
            // ParseArrayInitializer, producing at most two expressions.
            if (this.compilationUnit.NextToken.Equals(Token.KeywordCode99))
            {
                this.compilationUnit.Step(Token.KeywordCode99);
                ltExpression.ParseTypeReference();
                this.Expressions.Add(ltExpression);
                if (this.compilationUnit.NextToken.Equals(Token.SeparatorCode2))
                {
                    ExpressionNode2 ltArguments = new ExpressionNode2(this.compilationUnit, this);
                    ltArguments.ParseArrayInitializer();
                    this.Expressions.Add(ltArguments);
                    return;
                }
            }
            else
            {
                // KeywordCode0 and KeywordCode102 both take an event expression, a required
                // SeparatorCode5 and a handler expression. They store exactly two expressions in
                // that order.
                if (this.compilationUnit.NextToken.Equals(Token.KeywordCode0))
                {
                    this.compilationUnit.Step(Token.KeywordCode0);
                    ExpressionNode2 ltEvent = new ExpressionNode2(this.compilationUnit, this);
                    ltEvent.ParseExpression();
                    this.Expressions.Add(ltEvent);
                    this.compilationUnit.Step(Token.SeparatorCode5);
                    ExpressionNode2 ltHandler = new ExpressionNode2(this.compilationUnit, this);
                    ltHandler.ParseExpression();
                    this.Expressions.Add(ltHandler);
                    return;
                }
                // This path is reached only when the token is KeywordCode102, because
                // ParseStatement sends just the three tokens here.
                this.compilationUnit.Step(Token.KeywordCode102);
                ExpressionNode2 ltRemovedEvent = new ExpressionNode2(this.compilationUnit, this);
                ltRemovedEvent.ParseExpression();
                this.Expressions.Add(ltRemovedEvent);
                this.compilationUnit.Step(Token.SeparatorCode5);
                ExpressionNode2 ltRemovedHandler = new ExpressionNode2(this.compilationUnit, this);
                ltRemovedHandler.ParseExpression();
                this.Expressions.Add(ltRemovedHandler);
            }
        }

        /// <summary>
        /// Parses a call statement. A leading KeywordCode10 is optional and not stored, so with or
        /// without it the node holds the same single expression.
        /// </summary>
        private void ParseCall()
        {
            this.statementCount++;
            this.statementKind = StatementType.Expression;
            if (this.compilationUnit.NextToken.Equals(Token.KeywordCode10))
            {
                this.compilationUnit.Step(Token.KeywordCode10);
            }
            ExpressionNode2 ltExpression = new ExpressionNode2(this.compilationUnit, this);
            ltExpression.ParseExpression();
            this.Expressions.Add(ltExpression);
        }

        /// <summary>
        /// Parses the statement started by KeywordCode133. The resource is read in one of three
        /// ways, then the body goes into a child container node. The method closes by consuming
        /// KeywordCode41 and the token after it.
        /// </summary>
        private void ParseUsing()
        {
            this.statementCount++;
            this.statementKind = StatementType.Using;
            this.compilationUnit.Step(Token.KeywordCode133);
            // When AwaitIdentifier follows, the resource is read with ParseTypeOfExpression rather
            // than ParseExpression.
            if (this.compilationUnit.NextToken.Equals(Token.AwaitIdentifier))
            {
                ExpressionNode2 ltAwaited = new ExpressionNode2(this.compilationUnit, this);
                ltAwaited.ParseTypeOfExpression();
                this.Expressions.Add(ltAwaited);
            }
            else
            {
                int ltType = this.compilationUnit.NextToken.Type;
                bool ltIsName = ltType == 1;
                if (!ltIsName)
                {
                    int ltNextType = this.compilationUnit.NextToken.Type;
                    ltIsName = ltNextType == 2;
                }
                // A name token (type 1 or 2) followed by KeywordCode5, SeparatorCode5 or
                // OperatorCode7 is read as a variable declaration. Anything else is read as a
                // resource expression.
                if (ltIsName && (this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode5) || this.compilationUnit.LookUpToken(1).Equals(Token.SeparatorCode5) || this.compilationUnit.LookUpToken(1).Equals(Token.OperatorCode7)))
                {
                    this.ParseLocalVariable();
                }
                else
                {
                    ExpressionNode2 ltResource = new ExpressionNode2(this.compilationUnit, this);
                    ltResource.ParseExpression();
                    this.Expressions.Add(ltResource);
                }
            }
            this.compilationUnit.MatchStatementTerminator();
            StatementParser ltBlockStatement = new StatementParser(this.ownerMember, this.compilationUnit, this);
            BlockParser3 ltBlock = new BlockParser3(this.ownerMember, this.compilationUnit, ltBlockStatement);
            // IsBlockEnd alone ends the body. The KeywordCode41 KeywordCode133 pair is one of the
            // pairs it reports, and the two Step calls after the loop consume that pair.
            while (!this.IsBlockEnd())
            {
                ltBlock.ParseStatements(this.sourceRegion);
            }
            this.Statements.Add(ltBlockStatement);
            this.compilationUnit.Step(Token.KeywordCode41);
            this.compilationUnit.Step();
        }

        /// <summary>
        /// Parses a statement started by AwaitIdentifier. The expression type is overwritten to
        /// Await after ParseExpression returns, whatever type the parse produced.
        /// </summary>
        private void ParseAwait()
        {
            this.statementCount++;
            this.statementKind = StatementType.Await;
            this.compilationUnit.Step(Token.AwaitIdentifier);
            ExpressionNode2 ltExpression = new ExpressionNode2(this.compilationUnit, this);
            ltExpression.ParseExpression();
            ltExpression.ExpressionType = ExpressionType.Await;
            this.Expressions.Add(ltExpression);
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.sourceRegion);
            this.compilationUnit.MatchStatementTerminator();
        }

        /// <summary>
        /// Parses a statement started by YieldIdentifier. The terminator is matched here, and then
        /// again in ParseStatement's shared tail.
        /// </summary>
        private void ParseYield()
        {
            this.statementCount++;
            this.statementKind = StatementType.Yield;
            this.compilationUnit.Step(Token.YieldIdentifier);
            ExpressionNode2 ltExpression = new ExpressionNode2(this.compilationUnit, this);
            ltExpression.ParseExpression();
            this.Expressions.Add(ltExpression);
            this.compilationUnit.MatchStatementTerminator();
        }

        /// <summary>
        /// Counts and marks a local declaration. KeywordCode24 chooses the constant form, and any
        /// other token chooses the variable form.
        /// </summary>
        private void ParseLocalDeclaration()
        {
            this.statementCount++;
            this.statementKind = StatementType.VariableDeclaration;
            if (this.compilationUnit.NextToken.Equals(Token.KeywordCode24))
            {
                this.ParseLocalConstant();
                return;
            }
            this.ParseLocalVariable();
        }

        /// <summary>
        /// LocalConstantDeclaration receives this node as its parent and reads the declaration from
        /// the shared cursor.
        /// </summary>
        private void ParseLocalConstant()
        {
            LocalConstantDeclaration ltDeclaration = new LocalConstantDeclaration(this.compilationUnit, this.ownerMember, this);
            ltDeclaration.Parse();
        }

        /// <summary>
        /// This method is also called from ParseCatch and ParseUsing. In those cases the
        /// declaration is attached to the catch or resource node itself, not to a separate child.
        /// </summary>
        private void ParseLocalVariable()
        {
            VariableDeclaration ltDeclaration = new VariableDeclaration(this.compilationUnit, this.ownerMember, this);
            ltDeclaration.Parse();
        }

        /// <summary>
        /// A statement counts as a local declaration when it starts with KeywordCode111,
        /// KeywordCode34 or KeywordCode24.
        /// </summary>
        private bool IsLocalDeclaration()
        {
            IToken ltNext = this.compilationUnit.NextToken;
            if (!ltNext.Equals(Token.KeywordCode111))
            {
                if (!ltNext.Equals(Token.KeywordCode34))
                {
                    return ltNext.Equals(Token.KeywordCode24);
                }
            }
            return true;
        }

        /// <summary>
        /// Entry point for one statement. It first handles a possible SeparatorCode14 and checks
        /// for a label. It then tests, in order, for a declaration, a branch and the keyword
        /// dispatch chain, and falls back to an expression statement. It finishes by stretching the
        /// region and matching the terminator. The branch and KeywordCode119 paths return before
        /// that shared tail.
        /// </summary>
        internal void ParseStatement()
        {
            IToken ltNext = this.compilationUnit.NextToken;
            ParserBase ltParser;
            // When SeparatorCode14 is next and the compilation unit has an active parser, that
            // parser processes the tag with this node. The start token is cleared, a terminator is
            // matched and ltNext is refreshed. The cast assumes the compilation unit is a
            // ParserBase and the active parser is an AspNetPageParser.
            if (ltNext.Equals(Token.SeparatorCode14))
            {
                ltParser = this.compilationUnit as ParserBase;
                if (ltParser.GetActiveParser() != null)
                {
                    ((AspNetPageParser)ltParser.GetActiveParser()).ProcessTag(null, this, ltNext.Region);
                    this.compilationUnit.TokenList.SetStartToken(null);
                    this.compilationUnit.MatchStatementTerminator();
                    ltNext = this.compilationUnit.NextToken;
                }
            }
            int ltType = this.compilationUnit.NextToken.Type;
            // An identifier or literal followed by SeparatorCode6 is a label. Both tokens are
            // consumed, and the node keeps kind Block with statementCount unchanged. Whatever
            // follows the label on the line is left for the next statement.
            if (((ltType == 1) || this.compilationUnit.NextToken.IsLiteral()) && this.compilationUnit.LookUpToken(1).Equals(Token.SeparatorCode6))
            {
                this.compilationUnit.Step();
                this.compilationUnit.Step(Token.SeparatorCode6);
            }
            else if (this.IsLocalDeclaration())
            {
                this.ParseLocalDeclaration();
            }
            else
            {
                // Branches are checked before the keyword chain. A value such as 41 that
                // IsBranchStatement accepts therefore never reaches the tests below.
                if (this.IsBranchStatement(ltNext))
                {
                    this.ParseBranch();
                    return;
                }
                if (ltNext.Equals(Token.KeywordCode58))
                {
                    this.ParseIf();
                }
                else if (ltNext.Equals(Token.KeywordCode99) || ltNext.Equals(Token.KeywordCode0) || ltNext.Equals(Token.KeywordCode102))
                {
                    this.ParseEventStatement();
                }
                else
                {
                    if (ltNext.Equals(Token.KeywordCode119))
                    {
                        this.ParseThrow();
                        return;
                    }
                    if (ltNext.Equals(Token.KeywordCode122))
                    {
                        this.ParseTry();
                    }
                    else if (ltNext.Equals(Token.KeywordCode50) && this.compilationUnit.LookUpToken(1).Equals(Token.KeywordCode38))
                    {
                        // KeywordCode50 followed by KeywordCode38 selects the collection loop.
                        // That test has to stay ahead of the plain KeywordCode50 test, or every
                        // such loop would be parsed as a counted loop.
                        this.ParseForEach();
                    }
                    else if (ltNext.Equals(Token.KeywordCode50))
                    {
                        this.ParseFor();
                    }
                    else if (ltNext.Equals(Token.KeywordCode129))
                    {
                        this.ParseWith();
                    }
                    else if (ltNext.Equals(Token.KeywordCode105))
                    {
                        this.ParseSelect();
                    }
                    else if (ltNext.Equals(Token.KeywordCode128))
                    {
                        this.ParseWhile();
                    }
                    else if (ltNext.Equals(Token.KeywordCode36))
                    {
                        this.ParseDo();
                    }
                    else if (ltNext.Equals(Token.KeywordCode10))
                    {
                        this.ParseCall();
                    }
                    else if (ltNext.Equals(Token.KeywordCode117))
                    {
                        this.ParseSyncLock();
                    }
                    else if (ltNext.Equals(Token.KeywordCode45))
                    {
                        this.ParseError();
                    }
                    else if (ltNext.Equals(Token.KeywordCode86))
                    {
                        this.ParseOnError();
                    }
                    else if (ltNext.Equals(Token.KeywordCode103))
                    {
                        this.ParseResume();
                    }
                    else if (ltNext.Equals(Token.KeywordCode101))
                    {
                        this.ParseReDim();
                    }
                    else if (ltNext.Equals(Token.KeywordCode44))
                    {
                        this.ParseErase();
                    }
                    else if (ltNext.Equals(Token.KeywordCode133))
                    {
                        this.ParseUsing();
                    }
                    else if (ltNext.Equals(Token.AwaitIdentifier))
                    {
                        this.ParseAwait();
                    }
                    else if (ltNext.Equals(Token.YieldIdentifier))
                    {
                        this.ParseYield();
                    }
                    else
                    {
                        // The fallback is an expression statement. It becomes Assignment only when
                        // the parsed expression reports ExpressionType.Assignment. For "x = 1" the
                        // kind ends as Assignment, and for a bare call it stays Expression.
                        this.statementKind = StatementType.Expression;
                        ExpressionNode2 ltExpression = new ExpressionNode2(this.compilationUnit, this);
                        ltExpression.ParseExpression();
                        this.Expressions.Add(ltExpression);
                        if (object.Equals(ltExpression.ExpressionType, ExpressionType.Assignment))
                        {
                            this.statementKind = StatementType.Assignment;
                        }
                        this.statementCount++;
                    }
                }
            }
            // The region is stretched to the last consumed token before the terminator is matched.
            // This keeps the terminator out of the statement's region.
            this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.sourceRegion);
            // Inside an anonymous method whose ParentMember is an IField, no terminator is
            // matched. The tokens after the statement are left for whoever parses that field.
            if (this.ownerMember != null && this.ownerMember is IAnonymousMethod)
            {
                if (((IAnonymousMethod)this.ownerMember).ParentMember is IField)
                {
                    return;
                }
            }
            this.compilationUnit.MatchStatementTerminator();
        }

        /// <summary>
        /// Reports whether the cursor is at the end of a region that the current body loop must not
        /// enter. That is the case when the next token has type 13, or when it is KeywordCode41
        /// followed by one of eight listed tokens. Every body loop in this class checks this, so an
        /// unmatched closing token for an enclosing construct stops the inner loops instead of
        /// being consumed by them.
        /// </summary>
        private bool IsBlockEnd()
        {
            IToken ltNext2 = this.compilationUnit.LookUpToken(1);
            int ltType = this.compilationUnit.NextToken.Type;
            // A next token of type 13 ends every body loop at once.
            if (ltType != 13)
            {
                // KeywordCode41 ends the block only with one of the eight listed followers. Pairs
                // such as KeywordCode41 KeywordCode58 are not listed, so each construct's own loop
                // condition has to catch those.
                if (this.compilationUnit.NextToken.Equals(Token.KeywordCode41))
                {
                    if (!ltNext2.Equals(Token.KeywordCode116))
                    {
                        if (!ltNext2.Equals(Token.KeywordCode52))
                        {
                            if (!ltNext2.Equals(Token.KeywordCode137))
                            {
                                if (!ltNext2.Equals(Token.KeywordCode21))
                                {
                                    if (!ltNext2.Equals(Token.KeywordCode115))
                                    {
                                        if (!ltNext2.Equals(Token.KeywordCode64))
                                        {
                                            if (!ltNext2.Equals(Token.KeywordCode133))
                                            {
                                                return ltNext2.Equals(Token.KeywordCode73);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return true;
                }
                return false;
            }
            return true;
        }
    }
}
