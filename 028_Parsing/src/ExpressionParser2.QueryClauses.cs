/*
 * Parses Visual Basic query clauses and a few related forms by walking the token stream shared
 * through Parser2. Each Parse method consumes keywords with Step and skips newline tokens around
 * them. It then either parses into this node with ParseExpression, or builds child
 * ExpressionParser2 nodes over the same parser, runs ParseSuffixChain on them and appends them to
 * InnerExpressions in source order. The Is...Ahead predicates only peek through NextToken and
 * LookUpToken, without calling Step, so a caller can test before choosing a parse path. Each cast
 * to VbCodeParser throws InvalidCastException unless Parser2 is one at runtime.
 */
namespace Parsing
{
	using System;

	using TalreLio.CodeObjectModel.Reflection;

	internal sealed partial class ExpressionParser2 : ExpressionBase
	{
		internal void ParseLeadingKeyword()
		{
			((VbCodeParser)this.Parser2).SkipNewLines();

			this.Parser2.Step(LexToken.Select);

			((VbCodeParser)this.Parser2).SkipNewLines();

			this.ParseExpression();
		}

		/// <summary>
		/// Consumes exactly one token of any kind and swallows the newline tokens on both sides of
		/// it.
		/// </summary>
		private void ConsumeToken()
		{
			((VbCodeParser)this.Parser2).SkipNewLines();

			this.Parser2.Step();

			((VbCodeParser)this.Parser2).SkipNewLines();
		}

		internal void ParseOperand()
		{
			((VbCodeParser)this.Parser2).SkipNewLines();

			this.Parser2.Step();

			((VbCodeParser)this.Parser2).SkipNewLines();

			// The child shares Parser2, so parsing it advances this node's cursor too.
			ExpressionParser2 expr = new ExpressionParser2(this.Parser2, this);

			expr.ParseSuffixChain();

			this.InnerExpressions.Add(expr);
		}

		internal void ParseOrderByClause()
		{
			((VbCodeParser)this.Parser2).SkipNewLines();

			// Two tokens are consumed with no newline skip between them, so the pair must sit on
			// one line.
			this.Parser2.Step();

			this.Parser2.Step();

			((VbCodeParser)this.Parser2).SkipNewLines();

			this.ParseExpressionList();
		}

		private void ParseExpressionList()
		{
			this.ParseOrderingItem();

			// A trailing comma with nothing after it still makes ParseOrderingItem run, and the
			// token type 13 check ends the loop even if Equals matches.
			while (this.Parser2.NextToken.Equals(LexToken.Comma) && this.Parser2.NextToken.Type != 13)
			{
				this.Parser2.Step(LexToken.Comma);

				this.ParseOrderingItem();
			}
		}

		private void ParseOrderingItem()
		{
			ExpressionParser2 expr = new ExpressionParser2(this.Parser2, this);

			expr.ParseSuffixChain();

			this.InnerExpressions.Add(expr);

			((VbCodeParser)this.Parser2).SkipNewLines();

			// An Ascending or Descending keyword is only consumed here and is not recorded on the
			// node. When neither follows, the cursor stays on the token after the key.
			string val = this.Parser2.NextToken.OriginalValue;

			if (Is(val, "Ascending"))
			{
				this.Parser2.Step();

				((VbCodeParser)this.Parser2).SkipNewLines();
			}
			else if (Is(val, "Descending"))
			{
				this.Parser2.Step();

				((VbCodeParser)this.Parser2).SkipNewLines();
			}
		}

		private void ParseTakeOrSkip()
		{
			((VbCodeParser)this.Parser2).SkipNewLines();

			string val = this.Parser2.NextToken.OriginalValue;

			// The Take and Skip branches both consume the keyword plus an optional While. If
			// neither keyword is next, nothing is consumed and the operand is parsed directly.
			if (Is(val, "Take"))
			{
				this.Parser2.Step();

				((VbCodeParser)this.Parser2).SkipNewLines();

				if (this.Parser2.NextToken.Equals(LexToken.While))
				{
					this.Parser2.Step(LexToken.While);

					((VbCodeParser)this.Parser2).SkipNewLines();
				}
			}
			else if (Is(val, "Skip"))
			{
				this.Parser2.Step();

				((VbCodeParser)this.Parser2).SkipNewLines();

				if (this.Parser2.NextToken.Equals(LexToken.While))
				{
					this.Parser2.Step(LexToken.While);

					((VbCodeParser)this.Parser2).SkipNewLines();
				}
			}

			ExpressionParser2 expr = new ExpressionParser2(this.Parser2, this);

			expr.ParseSuffixChain();

			this.InnerExpressions.Add(expr);
		}

