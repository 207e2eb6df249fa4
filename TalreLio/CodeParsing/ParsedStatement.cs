/*
 * Builds a statement tree from a token stream. Each ParsedStatement starts at the unit's next
 * token, and ParseDeclaration or ParseStatement looks at the upcoming tokens and hands off to one
 * kind-specific method. Those methods consume tokens through the shared ICompilationUnit and set a
 * StatementType. They put sub-expressions in Expressions, declarations in Variables or Constants,
 * and nested ParsedStatement children in Statements; each child gets this statement as its parent
 * and the same owner member. Regions grow as tokens are consumed: UpdateEndOfRegion stretches
 * startRegion over a header and sourceRegion over the whole statement. Lookahead either peeks with
 * LookUpToken or steps ahead and rewinds with SetStartToken, so after any decision the unit's
 * cursor is where parsing resumes.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	/// <summary>
	/// A statement node whose Parse methods all advance the single unit given to the constructor. A
	/// parent's fields are complete only after the child Parse calls it makes have returned.
	/// </summary>
	internal sealed class ParsedStatement : StatementBase
	{
		/// <summary>
		/// The token source, shared with the parent and every child. A child advances the same
		/// cursor, so when it returns the parent carries on right after the child's tokens.
		/// </summary>
		private ICompilationUnit unit;
		public ParsedStatement(IMember member, ICompilationUnit unit, IStatement parent)
		{
			ParsedStatement statement = this;
			// sourceRegion starts as the region of this statement's first token, or null when the
			// unit has no next token. Later steps only move its end.
			statement.sourceRegion = ((null == unit.NextToken) ? null : unit.NextToken.Region);
			this.ownerMember = member;
			this.unit = unit;
			this.parentStatement = parent;
		}
		/// <summary>
		/// Consumes Keyword11, a condition between Punctuation2 and Punctuation3, one body
		/// statement and an optional else part. Expressions ends as [condition] and Statements as
		/// [body] or [body, else].
		/// </summary>
		private void ParseIf()
		{
			this.statementCount++;
			this.statementKind = StatementType.If;
			// startRegion is a copy, so stretching it to the end of the header does not move
			// sourceRegion's end.
			this.startRegion = this.sourceRegion.Clone();
			bool b = this.unit.Step(Token2.Keyword11);
			bool bl = this.unit.Step(Token2.Punctuation2);
			ExpressionNode3 condition = new ExpressionNode3(this.unit, this);
			condition.ParseBlock();
			this.Expressions.Add(condition);
			bool bl2 = this.unit.Step(Token2.Punctuation3);
			// Stretches the header region to the token just stepped over, so the header covers
			// keyword, condition and closing token but not the body.
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.startRegion);
			}
			ParsedStatement body = new ParsedStatement(this.ownerMember, this.unit, this);
			body.ParseStatement();
			this.Statements.Add(body);
			// An Operator38 token after the body goes to the active AspNetPageParser when there is
			// one, and the start token is then reset with null. The Keyword10 check below
			// therefore looks at whatever token follows that processing.
			if (this.unit.NextToken.Equals(Token2.Operator38))
			{
				ParserBase parserBase = this.unit as ParserBase;
				if (null != parserBase.GetActiveParser())
				{
					((AspNetPageParser)parserBase.GetActiveParser()).ProcessTag(null, this, null);
					this.unit.TokenList.SetStartToken(null);
				}
			}
			// A following Keyword10 becomes a separate child with kind Else, added after the body.
			if (this.unit.NextToken.Equals(Token2.Keyword10))
			{
				ParsedStatement elseStatement = new ParsedStatement(this.ownerMember, this.unit, this);
				elseStatement.ParseElse();
				this.Statements.Add(elseStatement);
			}
			if (null != this.unit.CurrentToken)
			{
				// endRegion copies the last consumed token's region, which is the end of the body
				// or of the else part.
				this.endRegion = this.unit.CurrentToken.Region.Clone();
			}
		}
		/// <summary>
		/// Child of ParseIf, so it does not increment statementCount. It consumes Keyword10 and
		/// exactly one statement. A Keyword11 right after it makes that statement go through
		/// ParseIf, so if/else chains nest one level per else.
		/// </summary>
		private void ParseElse()
		{
			this.statementKind = StatementType.Else;
			this.startRegion = this.sourceRegion.Clone();
			bool b = this.unit.Step(Token2.Keyword10);
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.startRegion);
			}
			// The body is its own child, so Statements of an Else node always holds one entry.
			ParsedStatement body = new ParsedStatement(this.ownerMember, this.unit, this);
			body.ParseStatement();
			this.Statements.Add(body);
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.sourceRegion);
				this.endRegion = this.unit.CurrentToken.Region.Clone();
			}
		}
		/// <summary>
		/// Same header shape as ParseIf, using Keyword12. The body is parsed by ParseSwitchBody
		/// into a SwitchBlock child rather than by ParseStatement.
		/// </summary>
		private void ParseSwitch()
		{
			this.statementCount++;
			this.statementKind = StatementType.Switch;
			this.startRegion = this.sourceRegion.Clone();
			bool b = this.unit.Step(Token2.Keyword12);
			bool bl = this.unit.Step(Token2.Punctuation2);
			ExpressionNode3 condition = new ExpressionNode3(this.unit, this);
			condition.ParseBlock();
			this.Expressions.Add(condition);
			bool bl2 = this.unit.Step(Token2.Punctuation3);
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.startRegion);
			}
			// The switch block child is not run through ParseStatement, so its kind is set only by
			// ParseSwitchBody.
			ParsedStatement body = new ParsedStatement(this.ownerMember, this.unit, this);
			body.ParseSwitchBody();
			this.Statements.Add(body);
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.sourceRegion);
				this.endRegion = this.unit.CurrentToken.Region.Clone();
			}
		}
		/// <summary>
		/// Keyword18 header with a condition and one body statement. Expressions holds [condition]
		/// and Statements holds [body].
		/// </summary>
		private void ParseWhile()
		{
			this.statementCount++;
			this.statementKind = StatementType.While;
			this.startRegion = this.sourceRegion.Clone();
			bool b = this.unit.Step(Token2.Keyword18);
			bool bl = this.unit.Step(Token2.Punctuation2);
			ExpressionNode3 condition = new ExpressionNode3(this.unit, this);
			condition.ParseBlock();
			this.Expressions.Add(condition);
			bool bl2 = this.unit.Step(Token2.Punctuation3);
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.startRegion);
			}
			ParsedStatement body = new ParsedStatement(this.ownerMember, this.unit, this);
			body.ParseStatement();
			this.Statements.Add(body);
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.sourceRegion);
				this.endRegion = this.unit.CurrentToken.Region.Clone();
			}
		}
		/// <summary>
		/// The body comes before the condition: Statements gets the body first. Keyword18, the
		/// condition between Punctuation2 and Punctuation3, and a closing Punctuation9 are consumed
		/// afterwards.
		/// </summary>
		private void ParseDo()
		{
			this.statementCount++;
			this.statementKind = StatementType.Do;
			this.startRegion = this.sourceRegion.Clone();
			bool b = this.unit.Step(Token2.Keyword14);
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.startRegion);
			}
			ParsedStatement body = new ParsedStatement(this.ownerMember, this.unit, this);
			body.ParseStatement();
			this.Statements.Add(body);
			// endRegion is taken from the token after the body, before that token is stepped over.
			// The final step below stretches it through the terminator.
			this.endRegion = this.unit.NextToken.Region;
			bool b2 = this.unit.Step(Token2.Keyword18);
			bool bl5 = this.unit.Step(Token2.Punctuation2);
			ExpressionNode3 condition = new ExpressionNode3(this.unit, this);
			condition.ParseBlock();
			this.Expressions.Add(condition);
			bool bl3 = this.unit.Step(Token2.Punctuation3);
			// Stretches sourceRegion to the terminator while it is still the next token, before
			// Step consumes it.
			this.unit.NextToken.UpdateEndOfRegion(this.sourceRegion);
			bool bl4 = this.unit.Step(Token2.Punctuation9);
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.endRegion);
			}
		}
		/// <summary>
		/// The header holds a typed iteration variable rather than an expression. The type is read
		/// with ReturnTypeParser and the declaration goes into a separate iteration child, so
		/// Statements ends as [iteration, body].
		/// </summary>
		private void ParseForEach()
		{
			this.statementCount++;
			this.statementKind = StatementType.ForEach;
			this.startRegion = this.sourceRegion.Clone();
			bool b = this.unit.Step(Token2.Keyword16);
			bool bl = this.unit.Step(Token2.Punctuation2);
			ParsedStatement iteration = new ParsedStatement(this.ownerMember, this.unit, this);
			IReturnType type = new ReturnTypeParser();
			((ReturnTypeParser)type).ParseTypeName(this.unit);
			// The declaration object is given the iteration child as its parent, so the variable
			// belongs to that child and not to this statement.
			new VariableDeclaration3(this.unit, this.ownerMember, type, iteration).ParseDeclaration();
			this.Statements.Add(iteration);
			bool bl2 = this.unit.Step(Token2.Punctuation3);
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.startRegion);
			}
			ParsedStatement body = new ParsedStatement(this.ownerMember, this.unit, this);
			body.ParseStatement();
			this.Statements.Add(body);
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.sourceRegion);
				this.endRegion = this.unit.CurrentToken.Region.Clone();
			}
		}
		/// <summary>
		/// True for ContextualYield. Otherwise it is true when the unit's next token has Type 2 and
		/// the given token's Value is 19, 20, 22, 23 or 25, the same codes ParseJumpStatement
		/// dispatches on. Every caller passes unit.NextToken, so both checks look at one token.
		/// </summary>
		private bool IsJumpStatement(IToken token)
		{
			if (token.Equals(Token2.ContextualYield))
			{
				return true;
			}
			if (this.unit.NextToken.Type == 2)
			{
				// The cast is reached only after the Type 2 test has passed.
				int value = (int)token.Value;
				if (value != 19 && value != 20 && value != 22 && value != 23 && value != 25)
				{
					return false;
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Dispatch matches IsJumpStatement: ContextualYield goes to ParseYield, and Type 2 codes
		/// 19, 20, 22, 23 and 25 go to ParseBreak, ParseContinue, ParseGoto, ParseReturn and
		/// ParseThrow. A token that is not Type 2 raises ParserException; a Type 2 code outside
		/// those five consumes nothing.
		/// </summary>
		private void ParseJumpStatement()
		{
			if (this.unit.NextToken.Equals(Token2.ContextualYield))
			{
				this.ParseYield();
				return;
			}
			if (this.unit.NextToken.Type != 2)
			{
				throw new ParserException("error: jump statement expected", this.unit);
			}
			int value = (int)this.unit.NextToken.Value;
			if (value == 19)
			{
				this.ParseBreak();
				return;
			}
			if (value == 20)
			{
				this.ParseContinue();
				return;
			}
			if (value == 22)
			{
				this.ParseGoto();
				return;
			}
			if (value == 23)
			{
				this.ParseReturn();
				return;
			}
			if (value == 25)
			{
				this.ParseThrow();
			}
		}
		/// <summary>
		/// Steps over the keyword without checking it, since ParseJumpStatement has already
		/// identified it. Then it stretches sourceRegion to the Punctuation9 terminator before
		/// consuming it, so the terminator is inside the region.
		/// </summary>
		private void ParseBreak()
		{
			this.statementCount++;
			this.statementKind = StatementType.Break;
			this.unit.Step();
			this.unit.NextToken.UpdateEndOfRegion(this.sourceRegion);
			bool b = this.unit.Step(Token2.Punctuation9);
		}
		/// <summary>
		/// Same steps as ParseBreak, with kind Continue.
		/// </summary>
		private void ParseContinue()
		{
			this.statementCount++;
			this.statementKind = StatementType.Continue;
			this.unit.Step();
			this.unit.NextToken.UpdateEndOfRegion(this.sourceRegion);
			bool b = this.unit.Step(Token2.Punctuation9);
		}
		/// <summary>
		/// After the keyword there are three forms. A Type 1 token is consumed alone. Keyword13 is
		/// followed by an expression stored in Expressions. Keyword21 is consumed alone. Any other
		/// token leaves only the terminator to read.
		/// </summary>
		private void ParseGoto()
		{
			this.statementCount++;
			this.statementKind = StatementType.GoTo;
			this.unit.Step();
			if (1 == this.unit.NextToken.Type)
			{
				bool b = this.unit.Step(1);
			}
			else
			{
				if (this.unit.NextToken.Equals(Token2.Keyword13))
				{
					bool b2 = this.unit.Step(Token2.Keyword13);
					ExpressionNode3 label = new ExpressionNode3(this.unit, this);
					label.ParseBlock();
					this.Expressions.Add(label);
				}
				else
				{
					if (this.unit.NextToken.Equals(Token2.Keyword21))
					{
						bool b3 = this.unit.Step(Token2.Keyword21);
					}
				}
			}
			this.unit.NextToken.UpdateEndOfRegion(this.sourceRegion);
			bool b4 = this.unit.Step(Token2.Punctuation9);
		}
		/// <summary>
		/// After ContextualYield, the next token's Value decides the form. 19 is stepped over with
		/// nothing else. 23 is consumed as Keyword23, plus an expression unless Punctuation9
		/// follows at once. Any other value goes straight to the terminator.
		/// </summary>
		private void ParseYield()
		{
			this.statementCount++;
			this.statementKind = StatementType.Yield;
			bool b = this.unit.Step(Token2.ContextualYield);
			int value = (int)this.unit.NextToken.Value;
			if (value == 19)
			{
				this.unit.Step();
			}
			else if (value == 23)
			{
				bool b2 = this.unit.Step(Token2.Keyword23);
				if (!this.unit.NextToken.Equals(Token2.Punctuation9))
				{
					ExpressionNode3 result = new ExpressionNode3(this.unit, this);
					result.ParseBlock();
					this.Expressions.Add(result);
				}
			}
			this.unit.NextToken.UpdateEndOfRegion(this.sourceRegion);
			bool b3 = this.unit.Step(Token2.Punctuation9);
		}
		/// <summary>
		/// An expression is parsed only when the token after Keyword23 is not Punctuation9, so a
		/// bare return leaves Expressions empty.
		/// </summary>
		private void ParseReturn()
		{
			this.statementCount++;
			this.statementKind = StatementType.Return;
			bool b = this.unit.Step(Token2.Keyword23);
			if (!this.unit.NextToken.Equals(Token2.Punctuation9))
			{
				ExpressionNode3 result = new ExpressionNode3(this.unit, this);
				result.ParseBlock();
				this.Expressions.Add(result);
			}
			this.unit.NextToken.UpdateEndOfRegion(this.sourceRegion);
			bool b2 = this.unit.Step(Token2.Punctuation9);
		}
		/// <summary>
		/// Like ParseReturn, but the keyword is stepped over unchecked. The thrown expression is
		/// optional, so a rethrow form ends with Expressions empty.
		/// </summary>
		private void ParseThrow()
		{
			this.statementCount++;
			this.statementKind = StatementType.Throw;
			this.unit.Step();
			if (!this.unit.NextToken.Equals(Token2.Punctuation9))
			{
				ExpressionNode3 thrown = new ExpressionNode3(this.unit, this);
				thrown.ParseBlock();
				this.Expressions.Add(thrown);
			}
			this.unit.NextToken.UpdateEndOfRegion(this.sourceRegion);
			bool b = this.unit.Step(Token2.Punctuation9);
		}
		/// <summary>
		/// Statements ends as [body, catch clauses..., optional finally]. Catch clauses are read
		/// while Keyword26 follows. The loop stops early when ParseCatch returns true, so no
		/// further catch is read after such a clause.
		/// </summary>
		private void ParseTry()
		{
			this.statementCount++;
			this.statementKind = StatementType.Try;
			this.startRegion = this.sourceRegion.Clone();
			bool b = this.unit.Step(Token2.Keyword24);
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.startRegion);
			}
			ParsedStatement body = new ParsedStatement(this.ownerMember, this.unit, this);
			body.ParseStatement();
			this.Statements.Add(body);
			while (this.unit.NextToken.Equals(Token2.Keyword26))
			{
				ParsedStatement catchClause = new ParsedStatement(this.ownerMember, this.unit, this);
				bool b2 = catchClause.ParseCatch();
				this.Statements.Add(catchClause);
				// ParseCatch returns true only for a catch with no Punctuation2 after the keyword.
				if (b2)
				{
					break;
				}
			}
			// The finally child is read at most once, after all catch clauses.
			if (this.unit.NextToken.Equals(Token2.Keyword27))
			{
				ParsedStatement finallyClause = new ParsedStatement(this.ownerMember, this.unit, this);
				finallyClause.ParseFinally();
				this.Statements.Add(finallyClause);
			}
			if (null != this.unit.CurrentToken)
			{
				this.endRegion = this.unit.CurrentToken.Region.Clone();
			}
		}
		/// <summary>
		/// Returns true only when no Punctuation2 follows the keyword. In that case this node
		/// itself parses the body through ParseStatement, and its kind stays Catch because
		/// ParseStatement keeps a preset kind. Otherwise it reads the type, an optional variable,
		/// optional Keyword11 and 'when' filters, and a body child, then returns false.
		/// </summary>
		private bool ParseCatch()
		{
			this.statementKind = StatementType.Catch;
			this.startRegion = this.sourceRegion.Clone();
			bool b = this.unit.Step(Token2.Keyword26);
			if (!this.unit.NextToken.Equals(Token2.Punctuation2))
			{
				this.ParseStatement();
				return true;
			}
			bool bl = this.unit.Step(Token2.Punctuation2);
			IReturnType type = new ReturnTypeParser();
			((ReturnTypeParser)type).ParseTypeName(this.unit, false, true);
			VariableDeclaration3 variable = new VariableDeclaration3(this.unit, this.ownerMember, type, this);
			// The variable is added to Variables even when Punctuation3 follows the type at once.
			// In that case its ParseDeclaration is not called.
			if (!this.unit.NextToken.Equals(Token2.Punctuation3))
			{
				variable.ParseDeclaration();
			}
			this.Variables.Add(variable);
			bool b2 = this.unit.Step(Token2.Punctuation3);
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.startRegion);
			}
			// A Keyword11 filter and a 'when' filter are checked one after the other, so both can
			// appear and Expressions can hold two filters.
			if (this.unit.NextToken.Equals(Token2.Keyword11))
			{
				bool b3 = this.unit.Step(Token2.Keyword11);
				bool bl2 = this.unit.Step(Token2.Punctuation2);
				ExpressionNode3 filter = new ExpressionNode3(this.unit, this);
				filter.ParseBlock();
				this.Expressions.Add(filter);
				bool bl3 = this.unit.Step(Token2.Punctuation3);
			}
			// 'when' is matched on the original text of a Type 1 token, not as a keyword token.
			// IsSameName is case-sensitive, so 'When' does not match.
			if (1 == this.unit.NextToken.Type)
			{
				if (this.IsSameName(this.unit.NextToken.OriginalValue, "when"))
				{
					bool b4 = this.unit.Step(1);
					bool bl4 = this.unit.Step(Token2.Punctuation2);
					ExpressionNode3 filter = new ExpressionNode3(this.unit, this);
					filter.ParseBlock();
					this.Expressions.Add(filter);
					bool bl5 = this.unit.Step(Token2.Punctuation3);
				}
			}
			ParsedStatement body = new ParsedStatement(this.ownerMember, this.unit, this);
			body.ParseStatement();
			this.Statements.Add(body);
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.sourceRegion);
				this.endRegion = this.unit.CurrentToken.Region.Clone();
			}
			return false;
		}
		/// <summary>
		/// Child of ParseTry with kind Finally. It does not increment statementCount and owns
		/// exactly one body child.
		/// </summary>
		private void ParseFinally()
		{
			this.statementKind = StatementType.Finally;
			this.startRegion = this.sourceRegion.Clone();
			bool b = this.unit.Step(Token2.Keyword27);
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.startRegion);
			}
			ParsedStatement body = new ParsedStatement(this.ownerMember, this.unit, this);
			body.ParseStatement();
			this.Statements.Add(body);
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.sourceRegion);
				this.endRegion = this.unit.CurrentToken.Region.Clone();
			}
		}
		/// <summary>
		/// Reached only when Keyword28 is followed by Punctuation0, as ParseStatement checks;
		/// otherwise the keyword starts an expression statement. BlockParser parses the block into
		/// this node.
		/// </summary>
		private void ParseChecked()
		{
			this.statementCount++;
			this.statementKind = StatementType.Checked;
			bool b = this.unit.Step(Token2.Keyword28);
			BlockParser blockParser = new BlockParser(this.ownerMember, this.unit, this);
			blockParser.ParseBlock(this.sourceRegion);
			// End line, column and offset are copied one by one, so sourceRegion keeps its own
			// start and takes the block's end.
			this.sourceRegion.EndLine = blockParser.Region.EndLine;
			this.sourceRegion.EndColumn = blockParser.Region.EndColumn;
			this.sourceRegion.EndOffset = blockParser.Region.EndOffset;
		}
		/// <summary>
		/// Same as ParseChecked with Keyword29, again only when Punctuation0 follows.
		/// </summary>
		private void ParseUnchecked()
		{
			this.statementCount++;
			this.statementKind = StatementType.Unchecked;
			bool b = this.unit.Step(Token2.Keyword29);
			BlockParser blockParser = new BlockParser(this.ownerMember, this.unit, this);
			blockParser.ParseBlock(this.sourceRegion);
			this.sourceRegion.EndLine = blockParser.Region.EndLine;
			this.sourceRegion.EndColumn = blockParser.Region.EndColumn;
			this.sourceRegion.EndOffset = blockParser.Region.EndOffset;
		}
		/// <summary>
		/// Keyword74 header with a target expression between Punctuation2 and Punctuation3, then
		/// one body child.
		/// </summary>
		private void ParseLock()
		{
			this.statementCount++;
			this.statementKind = StatementType.Lock;
			this.startRegion = this.sourceRegion.Clone();
			bool b = this.unit.Step(Token2.Keyword74);
			bool bl = this.unit.Step(Token2.Punctuation2);
			ExpressionNode3 target = new ExpressionNode3(this.unit, this);
			target.ParseBlock();
			this.Expressions.Add(target);
			bool bl2 = this.unit.Step(Token2.Punctuation3);
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.startRegion);
			}
			ParsedStatement body = new ParsedStatement(this.ownerMember, this.unit, this);
			body.ParseStatement();
			this.Statements.Add(body);
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.sourceRegion);
				this.endRegion = this.unit.CurrentToken.Region.Clone();
			}
		}
		/// <summary>
		/// Reads Keyword30, Punctuation2 and one type that all declarators share. Each declarator
		/// is a Type 1 name, Operator10, an optional Operator5 and an init expression; declarators
		/// are separated by Punctuation7. Only the init expressions are recorded on this statement,
		/// in Expressions, before Punctuation3 and the body.
		/// </summary>
		private void ParseFixed()
		{
			this.statementCount++;
			this.statementKind = StatementType.Fixed;
			this.startRegion = this.sourceRegion.Clone();
			bool b = this.unit.Step(Token2.Keyword30);
			bool bl = this.unit.Step(Token2.Punctuation2);
			IReturnType type = new ReturnTypeParser();
			((ReturnTypeParser)type).ParseTypeName(this.unit);
			VariableDeclaration3 variable = new VariableDeclaration3(this.unit, this.ownerMember, type, this);
			// The declarator region starts as a copy of the name token's region when that token
			// has one.
			if (this.unit.NextToken.Region != null)
			{
				variable.Region = this.unit.NextToken.Region.Clone();
			}
			// Stretches the declarator region over the name, then consumes the Type 1 name and
			// Operator10.
			this.unit.NextToken.UpdateEndOfRegion(variable.Region);
			bool bl2 = this.unit.Step(1);
			bool bl3 = this.unit.Step(Token2.Operator10);
			// Operator5 between Operator10 and the initializer is optional and is consumed without
			// being recorded.
			if (this.unit.NextToken.Equals(Token2.Operator5))
			{
				bool bl6 = this.unit.Step(Token2.Operator5);
			}
			// The initializer is kept both as the declarator's InitExpression and in this
			// statement's Expressions.
			variable.InitExpression = new ExpressionNode3(this.unit, this);
			((ExpressionNode3)variable.InitExpression).ParseBlock();
			this.Expressions.Add(variable.InitExpression);
			// The init expression's region is stretched to its last consumed token, and the
			// declarator's region then to the token after it.
			if (this.unit.CurrentToken != null)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(variable.InitExpression.Region);
			}
			this.unit.NextToken.UpdateEndOfRegion(variable.Region);
			// Each Punctuation7 starts another declarator built with exactly the same steps and
			// the same type object. The variable is replaced each time, so only the current one is
			// in reach inside the loop.
			while (this.unit.NextToken.Equals(Token2.Punctuation7))
			{
				bool bl4 = this.unit.Step(Token2.Punctuation7);
				variable = new VariableDeclaration3(this.unit, this.ownerMember, type, this);
				if (this.unit.NextToken.Region != null)
				{
					variable.Region = this.unit.NextToken.Region.Clone();
				}
				this.unit.NextToken.UpdateEndOfRegion(variable.Region);
				bool bl12 = this.unit.Step(1);
				bool bl13 = this.unit.Step(Token2.Operator10);
				if (this.unit.NextToken.Equals(Token2.Operator5))
				{
					bool bl15 = this.unit.Step(Token2.Operator5);
				}
				variable.InitExpression = new ExpressionNode3(this.unit, this);
				((ExpressionNode3)variable.InitExpression).ParseBlock();
				this.Expressions.Add(variable.InitExpression);
				if (this.unit.CurrentToken != null)
				{
					this.unit.CurrentToken.UpdateEndOfRegion(variable.InitExpression.Region);
				}
				this.unit.NextToken.UpdateEndOfRegion(variable.Region);
			}
			bool b2 = this.unit.Step(Token2.Punctuation3);
			// The header region is stretched with the next token here, which is the body's first
			// token, rather than with the token just consumed.
			this.unit.NextToken.UpdateEndOfRegion(this.startRegion);
			ParsedStatement body = new ParsedStatement(this.ownerMember, this.unit, this);
			body.ParseStatement();
			this.Statements.Add(body);
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.sourceRegion);
				this.endRegion = this.unit.CurrentToken.Region.Clone();
			}
		}
		/// <summary>
		/// Keyword31 followed by a block parsed by BlockParser. Unlike checked and unchecked,
		/// ParseStatement chooses this without looking for Punctuation0 after the keyword.
		/// </summary>
		private void ParseUnsafe()
		{
			this.statementCount++;
			this.statementKind = StatementType.Unsafe;
			bool b = this.unit.Step(Token2.Keyword31);
			BlockParser blockParser = new BlockParser(this.ownerMember, this.unit, this);
			blockParser.ParseBlock(this.sourceRegion);
			this.sourceRegion.EndLine = blockParser.Region.EndLine;
			this.sourceRegion.EndColumn = blockParser.Region.EndColumn;
			this.sourceRegion.EndOffset = blockParser.Region.EndOffset;
		}
		/// <summary>
		/// Consumes a Type 1 token and Punctuation8. What follows becomes a child parsed through
		/// ParseDeclaration, so a label may come before a declaration as well as before a
		/// statement.
		/// </summary>
		private void ParseLabeled()
		{
			this.statementCount++;
			this.statementKind = StatementType.Labeled;
			this.startRegion = this.sourceRegion.Clone();
			bool b = this.unit.Step(1);
			bool bl = this.unit.Step(Token2.Punctuation8);
			ParsedStatement labeled = new ParsedStatement(this.ownerMember, this.unit, this);
			labeled.ParseDeclaration();
			this.Statements.Add(labeled);
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.sourceRegion);
			}
		}
		/// <summary>
		/// Sets the kind and adds one expression without consuming a terminator or counting.
		/// ParseExpressionList and ParseExpressionStatement build on it.
		/// </summary>
		private void ParseExpression()
		{
			this.statementKind = StatementType.Expression;
			ExpressionNode3 expression = new ExpressionNode3(this.unit, this);
			expression.ParseBlock();
			this.Expressions.Add(expression);
		}
		/// <summary>
		/// Counts the statement only after the expression and terminator are parsed. The region is
		/// stretched to the terminator before Step consumes it.
		/// </summary>
		private void ParseExpressionStatement()
		{
			this.ParseExpression();
			this.unit.NextToken.UpdateEndOfRegion(this.sourceRegion);
			bool b = this.unit.Step(Token2.Punctuation9);
			this.statementCount++;
		}
		/// <summary>
		/// Reads Keyword60, one type shared by every Punctuation7-separated constant, then the
		/// terminator. sourceRegion is reassigned from the token about to be consumed, replacing
		/// the one captured in the constructor.
		/// </summary>
		private void ParseConstDeclaration()
		{
			this.statementCount++;
			this.statementKind = StatementType.VariableDeclaration;
			this.sourceRegion = this.unit.NextToken.Region;
			bool b = this.unit.Step(Token2.Keyword60);
			IReturnType type = new ReturnTypeParser();
			((ReturnTypeParser)type).ParseTypeName(this.unit);
			this.ParseLocalConstant(type);
			while (this.unit.NextToken.Equals(Token2.Punctuation7))
			{
				bool b2 = this.unit.Step(Token2.Punctuation7);
				this.ParseLocalConstant(type);
			}
			// The terminator's region is added only when it is Punctuation9; Step is called in
			// either case.
			if (this.unit.NextToken.Equals(Token2.Punctuation9))
			{
				this.unit.NextToken.UpdateEndOfRegion(this.sourceRegion);
			}
			bool b3 = this.unit.Step(Token2.Punctuation9);
		}
		/// <summary>
		/// Each constant goes into Constants. Its initializer goes into Expressions only when one
		/// was parsed, so a constant may have no entry in Expressions.
		/// </summary>
		private void ParseLocalConstant(IReturnType type)
		{
			LocalConstantDeclaration2 localConstant = new LocalConstantDeclaration2(this.unit, this.ownerMember, type, this);
			localConstant.ParseInitializer();
			if (localConstant.InitExpression != null)
			{
				this.Expressions.Add(localConstant.InitExpression);
			}
			this.Constants.Add(localConstant);
		}
		/// <summary>
		/// Same pattern for variables: the declaration always goes into Variables, and its
		/// initializer into Expressions only when it is non-null.
		/// </summary>
		private void ParseVariable(IReturnType type)
		{
			VariableDeclaration3 variable = new VariableDeclaration3(this.unit, this.ownerMember, type, this);
			variable.ParseDeclaration();
			if (variable.InitExpression != null)
			{
				this.Expressions.Add(variable.InitExpression);
			}
			this.Variables.Add(variable);
		}
		/// <summary>
		/// True for Punctuation0, Punctuation9 and the keywords ParseStatement handles directly:
		/// Keyword11, 12, 14, 15, 16, 18, 24, 28, 29, 30, 31, 73 and 74. Anything else is left to
		/// IsJumpStatement. Unlike ParseStatement, Keyword28 and Keyword29 pass here without a
		/// check for Punctuation0 after them.
		/// </summary>
		private bool IsEmbeddedStatementStart()
		{
			if (!this.unit.NextToken.Equals(Token2.Punctuation0) && !this.unit.NextToken.Equals(Token2.Punctuation9) && !this.unit.NextToken.Equals(Token2.Keyword11) && !this.unit.NextToken.Equals(Token2.Keyword12) && !this.unit.NextToken.Equals(Token2.Keyword18) && !this.unit.NextToken.Equals(Token2.Keyword14) && !this.unit.NextToken.Equals(Token2.Keyword15) && !this.unit.NextToken.Equals(Token2.Keyword24) && !this.unit.NextToken.Equals(Token2.Keyword28) && !this.unit.NextToken.Equals(Token2.Keyword29) && !this.unit.NextToken.Equals(Token2.Keyword74) && !this.unit.NextToken.Equals(Token2.Keyword73) && !this.unit.NextToken.Equals(Token2.Keyword16))
			{
				if (!this.unit.NextToken.Equals(Token2.Keyword30) && !this.unit.NextToken.Equals(Token2.Keyword31))
				{
					return this.IsJumpStatement(this.unit.NextToken);
				}
			}
			return true;
		}
		/// <summary>
		/// The first child is a SwitchLabel from ParseCaseSection. If Keyword13 or Keyword21
		/// follows at once, the section ends with just that label and ParseSwitchBody starts a new
		/// section for the next one. Otherwise at least one statement is parsed through
		/// ParseDeclaration and counted, until a Type 15 token, Punctuation1, Keyword13 or
		/// Keyword21 is next.
		/// </summary>
		internal void ParseSwitchSection()
		{
			this.statementKind = StatementType.SwitchSection;
			ParsedStatement label = new ParsedStatement(this.ownerMember, this.unit, this);
			label.ParseCaseSection();
			this.Statements.Add(label);
			if (this.unit.NextToken.Equals(Token2.Keyword13))
			{
				return;
			}
			if (this.unit.NextToken.Equals(Token2.Keyword21))
			{
				return;
			}
			bool flag;
			do
			{
				this.statementCount++;
				ParsedStatement statement = new ParsedStatement(this.ownerMember, this.unit, this);
				statement.ParseDeclaration();
				this.Statements.Add(statement);
				// The do-while runs its body before testing, so a section that reaches the loop
				// always gets at least one statement child.
				if (this.unit.NextToken.Type == 15 || this.unit.NextToken.Equals(Token2.Punctuation1) || this.unit.NextToken.Equals(Token2.Keyword13))
				{
					break;
				}
				flag = this.unit.NextToken.Equals(Token2.Keyword21);
			}
			while (!flag);
			// The section's region ends at the start of the following token, not its end.
			// endRegion is reduced to that token's start point, so neither covers the next label
			// or the closing token.
			this.unit.NextToken.UpdateEndOfRegion(this.sourceRegion);
			this.sourceRegion.EndColumn = this.unit.NextToken.Region.StartColumn;
			this.sourceRegion.EndLine = this.unit.NextToken.Region.StartLine;
			this.endRegion = this.unit.NextToken.Region;
			this.endRegion.EndColumn = this.endRegion.StartColumn;
			this.endRegion.EndLine = this.endRegion.StartLine;
		}
		/// <summary>
		/// Kind is SwitchLabel. When the next token is neither Keyword13 nor Keyword21, nothing is
		/// consumed and only the region update at the end runs. Both label forms end by consuming
		/// Punctuation8.
		/// </summary>
		internal void ParseCaseSection()
		{
			this.statementKind = StatementType.SwitchLabel;
			if (this.unit.NextToken.Equals(Token2.Keyword13) || this.unit.NextToken.Equals(Token2.Keyword21))
			{
				if (this.unit.NextToken.Equals(Token2.Keyword13))
				{
					bool b = this.unit.Step(Token2.Keyword13);
					ReturnTypeParser patternType = new ReturnTypeParser();
					IToken nextToken = this.unit.NextToken;
					// A type pattern is tried first. The token after Keyword13 must not be
					// Punctuation2, a type must parse, and a Type 1 name must follow; the name
					// then becomes a variable of that type. For example, Keyword13, T, x,
					// Punctuation8 takes this branch, while Keyword13, Punctuation2 never does.
					if (!nextToken.Equals(Token2.Punctuation2) && patternType.TryParseType(this.unit) && 1 == this.unit.NextToken.Type)
					{
						this.ParseVariable(patternType);
						// An optional guard after the pattern variable is introduced by the
						// identifier text 'when' and stored in Expressions.
						if (this.unit.NextToken.Type == 1 && this.IsSameName(this.unit.NextToken.OriginalValue, "when"))
						{
							this.unit.Step();
							ExpressionNode3 guard = new ExpressionNode3(this.unit, this);
							guard.ParseBlock();
							this.Expressions.Add(guard);
						}
					}
					else
					{
						// Rewinds to the token after Keyword13, because TryParseType may have
						// advanced. The label is then parsed as an expression, after stepping over
						// a leading 'not' identifier that is not recorded.
						this.unit.SetStartToken(nextToken);
						if (this.unit.NextToken.Type == 1 && this.IsSameName(this.unit.NextToken.OriginalValue, "not"))
						{
							this.unit.Step();
						}
						ExpressionNode3 label = new ExpressionNode3(this.unit, this);
						label.ParseBlock();
						this.Expressions.Add(label);
					}
				}
				else
				{
					bool b2 = this.unit.Step(Token2.Keyword21);
				}
				bool b3 = this.unit.Step(Token2.Punctuation8);
			}
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.sourceRegion);
			}
		}
		/// <summary>
		/// Consumes Punctuation0, then one SwitchSection child per run of statements while
		/// Keyword13 or Keyword21 is next. Any other token ends the loop before Punctuation1 is
		/// consumed.
		/// </summary>
		internal void ParseSwitchBody()
		{
			this.statementKind = StatementType.SwitchBlock;
			bool b = this.unit.Step(Token2.Punctuation0);
			while (!this.unit.NextToken.Equals(Token2.Punctuation1) && (this.unit.NextToken.Equals(Token2.Keyword13) || this.unit.NextToken.Equals(Token2.Keyword21)))
			{
				ParsedStatement section = new ParsedStatement(this.ownerMember, this.unit, this);
				section.ParseSwitchSection();
				this.Statements.Add(section);
			}
			this.unit.NextToken.UpdateEndOfRegion(this.sourceRegion);
			bool b2 = this.unit.Step(Token2.Punctuation1);
		}
		/// <summary>
		/// Receives the region where the type began and makes it sourceRegion, so the statement
		/// covers the type as well as the declarators. Declarators are separated by Punctuation7
		/// and all share one type. The terminator is not consumed here.
		/// </summary>
		internal void ParseVariableDeclarators(IRegion region, IReturnType type)
		{
			this.statementCount++;
			this.statementKind = StatementType.VariableDeclaration;
			this.sourceRegion = region;
			this.ParseVariable(type);
			while (this.unit.NextToken.Equals(Token2.Punctuation7))
			{
				bool b = this.unit.Step(Token2.Punctuation7);
				this.ParseVariable(type);
			}
		}
		/// <summary>
		/// Expressions separated by Punctuation7, with no terminator consumed and statementCount
		/// left unchanged.
		/// </summary>
		internal void ParseExpressionList()
		{
			this.statementKind = StatementType.ExpressionList;
			this.ParseExpression();
			while (this.unit.NextToken.Equals(Token2.Punctuation7))
			{
				bool b = this.unit.Step(Token2.Punctuation7);
				this.ParseExpression();
			}
		}
		/// <summary>
		/// Entry point for a statement that must not be a local declaration, unless it reaches one
		/// through a nested block.
		/// </summary>
		internal void ParseStatement()
		{
			// A statement whose kind was already set by its parent keeps that kind. A fresh
			// statement becomes Embedded, or Block when it is a braced block (below).
			if (this.statementKind == StatementType.None && !this.unit.NextToken.Equals(Token2.Punctuation0))
			{
				this.statementKind = StatementType.Embedded;
			}
			// With an active page parser, an Operator38 token is handed to it. A synthetic Token2
			// built from the page parser's current region then becomes the start token, so parsing
			// resumes where the page parser left off.
			if (this.unit.NextToken.Equals(Token2.Operator38))
			{
				ParserBase parserBase = this.unit as ParserBase;
				if (null != parserBase.GetActiveParser())
				{
					((AspNetPageParser)parserBase.GetActiveParser()).ProcessTag(null, this, null);
					IRegion region = ((AspNetPageParser)parserBase.GetActiveParser()).GetCurrentRegion();
					this.unit.TokenList.SetStartToken(new Token2(4, 9, region.StartColumn, region.StartLine, region.StartOffset, region.EndColumn, region.EndLine, region.EndOffset));
				}
			}
			// A block keeps a preset kind or becomes Block, and BlockParser fills this node.
			// startRegion is the opening token's region and endRegion the last consumed token's
			// region.
			if (this.unit.NextToken.Equals(Token2.Punctuation0))
			{
				if (this.statementKind == StatementType.None)
				{
					this.statementKind = StatementType.Block;
				}
				this.startRegion = this.unit.NextToken.Region;
				this.statementCount++;
				new BlockParser(this.ownerMember, this.unit, this).ParseBlock(this.sourceRegion);
				if (null != this.unit.CurrentToken)
				{
					this.endRegion = this.unit.CurrentToken.Region.Clone();
				}
			}
			else
			{
				// A lone Punctuation9 is an empty statement. It is counted, and it keeps kind
				// Embedded unless the caller preset one.
				if (this.unit.NextToken.Equals(Token2.Punctuation9))
				{
					this.statementCount++;
					this.unit.NextToken.UpdateEndOfRegion(this.sourceRegion);
					bool b = this.unit.Step(Token2.Punctuation9);
				}
				else
				{
					if (this.unit.NextToken.Equals(Token2.Keyword11))
					{
						this.ParseIf();
					}
					else
					{
						if (this.unit.NextToken.Equals(Token2.Keyword12))
						{
							this.ParseSwitch();
						}
						else
						{
							if (this.unit.NextToken.Equals(Token2.Keyword18))
							{
								this.ParseWhile();
							}
							else
							{
								if (this.unit.NextToken.Equals(Token2.Keyword14))
								{
									this.ParseDo();
								}
								else
								{
									// Keyword15 is counted here and parsed by StatementParser2
									// with this node as its context.
									if (this.unit.NextToken.Equals(Token2.Keyword15))
									{
										this.statementCount++;
										new StatementParser2(this.unit, this).ParseStatement();
									}
									else
									{
										if (this.unit.NextToken.Equals(Token2.Keyword16))
										{
											this.ParseForEach();
										}
										else
										{
											// The jump test comes before Keyword24 and the later
											// keywords, so a token matching IsJumpStatement never
											// reaches them.
											if (this.IsJumpStatement(this.unit.NextToken))
											{
												this.ParseJumpStatement();
											}
											else
											{
												if (this.unit.NextToken.Equals(Token2.Keyword24))
												{
													this.ParseTry();
												}
												else
												{
													// Keyword28 and Keyword29 start a checked or
													// unchecked block only when Punctuation0 is the very
													// next token. Otherwise they fall through to the
													// expression statement at the end.
													if (this.unit.NextToken.Equals(Token2.Keyword28) && this.unit.LookUpToken(1).Equals(Token2.Punctuation0))
													{
														this.ParseChecked();
													}
													else
													{
														if (this.unit.NextToken.Equals(Token2.Keyword29) && this.unit.LookUpToken(1).Equals(Token2.Punctuation0))
														{
															this.ParseUnchecked();
														}
														else
														{
															if (this.unit.NextToken.Equals(Token2.Keyword74))
															{
																this.ParseLock();
															}
															else
															{
																// The kind is set to Using after BlockParser2 has
																// finished, so it is the final value whatever the
																// body parsing did.
																if (this.unit.NextToken.Equals(Token2.Keyword73))
																{
																	this.statementCount++;
																	new BlockParser2(this.unit, this).ParseBody();
																	this.statementKind = StatementType.Using;
																}
																else
																{
																	if (this.unit.NextToken.Equals(Token2.Keyword30))
																	{
																		this.ParseFixed();
																	}
																	else
																	{
																		if (this.unit.NextToken.Equals(Token2.Keyword31))
																		{
																			this.ParseUnsafe();
																		}
																		else
																		{
																			// Any token not matched above starts an expression
																			// statement ending in Punctuation9.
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
			// Every path ends by stretching sourceRegion to the last consumed token.
			if (null != this.unit.CurrentToken)
			{
				this.unit.CurrentToken.UpdateEndOfRegion(this.sourceRegion);
			}
		}
		/// <summary>
		/// Entry point for a statement that may be a local declaration. It tries, in order:
		/// page-tag handling, embedded statements, const declarations, an optional Keyword57
		/// prefix, Type 2 tokens, parenthesized declarations, and Type 1 names with lookahead.
		/// Anything left becomes an expression statement.
		/// </summary>
		internal void ParseDeclaration()
		{
			IToken nextToken = this.unit.NextToken;
			if (nextToken.Equals(Token2.Operator38))
			{
				ParserBase parserBase = this.unit as ParserBase;
				if (null != parserBase.GetActiveParser())
				{
					((AspNetPageParser)parserBase.GetActiveParser()).ProcessTag(null, this, null);
					this.unit.TokenList.SetStartToken(null);
					nextToken = this.unit.NextToken;
					// After a page tag, a Type 15 next token ends parsing here with nothing
					// consumed for this node.
					if (nextToken.Type == 15)
					{
						return;
					}
				}
			}
			// Embedded statements are checked before Keyword57, so Keyword57 followed by such a
			// keyword is not treated as one.
			if (this.IsEmbeddedStatementStart())
			{
				this.ParseStatement();
				return;
			}
			if (nextToken.Equals(Token2.Keyword60))
			{
				this.ParseConstDeclaration();
				return;
			}
			bool isRef = false;
			// Keyword57 is consumed here and applied as IsRef on whichever type is parsed next.
			if (nextToken.Equals(Token2.Keyword57))
			{
				isRef = true;
				bool b = this.unit.Step(Token2.Keyword57);
				nextToken = this.unit.NextToken;
			}
			// For a Type 2 token, the analyzer's keyword table decides. A type keyword is a
			// declaration, unless Punctuation6 follows and makes it an expression statement.
			// Keyword52 is parsed as a type with flags true, false. Any other Type 2 token is an
			// expression statement.
			if (nextToken.Type == 2)
			{
				if (this.unit.Analyzer.Keywords.IsType((int)nextToken.Value))
				{
					if (this.unit.LookUpToken(1).Equals(Token2.Punctuation6))
					{
						this.ParseExpressionStatement();
					}
					else
					{
						IRegion region = this.unit.NextToken.Region;
						IReturnType type = new ReturnTypeParser();
						((ReturnTypeParser)type).ParseTypeName(this.unit);
						// IsRef is set on the Type 2 declaration path but not on the Keyword52
						// path below.
						type.IsRef = isRef;
						this.ParseLocalDeclaration(type, region, region);
					}
				}
				else
				{
					if (nextToken.Equals(Token2.Keyword52))
					{
						IRegion region2 = this.unit.NextToken.Region;
						IReturnType type2 = new ReturnTypeParser();
						((ReturnTypeParser)type2).ParseTypeName(this.unit, true, false);
						this.ParseLocalDeclaration(type2, region2, region2);
					}
					else
					{
						this.ParseExpressionStatement();
					}
				}
				return;
			}
			// A Punctuation2 start is either a parenthesized local-function return type or a
			// deconstruction. IsParenthesizedDeclaration leaves the cursor unchanged, so both
			// paths re-parse from Punctuation2.
			if (nextToken.Equals(Token2.Punctuation2))
			{
				bool isLocalFunction;
				if (this.IsParenthesizedDeclaration(out isLocalFunction))
				{
					if (isLocalFunction)
					{
						IRegion region3 = this.unit.NextToken.Region;
						IReturnType type3 = new ReturnTypeParser();
						((ReturnTypeParser)type3).ParseTypeName(this.unit);
						type3.IsRef = isRef;
						this.ParseLocalDeclaration(type3, region3, region3);
					}
					else
					{
						this.ParseDeconstruction();
					}
					return;
				}
			}
			if (1 == this.unit.NextToken.Type)
			{
				IToken nextToken2 = this.unit.NextToken;
				IToken iToken = this.unit.LookUpToken(1);
				// ContextualGlobal followed by Operator35 moves the lookahead to offset 3, so
				// iToken is the token after the qualifier rather than the Operator35.
				if (nextToken2.Equals(Token2.ContextualGlobal) && iToken.Equals(Token2.Operator35))
				{
					iToken = this.unit.LookUpToken(3);
				}
				ExpressionNode3 query = new ExpressionNode3(this.unit, this);
				// A query starting here is parsed as a whole statement with its own terminator.
				if (query.IsFromClauseAhead())
				{
					query.ParseQuery();
					this.Expressions.Add(query);
					bool b = this.unit.Step(Token2.Punctuation9);
					this.unit.CurrentToken.UpdateEndOfRegion(this.sourceRegion);
					this.statementKind = StatementType.Expression;
					return;
				}
				// A ContextualAwait start is parsed with ParseParenthesized and ends with a
				// Punctuation9 terminator, like the query form.
				if (nextToken2.Equals(Token2.ContextualAwait))
				{
					ExpressionNode3 awaited = new ExpressionNode3(this.unit, this);
					awaited.ParseParenthesized();
					this.Expressions.Add(awaited);
					bool b = this.unit.Step(Token2.Punctuation9);
					this.unit.CurrentToken.UpdateEndOfRegion(this.sourceRegion);
					this.statementKind = StatementType.Expression;
					return;
				}
				// Name followed by Punctuation8 is a labeled statement.
				if (iToken.Equals(Token2.Punctuation8))
				{
					this.ParseLabeled();
					return;
				}
				// Expression is preset here. Declaration branches below overwrite it through
				// ParseVariableDeclarators, and the Assignment branch through its own assignment.
				this.statementKind = StatementType.Expression;
				// Name followed by Punctuation4 is a declaration only when offset 2 is
				// Punctuation7 or Punctuation5. For example, name, Punctuation4, Punctuation5
				// declares, while name, Punctuation4 followed by an expression token is an
				// expression statement.
				if (iToken.Equals(Token2.Punctuation4))
				{
					IToken iToken2 = this.unit.LookUpToken(2);
					if (iToken2.Equals(Token2.Punctuation7) || iToken2.Equals(Token2.Punctuation5))
					{
						IRegion region4 = this.unit.NextToken.Region;
						IReturnType type4 = new ReturnTypeParser();
						((ReturnTypeParser)type4).ParseTypeName(this.unit);
						type4.IsRef = isRef;
						this.ParseLocalDeclaration(type4, region4, region4);
					}
					else
					{
						this.ParseExpressionStatement();
					}
					return;
				}
				// After Operator11, type arguments are tried from offset 1. If they parse and
				// Punctuation6 follows, iToken moves there and the qualified-name branch below
				// handles it. Any token other than Punctuation2 makes a declaration. If they fail
				// to parse, a declaration is assumed.
				if (iToken.Equals(Token2.Operator11))
				{
					int lookAheadPosition = 1;
					if (ExpressionNode3.TryParseTypeArguments(this.unit, ref lookAheadPosition))
					{
						if (this.unit.LookUpToken(lookAheadPosition).Equals(Token2.Punctuation6))
						{
							iToken = this.unit.LookUpToken(lookAheadPosition);
						}
						else
						{
							if (!this.unit.LookUpToken(lookAheadPosition).Equals(Token2.Punctuation2))
							{
								IRegion region5 = this.unit.NextToken.Region;
								IReturnType type5 = new ReturnTypeParser();
								((ReturnTypeParser)type5).ParseTypeName(this.unit);
								type5.IsRef = isRef;
								this.ParseLocalDeclaration(type5, region5, region5);
								return;
							}
						}
					}
					else
					{
						IRegion region6 = this.unit.NextToken.Region;
						IReturnType type6 = new ReturnTypeParser();
						((ReturnTypeParser)type6).ParseTypeName(this.unit);
						type6.IsRef = isRef;
						this.ParseLocalDeclaration(type6, region6, region6);
						return;
					}
				}
				// Name followed by Operator13 is a declaration when LooksLikeDeclaration succeeds
				// from offset 2.
				if (iToken.Equals(Token2.Operator13))
				{
					if (ParsedStatement.LooksLikeDeclaration(this.unit, 2))
					{
						IRegion region7 = this.unit.NextToken.Region;
						IReturnType type7 = new ReturnTypeParser();
						((ReturnTypeParser)type7).ParseTypeName(this.unit);
						type7.IsRef = isRef;
						this.ParseLocalDeclaration(type7, region7, region7);
						return;
					}
				}
				// Two Type 1 tokens in a row (type name, then variable or function name) always
				// make a declaration.
				if (1 == iToken.Type)
				{
					IRegion region8 = this.unit.NextToken.Region;
					IReturnType type8 = new ReturnTypeParser();
					((ReturnTypeParser)type8).ParseTypeName(this.unit);
					type8.IsRef = isRef;
					this.ParseLocalDeclaration(type8, region8, region8);
					return;
				}
				// A qualified start is resolved ahead with ResolveNamespaceOrTypeFullName, and the
				// tokens after the name decide the form. Each declaration branch rewinds to the
				// first token and re-parses the type with ReturnTypeParser.
				if (iToken.Equals(Token2.Punctuation6) || iToken.Equals(Token2.Operator35) || iToken.Equals(Token2.Operator2))
				{
					nextToken = this.unit.NextToken;
					IdentifierCollection identifierCollection = new IdentifierCollection();
					string namespace2 = this.unit.ResolveNamespaceOrTypeFullName(identifierCollection, true);
					nextToken2 = this.unit.NextToken;
					iToken = this.unit.LookUpToken(1);
					if (1 == nextToken2.Type)
					{
						this.unit.SetStartToken(nextToken);
						IReturnType type9 = new ReturnTypeParser();
						((ReturnTypeParser)type9).ParseTypeName(this.unit, false, true);
						type9.IsRef = isRef;
						IRegion region9 = this.unit.NextToken.Region;
						// The declarator region starts after the type, while the start region
						// given for a possible local function is a copy of the first token's
						// region.
						this.ParseLocalDeclaration(type9, region9, nextToken.Region.Clone());
						return;
					}
					if (nextToken2.Equals(Token2.Operator13))
					{
						if (iToken.Type == 1)
						{
							this.unit.SetStartToken(nextToken);
							IReturnType type10 = new ReturnTypeParser();
							((ReturnTypeParser)type10).ParseTypeName(this.unit, false, true);
							type10.IsRef = isRef;
							IRegion region10 = this.unit.NextToken.Region;
							this.ParseLocalDeclaration(type10, region10, nextToken.Region.Clone());
							return;
						}
					}
					// Punctuation4 after the qualified name declares only when followed by
					// Punctuation7 or Punctuation5. The parsed type must then have an ArrayCount
					// above zero, or ParserException is raised.
					if (nextToken2.Equals(Token2.Punctuation4))
					{
						if (iToken.Equals(Token2.Punctuation7) || iToken.Equals(Token2.Punctuation5))
						{
							this.unit.SetStartToken(nextToken);
							IReturnType type11 = new ReturnTypeParser();
							((ReturnTypeParser)type11).ParseTypeName(this.unit);
							type11.IsRef = isRef;
							if (type11.ArrayCount == 0)
							{
								throw new ParserException("error: array type expected", this.unit);
							}
							IRegion region11 = this.unit.NextToken.Region;
							this.ParseLocalDeclaration(type11, region11, nextToken.Region.Clone());
							return;
						}
					}
					// Consecutive Operator2 tokens are stepped over. The cursor is then rewound to
					// the first token and ParseTypeName parses the whole type.
					if (nextToken2.Equals(Token2.Operator2))
					{
						while (this.unit.NextToken.Equals(Token2.Operator2))
						{
							bool b = this.unit.Step(Token2.Operator2);
						}
						this.unit.SetStartToken(nextToken);
						IReturnType type12 = new ReturnTypeParser();
						((ReturnTypeParser)type12).ParseTypeName(this.unit);
						type12.IsRef = isRef;
						IRegion region12 = this.unit.NextToken.Region;
						this.ParseLocalDeclaration(type12, region12, nextToken.Region.Clone());
						return;
					}
					// Type arguments are tried from offset 0 here. The form is a declaration only
					// when they parse and Punctuation2 does not follow them.
					if (nextToken2.Equals(Token2.Operator11))
					{
						int lookAheadPosition2 = 0;
						if (ExpressionNode3.TryParseTypeArguments(this.unit, ref lookAheadPosition2) && !this.unit.LookUpToken(lookAheadPosition2).Equals(Token2.Punctuation2))
						{
							this.unit.SetStartToken(nextToken);
							IReturnType type13 = new ReturnTypeParser();
							((ReturnTypeParser)type13).ParseTypeName(this.unit);
							type13.IsRef = isRef;
							IRegion region13 = this.unit.NextToken.Region;
							this.ParseLocalDeclaration(type13, region13, nextToken.Region.Clone());
							return;
						}
					}
					// No declaration form matched, so the cursor rewinds and a primary expression
					// is parsed and wrapped twice, giving Expression(Unary(Primary(...))).
					this.unit.SetStartToken(nextToken);
					ExpressionNode3 target = new ExpressionNode3(this.unit, this);
					target.ParsePrimary2();
					// As every other expression statement (and the Visual Basic parser) builds it:
					// Expression(Unary(Primary(...))).
					target.WrapExpression(ExpressionType.Unary);
					target.WrapExpression(ExpressionType.Expression);
					ExpressionNode3 assignment = new ExpressionNode3(this.unit, this);
					// If an operator follows, it becomes an Assignment node that reparents target
					// and adds value as its second inner expression; otherwise target is the
					// statement's only expression.
					if (assignment.TryConsumeUnaryOperator())
					{
						assignment.Region = target.Region.Clone();
						assignment.ExpressionType = ExpressionType.Assignment;
						target.Parent = assignment;
						assignment.InnerExpressions.Add(target);
						ExpressionNode3 value = new ExpressionNode3(this.unit, assignment);
						value.ParseBlock();
						assignment.InnerExpressions.Add(value);
						this.Expressions.Add(assignment);
						this.statementKind = StatementType.Assignment;
						if (null != this.unit.CurrentToken)
						{
							this.unit.CurrentToken.UpdateEndOfRegion(assignment.Region);
						}
					}
					else
					{
						this.Expressions.Add(target);
					}
					// The region is stretched with the next token in every case, but the
					// terminator is consumed, and the statement counted, only when it is
					// Punctuation9.
					nextToken2 = this.unit.NextToken;
					nextToken2.UpdateEndOfRegion(this.sourceRegion);
					if (nextToken2.Equals(Token2.Punctuation9))
					{
						bool b2 = this.unit.Step(Token2.Punctuation9);
						this.statementCount++;
					}
					return;
				}
			}
			// Covers Type 1 starts whose lookahead matched no branch above, and every other token
			// kind.
			this.ParseExpressionStatement();
		}
		/// <summary>
		/// The token at lookAheadPosition must be Type 1, and the one after it must be
		/// Punctuation3, Punctuation2, Punctuation0, Punctuation4, Operator10, Punctuation7 or
		/// Punctuation9. For example, at position 2 the tokens name, Operator13, x, Operator10 give
		/// true. Only LookUpToken is used, so the cursor does not move.
		/// </summary>
		internal static bool LooksLikeDeclaration(ICompilationUnit reader, int lookAheadPosition)
		{
			if (reader.LookUpToken(lookAheadPosition).Type != 1)
			{
				return false;
			}
			lookAheadPosition++;
			if (reader.LookUpToken(lookAheadPosition).Equals(Token2.Punctuation3))
			{
				return true;
			}
			if (reader.LookUpToken(lookAheadPosition).Equals(Token2.Punctuation2))
			{
				return true;
			}
			if (reader.LookUpToken(lookAheadPosition).Equals(Token2.Punctuation0))
			{
				return true;
			}
			if (reader.LookUpToken(lookAheadPosition).Equals(Token2.Punctuation4))
			{
				return true;
			}
			if (reader.LookUpToken(lookAheadPosition).Equals(Token2.Operator10))
			{
				return true;
			}
			if (reader.LookUpToken(lookAheadPosition).Equals(Token2.Punctuation7))
			{
				return true;
			}
			if (reader.LookUpToken(lookAheadPosition).Equals(Token2.Punctuation9))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// False when either string is null. Otherwise lengths must match and the ordinal
		/// comparison must return 0, so case and culture are not folded.
		/// </summary>
		private bool IsSameName(string strA, string strB)
		{
			return null != strA && null != strB && strA.Length == strB.Length && string.Compare(strA, strB, StringComparison.Ordinal) == 0;
		}
		/// <summary>
		/// A Type 1 name followed by Punctuation2 or Operator11 becomes a local function starting
		/// at startTokenRegion. Anything else is read as variable declarators starting at
		/// currentTokenRegion, plus a terminator.
		/// </summary>
		private void ParseLocalDeclaration(IReturnType returnType, IRegion currentTokenRegion, IRegion startTokenRegion)
		{
			if (1 == this.unit.NextToken.Type && (this.unit.LookUpToken(1).Equals(Token2.Punctuation2) || this.unit.LookUpToken(1).Equals(Token2.Operator11)))
			{
				MethodDeclaration3 localFunction = new MethodDeclaration3(this.unit, this.ownerMember, this, startTokenRegion.Clone(), returnType);
				localFunction.ParseMethod();
				// The function is numbered by its position in the owner's LocalFunctions and added
				// there only when both the owner and that list exist. This statement stores
				// nothing for it.
				if (null != this.ownerMember && null != this.ownerMember.LocalFunctions)
				{
					localFunction.Index = this.ownerMember.LocalFunctions.Count;
					this.ownerMember.LocalFunctions.Add(localFunction);
					return;
				}
			}
			else
			{
				this.ParseVariableDeclarators(currentTokenRegion, returnType);
				if (this.unit.NextToken.Equals(Token2.Punctuation9))
				{
					this.unit.NextToken.UpdateEndOfRegion(this.sourceRegion);
				}
				bool b = this.unit.Step(Token2.Punctuation9);
			}
		}
		/// <summary>
		/// Steps ahead to test the form. The finally block rewinds to the start token on every
		/// return and on exceptions, so callers always see the cursor unchanged.
		/// </summary>
		private bool IsParenthesizedDeclaration(out bool isLocalFunction)
		{
			isLocalFunction = false;
			IToken startToken = this.unit.NextToken;
			try
			{
				if (!this.unit.NextToken.Equals(Token2.Punctuation2))
				{
					return false;
				}
				bool b = this.unit.Step(Token2.Punctuation2);
				// Each element must parse as a type, take an optional Type 1 name, and be followed
				// by Punctuation7 or Punctuation3. A Type 15 token also stops the loop.
				while (!this.unit.NextToken.Equals(Token2.Punctuation3) && this.unit.NextToken.Type != 15)
				{
					ReturnTypeParser elementType = new ReturnTypeParser();
					if (!elementType.TryParseType(this.unit))
					{
						return false;
					}
					if (this.unit.NextToken.Type == 1)
					{
						bool b2 = this.unit.Step(1);
					}
					if (!this.unit.NextToken.Equals(Token2.Punctuation7) && !this.unit.NextToken.Equals(Token2.Punctuation3))
					{
						return false;
					}
					if (this.unit.NextToken.Equals(Token2.Punctuation7))
					{
						bool b3 = this.unit.Step(Token2.Punctuation7);
					}
				}
				if (!this.unit.NextToken.Equals(Token2.Punctuation3))
				{
					return false;
				}
				bool b4 = this.unit.Step(Token2.Punctuation3);
				// A Type 1 name plus Punctuation2 or Operator11 after the closing token marks a
				// local function whose return type is the parenthesized list.
				if (this.unit.NextToken.Type == 1 && (this.unit.LookUpToken(1).Equals(Token2.Punctuation2) || this.unit.LookUpToken(1).Equals(Token2.Operator11)))
				{
					isLocalFunction = true;
					return true;
				}
				// Otherwise it is a deconstruction only when Operator10 follows and Operator12
				// does not come right after it. For example, Punctuation2, T, a, Punctuation7, U,
				// b, Punctuation3, Operator10, expr returns true with isLocalFunction false.
				if (!this.unit.NextToken.Equals(Token2.Operator10))
				{
					return false;
				}
				if (this.unit.LookUpToken(1).Equals(Token2.Operator12))
				{
					return false;
				}
				return true;
			}
			finally
			{
				this.unit.SetStartToken(startToken);
			}
		}
		/// <summary>
		/// Consumes the Punctuation2 list of elements, an optional initializer after Operator10,
		/// and the terminator. Counted once as a single VariableDeclaration statement.
		/// </summary>
		private void ParseDeconstruction()
		{
			this.statementCount++;
			this.statementKind = StatementType.VariableDeclaration;
			bool b = this.unit.Step(Token2.Punctuation2);
			this.ParseDeconstructionElement();
			while (this.unit.NextToken.Equals(Token2.Punctuation7))
			{
				bool b2 = this.unit.Step(Token2.Punctuation7);
				this.ParseDeconstructionElement();
			}
			bool b3 = this.unit.Step(Token2.Punctuation3);
			if (this.unit.NextToken.Equals(Token2.Operator10))
			{
				bool b4 = this.unit.Step(Token2.Operator10);
				ExpressionNode3 value = new ExpressionNode3(this.unit, this);
				value.ParseBlock();
				this.Expressions.Add(value);
			}
			if (this.unit.NextToken.Equals(Token2.Punctuation9))
			{
				this.unit.NextToken.UpdateEndOfRegion(this.sourceRegion);
			}
			bool b5 = this.unit.Step(Token2.Punctuation9);
		}
		private void ParseDeconstructionElement()
		{
			ReturnTypeParser type = new ReturnTypeParser();
			type.ParseTypeName(this.unit);
			// With a Type 1 token after the parsed type, the element is a typed variable
			// declaration.
			if (1 == this.unit.NextToken.Type)
			{
				VariableDeclaration3 variable = new VariableDeclaration3(this.unit, this.ownerMember, type, this);
				variable.ParseDeclaration();
				this.Variables.Add(variable);
			}
			else
			{
				// With no name after it, the element becomes a variable with a null type whose
				// FullyQualifiedName holds the parsed type's Name.
				VariableDeclaration3 variable = new VariableDeclaration3(this.unit, this.ownerMember, null, this);
				variable.FullyQualifiedName = type.Name;
				this.Variables.Add(variable);
			}
		}
	}
}
