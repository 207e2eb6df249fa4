/*
 * Parses an anonymous method or lambda in order: an optional Delegate keyword, then either a
 * parameter list started by an Identifier-kind token and closed by Colon, or a lone parameter when
 * an identifier is followed by Plus and CloseAngle. The Plus and CloseAngle pair is consumed next,
 * then the body. A body that starts with a keyword is parsed as a statement. Otherwise, one
 * conditional expression is wrapped in a statement inside the block. The region starts at the
 * first token and is stretched to the last one consumed.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
	/// <summary>
	/// Parses an anonymous method or lambda.
	/// </summary>
	internal sealed class MethodParser : AnonymousMethod
	{
		/// <summary>
		/// Passed on to the body's StatementParser2 as its enclosing statement.
		/// </summary>
		private IStatement parentStatement;

		public MethodParser(ICompilationUnit compilationUnit, IMember parent, IStatement parentStatement,
			IExpression parentExpression, IAnonymousMethod parentAnonymousMethod)
		{
			// With no member, parentNode stays unset; otherwise it takes the member's parent.
			if (parent != null)
			{
				parentNode = parent.Parent;
			}

			this.parentExpression = parentExpression;
			this.parentAnonymousMethod = parentAnonymousMethod;
			this.compilationUnit = compilationUnit;
			parentMember = parent;
			mSourceFile = compilationUnit.ProjectFile;
			region = this.compilationUnit.NextToken.Region;
			this.parentStatement = parentStatement;
		}

		/// <summary>
		/// Parses the parameters and the body.
		/// </summary>
		internal void Parse()
		{
			if (compilationUnit.NextToken.Equals(TokenKinds.Delegate))
			{
				bool stepResult = compilationUnit.Step(TokenKinds.Delegate);
			}

			if (compilationUnit.NextToken.Equals(TokenKinds.Identifier))
			{
				bool stepResult = compilationUnit.Step(TokenKinds.Identifier);

				// The parameter region is collapsed to a zero-length span at the start of the
				// token after the opener, marking where the list begins even when it is empty.
				ParameterRegionValue = compilationUnit.NextToken.Region;

				ParameterRegionValue.EndLine = ParameterRegionValue.StartLine;
				ParameterRegionValue.EndColumn = ParameterRegionValue.StartColumn;
				ParameterRegionValue.EndOffset = ParameterRegionValue.StartOffset;

				// An immediate Colon means no parameters, so ParameterList is skipped and
				// Parameters keeps whatever value it already had.
				if (!compilationUnit.NextToken.Equals(TokenKinds.Colon))
				{
					Parameters = compilationUnit.ParameterList(this);
				}

				bool parseResult = compilationUnit.Step(TokenKinds.Colon);
			}

			if (compilationUnit.NextToken.Type == TokenType.Identifier)
			{
				// Three-token lookahead: only an identifier followed by Plus and then CloseAngle
				// is read as a single parameter without a list.
				if (compilationUnit.LookUpToken(1).Equals(TokenKinds.Plus))
				{
					if (compilationUnit.LookUpToken(2).Equals(TokenKinds.CloseAngle))
					{
						ParameterParser parameter = new ParameterParser(compilationUnit, this);

						parameter.ParseParameter();

						Parameters.Add(parameter);
					}
				}
			}

			if (compilationUnit.NextToken.Equals(TokenKinds.Plus))
			{
				if (compilationUnit.LookUpToken(1).Equals(TokenKinds.CloseAngle))
				{
					bool stepResult = compilationUnit.Step(TokenKinds.Plus);

					stepResult = compilationUnit.Step(TokenKinds.CloseAngle);
				}
			}

			BlockValue = new StatementParser2(this, compilationUnit, parentStatement);

			if (compilationUnit.NextToken.Equals(TokenKinds.Keyword))
			{
				((StatementParser2)BlockValue).ParseStatementCore();
			}
			else
			{
				// For an expression body, the block gets one statement holding one parsed
				// conditional expression, with the statement's parent set to the block.
				StatementParser2 statement = new StatementParser2(this, compilationUnit, BlockValue as IStatement);
				ExpressionParser expression = new ExpressionParser(compilationUnit, statement);
				expression.ParseConditionalExpression();
				statement.Expressions.Add(expression);
				((IBlockContent)BlockValue).Statements.Add(statement);
			}

			compilationUnit.CurrentToken.UpdateEndOfRegion(region);
		}
	}
}