		internal void ParseWhereClause()
		{
			((VbCodeParser)this.Parser2).SkipNewLines();

			this.Parser2.Step(LexToken.Let);

			((VbCodeParser)this.Parser2).SkipNewLines();

			this.ParseExpression();
		}

		internal void ParseGroupByClause()
		{
			((VbCodeParser)this.Parser2).SkipNewLines();

			this.Parser2.Step();

			((VbCodeParser)this.Parser2).SkipNewLines();

			// The expression before By is optional. For "Group By k Into g" the first
			// ParseExpression is skipped because "By" is already next.
			if (!Is(this.Parser2.NextToken.OriginalValue, "By"))
			{
				this.ParseExpression();
			}

			((VbCodeParser)this.Parser2).SkipNewLines();

			// Consumes the separator token (By) unchecked, then likewise the one before the final
			// expression (Into).
			this.Parser2.Step();

			((VbCodeParser)this.Parser2).SkipNewLines();

			if (!Is(this.Parser2.NextToken.OriginalValue, "Into"))
			{
				this.ParseExpression();
			}

			((VbCodeParser)this.Parser2).SkipNewLines();

			this.Parser2.Step();

			((VbCodeParser)this.Parser2).SkipNewLines();

			this.ParseExpression();
		}

		internal void ParseJoinClause()
		{
			((VbCodeParser)this.Parser2).SkipNewLines();

			this.Parser2.Step();

			((VbCodeParser)this.Parser2).SkipNewLines();

			IVariable variable = null;

			// The range variable returned by ParseStatement is discarded.
			this.ParseStatement(out variable);

			((VbCodeParser)this.Parser2).SkipNewLines();

			// Nested joins recurse first, so each inner join consumes its own condition before the
			// outer one consumes the token that precedes its key pairs.
			while (Is(this.Parser2.NextToken.OriginalValue, "Join") && this.Parser2.NextToken.Type != 13)
			{
				this.ParseJoinClause();
			}

			((VbCodeParser)this.Parser2).SkipNewLines();

			this.Parser2.Step();

			((VbCodeParser)this.Parser2).SkipNewLines();

			this.ParseJoinCondition();
		}

		private void ParseJoinCondition()
		{
			this.ParseJoinKeyPair();

			((VbCodeParser)this.Parser2).SkipNewLines();

			// For "a.Id Equals b.Id And a.K Equals b.K", ParseJoinKeyPair runs twice and adds four
			// children in order.
			while (this.Parser2.NextToken.Equals(LexToken.And) && this.Parser2.NextToken.Type != 13)
			{
				this.Parser2.Step(LexToken.And);

				((VbCodeParser)this.Parser2).SkipNewLines();

				this.ParseJoinKeyPair();

				((VbCodeParser)this.Parser2).SkipNewLines();
			}
		}

		private void ParseJoinKeyPair()
		{
			ExpressionParser2 expr = new ExpressionParser2(this.Parser2, this);

			expr.ParseSuffixChain();

			this.InnerExpressions.Add(expr);

			((VbCodeParser)this.Parser2).SkipNewLines();

			// The token between the two sides is consumed without being checked or stored, so only
			// the two operand expressions are kept.
			this.Parser2.Step();

			((VbCodeParser)this.Parser2).SkipNewLines();

			ExpressionParser2 expr2 = new ExpressionParser2(this.Parser2, this);

			expr2.ParseSuffixChain();

			this.InnerExpressions.Add(expr2);
		}

		internal void ParseJoinBody()
		{
			((VbCodeParser)this.Parser2).SkipNewLines();

			this.Parser2.Step();

			((VbCodeParser)this.Parser2).SkipNewLines();

			this.ParseJoinClause();

			this.Parser2.Step();

			((VbCodeParser)this.Parser2).SkipNewLines();

			this.ParseExpression();
		}

		/// <summary>
		/// LookUpToken offsets as used here are relative to NextToken, with 1 being the token after
		/// it. A leading token of type 12 shifts the candidate keyword to offset 1 and the source
		/// check to offset 2.
		/// </summary>
		private bool IsQueryStartAhead()
		{
			IToken token = this.Parser2.NextToken;

			int start = 1;

			if (this.Parser2.NextToken.Type == 12)
			{
				token = this.Parser2.LookUpToken(1);
				start = 2;
			}

			string nextVal = token.OriginalValue;

			if (Is(nextVal, "From"))
			{
				if (this.IsFromSourceAhead(start))
				{
					return true;
				}
			}

			if (Is(nextVal, "Aggregate"))
			{
				if (this.IsFromSourceAhead(start))
				{
					return true;
				}
			}

			return false;
		}

