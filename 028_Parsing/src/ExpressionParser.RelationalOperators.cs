/*
 * Parses the shift, additive, multiplicative, relational, equality and type-test levels of an
 * expression by recursive descent over compilationUnit's tokens, with each level calling the next
 * tighter one and then handling its own operators by tail recursion. ParseOperand2 is the entry
 * point. ParseArithmetic goes through atoms with * / % tails, then + and - tails, then shift
 * tails, and then ParseAdditiveTail handles relational, logical and is/as operators, after which
 * ParsePostfixOperators handles == and !=. Operands become child ExpressionParser instances
 * appended to InnerExpressions, and the equality and type-test code rewrites the last entry of
 * that list.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
	internal sealed partial class ExpressionParser : ExpressionBase
	{
		/// <summary>
		/// Handles one == or != after the left operand has been parsed. The right operand is parsed
		/// by a new parser running ParseOperand2, which can itself meet another == or !=, so a == b
		/// == c nests c under the parser holding b.
		/// </summary>
		private void ParsePostfixOperators()
		{
			if(compilationUnit.NextToken.Equals(TokenKinds.EqualEqual))
			{
				bool success = compilationUnit.Step(TokenKinds.EqualEqual);

				// Requires InnerExpressions to be non-empty. On the ParseOperand2 path, ParseAtom
				// has already added the left operand.
				IExpression operandBranch = InnerExpressions[InnerExpressions.Count - 1];
				addType(operandBranch, ExpressionType.Equality);

				// Read again after addType so the right operand attaches to whichever entry is now
				// last.
				operandBranch = InnerExpressions[InnerExpressions.Count - 1];
				ExpressionParser operand = new ExpressionParser(compilationUnit, operandBranch);
				operand.ParseOperand2();
				operandBranch.InnerExpressions.Add(operand);

				// Extends the branch's region to the last consumed token so it covers the right
				// operand.
				compilationUnit.CurrentToken.UpdateEndOfRegion(((IScope)operandBranch).Region);
			}
			else if(compilationUnit.NextToken.Equals(TokenKinds.NotEqual))
			{
				bool success = compilationUnit.Step(TokenKinds.NotEqual);

				IExpression operandBranch = InnerExpressions[InnerExpressions.Count - 1];
				addType(operandBranch, ExpressionType.NotEquality);

				operandBranch = InnerExpressions[InnerExpressions.Count - 1];
				ExpressionParser operand = new ExpressionParser(compilationUnit, operandBranch);
				operand.ParseOperand2();
				operandBranch.InnerExpressions.Add(operand);

				compilationUnit.CurrentToken.UpdateEndOfRegion(((IScope)operandBranch).Region);
			}
		}

		/// <summary>
		/// Runs the arithmetic and relational levels first, then equality, so == binds more loosely
		/// than &lt; or +.
		/// </summary>
		internal void ParseOperand2()
		{
			ParseArithmetic();

			ParsePostfixOperators();
		}

		private void ParseArithmetic()
		{
			ParseMultiplicative();

			ParseAdditiveTail();
		}

		/// <summary>
		/// Loops over &lt;, &lt;=, &gt; and &gt;=, each followed by a full multiplicative operand.
		/// Because ParseMultiplicative runs before this method, a pair of &gt; tokens has already
		/// been taken as a shift before a single &gt; can reach this method.
		/// </summary>
		protected internal void ParseAdditiveTail()
		{
			if(compilationUnit.NextToken.Equals(TokenKinds.OpenAngle))
			{
				bool success = compilationUnit.Step(TokenKinds.OpenAngle);

				ParseMultiplicative();

				ParseAdditiveTail();
			}
			else if(compilationUnit.NextToken.Equals(TokenKinds.LessEqual))
			{
				bool success = compilationUnit.Step(TokenKinds.LessEqual);

				ParseMultiplicative();

				ParseAdditiveTail();
			}
			else if(compilationUnit.NextToken.Equals(TokenKinds.CloseAngle))
			{
				bool success = compilationUnit.Step(TokenKinds.CloseAngle);

				ParseMultiplicative();

				ParseAdditiveTail();
			}
			else if(compilationUnit.NextToken.Equals(TokenKinds.GreaterEqual))
			{
				bool success = compilationUnit.Step(TokenKinds.GreaterEqual);

				ParseMultiplicative();

				ParseAdditiveTail();
			}
			else if(IsSignBeforeOperand(compilationUnit.NextToken, compilationUnit.LookUpToken(1)))
			{
				bool success = compilationUnit.Step(TokenKinds.Identifier);

				ParseAdditiveTail();

				success = compilationUnit.Step(TokenKinds.Colon);
			}
			else if(IsLogicalOperator(compilationUnit.NextToken))
			{
				// Consumes or, and or not. Another operator continues the chain. Otherwise the
				// operand is read as a type if ParsedReturnType accepts one, and as a
				// conditional-expression child if it does not.
				compilationUnit.Step();

				if(IsLogicalOperator(compilationUnit.NextToken) ||
					IsArithmeticOperator(compilationUnit.NextToken) ||
					IsSignBeforeOperand(compilationUnit.NextToken, compilationUnit.LookUpToken(1)))
				{
					ParseAdditiveTail();
				}
				else
				{
					ParsedReturnType parsedType = new ParsedReturnType();
					if(parsedType.IsValidType(compilationUnit, true, false))
					{
						parsedType.Parse(compilationUnit, true, false);
					}
					else
					{
						ExpressionParser expr = new ExpressionParser(compilationUnit, this);
						expr.ParseConditionalExpression();
						InnerExpressions.Add(expr);
					}
				}
			}
			else if(compilationUnit.NextToken.Equals(TokenKinds.IsKeyword) ||
				compilationUnit.NextToken.Equals(TokenKinds.AsKeyword))
			{
				// Requires a previous operand in InnerExpressions. That entry is marked as a type
				// test, and a type read later that is not a declaration has its identifiers
				// attached to it.
				IExpression operandExpression = InnerExpressions[InnerExpressions.Count - 1];
				addType(operandExpression, ExpressionType.TypeTestExpression);

				bool isTypeTest = compilationUnit.NextToken.Equals(TokenKinds.IsKeyword);
				compilationUnit.Step();

				// After is, a following not is skipped, but only when its token type passes
				// HasFlag with 1.
				int tokenType;
				if(isTypeTest)
				{ // "is not"
					tokenType = compilationUnit.NextToken.Type;
					if(Logger.HasFlag(ref tokenType, 1) &&
						EqualsIgnoreCase(compilationUnit.NextToken.OriginalValue, "not"))
					{
						compilationUnit.Step();
					}
				}

				bool isExpression = false;
				ParsedReturnType parsedType = new ParsedReturnType();
				if(isTypeTest)
				{
					IToken startToken = compilationUnit.NextToken;
					// For is, the tokens count as an expression when they are not a valid type,
					// when a valid type is followed by CloseParen, or when they start with a
					// Keyword2 token. In the expression case the stream is set back to startToken
					// so that the expression parse starts at the same token the type check started
					// at.
					isExpression = !parsedType.IsValidType(compilationUnit, true, false);
					if(!isExpression)
					{
						if(compilationUnit.NextToken.Equals(TokenKinds.CloseParen) ||
							startToken.Equals(TokenKinds.Keyword2))
						{
							isExpression = true;
						}
					}
					if(isExpression)
					{
						compilationUnit.SetStartToken(startToken);
					}
				}
				else
				{
					// After as, the operand is always parsed as a type.
					parsedType.Parse(compilationUnit, true, false);
				}

				if(isExpression)
				{
					ExpressionParser pattern = new ExpressionParser(compilationUnit, this);
					// A leading relational token, as in x is > 5, continues a relational chain on
					// the pattern child. Any other start is parsed as a conditional expression.
					if(IsArithmeticOperator(compilationUnit.NextToken) ||
						IsSignBeforeOperand(compilationUnit.NextToken, compilationUnit.LookUpToken(1)))
					{
						pattern.ParseAdditiveTail();
					}
					else
					{
						pattern.ParseConditionalExpression();
					}
					InnerExpressions.Add(pattern);
				}
				else
				{
					if(compilationUnit.NextToken.Equals(TokenKinds.OpenParen))
					{ // nullable type
						IToken followingToken = compilationUnit.LookUpToken(1);
						// OpenParen marks the type nullable and is consumed only when the token
						// after it is one of these operators or separators, or the word select.
						// Any other following token leaves the OpenParen in place.
						if(followingToken.Equals(TokenKinds.Colon) ||
							followingToken.Equals(TokenKinds.OpenBracket) ||
							followingToken.Equals(TokenKinds.OpenAngle) ||
							followingToken.Equals(TokenKinds.LessEqual) ||
							followingToken.Equals(TokenKinds.CloseAngle) ||
							followingToken.Equals(TokenKinds.GreaterEqual) ||
							followingToken.Equals(TokenKinds.EqualEqual) ||
							followingToken.Equals(TokenKinds.NotEqual) ||
							followingToken.Equals(TokenKinds.Ampersand2) ||
							followingToken.Equals(TokenKinds.Bar) ||
							followingToken.Equals(TokenKinds.OpenParen) ||
							followingToken.Equals(TokenKinds.Semicolon) ||
							followingToken.Equals(TokenKinds.Arrow2) ||
							followingToken.Equals(TokenKinds.Question) ||
							followingToken.Equals(TokenKinds.Arrow) ||
							EqualsIgnoreCase(followingToken.OriginalValue, "select"))
						{
							parsedType.IsNullable = true;
							bool success = compilationUnit.Step(TokenKinds.OpenParen);
						}
					}
					// An Arrow token after the type is handed to ParseArrayDimensions.
					if(compilationUnit.NextToken.Equals(TokenKinds.Arrow))
					{
						parsedType.ParseArrayDimensions(compilationUnit);
					}

					IToken nameToken = compilationUnit.NextToken;
					bool isDeclaration = false;
					if(isTypeTest)
					{ // pattern variable: 'obj is Type name'
						tokenType = nameToken.Type;
						// A name after is Type is declared as a pattern variable. Inside a query,
						// the words select, from, into, let, where, join, orderby, by and group
						// are left for the query clauses.
						if(Logger.HasFlag(ref tokenType, 1) &&
							(!IsInsideQuery(this) ||
							!EqualsIgnoreCase(nameToken.OriginalValue, "select") &&
							!EqualsIgnoreCase(nameToken.OriginalValue, "from") &&
							!EqualsIgnoreCase(nameToken.OriginalValue, "into") &&
							!EqualsIgnoreCase(nameToken.OriginalValue, "let") &&
							!EqualsIgnoreCase(nameToken.OriginalValue, "where") &&
							!EqualsIgnoreCase(nameToken.OriginalValue, "join") &&
							!EqualsIgnoreCase(nameToken.OriginalValue, "orderby") &&
							!EqualsIgnoreCase(nameToken.OriginalValue, "by") &&
							!EqualsIgnoreCase(nameToken.OriginalValue, "group")))
						{
							IStatement statement = FindEnclosingStatement();
							IRoutine routine = ParentMember as IRoutine;
							VariableDeclaration variable = new VariableDeclaration(compilationUnit, ParentMember, parsedType, statement);
							variable.ParseDeclarator();
							// The variable is registered on the enclosing statement first and only
							// falls back to the routine when no statement is found. If neither
							// exists, it is parsed but not added to any Variables list.
							if(statement != null)
							{
								((IRoutine)statement).Variables.Add(variable);
							}
							else if(routine != null)
							{
								routine.Variables.Add(variable);
							}
							compilationUnit.CurrentToken.UpdateEndOfRegion(region);
							isDeclaration = true;
						}
					}
					if(!isDeclaration)
					{
						((IDeclarationIdentifiers)parsedType).DeclarationIdentifiers.SetIdentifierParent(operandExpression);
						IdentifierCollection identifiers = parsedType.GetAllIdentifiers();
						operandExpression.Identifiers.AddRange(identifiers);
					}
				}

				// After the type or pattern is handled, parsing continues with ParseExpression for
				// anything that follows.
				ParseExpression();
			}
		}

		/// <summary>
		/// or and and are matched case-insensitively whatever the token type. not counts only when
		/// its type passes HasFlag with 1.
		/// </summary>
		internal bool IsLogicalOperator(IToken token)
		{
			int tokenType = token.Type;
			if(!EqualsIgnoreCase(token.OriginalValue, "or") &&
				!EqualsIgnoreCase(token.OriginalValue, "and") &&
				!(Logger.HasFlag(ref tokenType, 1) && EqualsIgnoreCase(token.OriginalValue, "not")))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Recognises only the four relational tokens &lt;, &lt;=, &gt; and &gt;=.
		/// </summary>
		internal static bool IsArithmeticOperator(IToken token)
		{
			if(token.Equals(TokenKinds.OpenAngle) ||
				token.Equals(TokenKinds.LessEqual) ||
				token.Equals(TokenKinds.CloseAngle) ||
				token.Equals(TokenKinds.GreaterEqual))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Looks one token ahead, so an identifier counts only when the following token is
		/// relational.
		/// </summary>
		internal bool IsSignBeforeOperand(IToken token, IToken followingToken)
		{
			if(token.Equals(TokenKinds.Identifier) &&
				IsArithmeticOperator(followingToken))
			{
				return true;
			}
			return false;
		}

		private void ParseMultiplicative()
		{
			ParseUnary();

			ParseMultiplicativeTail();
		}

		/// <summary>
		/// A ShiftLeft or ShiftRight token, or two adjacent CloseAngle tokens, is one shift
		/// operator. For a &gt;&gt; b, both &gt; tokens are consumed before b is parsed.
		/// </summary>
		private void ParseMultiplicativeTail()
		{
			if(compilationUnit.NextToken.Equals(TokenKinds.ShiftLeft))
			{
				bool success = compilationUnit.Step(TokenKinds.ShiftLeft);

				ParseUnary();

				ParseMultiplicativeTail();
			}
			else if(compilationUnit.NextToken.Equals(TokenKinds.ShiftRight))
			{
				bool success = compilationUnit.Step(TokenKinds.ShiftRight);

				ParseUnary();

				ParseMultiplicativeTail();
			}
			else if(compilationUnit.NextToken.Equals(TokenKinds.CloseAngle) &&
				compilationUnit.LookUpToken(1).Equals(TokenKinds.CloseAngle))
			{ // ">>"
				bool success = compilationUnit.Step(TokenKinds.CloseAngle);
				success = compilationUnit.Step(TokenKinds.CloseAngle);

				ParseUnary();

				ParseMultiplicativeTail();
			}
		}

		private void ParseUnary()
		{
			ParseAtom();

			ParseUnaryTail();
		}

		/// <summary>
		/// Repeats for each + or -, parsing a further atom each time, so a + b - c adds the
		/// children for b and c after a's.
		/// </summary>
		private void ParseUnaryTail()
		{
			if(compilationUnit.NextToken.Equals(TokenKinds.Plus))
			{
				bool success = compilationUnit.Step(TokenKinds.Plus);

				ParseAtom();

				ParseUnaryTail();
			}
			else if(compilationUnit.NextToken.Equals(TokenKinds.Minus))
			{
				bool success = compilationUnit.Step(TokenKinds.Minus);

				ParseAtom();

				ParseUnaryTail();
			}
		}

		/// <summary>
		/// Each atom becomes a child parser holding the prefix part, and the multiplicative tail
		/// then adds further siblings to this parser's InnerExpressions.
		/// </summary>
		private void ParseAtom()
		{
			ExpressionParser expr = new ExpressionParser(compilationUnit, this);
			expr.ParsePrefix();
			InnerExpressions.Add(expr);

			ParseSequenceTail();
		}

		private void ParseSequenceTail()
		{
			// Stops at EndMarker so an expression at the end of input ends the chain.
			if(compilationUnit.NextToken.Equals(TokenKinds.EndMarker))
			{
				return;
			}

			// Each *, / or % operand is added as a sibling in order, so a * b / c leaves three
			// children side by side rather than nested.
			if(compilationUnit.NextToken.Equals(TokenKinds.Asterisk))
			{
				bool success = compilationUnit.Step(TokenKinds.Asterisk);

				ExpressionParser expr = new ExpressionParser(compilationUnit, this);
				expr.ParsePrefix();
				InnerExpressions.Add(expr);

				ParseSequenceTail();
			}
			else if(compilationUnit.NextToken.Equals(TokenKinds.Slash))
			{
				bool success = compilationUnit.Step(TokenKinds.Slash);

				ExpressionParser expr = new ExpressionParser(compilationUnit, this);
				expr.ParsePrefix();
				InnerExpressions.Add(expr);

				ParseSequenceTail();
			}
			else if(compilationUnit.NextToken.Equals(TokenKinds.Percent))
			{
				bool success = compilationUnit.Step(TokenKinds.Percent);

				ExpressionParser expr = new ExpressionParser(compilationUnit, this);
				expr.ParsePrefix();
				InnerExpressions.Add(expr);

				ParseSequenceTail();
			}
		}
	}
}
