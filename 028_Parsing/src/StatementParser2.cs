/*
 * Parses the statements of a member body by recursive descent, one StatementParser2 object per
 * statement node. Each node records its kind, its regions and a statement count, and fills the
 * base collections Expressions, Statements, Variables and Constants. Every child parser and
 * ExpressionParser is handed the same compilation unit, so they all move one shared token cursor.
 * ParseStatementCore is the entry point that also accepts declarations, and it sends keyword-led
 * statements on to ParseStatement. Lookahead that has to be undone calls SetStartToken to put the
 * cursor back.
 */
using TalreLio.CodeObjectModel.Reflection;
using System;

namespace Parsing
{
	/// <summary>
	/// Each instance is one node in the statement tree. Compound statements create child instances
	/// with this one as parent and add them to Statements in source order. That order is what the
	/// tree's consumers see.
	/// </summary>
	internal sealed class StatementParser2 : StatementParserBase
	{
		/// <summary>
		/// Shared cursor over the token stream. Each Step on it advances the position for the
		/// parent, for the children and for the expression parsers alike.
		/// </summary>
		private ICompilationUnit compilationUnit;

		/// <summary>
		/// The constructor takes region from whatever token is next at the moment of construction.
		/// A child must therefore be created right before it parses; created earlier, it would
		/// start at the wrong token. When no next token exists, region is null.
		/// </summary>
		public StatementParser2(IMember member, ICompilationUnit compilationUnit, IStatement parent)
		{
			IRegion nextRegion;
			if (compilationUnit.NextToken != null)
			{
				nextRegion = compilationUnit.NextToken.Region;
			}
			else
			{
				nextRegion = null;
			}
			this.region = nextRegion;
			this.member = member;
			this.compilationUnit = compilationUnit;
			this.parentStatement = parent;
		}

		/// <summary>
		/// An if node gets one Expressions entry for the condition and one or two Statements
		/// children: the then statement and an optional Else child. Only the if node increments
		/// statementCount, the else child does not.
		/// </summary>
		private void ParseIfStatement()
		{
			this.statementCount++;
			this.statementType = StatementType.If;
			// headerRegion starts as a copy of the statement's start. After the Colon-kind token
			// has been stepped, it is updated from the current token, so it ends where the body
			// begins.
			this.headerRegion = this.region.Clone();
			this.compilationUnit.Step(TokenKinds.IfKeyword);
			this.compilationUnit.Step(TokenKinds.Identifier);
			ExpressionParser condition = new ExpressionParser(this.compilationUnit, this);
			condition.ParseConditionalExpression();
			base.Expressions.Add(condition);
			this.compilationUnit.Step(TokenKinds.Colon);
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
			}
			StatementParser2 statement = new StatementParser2(this.member, this.compilationUnit, this);
			statement.ParseStatement();
			base.Statements.Add(statement);
			// An EndMarker token right after the then statement is handed to the page parser
			// before the check for else, and the start token is then cleared. Without this, the
			// else test at the next step would see the marker instead of the token after it.
			if (this.compilationUnit.NextToken.Equals(TokenKinds.EndMarker))
			{
				ParserBase parserBase = this.compilationUnit as ParserBase;
				if (parserBase.GetParser() != null)
				{
					((PageParser)parserBase.GetParser()).ProcessTag(null, this, null);
					this.compilationUnit.TokenList.SetStartToken(null);
				}
			}
			// The else part is a separate child whose statementType is Else, so consumers find it
			// as the second entry of Statements.
			if (this.compilationUnit.NextToken.Equals(TokenKinds.ElseKeyword))
			{
				statement = new StatementParser2(this.member, this.compilationUnit, this);
				statement.ParseElseClause();
				base.Statements.Add(statement);
			}
			if (this.compilationUnit.CurrentToken != null)
			{
				// endRegion is a copy of the region of the last consumed token, which is the final
				// token of the then or else statement.
				this.endRegion = this.compilationUnit.CurrentToken.Region.Clone();
			}
		}