		private bool IsQueryClauseAhead()
		{
			IToken token = this.Parser2.NextToken;

			int start = 1;

			if (this.Parser2.NextToken.Type == 12)
			{
				token = this.Parser2.LookUpToken(1);
				start = 2;
			}

			string nextVal = token.OriginalValue;

			if (Is(nextVal, "From"))
			{
				if (this.IsFromSourceAhead(start))
				{
					return true;
				}
			}

			if (Is(nextVal, "Aggregate"))
			{
				if (this.IsFromSourceAhead(start))
				{
					return true;
				}
			}

			if (token.Equals(LexToken.Select))
			{
				return true;
			}

			if (Is(nextVal, "Distinct"))
			{
				return true;
			}

			if (Is(nextVal, "Where"))
			{
				return true;
			}

			if (Is(nextVal, "Order"))
			{
				// With "Order By" next, start is 1 and LookUpToken(1) is "By". With a type 12
				// token first, "Order" is at 1 and "By" at 2.
				if (Is(this.Parser2.LookUpToken(start).OriginalValue, "By"))
				{
					return true;
				}
			}

			if (Is(nextVal, "Take") || Is(nextVal, "Skip"))
			{
				return true;
			}

			if (token.Equals(LexToken.Let))
			{
				return true;
			}

			// "Distinct", "Where", "Take", "Skip", Let and "Group" need no lookahead beyond the
			// keyword, unlike From, Aggregate and Join, which also need a source.
			if (Is(nextVal, "Group"))
			{
				return true;
			}

			if (Is(nextVal, "Join"))
			{
				if (this.IsFromSourceAhead(start))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Skips any type 12 tokens from start, then needs a type 1 token followed by In or As. For
		/// "From x In xs" with start 1, x is at 1 and In at 2, so the result is true.
		/// </summary>
		private bool IsFromSourceAhead(int start)
		{
			while (this.Parser2.LookUpToken(start).Type == 12)
			{
				start++;
			}

			if (this.Parser2.LookUpToken(start).Type == 1)
			{
				if (this.Parser2.LookUpToken(start + 1).Equals(LexToken.In) || this.Parser2.LookUpToken(start + 1).Equals(LexToken.As))
				{
					return true;
				}
			}

			return false;
		}

		internal void ParseLetClause()
		{
			// Parses If(a, b) or If(a, b, c), giving two or three children. Count rises by one
			// either way.
			this.ExpressionType = ExpressionType.Condition;

			this.Parser2.Step(LexToken.If);
			this.Parser2.Step(LexToken.LeftParenthesis);

			ExpressionParser2 expr = new ExpressionParser2(this.Parser2, this);

			expr.ParseSuffixChain();

			this.InnerExpressions.Add(expr);

			this.Parser2.Step(LexToken.Comma);

			expr = new ExpressionParser2(this.Parser2, this);

			expr.ParseSuffixChain();

			this.InnerExpressions.Add(expr);

			if (this.Parser2.NextToken.Equals(LexToken.Comma))
			{
				this.Parser2.Step(LexToken.Comma);

				expr = new ExpressionParser2(this.Parser2, this);

				expr.ParseSuffixChain();

				this.InnerExpressions.Add(expr);
			}

			this.Count++;

			((VbCodeParser)this.Parser2).SkipNewLines();

			this.Parser2.Step(LexToken.RightParenthesis);
		}

		internal void ParseFromClause()
		{
			this.ExpressionType = ExpressionType.NamedArgumentList;

			this.Parser2.Step(LexToken.LeftParenthesis);

			// Each entry is consumed as Step(1), then Colon and EqualSign, the same name := value
			// shape that IsFromIdentifierIn checks for. A missing comma does not stop the loop,
			// and only ")" or a type 13 token ends it.
			while (!this.Parser2.NextToken.Equals(LexToken.RightParenthesis) && this.Parser2.NextToken.Type != 13)
			{
				this.Parser2.Step(1);
				this.Parser2.Step(LexToken.Colon);
				this.Parser2.Step(LexToken.EqualSign);

				ExpressionParser2 expr = new ExpressionParser2(this.Parser2, this);

				expr.ParseSuffixChain();

				this.InnerExpressions.Add(expr);

				if (this.Parser2.NextToken.Equals(LexToken.Comma))
				{
					this.Parser2.Step(LexToken.Comma);
				}
			}

			this.Parser2.Step(LexToken.RightParenthesis);
		}

		private bool IsFromIdentifierIn()
		{
			// Returns true only for "(" followed by a type 1 token, ":" and "=", all peeked
			// without advancing.
			if (!this.Parser2.NextToken.Equals(LexToken.LeftParenthesis))
			{
				return false;
			}

			if (this.Parser2.LookUpToken(1).Type == 1)
			{
				if (this.Parser2.LookUpToken(2).Equals(LexToken.Colon))
				{
					if (this.Parser2.LookUpToken(3).Equals(LexToken.EqualSign))
					{
						return true;
					}
				}
			}

			return false;
		}
	}
}
