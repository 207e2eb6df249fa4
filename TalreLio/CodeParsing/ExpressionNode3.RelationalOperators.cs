/*
 * Parses the middle layers of a binary-operator expression by recursive descent: relational and
 * type-test chains, then shift, additive and multiplicative operators, down to primary operands.
 * Every operand becomes a child ExpressionNode3 appended in source order to this node's
 * InnerExpressions, so the node holds a flat operand list. The shown methods step over operator
 * tokens without recording which one matched. All methods share the CompilationUnit token cursor,
 * testing NextToken or LookUpToken before calling Step.
 */
using System;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	internal sealed partial class ExpressionNode3 : ExpressionBase
	{
		/// <summary>
		/// After each of the four comparison tokens it parses a shift expression and recurses for
		/// the next operator, so a chain of two comparisons adds three operands. When no operator
		/// or keyword matches, it returns without consuming a token.
		/// </summary>
		private void ParseRelationalExpression()
		{
			if (CompilationUnit.NextToken.Equals(Token2.Operator11))
			{
				bool stepped = CompilationUnit.Step(Token2.Operator11);
				ParseShiftExpression();
				ParseRelationalExpression();
			}
			else
			{
				if (CompilationUnit.NextToken.Equals(Token2.Operator12))
				{
					bool stepped = CompilationUnit.Step(Token2.Operator12);
					ParseShiftExpression();
					ParseRelationalExpression();
				}
				else
				{
					if (CompilationUnit.NextToken.Equals(Token2.Operator22))
					{
						bool stepped = CompilationUnit.Step(Token2.Operator22);
						ParseShiftExpression();
						ParseRelationalExpression();
					}
					else
					{
						if (CompilationUnit.NextToken.Equals(Token2.Operator23))
						{
							bool stepped = CompilationUnit.Step(Token2.Operator23);
							ParseShiftExpression();
							ParseRelationalExpression();
						}
						else
						{
							if (CompilationUnit.NextToken.Equals(Token2.Keyword3) || CompilationUnit.NextToken.Equals(Token2.Keyword2))
							{
								// Precondition: InnerExpressions must already hold the left
								// operand. Its last entry is wrapped as a Relational expression
								// before the type is read.
								IExpression leftExpression = InnerExpressions[InnerExpressions.Count - 1];
								WrapExpression(leftExpression, ExpressionType.Relational);
								// Keyword3 takes the type-test path, which may fall back to a
								// block or declare a variable. Keyword2 only parses a plain type
								// name.
								bool isTypeTest = CompilationUnit.NextToken.Equals(Token2.Keyword3);
								CompilationUnit.Step();
								bool parseAsBlock = false;
								IReturnType returnType = new ReturnTypeParser();
								if (isTypeTest)
								{
									IToken typeStart = CompilationUnit.NextToken;
									// Block parsing is chosen when TryParseType fails, when the
									// type is followed by Punctuation6, or when it began with
									// Operator35. SetStartToken(typeStart) then points parsing
									// back at the token after the keyword.
									parseAsBlock = !((ReturnTypeParser)returnType).TryParseType(CompilationUnit, true, false);
									if (!parseAsBlock)
									{
										if (CompilationUnit.NextToken.Equals(Token2.Punctuation6) || typeStart.Equals(Token2.Operator35))
										{
											parseAsBlock = true;
										}
									}
									if (parseAsBlock)
									{
										CompilationUnit.SetStartToken(typeStart);
									}
								}
								else
								{
									((ReturnTypeParser)returnType).ParseTypeName(CompilationUnit, true, false);
								}
								if (parseAsBlock)
								{
									// In block mode the parsed block is added as a child operand
									// in place of type identifiers.
									ExpressionNode3 blockExpression = new ExpressionNode3(CompilationUnit, this);
									blockExpression.ParseBlock();
									InnerExpressions.Add(blockExpression);
								}
								else
								{
									// Operator13 after the type is taken as a nullable marker only
									// when the token after it is one of the listed followers or
									// the word "select". Otherwise it stays in the stream for the
									// caller.
									if (CompilationUnit.NextToken.Equals(Token2.Operator13))
									{
										if (CompilationUnit.LookUpToken(1).Equals(Token2.Punctuation3)
											|| CompilationUnit.LookUpToken(1).Equals(Token2.Punctuation7)
											|| CompilationUnit.LookUpToken(1).Equals(Token2.Operator11)
											|| CompilationUnit.LookUpToken(1).Equals(Token2.Operator22)
											|| CompilationUnit.LookUpToken(1).Equals(Token2.Operator12)
											|| CompilationUnit.LookUpToken(1).Equals(Token2.Operator23)
											|| CompilationUnit.LookUpToken(1).Equals(Token2.Operator20)
											|| CompilationUnit.LookUpToken(1).Equals(Token2.Operator21)
											|| CompilationUnit.LookUpToken(1).Equals(Token2.Operator17)
											|| CompilationUnit.LookUpToken(1).Equals(Token2.Operator16)
											|| CompilationUnit.LookUpToken(1).Equals(Token2.Operator13)
											|| CompilationUnit.LookUpToken(1).Equals(Token2.Punctuation9)
											|| CompilationUnit.LookUpToken(1).Equals(Token2.Punctuation8)
											|| CompilationUnit.LookUpToken(1).Equals(Token2.Operator36)
											|| CompilationUnit.LookUpToken(1).Equals(Token2.Punctuation4)
											|| IsSameName(CompilationUnit.LookUpToken(1).OriginalValue, "select"))
										{
											returnType.IsNullable = true;
											bool stepped = CompilationUnit.Step(Token2.Operator13);
										}
									}
									// A Punctuation4 after the type begins an array-rank suffix.
									if (CompilationUnit.NextToken.Equals(Token2.Punctuation4))
									{
										((ReturnTypeParser)returnType).ParseArrayRank(CompilationUnit);
									}
									IToken nameToken = CompilationUnit.NextToken;
									bool variableDeclared = false;
									if (isTypeTest)
									{
										int tokenType = nameToken.Type;
										// After a type test, only a name token of type 1 can
										// declare a variable. Inside a query expression, the query
										// keywords are excluded, so in "x is T select x" the word
										// select continues the query.
										if (tokenType == 1)
										{
											if (!IsInQueryExpression(this) || !IsSameName(nameToken.OriginalValue, "select") && !IsSameName(nameToken.OriginalValue, "from") && !IsSameName(nameToken.OriginalValue, "into") && !IsSameName(nameToken.OriginalValue, "let") && !IsSameName(nameToken.OriginalValue, "where") && !IsSameName(nameToken.OriginalValue, "join") && !IsSameName(nameToken.OriginalValue, "orderby") && !IsSameName(nameToken.OriginalValue, "by") && !IsSameName(nameToken.OriginalValue, "group"))
											{
												IStatement enclosingStatement = GetEnclosingStatement();
												IRoutine routine = ParentMember as IRoutine;
												VariableDeclaration3 variable = new VariableDeclaration3(CompilationUnit, ParentMember, returnType, enclosingStatement);
												variable.ParseDeclaration();
												// The variable is registered on the enclosing
												// statement if there is one, otherwise on the
												// routine. If there is neither, it is parsed but not
												// registered.
												if (enclosingStatement != null)
												{
													enclosingStatement.Variables.Add(variable);
												}
												else
												{
													if (routine != null)
													{
														routine.Variables.Add(variable);
													}
												}
												// Extends this node's SourceRegion to cover the
												// declared name.
												CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
												variableDeclared = true;
											}
										}
									}
									// Without a declaration, the type's identifiers are attached
									// to the left operand, so references to the type stay
									// reachable from it.
									if (!variableDeclared)
									{
										returnType.DeclarationIdentifiers.SetIdentifierParent(leftExpression);
										IdentifierCollection identifiers = returnType.GetAllIdentifiers();
										leftExpression.Identifiers.AddRange(identifiers);
									}
								}
								ParseUnaryExpression();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Shift binds looser than additive, so each side is a whole additive expression.
		/// </summary>
		private void ParseShiftExpression()
		{
			ParseAdditiveExpression();
			ParseShiftOperators();
		}

		/// <summary>
		/// Besides Operator18 and Operator19, two adjacent Operator12 tokens count as one shift
		/// operator. A single Operator12 is left alone so ParseRelationalExpression can read it as
		/// a comparison.
		/// </summary>
		private void ParseShiftOperators()
		{
			if (CompilationUnit.NextToken.Equals(Token2.Operator18))
			{
				bool stepped = CompilationUnit.Step(Token2.Operator18);
				ParseAdditiveExpression();
				ParseShiftOperators();
				return;
			}
			if (CompilationUnit.NextToken.Equals(Token2.Operator19))
			{
				bool stepped = CompilationUnit.Step(Token2.Operator19);
				ParseAdditiveExpression();
				ParseShiftOperators();
				return;
			}
			if (CompilationUnit.NextToken.Equals(Token2.Operator12))
			{
				if (CompilationUnit.LookUpToken(1).Equals(Token2.Operator12))
				{
					bool firstStepped = CompilationUnit.Step(Token2.Operator12);
					bool secondStepped = CompilationUnit.Step(Token2.Operator12);
					ParseAdditiveExpression();
					ParseShiftOperators();
				}
			}
		}

		/// <summary>
		/// Parses the first operand and any following Operator0 or Operator1 terms.
		/// </summary>
		private void ParseAdditiveExpression()
		{
			ParseOperand();
			ParseAdditiveOperators();
		}

		/// <summary>
		/// Tail recursion handles chains. For three operands joined by Operator0 then Operator1, it
		/// recurses twice and stops when neither token follows.
		/// </summary>
		private void ParseAdditiveOperators()
		{
			if (CompilationUnit.NextToken.Equals(Token2.Operator0))
			{
				bool stepped = CompilationUnit.Step(Token2.Operator0);
				ParseOperand();
				ParseAdditiveOperators();
				return;
			}
			if (CompilationUnit.NextToken.Equals(Token2.Operator1))
			{
				bool stepped = CompilationUnit.Step(Token2.Operator1);
				ParseOperand();
				ParseAdditiveOperators();
			}
		}

		/// <summary>
		/// Because multiplicative operators are consumed here, they bind tighter than additive
		/// ones. For a Operator0 b Operator2 c, the operands a, b and c are appended flat in that
		/// order.
		/// </summary>
		private void ParseOperand()
		{
			ExpressionNode3 operand = new ExpressionNode3(CompilationUnit, this);
			operand.ParsePrimary();
			InnerExpressions.Add(operand);
			ParseMultiplicativeOperators();
		}

		/// <summary>
		/// Operator2, Operator3 and Operator4 each step over the operator, add one more primary
		/// child and recurse.
		/// </summary>
		private void ParseMultiplicativeOperators()
		{
			// A server-tag close (Operator38) ends the multiplicative chain before any operator is
			// examined.
			if (CompilationUnit.NextToken.Equals(Token2.Operator38))
			{
				return;
			}
			if (CompilationUnit.NextToken.Equals(Token2.Operator2))
			{
				bool stepped = CompilationUnit.Step(Token2.Operator2);
				ExpressionNode3 operand = new ExpressionNode3(CompilationUnit, this);
				operand.ParsePrimary();
				InnerExpressions.Add(operand);
				ParseMultiplicativeOperators();
				return;
			}
			if (CompilationUnit.NextToken.Equals(Token2.Operator3))
			{
				bool stepped = CompilationUnit.Step(Token2.Operator3);
				ExpressionNode3 operand = new ExpressionNode3(CompilationUnit, this);
				operand.ParsePrimary();
				InnerExpressions.Add(operand);
				ParseMultiplicativeOperators();
				return;
			}
			if (CompilationUnit.NextToken.Equals(Token2.Operator4))
			{
				bool stepped = CompilationUnit.Step(Token2.Operator4);
				ExpressionNode3 operand = new ExpressionNode3(CompilationUnit, this);
				operand.ParsePrimary();
				InnerExpressions.Add(operand);
				ParseMultiplicativeOperators();
			}
		}
	}
}
