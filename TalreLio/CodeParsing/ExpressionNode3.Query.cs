/*
 * Parses the clauses of a query expression and turns each one into a named query method call
 * through translateQuery, using anonymous-method nodes whose bodies are the parsed clause
 * expressions. Each clause method expects the clause keyword as the next token on entry: it
 * records that token's region, steps past it, and parses the operands in order. ValueObject holds
 * the current range variable and must be an IVariable, or a ParserException is thrown. Most
 * clauses then pass on a temporary variable made from it, while 'into' replaces ValueObject with a
 * new variable and continues parsing the query.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	internal sealed partial class ExpressionNode3 : ExpressionBase
	{
		/// <summary>
		/// Parses the final projection and calls translateQuery with "Select", passing the range
		/// variable as both variables and no temporary variable.
		/// </summary>
		private void ParseSelectClause2()
		{
			IRegion region = CompilationUnit.NextToken.Region;
			CompilationUnit.Step();
			ExpressionNode3 expr = new ExpressionNode3(CompilationUnit, this);
			expr.ParseBlock();
			IExpression expressionLamda = new ExpressionNode3(CompilationUnit, this);
			expressionLamda.ExpressionType = ExpressionType.AnonymousMethod;

			if (ValueObject is IVariable)
			{
				BindSingleArgument((IVariable)ValueObject, expressionLamda, expr);

				translateQuery((IVariable)ValueObject, (IVariable)ValueObject, region, "Select", true, new IExpression[] { expressionLamda });
			}
			else
				throw new ParserException("error: invalid query 'select' clause", CompilationUnit);
		}

		/// <summary>
		/// Handles the element-then-key form: for "group p.Name by p.Age", expr1 is p.Name and
		/// expr2 is p.Age.
		/// </summary>
		internal void ParseGroupClause()
		{
			IRegion region = CompilationUnit.NextToken.Region;
			CompilationUnit.Step();
			ExpressionNode3 expr1 = new ExpressionNode3(CompilationUnit, this);
			expr1.ParseBlock();
			// Skips the token between the two expressions without checking what it is.
			CompilationUnit.Step();
			ExpressionNode3 expr2 = new ExpressionNode3(CompilationUnit, this);
			expr2.ParseBlock();
			IExpression expressionLambda1 = new ExpressionNode3(CompilationUnit, this);
			expressionLambda1.ExpressionType = ExpressionType.AnonymousMethod;
			IExpression expressionLambda2 = new ExpressionNode3(CompilationUnit, this);
			expressionLambda2.ExpressionType = ExpressionType.AnonymousMethod;

			if (ValueObject is IVariable)
			{
				// The lambdas are crossed on purpose: the first GroupBy argument gets the key
				// (expr2) and the second gets the element (expr1).
				BindSingleArgument((IVariable)ValueObject, expressionLambda1, expr2);
				BindSingleArgument((IVariable)ValueObject, expressionLambda2, expr1);

				translateQuery((IVariable)ValueObject, (IVariable)ValueObject, region, "GroupBy", true, new IExpression[] { expressionLambda1, expressionLambda2 });
			}
			else
				throw new ParserException("error: invalid query 'group' clause", CompilationUnit);
		}

		internal void ParseLetClause()
		{
			IRegion region = CompilationUnit.NextToken.Region;
			CompilationUnit.Step();
			IVariable letvar = null;
			// Declares the new variable from the text after the keyword, with a type left to be
			// inferred.
			IStatement statement = CreateVariableBlock(new ReturnTypeParser(), out letvar);

			if (ValueObject is IVariable)
			{
				// The lambda is parented to the range variable's query expression, not to this
				// node.
				IExpression expressionLambda = new ExpressionNode3(CompilationUnit, ((IVariable)ValueObject).QueryExpression);
				expressionLambda.ExpressionType = ExpressionType.AnonymousMethod;
				// The Select body pairs the old range variable with the new one so both stay in
				// scope in later clauses.
				IExpression expr = BuildVariablePairExpression((IVariable)ValueObject, letvar);
				BindSingleArgument((IVariable)ValueObject, expressionLambda, expr);

				IVariable var = CreateTemporaryVariable((IVariable)ValueObject);
				translateQuery(var, (IVariable)ValueObject, region, "Select", new IExpression[] { expressionLambda });
			}
			else
				throw new ParserException("error: invalid query 'let' clause", CompilationUnit);
		}

		internal void ParseWhereClause()
		{
			IRegion region = CompilationUnit.NextToken.Region;
			CompilationUnit.Step();
			ExpressionNode3 expr = new ExpressionNode3(CompilationUnit, this);
			expr.ParseBlock();

			if (ValueObject is IVariable)
			{
				IExpression expressionLambda = new ExpressionNode3(CompilationUnit, ((IVariable)ValueObject).QueryExpression);
				expressionLambda.ExpressionType = ExpressionType.AnonymousMethod;
				BindSingleArgument((IVariable)ValueObject, expressionLambda, expr);

				IVariable var = CreateTemporaryVariable((IVariable)ValueObject);
				translateQuery(var, (IVariable)ValueObject, region, "Where", new IExpression[] { expressionLambda });
			}
			else
				throw new ParserException("error: invalid query 'where' clause", CompilationUnit);
		}

		/// <summary>
		/// Join arguments passed on, in order: inner source, outer key lambda, inner key lambda,
		/// result lambda.
		/// </summary>
		internal void ParseJoinClause()
		{
			IRegion region = CompilationUnit.NextToken.Region;
			CompilationUnit.Step();
			IReturnType rt = null;

			// When the next token has type 1 and the token after it is Keyword17, no type name is
			// parsed and an empty ReturnTypeParser is used.
			if ((CompilationUnit.NextToken.Type == 1 && CompilationUnit.LookUpToken(1).Equals(Token2.Keyword17)))
				rt = new ReturnTypeParser();
			else
			{
				rt = new ReturnTypeParser();
				((ReturnTypeParser)rt).ParseTypeName(CompilationUnit);
			}

			IVariable joinvar = null;
			IStatement statement = CreateVariableBlock(rt, out joinvar);
			CompilationUnit.Step();
			ExpressionNode3 expr1 = new ExpressionNode3(CompilationUnit, this);
			expr1.ParseBlock();
			CompilationUnit.Step();
			ExpressionNode3 expr2 = new ExpressionNode3(CompilationUnit, this);
			expr2.ParseBlock();
			IVariable querygroupvar = null;

			// An 'into' is consumed only when a type-1 token follows it. The group variable's
			// initializer is the join source.
			if (IsSameName(CompilationUnit.NextToken.OriginalValue, "into"))
			{
				if (CompilationUnit.LookUpToken(1).Type == 1)
				{
					CompilationUnit.Step();
					IStatement groupstatement = CreateVariableBlock(new ReturnTypeParser(), out querygroupvar);
					querygroupvar.InitExpression = joinvar.QueryExpression;
				}
			}

			if (ValueObject is IVariable)
			{
				IVariable varRef = (IVariable)ValueObject;
				ExpressionNode3 selectExpr = null;
				IToken token = CompilationUnit.NextToken;
				string value = token.OriginalValue;

				// A select directly after the join is parsed here, so its expression becomes the
				// result body in place of the variable pair.
				if (token.Type == 1 && IsSameName(value, "select"))
				{
					CompilationUnit.Step();
					selectExpr = new ExpressionNode3(CompilationUnit, this);
					selectExpr.ParseBlock();
				}

				// Lambdas are parented to this node when a select was read, otherwise to the range
				// variable's query expression.
				IExpression expression1Lambda = new ExpressionNode3(CompilationUnit, (selectExpr != null ? this : varRef.QueryExpression));
				expression1Lambda.ExpressionType = ExpressionType.AnonymousMethod;
				IExpression expression2Lambda = new ExpressionNode3(CompilationUnit, (selectExpr != null ? this : varRef.QueryExpression));
				expression2Lambda.ExpressionType = ExpressionType.AnonymousMethod;
				IExpression expression3Lambda = new ExpressionNode3(CompilationUnit, (selectExpr != null ? this : varRef.QueryExpression));
				expression3Lambda.ExpressionType = ExpressionType.AnonymousMethod;
				IExpression expr = BuildVariablePairExpression(varRef, (querygroupvar != null ? querygroupvar : joinvar));
				
				BindSingleArgument(varRef, expression1Lambda, expr1);
				BindSingleArgument(joinvar, expression2Lambda, expr2);
				// The result lambda takes two parameters, the range variable and either the group
				// variable or the join variable.
				BindTwoArguments(varRef, (querygroupvar != null ? querygroupvar : joinvar), expression3Lambda, selectExpr != null ? selectExpr : expr);

				// Without 'into' the call is Join, with it GroupJoin. The bool passed is true only
				// when a select was consumed.
				if (querygroupvar == null)
				{
					IVariable var = CreateTemporaryVariable(varRef);
					translateQuery(var, varRef, region, "Join", selectExpr != null, new IExpression[] { joinvar.QueryExpression, expression1Lambda, expression2Lambda, expression3Lambda });
				}
				else
				{
					IVariable var = CreateTemporaryVariable(varRef);
					translateQuery(var, varRef, region, "GroupJoin", selectExpr != null, new IExpression[] { joinvar.QueryExpression, expression1Lambda, expression2Lambda, expression3Lambda });
				}

				// An 'into' after the consumed select starts a query continuation.
				if (selectExpr != null)
				{
					token = CompilationUnit.NextToken;
					value = token.OriginalValue;

					if (token.Type == 1 && IsSameName(value, "into"))
						ParseIntoClause();
				}
			}
			else
				throw new ParserException("error: invalid query 'join' clause", CompilationUnit);
		}

		/// <summary>
		/// For "orderby a, b descending", a yields OrderBy and b yields ThenByDescending.
		/// </summary>
		internal void ParseOrderByClause()
		{
			IRegion region = CompilationUnit.NextToken.Region;
			CompilationUnit.Step();
			ExpressionNode3 expr = new ExpressionNode3(CompilationUnit, this);
			expr.ParseBlock();
			bool isDescendem = false;
			IToken token = CompilationUnit.NextToken;

			if (IsSameName(token.OriginalValue, "ascending") || IsSameName(token.OriginalValue, "descending"))
			{
				if (IsSameName(token.OriginalValue, "descending"))
					isDescendem = true;

				CompilationUnit.Step();
			}

			if (ValueObject is IVariable)
			{
				IExpression expressionLambda = new ExpressionNode3(CompilationUnit, ((IVariable)ValueObject).QueryExpression);
				expressionLambda.ExpressionType = ExpressionType.AnonymousMethod;
				BindSingleArgument((IVariable)ValueObject, expressionLambda, expr);

				IVariable var = CreateTemporaryVariable((IVariable)ValueObject);
				translateQuery(var, (IVariable)ValueObject, region, isDescendem ? "OrderByDescending" : "OrderBy", new IExpression[] { expressionLambda });
			}
			else
				throw new ParserException("error: invalid query 'orderby' clause", CompilationUnit);

			// Each further key follows a Punctuation7 separator. The loop also stops at a type-15
			// token.
			while (CompilationUnit.NextToken.Equals(Token2.Punctuation7) && CompilationUnit.NextToken.Type != 15)
			{
				CompilationUnit.Step(Token2.Punctuation7);
				ParseThenByClause();
			}
		}

		/// <summary>
		/// Unlike the other clause methods, this one has no keyword to step past, because the
		/// caller has already consumed the separator.
		/// </summary>
		private void ParseThenByClause()
		{
			IRegion region = CompilationUnit.NextToken.Region;
			ExpressionNode3 expr = new ExpressionNode3(CompilationUnit, this);
			expr.ParseBlock();
			bool isDescendem = false;
			IToken token = CompilationUnit.NextToken;

			if (IsSameName(token.OriginalValue, "ascending") || IsSameName(token.OriginalValue, "descending"))
			{
				if (IsSameName(token.OriginalValue, "descending"))
					isDescendem = true;

				CompilationUnit.Step();
			}

			if (ValueObject is IVariable)
			{
				IExpression expressionLambda = new ExpressionNode3(CompilationUnit, ((IVariable)ValueObject).QueryExpression);
				expressionLambda.ExpressionType = ExpressionType.AnonymousMethod;
				BindSingleArgument((IVariable)ValueObject, expressionLambda, expr);

				IVariable var = CreateTemporaryVariable((IVariable)ValueObject);
				translateQuery(var, (IVariable)ValueObject, region, isDescendem ? "ThenByDescending" : "ThenBy", new IExpression[] { expressionLambda });
			}
			else
				throw new ParserException("error: invalid query 'thenby' clause", CompilationUnit);
		}

		/// <summary>
		/// Skips every token between Punctuation2 and Punctuation3, one optional Punctuation7 after
		/// each, and keeps none of them. The only lasting effect is ExpressionKind.
		/// </summary>
		internal void ParseParenthesizedList()
		{
			ExpressionKind = ExpressionType.Query;
			CompilationUnit.Step(Token2.Punctuation2);

			while (!CompilationUnit.NextToken.Equals(Token2.Punctuation3) && CompilationUnit.NextToken.Type != 15)
			{
				CompilationUnit.Step();

				if (CompilationUnit.NextToken.Equals(Token2.Punctuation7))
					CompilationUnit.Step(Token2.Punctuation7);
			}

			CompilationUnit.Step(Token2.Punctuation3);
		}

		/// <summary>
		/// Looks ahead without consuming anything. For "( a , b )" with type-1 names: pos 1 is a,
		/// the separator moves pos to 3, b moves it to 4, the loop sees Punctuation3 and true is
		/// returned.
		/// </summary>
		private bool IsLambdaAhead()
		{
			if (!CompilationUnit.NextToken.Equals(Token2.Punctuation2))
				return false;

			int pos = 1;

			while (!CompilationUnit.LookUpToken(pos).Equals(Token2.Punctuation3) && CompilationUnit.LookUpToken(pos).Type != 15)
			{
				int type = CompilationUnit.LookUpToken(pos).Type;

				// Any token type outside this set inside the parentheses means a lambda parameter
				// list is not ahead.
				if (type != 2 &&
					type != 1 &&
					type != 5 &&
					type != 6 &&
					type != 13 &&
					type != 11 &&
					type != 7 &&
					type != 8 &&
					type != 9 &&
					type != 10 &&
					type != 12)
					return false;

				pos++;

				if (CompilationUnit.LookUpToken(pos).Equals(Token2.Punctuation7))
					pos++;
			}

			// Reaching a type-15 token before Punctuation3 gives false.
			if (!CompilationUnit.LookUpToken(pos).Equals(Token2.Punctuation3))
				return false;

			return true;
		}

		/// <summary>
		/// Steps past 'into' and wraps the current query. The new variable's query expression is
		/// the wrapped node, so WrapExpression must run before InnerExpressions[0] is read.
		/// </summary>
		private void ParseIntoClause()
		{
			CompilationUnit.Step();
			WrapExpression(ExpressionType.IntoQueryExpression);
			IVariable letvar = null;
			IStatement statement = CreateVariableBlock(new ReturnTypeParser(), out letvar);
			letvar.QueryExpression = InnerExpressions[0];
			InnerExpressions.Clear();
			// The new variable becomes the range variable and sets the result type for the clauses
			// parsed by the continuation.
			ValueObject = letvar;
			ReturnTypeRef = letvar.ReturnType;
			ParseQueryContinuation();
		}

		/// <summary>
		/// Walks up the chain of expression parents and returns true at the first
		/// IntoQueryExpression ancestor.
		/// </summary>
		private bool IsInQueryExpression(IExpression expr)
		{
			IExpression firstParent = expr;
			IVariable parentvariable = null;

			// The loop ends when a parent is not an expression. If that parent is a variable with
			// a query expression, the result is true.
			for (; firstParent != null && firstParent.Parent != null; firstParent = firstParent.Parent as IExpression)
			{
				if (firstParent.Parent is IExpression)
					if (((IExpression)firstParent.Parent).ExpressionType == ExpressionType.IntoQueryExpression)
						return true;

				parentvariable = firstParent.Parent as IVariable;
			}

			if (parentvariable != null)
				if (parentvariable.QueryExpression != null)
					return true;

			return false;
		}
	}
}