		/// <summary>
		/// Called only by ParseIfStatement, when the next token is ElseKeyword. The body can be any
		/// statement, so another if after the else nests as a child of this Else node.
		/// </summary>
		private void ParseElseClause()
		{
			this.statementType = StatementType.Else;
			this.headerRegion = this.region.Clone();
			this.compilationUnit.Step(TokenKinds.ElseKeyword);
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
			}
			StatementParser2 statement = new StatementParser2(this.member, this.compilationUnit, this);
			statement.ParseStatement();
			base.Statements.Add(statement);
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
				this.endRegion = this.compilationUnit.CurrentToken.Region.Clone();
			}
		}

		/// <summary>
		/// The switch body goes through ParseBlock and not through ParseStatement, so the child is
		/// a SwitchBlock whose children are SwitchSection nodes.
		/// </summary>
		private void ParseSwitchStatement()
		{
			this.statementCount++;
			this.statementType = StatementType.Switch;
			this.headerRegion = this.region.Clone();
			this.compilationUnit.Step(TokenKinds.SwitchKeyword);
			this.compilationUnit.Step(TokenKinds.Identifier);
			ExpressionParser governingExpression = new ExpressionParser(this.compilationUnit, this);
			governingExpression.ParseConditionalExpression();
			base.Expressions.Add(governingExpression);
			this.compilationUnit.Step(TokenKinds.Colon);
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
			}
			StatementParser2 block = new StatementParser2(this.member, this.compilationUnit, this);
			block.ParseBlock();
			base.Statements.Add(block);
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
				this.endRegion = this.compilationUnit.CurrentToken.Region.Clone();
			}
		}

		/// <summary>
		/// Same shape as if without the else part: one condition expression and one body child.
		/// headerRegion covers the keyword through the Colon-kind token.
		/// </summary>
		private void ParseWhileStatement()
		{
			this.statementCount++;
			this.statementType = StatementType.While;
			this.headerRegion = this.region.Clone();
			this.compilationUnit.Step(TokenKinds.WhileKeyword);
			this.compilationUnit.Step(TokenKinds.Identifier);
			ExpressionParser condition = new ExpressionParser(this.compilationUnit, this);
			condition.ParseConditionalExpression();
			base.Expressions.Add(condition);
			this.compilationUnit.Step(TokenKinds.Colon);
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
			}
			StatementParser2 statement = new StatementParser2(this.member, this.compilationUnit, this);
			statement.ParseStatement();
			base.Statements.Add(statement);
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
				this.endRegion = this.compilationUnit.CurrentToken.Region.Clone();
			}
		}

		/// <summary>
		/// The body comes first, then the condition and the Semicolon-kind terminator.
		/// statementCount is incremented once for the whole do statement.
		/// </summary>
		private void ParseDoStatement()
		{
			this.statementCount++;
			this.statementType = StatementType.Do;
			this.headerRegion = this.region.Clone();
			this.compilationUnit.Step(TokenKinds.DoKeyword);
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
			}
			StatementParser2 statement = new StatementParser2(this.member, this.compilationUnit, this);
			statement.ParseStatement();
			base.Statements.Add(statement);
			// endRegion is taken from the while token itself before that token is stepped, with no
			// Clone. The region object therefore stays open to the UpdateEndOfRegion on the last
			// consumed token further down.
			this.endRegion = this.compilationUnit.NextToken.Region;
			this.compilationUnit.Step(TokenKinds.WhileKeyword);
			this.compilationUnit.Step(TokenKinds.Identifier);
			ExpressionParser condition = new ExpressionParser(this.compilationUnit, this);
			condition.ParseConditionalExpression();
			base.Expressions.Add(condition);
			this.compilationUnit.Step(TokenKinds.Colon);
			// region is updated from the terminator before it is stepped, so the do statement's
			// region runs through the semicolon.
			this.compilationUnit.NextToken.UpdateEndOfRegion(this.region);
			this.compilationUnit.Step(TokenKinds.Semicolon);
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.endRegion);
			}
		}

		/// <summary>
		/// Also reached from ParseStatementCore after an await token has been stepped. The first
		/// child holds the loop variable declaration and the second child holds the body.
		/// </summary>
		private void ParseForeachStatement()
		{
			this.statementCount++;
			this.statementType = StatementType.ForEach;
			this.headerRegion = this.region.Clone();
			this.compilationUnit.Step(TokenKinds.ForeachKeyword);
			this.compilationUnit.Step(TokenKinds.Identifier);
			// variableStatement is handed to VariableDeclaration as its parent and is never parsed
			// itself. It is added to Statements only as the holder of the loop variable.
			StatementParser2 variableStatement = new StatementParser2(this.member, this.compilationUnit, this);
			IReturnType returnType = new ParsedReturnType();
			((ParsedReturnType)returnType).Parse(this.compilationUnit);
			VariableDeclaration declaration = new VariableDeclaration(this.compilationUnit, this.member, returnType, variableStatement);
			declaration.ParseDeclarator();
			base.Statements.Add(variableStatement);
			this.compilationUnit.Step(TokenKinds.Colon);
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
			}
			StatementParser2 statement = new StatementParser2(this.member, this.compilationUnit, this);
			statement.ParseStatement();
			base.Statements.Add(statement);
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
				this.endRegion = this.compilationUnit.CurrentToken.Region.Clone();
			}
		}

		/// <summary>
		/// True for a yield token, or for a Type 2 token whose Value is one of the five values
		/// ParseJumpStatement dispatches on. A value added here also needs a case there, otherwise
		/// ParseStatement would route the token to a method that consumes nothing. Both callers
		/// pass NextToken, so the type test and the Value read refer to the same token.
		/// </summary>
		private bool IsJumpStatement(IToken token)
		{
			if (token.Equals(TokenKinds.YieldKeyword))
			{
				return true;
			}
			if (this.compilationUnit.NextToken.Type != 2)
			{
				return false;
			}
			int value = (int)token.Value;
			switch (value)
			{
			case 19:
			case 20:
			case 22:
			case 23:
			case 25:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Must only be called when IsJumpStatement is true. A non-yield token that is not Type 2
		/// throws ParserException with the current compilation unit.
		/// </summary>
		private void ParseJumpStatement()
		{
			if (this.compilationUnit.NextToken.Equals(TokenKinds.YieldKeyword))
			{
				this.ParseYieldStatement();
				return;
			}
			if (this.compilationUnit.NextToken.Type != 2)
			{
				throw new ParserException("error: jump statement expected", this.compilationUnit);
			}
			int value = (int)this.compilationUnit.NextToken.Value;
			switch (value)
			{
			case 19:
				this.ParseBreakStatement();
				break;
			case 20:
				this.ParseContinueStatement();
				break;
			case 22:
				this.ParseGotoStatement();
				break;
			case 23:
				this.ParseReturnStatement();
				break;
			case 25:
				this.ParseThrowStatement();
				break;
			}
		}

		/// <summary>
		/// Step() with no kind consumes the keyword without checking it; the earlier dispatch
		/// already matched its value. The terminator's region is then copied in before it is
		/// consumed.
		/// </summary>
		private void ParseBreakStatement()
		{
			this.statementCount++;
			this.statementType = StatementType.Break;
			this.compilationUnit.Step();
			this.compilationUnit.NextToken.UpdateEndOfRegion(this.region);
			this.compilationUnit.Step(TokenKinds.Semicolon);
		}

		/// <summary>
		/// Same steps as ParseBreakStatement, with only the recorded statementType differing.
		/// </summary>
		private void ParseContinueStatement()
		{
			this.statementCount++;
			this.statementType = StatementType.Continue;
			this.compilationUnit.Step();
			this.compilationUnit.NextToken.UpdateEndOfRegion(this.region);
			this.compilationUnit.Step(TokenKinds.Semicolon);
		}

		/// <summary>
		/// Three forms after the keyword: a single Type 1 token, a CaseKeyword followed by a
		/// conditional expression (the only form that adds an expression), or a DefaultKeyword. Any
		/// other token goes straight to the terminator step.
		/// </summary>
		private void ParseGotoStatement()
		{
			this.statementCount++;
			this.statementType = StatementType.GoTo;
			this.compilationUnit.Step();
			if (this.compilationUnit.NextToken.Type == 1)
			{
				this.compilationUnit.Step(1);
			}
			else
			{
				if (this.compilationUnit.NextToken.Equals(TokenKinds.CaseKeyword))
				{
					this.compilationUnit.Step(TokenKinds.CaseKeyword);
					ExpressionParser caseExpression = new ExpressionParser(this.compilationUnit, this);
					caseExpression.ParseConditionalExpression();
					base.Expressions.Add(caseExpression);
				}
				else
				{
					if (this.compilationUnit.NextToken.Equals(TokenKinds.DefaultKeyword))
					{
						this.compilationUnit.Step(TokenKinds.DefaultKeyword);
					}
				}
			}
			this.compilationUnit.NextToken.UpdateEndOfRegion(this.region);
			this.compilationUnit.Step(TokenKinds.Semicolon);
		}

		/// <summary>
		/// After the yield token, a Value of 19 (the value that is routed to break in
		/// ParseJumpStatement) is consumed alone. A Value of 23 steps the ReturnKeyword and parses
		/// an optional expression. Any other value consumes nothing before the terminator.
		/// </summary>
		private void ParseYieldStatement()
		{
			this.statementCount++;
			this.statementType = StatementType.Yield;
			this.compilationUnit.Step(TokenKinds.YieldKeyword);
			int value = (int)this.compilationUnit.NextToken.Value;
			if (value == 19)
			{
				this.compilationUnit.Step();
			}
			else if (value == 23)
			{
				this.compilationUnit.Step(TokenKinds.ReturnKeyword);
				if (!this.compilationUnit.NextToken.Equals(TokenKinds.Semicolon))
				{
					ExpressionParser returnedExpression = new ExpressionParser(this.compilationUnit, this);
					returnedExpression.ParseConditionalExpression();
					base.Expressions.Add(returnedExpression);
				}
			}
			this.compilationUnit.NextToken.UpdateEndOfRegion(this.region);
			this.compilationUnit.Step(TokenKinds.Semicolon);
		}

		/// <summary>
		/// The expression is optional: when the next token is already the Semicolon-kind
		/// terminator, nothing is added to Expressions.
		/// </summary>
		private void ParseReturnStatement()
		{
			this.statementCount++;
			this.statementType = StatementType.Return;
			this.compilationUnit.Step(TokenKinds.ReturnKeyword);
			if (!this.compilationUnit.NextToken.Equals(TokenKinds.Semicolon))
			{
				ExpressionParser returnedExpression = new ExpressionParser(this.compilationUnit, this);
				returnedExpression.ParseConditionalExpression();
				base.Expressions.Add(returnedExpression);
			}
			this.compilationUnit.NextToken.UpdateEndOfRegion(this.region);
			this.compilationUnit.Step(TokenKinds.Semicolon);
		}

		/// <summary>
		/// Step() consumes the keyword unchecked. When the terminator follows at once, no
		/// expression is recorded, so Expressions stays empty.
		/// </summary>
		private void ParseThrowStatement()
		{
			this.statementCount++;
			this.statementType = StatementType.Throw;
			this.compilationUnit.Step();
			if (!this.compilationUnit.NextToken.Equals(TokenKinds.Semicolon))
			{
				ExpressionParser thrownExpression = new ExpressionParser(this.compilationUnit, this);
				thrownExpression.ParseConditionalExpression();
				base.Expressions.Add(thrownExpression);
			}
			this.compilationUnit.NextToken.UpdateEndOfRegion(this.region);
			this.compilationUnit.Step(TokenKinds.Semicolon);
		}

		/// <summary>
		/// The children are in order: the try body, zero or more Catch children, and an optional
		/// Finally child. statementCount is incremented once, because catch and finally do not
		/// count on their own.
		/// </summary>
		private void ParseTryStatement()
		{
			this.statementCount++;
			this.statementType = StatementType.Try;
			this.headerRegion = this.region.Clone();
			this.compilationUnit.Step(TokenKinds.TryKeyword);
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
			}
			StatementParser2 statement = new StatementParser2(this.member, this.compilationUnit, this);
			statement.ParseStatement();
			base.Statements.Add(statement);
			// The loop stops after a catch for which ParseCatchBlock returns true. Any
			// CatchKeyword after such a catch is not taken by this loop and is left for the
			// finally check and the enclosing parser.
			while (this.compilationUnit.NextToken.Equals(TokenKinds.CatchKeyword))
			{
				statement = new StatementParser2(this.member, this.compilationUnit, this);
				bool isGeneralCatch = statement.ParseCatchBlock();
				base.Statements.Add(statement);
				if (isGeneralCatch)
				{
					break;
				}
			}
			if (this.compilationUnit.NextToken.Equals(TokenKinds.FinallyKeyword))
			{
				statement = new StatementParser2(this.member, this.compilationUnit, this);
				statement.ParseFinallyBlock();
				base.Statements.Add(statement);
			}
			if (this.compilationUnit.CurrentToken != null)
			{
				this.endRegion = this.compilationUnit.CurrentToken.Region.Clone();
			}
		}

		/// <summary>
		/// Returns true for the form with no Identifier-kind token after the keyword. In that case
		/// this same node parses the body through ParseStatement, and its statementType stays Catch
		/// because ParseStatement changes it only from None.
		/// </summary>
		private bool ParseCatchBlock()
		{
			this.statementType = StatementType.Catch;
			this.headerRegion = this.region.Clone();
			this.compilationUnit.Step(TokenKinds.CatchKeyword);
			if (!this.compilationUnit.NextToken.Equals(TokenKinds.Identifier))
			{
				this.ParseStatement();
				return true;
			}
			this.compilationUnit.Step(TokenKinds.Identifier);
			IReturnType returnType = new ParsedReturnType();
			((ParsedReturnType)returnType).Parse(this.compilationUnit, false, true);
			VariableDeclaration declaration = new VariableDeclaration(this.compilationUnit, this.member, returnType, this);
			if (!this.compilationUnit.NextToken.Equals(TokenKinds.Colon))
			{
				declaration.ParseDeclarator();
			}
			base.Variables.Add(declaration);
			this.compilationUnit.Step(TokenKinds.Colon);
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
			}
			// The filter form that uses IfKeyword, Identifier and Colon tokens adds its condition
			// to Expressions right after the catch variable is recorded.
			if (this.compilationUnit.NextToken.Equals(TokenKinds.IfKeyword))
			{
				this.compilationUnit.Step(TokenKinds.IfKeyword);
				this.compilationUnit.Step(TokenKinds.Identifier);
				ExpressionParser filter = new ExpressionParser(this.compilationUnit, this);
				filter.ParseConditionalExpression();
				base.Expressions.Add(filter);
				this.compilationUnit.Step(TokenKinds.Colon);
			}
			// A Type 1 token spelled exactly "when" (an ordinal, case-sensitive match through
			// IsWord) starts a filter. ParseCastOperand is called with the cursor still on that
			// token.
			if (this.compilationUnit.NextToken.Type == 1)
			{
				if (this.IsWord(this.compilationUnit.NextToken.OriginalValue, "when"))
				{
					ExpressionParser filter = new ExpressionParser(this.compilationUnit, this);
					filter.ParseCastOperand();
					base.Expressions.Add(filter);
				}
			}
			StatementParser2 statement = new StatementParser2(this.member, this.compilationUnit, this);
			statement.ParseStatement();
			base.Statements.Add(statement);
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
				this.endRegion = this.compilationUnit.CurrentToken.Region.Clone();
			}
			// Returning false tells ParseTryStatement to keep looking for further catch clauses.
			return false;
		}

		/// <summary>
		/// Same pattern as the other single-body statements, without incrementing statementCount;
		/// the enclosing try has already counted itself.
		/// </summary>
		private void ParseFinallyBlock()
		{
			this.statementType = StatementType.Finally;
			this.headerRegion = this.region.Clone();
			this.compilationUnit.Step(TokenKinds.FinallyKeyword);
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
			}
			StatementParser2 statement = new StatementParser2(this.member, this.compilationUnit, this);
			statement.ParseStatement();
			base.Statements.Add(statement);
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
				this.endRegion = this.compilationUnit.CurrentToken.Region.Clone();
			}
		}

		/// <summary>
		/// No headerRegion is set here. CSharpMethodBlock parses the block that follows, and the
		/// three end fields of region are copied from the block's region, so the start stays at the
		/// keyword.
		/// </summary>
		private void ParseCheckedStatement()
		{
			this.statementCount++;
			this.statementType = StatementType.Checked;
			this.compilationUnit.Step(TokenKinds.CheckedKeyword);
			CSharpMethodBlock block = new CSharpMethodBlock(this.member, this.compilationUnit, this);
			block.Parse(this.region);
			this.region.EndLine = block.Region.EndLine;
			this.region.EndColumn = block.Region.EndColumn;
			this.region.EndOffset = block.Region.EndOffset;
		}

		/// <summary>
		/// Mirrors ParseCheckedStatement. ParseStatement only comes here when the token after the
		/// keyword has the Keyword kind; otherwise the text is parsed as an expression statement.
		/// </summary>
		private void ParseUncheckedStatement()
		{
			this.statementCount++;
			this.statementType = StatementType.Unchecked;
			this.compilationUnit.Step(TokenKinds.UncheckedKeyword);
			CSharpMethodBlock block = new CSharpMethodBlock(this.member, this.compilationUnit, this);
			block.Parse(this.region);
			this.region.EndLine = block.Region.EndLine;
			this.region.EndColumn = block.Region.EndColumn;
			this.region.EndOffset = block.Region.EndOffset;
		}

		/// <summary>
		/// Same shape as the while statement: a single guarded expression in Expressions and one
		/// body child.
		/// </summary>
		private void ParseLockStatement()
		{
			this.statementCount++;
			this.statementType = StatementType.Lock;
			this.headerRegion = this.region.Clone();
			this.compilationUnit.Step(TokenKinds.LockKeyword);
			this.compilationUnit.Step(TokenKinds.Identifier);
			ExpressionParser lockedExpression = new ExpressionParser(this.compilationUnit, this);
			lockedExpression.ParseConditionalExpression();
			base.Expressions.Add(lockedExpression);
			this.compilationUnit.Step(TokenKinds.Colon);
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.headerRegion);
			}
			StatementParser2 statement = new StatementParser2(this.member, this.compilationUnit, this);
			statement.ParseStatement();
			base.Statements.Add(statement);
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
				this.endRegion = this.compilationUnit.CurrentToken.Region.Clone();
			}
		}

		/// <summary>
		/// One or more declarators separated by OpenBracket-kind tokens. Each declarator takes its
		/// region from its name token, steps the name (Step(1)), steps a Plus-kind token and an
		/// optional Tilde-kind token, then parses an initializer. Only the initializers are added
		/// to Expressions; the declarations themselves are not put in Variables.
		/// </summary>
		private void ParseFixedStatement()
		{
			this.statementCount++;
			this.statementType = StatementType.Fixed;
			this.headerRegion = this.region.Clone();
			this.compilationUnit.Step(TokenKinds.FixedKeyword);
			this.compilationUnit.Step(TokenKinds.Identifier);
			IReturnType returnType = new ParsedReturnType();
			((ParsedReturnType)returnType).Parse(this.compilationUnit);
			VariableDeclaration declaration = new VariableDeclaration(this.compilationUnit, this.member, returnType, this);
			if (this.compilationUnit.NextToken.Region != null)
			{
				declaration.Region = this.compilationUnit.NextToken.Region.Clone();
			}
			// When the name token has no region, declaration.Region keeps whatever the
			// VariableDeclaration constructor gave it, and that value is what gets updated here.
			this.compilationUnit.NextToken.UpdateEndOfRegion(declaration.Region);
			this.compilationUnit.Step(1);
			this.compilationUnit.Step(TokenKinds.Plus);
			if (this.compilationUnit.NextToken.Equals(TokenKinds.Tilde))
			{
				this.compilationUnit.Step(TokenKinds.Tilde);
			}
			declaration.InitExpression = new ExpressionParser(this.compilationUnit, this);
			((ExpressionParser)declaration.InitExpression).ParseConditionalExpression();
			base.Expressions.Add(declaration.InitExpression);
			if (this.compilationUnit.CurrentToken != null)
			{
				// The initializer's region is updated from the last token it consumed, and then
				// the declaration's region is updated from the token after it.
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(((IScope)declaration.InitExpression).Region);
			}
			this.compilationUnit.NextToken.UpdateEndOfRegion(declaration.Region);
			while (this.compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
			{
				this.compilationUnit.Step(TokenKinds.OpenBracket);
				declaration = new VariableDeclaration(this.compilationUnit, this.member, returnType, this);
				if (this.compilationUnit.NextToken.Region != null)
				{
					declaration.Region = this.compilationUnit.NextToken.Region.Clone();
				}
				this.compilationUnit.NextToken.UpdateEndOfRegion(declaration.Region);
				this.compilationUnit.Step(1);
				this.compilationUnit.Step(TokenKinds.Plus);
				if (this.compilationUnit.NextToken.Equals(TokenKinds.Tilde))
				{
					this.compilationUnit.Step(TokenKinds.Tilde);
				}
				declaration.InitExpression = new ExpressionParser(this.compilationUnit, this);
				((ExpressionParser)declaration.InitExpression).ParseConditionalExpression();
				base.Expressions.Add(declaration.InitExpression);
				if (this.compilationUnit.CurrentToken != null)
				{
					this.compilationUnit.CurrentToken.UpdateEndOfRegion(((IScope)declaration.InitExpression).Region);
				}
				this.compilationUnit.NextToken.UpdateEndOfRegion(declaration.Region);
			}
			this.compilationUnit.Step(TokenKinds.Colon);
			// Unlike the other headers, headerRegion here is updated from NextToken after the
			// Colon-kind token, which is the body's first token, and not from CurrentToken.
			this.compilationUnit.NextToken.UpdateEndOfRegion(this.headerRegion);
			StatementParser2 statement = new StatementParser2(this.member, this.compilationUnit, this);
			statement.ParseStatement();
			base.Statements.Add(statement);
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
				this.endRegion = this.compilationUnit.CurrentToken.Region.Clone();
			}
		}

		private void ParseUnsafeStatement()
		{
			this.statementCount++;
			this.statementType = StatementType.Unsafe;
			this.compilationUnit.Step(TokenKinds.UnsafeKeyword);
			CSharpMethodBlock block = new CSharpMethodBlock(this.member, this.compilationUnit, this);
			block.Parse(this.region);
			this.region.EndLine = block.Region.EndLine;
			this.region.EndColumn = block.Region.EndColumn;
			this.region.EndOffset = block.Region.EndOffset;
		}

		/// <summary>
		/// Reached from ParseStatementCore when a Type 1 token is followed by an Arrow2-kind token.
		/// The labeled statement is parsed with ParseStatementCore, so a declaration may follow the
		/// label.
		/// </summary>
		private void ParseLabeledStatement()
		{
			this.statementCount++;
			this.statementType = StatementType.Labeled;
			this.headerRegion = this.region.Clone();
			this.compilationUnit.Step(1);
			this.compilationUnit.Step(TokenKinds.Arrow2);
			StatementParser2 statement = new StatementParser2(this.member, this.compilationUnit, this);
			statement.ParseStatementCore();
			base.Statements.Add(statement);
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
			}
		}

		/// <summary>
		/// Parses a single conditional expression. It does not consume a terminator and does not
		/// change statementCount; ParseExpressionStatement and ParseExpressionList take care of
		/// those.
		/// </summary>
		private void ParseExpression()
		{
			this.statementType = StatementType.Expression;
			ExpressionParser expression = new ExpressionParser(this.compilationUnit, this);
			expression.ParseConditionalExpression();
			base.Expressions.Add(expression);
		}

		/// <summary>
		/// statementCount is incremented only after the terminator has been stepped.
		/// </summary>
		private void ParseExpressionStatement()
		{
			this.ParseExpression();
			this.compilationUnit.NextToken.UpdateEndOfRegion(this.region);
			this.compilationUnit.Step(TokenKinds.Semicolon);
			this.statementCount++;
		}

		/// <summary>
		/// region is replaced by the const token's own region. Declarators separated by
		/// OpenBracket-kind tokens share one parsed type. The terminator's region is copied in only
		/// when the token really is Semicolon-kind, but Step(Semicolon) runs either way.
		/// </summary>
		private void ParseConstantDeclaration()
		{
			this.statementCount++;
			this.statementType = StatementType.VariableDeclaration;
			this.region = this.compilationUnit.NextToken.Region;
			this.compilationUnit.Step(TokenKinds.ConstKeyword);
			IReturnType returnType = new ParsedReturnType();
			((ParsedReturnType)returnType).Parse(this.compilationUnit);
			this.ParseConstantDeclarator(returnType);
			while (this.compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
			{
				this.compilationUnit.Step(TokenKinds.OpenBracket);
				this.ParseConstantDeclarator(returnType);
			}
			if (this.compilationUnit.NextToken.Equals(TokenKinds.Semicolon))
			{
				this.compilationUnit.NextToken.UpdateEndOfRegion(this.region);
			}
			this.compilationUnit.Step(TokenKinds.Semicolon);
		}

		/// <summary>
		/// The constant is always added to Constants. Its initializer goes into Expressions only
		/// when LocalConstantParser produced one.
		/// </summary>
		private void ParseConstantDeclarator(IReturnType returnType)
		{
			LocalConstantParser constant = new LocalConstantParser(this.compilationUnit, this.member, returnType, this);
			constant.Parse();
			if (constant.InitExpression != null)
			{
				base.Expressions.Add(constant.InitExpression);
			}
			base.Constants.Add(constant);
		}

		/// <summary>
		/// The declaration is always added to Variables. A declarator without an initializer adds
		/// nothing to Expressions.
		/// </summary>
		private void ParseVariableDeclarator(IReturnType returnType)
		{
			VariableDeclaration declaration = new VariableDeclaration(this.compilationUnit, this.member, returnType, this);
			declaration.ParseDeclarator();
			if (declaration.InitExpression != null)
			{
				base.Expressions.Add(declaration.InitExpression);
			}
			base.Variables.Add(declaration);
		}

		/// <summary>
		/// Decides whether ParseStatementCore hands the token to ParseStatement. The list has to
		/// stay in step with ParseStatement's dispatch. Checked and unchecked are accepted here
		/// without the lookahead that ParseStatement applies, so when that lookahead fails they end
		/// up as expression statements. Await counts only when a UsingKeyword follows it.
		/// </summary>
		private bool IsStatementKeyword()
		{
			if (this.compilationUnit.NextToken.Equals(TokenKinds.Keyword))
			{
				return true;
			}
			if (this.compilationUnit.NextToken.Equals(TokenKinds.Semicolon))
			{
				return true;
			}
			if (this.compilationUnit.NextToken.Equals(TokenKinds.IfKeyword))
			{
				return true;
			}
			if (this.compilationUnit.NextToken.Equals(TokenKinds.SwitchKeyword))
			{
				return true;
			}
			if (this.compilationUnit.NextToken.Equals(TokenKinds.WhileKeyword))
			{
				return true;
			}
			if (this.compilationUnit.NextToken.Equals(TokenKinds.DoKeyword))
			{
				return true;
			}
			if (this.compilationUnit.NextToken.Equals(TokenKinds.ForKeyword))
			{
				return true;
			}
			if (this.compilationUnit.NextToken.Equals(TokenKinds.TryKeyword))
			{
				return true;
			}
			if (this.compilationUnit.NextToken.Equals(TokenKinds.CheckedKeyword))
			{
				return true;
			}
			if (this.compilationUnit.NextToken.Equals(TokenKinds.UncheckedKeyword))
			{
				return true;
			}
			if (this.compilationUnit.NextToken.Equals(TokenKinds.LockKeyword))
			{
				return true;
			}
			if (this.compilationUnit.NextToken.Equals(TokenKinds.UsingKeyword))
			{
				return true;
			}
			if (this.compilationUnit.NextToken.Equals(TokenKinds.AwaitKeyword) && this.compilationUnit.LookUpToken(1).Equals(TokenKinds.UsingKeyword))
			{
				return true;
			}
			if (this.compilationUnit.NextToken.Equals(TokenKinds.ForeachKeyword))
			{
				return true;
			}
			if (this.compilationUnit.NextToken.Equals(TokenKinds.FixedKeyword))
			{
				return true;
			}
			if (this.compilationUnit.NextToken.Equals(TokenKinds.UnsafeKeyword))
			{
				return true;
			}
			return this.IsJumpStatement(this.compilationUnit.NextToken);
		}

		/// <summary>
		/// A section holds one SwitchLabel child followed by its statements. The statement loop
		/// runs until a Type 15 token, an EndOfStatement token, or a new case or default label. For
		/// example, with two labels in a row the first section ends after its label, and ParseBlock
		/// opens a second section for the next one.
		/// </summary>
		internal void ParseSwitchSectionBody()
		{
			this.statementType = StatementType.SwitchSection;
			StatementParser2 label = new StatementParser2(this.member, this.compilationUnit, this);
			label.ParseCatchClause();
			base.Statements.Add(label);
			// A section that is only a label returns here, before the region update below, so
			// region and endRegion keep their earlier values.
			if (this.compilationUnit.NextToken.Equals(TokenKinds.EndOfStatement) || this.compilationUnit.NextToken.Equals(TokenKinds.CaseKeyword) || this.compilationUnit.NextToken.Equals(TokenKinds.DefaultKeyword))
			{
				return;
			}
			do
			{
				this.statementCount++;
				StatementParser2 statement = new StatementParser2(this.member, this.compilationUnit, this);
				statement.ParseStatementCore();
				base.Statements.Add(statement);
			}
			while (this.compilationUnit.NextToken.Type != 15 && !this.compilationUnit.NextToken.Equals(TokenKinds.EndOfStatement) && !this.compilationUnit.NextToken.Equals(TokenKinds.CaseKeyword) && !this.compilationUnit.NextToken.Equals(TokenKinds.DefaultKeyword));
			// region gets EndOffset from UpdateEndOfRegion, but its end line and column are pulled
			// back to the start of the token that ends the section. endRegion becomes that token's
			// region with its end line and column set equal to its start.
			this.compilationUnit.NextToken.UpdateEndOfRegion(this.region);
			this.region.EndColumn = this.compilationUnit.NextToken.Region.StartColumn;
			this.region.EndLine = this.compilationUnit.NextToken.Region.StartLine;
			this.endRegion = this.compilationUnit.NextToken.Region;
			this.endRegion.EndColumn = this.endRegion.StartColumn;
			this.endRegion.EndLine = this.endRegion.StartLine;
		}

		/// <summary>
		/// Parses a switch label. A next token that is neither CaseKeyword nor DefaultKeyword
		/// consumes nothing. For case, the first attempt probes for a type pattern; on failure the
		/// cursor is put back at the token after case and the value forms are tried. Both case and
		/// default end by stepping an Arrow2-kind token.
		/// </summary>
		internal void ParseCatchClause()
		{
			this.statementType = StatementType.SwitchLabel;
			if (this.compilationUnit.NextToken.Equals(TokenKinds.CaseKeyword) || this.compilationUnit.NextToken.Equals(TokenKinds.DefaultKeyword))
			{
				if (this.compilationUnit.NextToken.Equals(TokenKinds.CaseKeyword))
				{
					this.compilationUnit.Step(TokenKinds.CaseKeyword);
					ParsedReturnType patternType = new ParsedReturnType();
					IToken startToken = this.compilationUnit.NextToken;
					// The Type 1 test runs after IsValidType, so it looks at the token after the
					// probed type. If that token is "when" the filter follows at once; otherwise a
					// designation is parsed as a variable declared with patternType, and an
					// optional "when" filter may follow it.
					if (!startToken.Equals(TokenKinds.Identifier) && patternType.IsValidType(this.compilationUnit) && this.compilationUnit.NextToken.Type == 1)
					{
						if (this.compilationUnit.NextToken.Type == 1 && this.IsWord(this.compilationUnit.NextToken.OriginalValue, "when"))
						{
							this.compilationUnit.Step();
							ExpressionParser filter = new ExpressionParser(this.compilationUnit, this);
							filter.ParseConditionalExpression();
							base.Expressions.Add(filter);
						}
						else
						{
							this.ParseVariableDeclarator(patternType);
							if (this.compilationUnit.NextToken.Type == 1 && this.IsWord(this.compilationUnit.NextToken.OriginalValue, "when"))
							{
								this.compilationUnit.Step();
								ExpressionParser filter = new ExpressionParser(this.compilationUnit, this);
								filter.ParseConditionalExpression();
								base.Expressions.Add(filter);
							}
						}
					}
					else
					{
						// The rewind undoes anything the failed type probe consumed, so every
						// value form below starts from the first token after case.
						this.compilationUnit.SetStartToken(startToken);
						// The four value forms, in order: an Identifier-kind token followed by an
						// arithmetic operator (the Identifier token and a closing Colon-kind token
						// are stepped around ParseAdditiveTail), a leading arithmetic operator,
						// the exact word "not", and a plain conditional expression.
						if (this.compilationUnit.NextToken.Equals(TokenKinds.Identifier) && ExpressionParser.IsArithmeticOperator(this.compilationUnit.LookUpToken(1)))
						{
							this.compilationUnit.Step(TokenKinds.Identifier);
							ExpressionParser pattern = new ExpressionParser(this.compilationUnit, this);
							pattern.ParseAdditiveTail();
							base.Expressions.Add(pattern);
							this.compilationUnit.Step(TokenKinds.Colon);
						}
						else
						{
							if (ExpressionParser.IsArithmeticOperator(this.compilationUnit.NextToken))
							{
								ExpressionParser pattern = new ExpressionParser(this.compilationUnit, this);
								pattern.ParseAdditiveTail();
								base.Expressions.Add(pattern);
							}
							else
							{
								if (this.compilationUnit.NextToken.Type == 1 && this.IsWord(this.compilationUnit.NextToken.OriginalValue, "not"))
								{
									this.compilationUnit.Step();
									ExpressionParser pattern = new ExpressionParser(this.compilationUnit, this);
									pattern.ParseConditionalExpression();
									base.Expressions.Add(pattern);
								}
								else
								{
									ExpressionParser pattern = new ExpressionParser(this.compilationUnit, this);
									pattern.ParseConditionalExpression();
									base.Expressions.Add(pattern);
								}
							}
						}
						// Every value form may end with a "when" filter. The word is stepped
						// before the filter's condition is parsed and added to Expressions.
						if (this.compilationUnit.NextToken.Type == 1)
						{
							if (this.IsWord(this.compilationUnit.NextToken.OriginalValue, "when"))
							{
								this.compilationUnit.Step();
								ExpressionParser filter = new ExpressionParser(this.compilationUnit, this);
								filter.ParseConditionalExpression();
								base.Expressions.Add(filter);
							}
						}
					}
				}
				else
				{
					this.compilationUnit.Step(TokenKinds.DefaultKeyword);
				}
				this.compilationUnit.Step(TokenKinds.Arrow2);
			}
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
			}
		}

		/// <summary>
		/// Steps the Keyword-kind opener, then parses SwitchSection children while the next token
		/// is a case or default label. Any other token ends the loop, and Step(EndOfStatement) is
		/// then applied to it.
		/// </summary>
		internal void ParseBlock()
		{
			this.statementType = StatementType.SwitchBlock;
			this.compilationUnit.Step(TokenKinds.Keyword);
			while (!this.compilationUnit.NextToken.Equals(TokenKinds.EndOfStatement) && (this.compilationUnit.NextToken.Equals(TokenKinds.CaseKeyword) || this.compilationUnit.NextToken.Equals(TokenKinds.DefaultKeyword)))
			{
				StatementParser2 section = new StatementParser2(this.member, this.compilationUnit, this);
				section.ParseSwitchSectionBody();
				base.Statements.Add(section);
			}
			this.compilationUnit.NextToken.UpdateEndOfRegion(this.region);
			this.compilationUnit.Step(TokenKinds.EndOfStatement);
		}

		/// <summary>
		/// region is replaced by declarationRegion. Declarators separated by OpenBracket-kind
		/// tokens all share returnType. No terminator is consumed; ParseLocalDeclarationOrFunction
		/// steps it.
		/// </summary>
		internal void ParseDeclaratorList(IRegion declarationRegion, IReturnType returnType)
		{
			this.statementCount++;
			this.statementType = StatementType.VariableDeclaration;
			this.region = declarationRegion;
			this.ParseVariableDeclarator(returnType);
			while (this.compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
			{
				this.compilationUnit.Step(TokenKinds.OpenBracket);
				this.ParseVariableDeclarator(returnType);
			}
		}

		/// <summary>
		/// Comma-style list of expressions separated by OpenBracket-kind tokens, each added to
		/// Expressions. Neither statementCount nor the terminator is touched.
		/// </summary>
		internal void ParseExpressionList()
		{
			this.statementType = StatementType.ExpressionList;
			this.ParseExpression();
			while (this.compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
			{
				this.compilationUnit.Step(TokenKinds.OpenBracket);
				this.ParseExpression();
			}
		}

		/// <summary>
		/// Parses any statement that starts with a keyword, a block opener or an empty terminator;
		/// anything else falls through to an expression statement. A type already chosen by the
		/// caller, such as Catch or Else, is kept, and only None becomes Embedded.
		/// </summary>
		internal void ParseStatement()
		{
			if (this.statementType.Equals(StatementType.None))
			{
				this.statementType = StatementType.Embedded;
			}
			// An EndMarker token is handed to the page parser. A new start token is then built
			// from the page parser's current region, so parsing can go on from there.
			if (this.compilationUnit.NextToken.Equals(TokenKinds.EndMarker))
			{
				ParserBase parserBase = this.compilationUnit as ParserBase;
				if (parserBase.GetParser() != null)
				{
					((PageParser)parserBase.GetParser()).ProcessTag(null, this, null);
					IRegion region = ((PageParser)parserBase.GetParser()).GetCurrentRegion();
					this.compilationUnit.TokenList.SetStartToken(new TokenKinds(4, 9, region.StartColumn, region.StartLine, region.StartOffset, region.EndColumn, region.EndLine, region.EndOffset));
				}
			}
			// A Keyword-kind token opens a block. headerRegion is that opener's region, and
			// CSharpMethodBlock parses the block contents with this node as parent.
			if (this.compilationUnit.NextToken.Equals(TokenKinds.Keyword))
			{
				if (this.statementType.Equals(StatementType.None))
				{
					this.statementType = StatementType.Block;
				}
				this.headerRegion = this.compilationUnit.NextToken.Region;
				this.statementCount++;
				CSharpMethodBlock block = new CSharpMethodBlock(this.member, this.compilationUnit, this);
				block.Parse(this.region);
				if (this.compilationUnit.CurrentToken != null)
				{
					this.endRegion = this.compilationUnit.CurrentToken.Region.Clone();
				}
			}
			else
			{
				// The empty statement counts as one statement and consumes only its terminator.
				if (this.compilationUnit.NextToken.Equals(TokenKinds.Semicolon))
				{
					this.statementCount++;
					this.compilationUnit.NextToken.UpdateEndOfRegion(this.region);
					this.compilationUnit.Step(TokenKinds.Semicolon);
				}
				else
				{
					if (this.compilationUnit.NextToken.Equals(TokenKinds.IfKeyword))
					{
						this.ParseIfStatement();
					}
					else
					{
						if (this.compilationUnit.NextToken.Equals(TokenKinds.SwitchKeyword))
						{
							this.ParseSwitchStatement();
						}
						else
						{
							if (this.compilationUnit.NextToken.Equals(TokenKinds.WhileKeyword))
							{
								this.ParseWhileStatement();
							}
							else
							{
								if (this.compilationUnit.NextToken.Equals(TokenKinds.DoKeyword))
								{
									this.ParseDoStatement();
								}
								else
								{
									// The for form is parsed by TryStatementParser with this node
									// as parent. statementCount is incremented here, because that
									// parser receives no count.
									if (this.compilationUnit.NextToken.Equals(TokenKinds.ForKeyword))
									{
										this.statementCount++;
										new TryStatementParser(this.compilationUnit, this).Parse();
									}
									else
									{
										if (this.compilationUnit.NextToken.Equals(TokenKinds.ForeachKeyword))
										{
											this.ParseForeachStatement();
										}
										else
										{
											if (this.IsJumpStatement(this.compilationUnit.NextToken))
											{
												this.ParseJumpStatement();
											}
											else
											{
												if (this.compilationUnit.NextToken.Equals(TokenKinds.TryKeyword))
												{
													this.ParseTryStatement();
												}
												else
												{
													if (this.compilationUnit.NextToken.Equals(TokenKinds.CheckedKeyword) && this.compilationUnit.LookUpToken(1).Equals(TokenKinds.Keyword))
													{
														this.ParseCheckedStatement();
													}
													else
													{
														if (this.compilationUnit.NextToken.Equals(TokenKinds.UncheckedKeyword) && this.compilationUnit.LookUpToken(1).Equals(TokenKinds.Keyword))
														{
															this.ParseUncheckedStatement();
														}
														else
														{
															if (this.compilationUnit.NextToken.Equals(TokenKinds.LockKeyword))
															{
																this.ParseLockStatement();
															}
															else
															{
																// statementType is set to Using after BlockParser
																// has finished. For the await form, the await token
																// is stepped first.
																if (this.compilationUnit.NextToken.Equals(TokenKinds.UsingKeyword))
																{
																	this.statementCount++;
																	new BlockParser(this.compilationUnit, this).ParseBlock();
																	this.statementType = StatementType.Using;
																}
																else
																{
																	if (this.compilationUnit.NextToken.Equals(TokenKinds.AwaitKeyword) && this.compilationUnit.LookUpToken(1).Equals(TokenKinds.UsingKeyword))
																	{
																		this.statementCount++;
																		this.compilationUnit.Step(TokenKinds.AwaitKeyword);
																		new BlockParser(this.compilationUnit, this).ParseBlock();
																		this.statementType = StatementType.Using;
																	}
																	else
																	{
																		if (this.compilationUnit.NextToken.Equals(TokenKinds.FixedKeyword))
																		{
																			this.ParseFixedStatement();
																		}
																		else
																		{
																			if (this.compilationUnit.NextToken.Equals(TokenKinds.UnsafeKeyword))
																			{
																				this.ParseUnsafeStatement();
																			}
																			else
																			{
																				this.ParseExpressionStatement();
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
							}
						}
					}
				}
			}
			// For every branch, region is finally updated from the last consumed token, so the
			// node covers the whole statement.
			if (this.compilationUnit.CurrentToken != null)
			{
				this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
			}
		}

		/// <summary>
		/// Entry point for a statement that may also be a declaration or a local function. It
		/// tries, in order: keyword statements, const, optional ref, local and attribute prefixes,
		/// keyword types and var, probed local-function or tuple headers, then a long lookahead
		/// over Type 1 tokens. Anything left becomes an expression statement. nextToken is re-read
		/// after every step, because the cached token would otherwise be stale.
		/// </summary>
		internal void ParseStatementCore()
		{
			IToken nextToken = this.compilationUnit.NextToken;
			if (nextToken.Equals(TokenKinds.EndMarker))
			{
				ParserBase parserBase = this.compilationUnit as ParserBase;
				if (parserBase.GetParser() != null)
				{
					((PageParser)parserBase.GetParser()).ProcessTag(null, this, null);
					this.compilationUnit.TokenList.SetStartToken(null);
					nextToken = this.compilationUnit.NextToken;
					// After the page parser has run, a Type 15 token (the same type that ends a
					// switch section's statement loop) ends this statement with nothing parsed.
					if (nextToken.Type == 15)
					{
						return;
					}
				}
			}
			if (this.IsStatementKeyword())
			{
				this.ParseStatement();
				return;
			}
			if (nextToken.Equals(TokenKinds.ConstKeyword))
			{
				this.ParseConstantDeclaration();
				return;
			}
			// isRef is copied onto the parsed type's IsRef in the branches that assign it. The var
			// branch, the modifier branch and the tuple branch leave IsRef as
			// ParsedReturnType.Parse set it. A token whose Value is 64 right after ref is skipped.
			bool isRef = false;
			if (nextToken.Equals(TokenKinds.RefKeyword))
			{
				isRef = true;
				this.compilationUnit.Step(TokenKinds.RefKeyword);
				nextToken = this.compilationUnit.NextToken;
				if (object.Equals(nextToken.Value, 64))
				{
					this.compilationUnit.Step();
					nextToken = this.compilationUnit.NextToken;
				}
			}
			// A LocalModifier token is stepped only when the token after it is Type 2 or Type 1.
			// Otherwise it stays in place for the later branches, which check for it again.
			if (this.compilationUnit.NextToken.Equals(TokenKinds.LocalModifier) && (this.compilationUnit.LookUpToken(1).Type == 2 || this.compilationUnit.LookUpToken(1).Type == 1))
			{
				this.compilationUnit.Step(TokenKinds.LocalModifier);
				nextToken = this.compilationUnit.NextToken;
			}
			if (this.compilationUnit.NextToken.Equals(TokenKinds.Arrow))
			{
				this.compilationUnit.ParseAttributes(this);
				nextToken = this.compilationUnit.NextToken;
			}
			// Type 2 start. A Value of 66 is stepped and sets hasModifier. A type keyword followed
			// by a CloseParen-kind token is parsed as an expression statement; otherwise a type
			// keyword starts a declaration. var is parsed with the flags true and false. After a
			// modifier, a Type 1 token also starts a declaration, and everything else falls back
			// to an expression statement.
			if (nextToken.Type == 2)
			{
				bool hasModifier = false;
				if (object.Equals(nextToken.Value, 66))
				{
					this.compilationUnit.Step();
					nextToken = this.compilationUnit.NextToken;
					hasModifier = true;
				}
				if (nextToken.Type == 2 && this.compilationUnit.Analyzer.Keywords.IsType((int)nextToken.Value))
				{
					if (this.compilationUnit.LookUpToken(1).Equals(TokenKinds.CloseParen))
					{
						this.ParseExpressionStatement();
						return;
					}
					if (this.compilationUnit.NextToken.Equals(TokenKinds.LocalModifier))
					{
						this.compilationUnit.Step(TokenKinds.LocalModifier);
					}
					IRegion region = this.compilationUnit.NextToken.Region;
					IReturnType returnType = new ParsedReturnType();
					((ParsedReturnType)returnType).Parse(this.compilationUnit);
					returnType.IsRef = isRef;
					this.ParseLocalDeclarationOrFunction(returnType, region, region);
					return;
				}
				if (nextToken.Equals(TokenKinds.VarKeyword))
				{
					if (this.compilationUnit.NextToken.Equals(TokenKinds.LocalModifier))
					{
						this.compilationUnit.Step(TokenKinds.LocalModifier);
					}
					IRegion region2 = this.compilationUnit.NextToken.Region;
					IReturnType returnType2 = new ParsedReturnType();
					((ParsedReturnType)returnType2).Parse(this.compilationUnit, true, false);
					this.ParseLocalDeclarationOrFunction(returnType2, region2, region2);
					return;
				}
				if (hasModifier)
				{
					if (nextToken.Type == 1)
					{
						IRegion region3 = this.compilationUnit.NextToken.Region;
						IReturnType returnType3 = new ParsedReturnType();
						((ParsedReturnType)returnType3).Parse(this.compilationUnit, true, false);
						this.ParseLocalDeclarationOrFunction(returnType3, region3, region3);
						return;
					}
				}
				this.ParseExpressionStatement();
				return;
			}
			// TryParseLocalFunctionHeader always rewinds the cursor, so the type is parsed again
			// here for real. A false result falls through to the Type 1 checks below instead of
			// returning.
			if (nextToken.Equals(TokenKinds.Identifier))
			{
				bool isLocalFunction;
				if (this.TryParseLocalFunctionHeader(out isLocalFunction))
				{
					if (isLocalFunction)
					{
						if (this.compilationUnit.NextToken.Equals(TokenKinds.LocalModifier))
						{
							this.compilationUnit.Step(TokenKinds.LocalModifier);
						}
						IRegion region4 = this.compilationUnit.NextToken.Region;
						IReturnType returnType4 = new ParsedReturnType();
						((ParsedReturnType)returnType4).Parse(this.compilationUnit);
						returnType4.IsRef = isRef;
						this.ParseLocalDeclarationOrFunction(returnType4, region4, region4);
						return;
					}
					// A header that is valid but not a function, such as one followed by a
					// Plus-kind or Semicolon-kind token, is parsed as a declaration with both type
					// flags true.
					IRegion tupleRegion = this.compilationUnit.NextToken.Region;
					IReturnType returnType5 = new ParsedReturnType();
					((ParsedReturnType)returnType5).Parse(this.compilationUnit, true, true);
					this.ParseLocalDeclarationOrFunction(returnType5, tupleRegion, tupleRegion);
					return;
				}
			}
			if (nextToken.Type == 1)
			{
				IToken firstToken = this.compilationUnit.NextToken;
				IToken followingToken = this.compilationUnit.LookUpToken(1);
				// With a GlobalKeyword followed by a Keyword2-kind token, followingToken skips
				// ahead to LookUpToken(3), so the tests below look past that prefix.
				if (firstToken.Equals(TokenKinds.GlobalKeyword) && followingToken.Equals(TokenKinds.Keyword2))
				{
					followingToken = this.compilationUnit.LookUpToken(3);
				}
				ExpressionParser queryExpression = new ExpressionParser(this.compilationUnit, this);
				// A query expression is added on its own. The terminator is not consumed and
				// statementCount is not incremented here.
				if (queryExpression.IsQueryFromClause())
				{
					queryExpression.ParseQueryExpression();
					base.Expressions.Add(queryExpression);
					this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
					this.statementType = StatementType.Expression;
					return;
				}
				// Await followed by ForeachKeyword steps the await and parses a foreach. Any other
				// await is parsed as an operand through ParseOperand3, again without consuming a
				// terminator or counting.
				if (firstToken.Equals(TokenKinds.AwaitKeyword))
				{
					if (followingToken.Equals(TokenKinds.ForeachKeyword))
					{
						this.compilationUnit.Step(TokenKinds.AwaitKeyword);
						this.ParseForeachStatement();
						return;
					}
					ExpressionParser awaitExpression = new ExpressionParser(this.compilationUnit, this);
					awaitExpression.ParseOperand3();
					base.Expressions.Add(awaitExpression);
					this.compilationUnit.CurrentToken.UpdateEndOfRegion(this.region);
					this.statementType = StatementType.Expression;
					return;
				}
				if (followingToken.Equals(TokenKinds.Arrow2))
				{
					this.ParseLabeledStatement();
					return;
				}
				// Expression is the default type from here on. The declaration branches below call
				// ParseDeclaratorList, which replaces it with VariableDeclaration.
				this.statementType = StatementType.Expression;
				// An Arrow-kind token after the first token means a declaration only when
				// LookUpToken(2) is OpenBracket-kind or Dot-kind. Otherwise the text is parsed as
				// an expression statement.
				if (followingToken.Equals(TokenKinds.Arrow))
				{
					IToken afterBracket = this.compilationUnit.LookUpToken(2);
					if (afterBracket.Equals(TokenKinds.OpenBracket) || afterBracket.Equals(TokenKinds.Dot))
					{
						if (this.compilationUnit.NextToken.Equals(TokenKinds.LocalModifier))
						{
							this.compilationUnit.Step(TokenKinds.LocalModifier);
						}
						IRegion region5 = this.compilationUnit.NextToken.Region;
						IReturnType returnType6 = new ParsedReturnType();
						((ParsedReturnType)returnType6).Parse(this.compilationUnit);
						returnType6.IsRef = isRef;
						this.ParseLocalDeclarationOrFunction(returnType6, region5, region5);
						return;
					}
					this.ParseExpressionStatement();
					return;
				}
				// TryParseTypeReference starts at index 1 and, on success, leaves index on the
				// first token after the type. A CloseParen-kind token there replaces
				// followingToken and falls through to the CloseParen check below. A token that is
				// not Identifier-kind, or a generic type, leads to a declaration. A failed type
				// reference also leads to a declaration.
				if (followingToken.Equals(TokenKinds.OpenAngle))
				{
					int index = 1;
					bool isGenericType;
					bool isTypeReference = ExpressionParser.TryParseTypeReference(this.compilationUnit, ref index, out isGenericType);
					if (isTypeReference)
					{
						if (this.compilationUnit.LookUpToken(index).Equals(TokenKinds.CloseParen))
						{
							followingToken = this.compilationUnit.LookUpToken(index);
						}
						else
						{
							if (!this.compilationUnit.LookUpToken(index).Equals(TokenKinds.Identifier))
							{
								if (this.compilationUnit.NextToken.Equals(TokenKinds.LocalModifier))
								{
									this.compilationUnit.Step(TokenKinds.LocalModifier);
								}
								IRegion region6 = this.compilationUnit.NextToken.Region;
								IReturnType returnType7 = new ParsedReturnType();
								((ParsedReturnType)returnType7).Parse(this.compilationUnit);
								returnType7.IsRef = isRef;
								this.ParseLocalDeclarationOrFunction(returnType7, region6, region6);
								return;
							}
							if (isGenericType)
							{
								if (this.compilationUnit.NextToken.Equals(TokenKinds.LocalModifier))
								{
									this.compilationUnit.Step(TokenKinds.LocalModifier);
								}
								IRegion region7 = this.compilationUnit.NextToken.Region;
								IReturnType returnType8 = new ParsedReturnType();
								((ParsedReturnType)returnType8).Parse(this.compilationUnit);
								returnType8.IsRef = isRef;
								this.ParseLocalDeclarationOrFunction(returnType8, region7, region7);
								return;
							}
						}
					}
					else
					{
						if (this.compilationUnit.NextToken.Equals(TokenKinds.LocalModifier))
						{
							this.compilationUnit.Step(TokenKinds.LocalModifier);
						}
						IRegion region8 = this.compilationUnit.NextToken.Region;
						IReturnType returnType9 = new ParsedReturnType();
						((ParsedReturnType)returnType9).Parse(this.compilationUnit);
						returnType9.IsRef = isRef;
						this.ParseLocalDeclarationOrFunction(returnType9, region8, region8);
						return;
					}
				}
				// An OpenParen-kind token after the first token is treated as a declaration only
				// when LooksLikeGenericType accepts the tokens at offsets 2 and 3.
				if (followingToken.Equals(TokenKinds.OpenParen) && StatementParser2.LooksLikeGenericType(this.compilationUnit, 2))
				{
					if (this.compilationUnit.NextToken.Equals(TokenKinds.LocalModifier))
					{
						this.compilationUnit.Step(TokenKinds.LocalModifier);
					}
					IRegion region9 = this.compilationUnit.NextToken.Region;
					IReturnType returnType10 = new ParsedReturnType();
					((ParsedReturnType)returnType10).Parse(this.compilationUnit);
					returnType10.IsRef = isRef;
					this.ParseLocalDeclarationOrFunction(returnType10, region9, region9);
					return;
				}
				// Two Type 1 tokens in a row are read as a type followed by a declarator.
				if (followingToken.Type == 1)
				{
					if (this.compilationUnit.NextToken.Equals(TokenKinds.LocalModifier))
					{
						this.compilationUnit.Step(TokenKinds.LocalModifier);
					}
					IRegion region10 = this.compilationUnit.NextToken.Region;
					IReturnType returnType11 = new ParsedReturnType();
					((ParsedReturnType)returnType11).Parse(this.compilationUnit);
					returnType11.IsRef = isRef;
					this.ParseLocalDeclarationOrFunction(returnType11, region10, region10);
					return;
				}
				// ResolveNamespaceOrTypeFullName moves the cursor over a full name so the tokens
				// after it can be inspected. Each declaration branch below rewinds to startToken
				// before parsing the type properly. The declaration region comes from the token
				// after the type, while the function region is a copy of startToken's region.
				if (followingToken.Equals(TokenKinds.CloseParen) || followingToken.Equals(TokenKinds.Keyword2) || followingToken.Equals(TokenKinds.Star))
				{
					IToken startToken = this.compilationUnit.NextToken;
					IdentifierCollection identifiers = new IdentifierCollection();
					this.compilationUnit.ResolveNamespaceOrTypeFullName(identifiers, true);
					nextToken = this.compilationUnit.NextToken;
					followingToken = this.compilationUnit.LookUpToken(1);
					if (nextToken.Type == 1)
					{
						this.compilationUnit.SetStartToken(startToken);
						if (this.compilationUnit.NextToken.Equals(TokenKinds.LocalModifier))
						{
							this.compilationUnit.Step(TokenKinds.LocalModifier);
						}
						IReturnType returnType12 = new ParsedReturnType();
						((ParsedReturnType)returnType12).Parse(this.compilationUnit, false, true);
						returnType12.IsRef = isRef;
						IRegion region11 = this.compilationUnit.NextToken.Region;
						this.ParseLocalDeclarationOrFunction(returnType12, region11, startToken.Region.Clone());
						return;
					}
					if (nextToken.Equals(TokenKinds.OpenParen))
					{
						if (followingToken.Type == 1)
						{
							this.compilationUnit.SetStartToken(startToken);
							if (this.compilationUnit.NextToken.Equals(TokenKinds.LocalModifier))
							{
								this.compilationUnit.Step(TokenKinds.LocalModifier);
							}
							IReturnType returnType13 = new ParsedReturnType();
							((ParsedReturnType)returnType13).Parse(this.compilationUnit, false, true);
							returnType13.IsRef = isRef;
							IRegion region12 = this.compilationUnit.NextToken.Region;
							this.ParseLocalDeclarationOrFunction(returnType13, region12, startToken.Region.Clone());
							return;
						}
					}
					if (nextToken.Equals(TokenKinds.Arrow))
					{
						if (followingToken.Equals(TokenKinds.OpenBracket) || followingToken.Equals(TokenKinds.Dot))
						{
							this.compilationUnit.SetStartToken(startToken);
							if (this.compilationUnit.NextToken.Equals(TokenKinds.LocalModifier))
							{
								this.compilationUnit.Step(TokenKinds.LocalModifier);
							}
							IReturnType returnType14 = new ParsedReturnType();
							((ParsedReturnType)returnType14).Parse(this.compilationUnit);
							returnType14.IsRef = isRef;
							// With an Arrow-kind token after the name, only an array type is
							// accepted. An ArrayCount of zero throws ParserException.
							if (returnType14.ArrayCount == 0)
							{
								throw new ParserException("error: array type expected", this.compilationUnit);
							}
							IRegion region13 = this.compilationUnit.NextToken.Region;
							this.ParseLocalDeclarationOrFunction(returnType14, region13, startToken.Region.Clone());
							return;
						}
					}
					if (nextToken.Equals(TokenKinds.Star))
					{
						// Every Star-kind token is stepped only to reach the end of the lookahead;
						// the rewind that follows undoes those steps before the type is parsed.
						while (this.compilationUnit.NextToken.Equals(TokenKinds.Star))
						{
							this.compilationUnit.Step(TokenKinds.Star);
						}
						this.compilationUnit.SetStartToken(startToken);
						if (this.compilationUnit.NextToken.Equals(TokenKinds.LocalModifier))
						{
							this.compilationUnit.Step(TokenKinds.LocalModifier);
						}
						IReturnType returnType15 = new ParsedReturnType();
						((ParsedReturnType)returnType15).Parse(this.compilationUnit);
						returnType15.IsRef = isRef;
						IRegion region14 = this.compilationUnit.NextToken.Region;
						this.ParseLocalDeclarationOrFunction(returnType15, region14, startToken.Region.Clone());
						return;
					}
					if (nextToken.Equals(TokenKinds.OpenAngle))
					{
						int typeIndex = 0;
						bool isGenericType2;
						bool isTypeReference2 = ExpressionParser.TryParseTypeReference(this.compilationUnit, ref typeIndex, out isGenericType2);
						if (isTypeReference2 && !this.compilationUnit.LookUpToken(typeIndex).Equals(TokenKinds.Identifier))
						{
							this.compilationUnit.SetStartToken(startToken);
							if (this.compilationUnit.NextToken.Equals(TokenKinds.LocalModifier))
							{
								this.compilationUnit.Step(TokenKinds.LocalModifier);
							}
							IReturnType returnType16 = new ParsedReturnType();
							((ParsedReturnType)returnType16).Parse(this.compilationUnit);
							returnType16.IsRef = isRef;
							IRegion region15 = this.compilationUnit.NextToken.Region;
							this.ParseLocalDeclarationOrFunction(returnType16, region15, startToken.Region.Clone());
							return;
						}
					}
					// Fallback: the operand is parsed again from startToken. If an operator
					// follows, an infixExpr node takes a copy of the left operand's region,
					// becomes the left operand's parent, and gets a right operand parsed with it
					// as parent. The statement's type then becomes Assignment.
					this.compilationUnit.SetStartToken(startToken);
					ExpressionParser leftOperand = new ExpressionParser(this.compilationUnit, this);
					leftOperand.ParseOperand();
					ExpressionParser infixExpression = new ExpressionParser(this.compilationUnit, this);
					if (infixExpression.TryConsumeOperator())
					{
						infixExpression.Region = leftOperand.Region.Clone();
						infixExpression.ExpressionType = ExpressionType.infixExpr;
						leftOperand.Parent = infixExpression;
						infixExpression.InnerExpressions.Add(leftOperand);
						ExpressionParser rightOperand = new ExpressionParser(this.compilationUnit, infixExpression);
						rightOperand.ParseConditionalExpression();
						infixExpression.InnerExpressions.Add(rightOperand);
						base.Expressions.Add(infixExpression);
						this.statementType = StatementType.Assignment;
						if (this.compilationUnit.CurrentToken != null)
						{
							this.compilationUnit.CurrentToken.UpdateEndOfRegion(infixExpression.Region);
						}
					}
					else
					{
						base.Expressions.Add(leftOperand);
					}
					// region is updated from the next token whether or not it is the terminator,
					// but the terminator is consumed and counted only when it is Semicolon-kind.
					nextToken = this.compilationUnit.NextToken;
					nextToken.UpdateEndOfRegion(this.region);
					if (nextToken.Equals(TokenKinds.Semicolon))
					{
						this.compilationUnit.Step(TokenKinds.Semicolon);
						this.statementCount++;
					}
					return;
				}
			}
			this.ParseExpressionStatement();
		}

		/// <summary>
		/// Looks at the token at index and the one after it. For example, index 2 checks offsets 2
		/// and 3 ahead. The first must be Type 1, and the second must be one of the seven listed
		/// token kinds.
		/// </summary>
		internal static bool LooksLikeGenericType(ICompilationUnit compilationUnit, int index)
		{
			if (compilationUnit.LookUpToken(index).Type != 1)
			{
				return false;
			}
			index++;
			return compilationUnit.LookUpToken(index).Equals(TokenKinds.Colon) || compilationUnit.LookUpToken(index).Equals(TokenKinds.Identifier) || compilationUnit.LookUpToken(index).Equals(TokenKinds.Keyword) || compilationUnit.LookUpToken(index).Equals(TokenKinds.Arrow) || compilationUnit.LookUpToken(index).Equals(TokenKinds.Plus) || compilationUnit.LookUpToken(index).Equals(TokenKinds.OpenBracket) || compilationUnit.LookUpToken(index).Equals(TokenKinds.Semicolon);
		}

		/// <summary>
		/// Exact ordinal, case-sensitive match that returns false when either argument is null, so
		/// "When" does not match "when".
		/// </summary>
		private bool IsWord(string value, string word)
		{
			return value != null && word != null && value.Length == word.Length && string.Compare(value, word, StringComparison.Ordinal) == 0;
		}

		/// <summary>
		/// The same test as TryParseLocalFunctionHeader's function case picks a local function. The
		/// function is given a copy of functionRegion. When member has a LocalFunctions list, the
		/// function's Index is the list's count before the add, so the first one gets 0 and the
		/// next 1. Otherwise the declarator list is parsed and the terminator stepped.
		/// </summary>
		private void ParseLocalDeclarationOrFunction(IReturnType returnType, IRegion declarationRegion, IRegion functionRegion)
		{
			if (this.compilationUnit.NextToken.Type == 1 && (this.compilationUnit.LookUpToken(1).Equals(TokenKinds.Identifier) || this.compilationUnit.LookUpToken(1).Equals(TokenKinds.OpenAngle)))
			{
				LocalFunctionParser localFunction = new LocalFunctionParser(this.compilationUnit, this.member, this, functionRegion.Clone(), returnType);
				localFunction.Parse();
				if (this.member != null && this.member.LocalFunctions != null)
				{
					localFunction.Index = this.member.LocalFunctions.Count;
					this.member.LocalFunctions.Add(localFunction);
				}
				return;
			}
			this.ParseDeclaratorList(declarationRegion, returnType);
			if (this.compilationUnit.NextToken.Equals(TokenKinds.Semicolon))
			{
				this.compilationUnit.NextToken.UpdateEndOfRegion(this.region);
			}
			this.compilationUnit.Step(TokenKinds.Semicolon);
		}

		/// <summary>
		/// Pure lookahead: the finally block puts the cursor back at startToken on every path,
		/// including an exception from IsValidType. The result is true for a function header (Type
		/// 1 then Identifier or OpenAngle) and for a declaration (Type 1 then Plus or Semicolon).
		/// It is also true for a Plus-kind token not followed by CloseAngle, and false otherwise.
		/// </summary>
		internal bool TryParseLocalFunctionHeader(out bool isLocalFunction)
		{
			isLocalFunction = false;
			IToken startToken = this.compilationUnit.NextToken;
			bool result;
			try
			{
				if (!this.compilationUnit.NextToken.Equals(TokenKinds.Identifier))
				{
					result = false;
				}
				else
				{
					ParsedReturnType returnType = new ParsedReturnType();
					if (!returnType.IsValidType(this.compilationUnit, true, true))
					{
						result = false;
					}
					else
					{
						if (this.compilationUnit.NextToken.Type == 1 && (this.compilationUnit.LookUpToken(1).Equals(TokenKinds.Identifier) || this.compilationUnit.LookUpToken(1).Equals(TokenKinds.OpenAngle)))
						{
							isLocalFunction = true;
							result = true;
						}
						else
						{
							if (this.compilationUnit.NextToken.Type == 1 && this.compilationUnit.LookUpToken(1).Equals(TokenKinds.Plus))
							{
								result = true;
							}
							else
							{
								if (this.compilationUnit.NextToken.Type == 1 && this.compilationUnit.LookUpToken(1).Equals(TokenKinds.Semicolon))
								{
									result = true;
								}
								else
								{
									if (!this.compilationUnit.NextToken.Equals(TokenKinds.Plus) || this.compilationUnit.LookUpToken(1).Equals(TokenKinds.CloseAngle))
									{
										result = false;
									}
									else
									{
										result = true;
									}
								}
							}
						}
					}
				}
			}
			finally
			{
				this.compilationUnit.SetStartToken(startToken);
			}
			return result;
		}
	}
}
