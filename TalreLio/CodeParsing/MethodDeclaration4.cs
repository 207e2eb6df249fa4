/*
 * Parses an anonymous method from a compilation unit's token stream into parameters and a
 * statement body. The constructor records the enclosing member, expression, anonymous method and
 * statement, and starts the region at the next token. ParseMethod must then run with the unit
 * positioned at the method's start, and it extends the region to the last token consumed.
 */
namespace CodeParsing
{
	using System;
	using TalreLio.CodeObjectModel.Reflection;

	internal sealed class MethodDeclaration4 : ParsedMemberBase
	{
		private IStatement statement;

		/// <summary>
		/// unit must be non-null because its project file and next token are read. A null
		/// parentMember leaves parentType unset.
		/// </summary>
		public MethodDeclaration4(ICompilationUnit unit, IMember parentMember, IStatement parentStatement, IExpression parentExpression, IAnonymousMethod parentAnonymousMethod)
		{
			if(null != parentMember)
			{
				this.parentType = parentMember.Parent;
			}
			this.parentExpression = parentExpression;
			this.parentAnonymousMethod = parentAnonymousMethod;
			this.CompilationUnitStore = unit;
			this.parentMember = parentMember;
			this.ProjectFileStore = unit.ProjectFile;
			this.RegionStore = unit.NextToken.Region;
			this.statement = parentStatement;
		}

		/// <summary>
		/// Every token group is optional and is consumed only when present: a leading keyword, a
		/// parameter list in punctuation, a lone parameter, then the operator pair.
		/// </summary>
		internal void ParseMethod()
		{
			if(CompilationUnitStore.NextToken.Equals(Token2.Keyword49))
			{
				CompilationUnitStore.Step(Token2.Keyword49);
			}
			if(CompilationUnitStore.NextToken.Equals(Token2.Punctuation2))
			{
				CompilationUnitStore.Step(Token2.Punctuation2);

				// The span is collapsed to zero width at the first token after the opening
				// punctuation, so it marks where the parameters begin.
				this.parameterSpan = CompilationUnitStore.NextToken.Region;
				this.parameterSpan.EndLine = this.parameterSpan.StartLine;
				this.parameterSpan.EndColumn = this.parameterSpan.StartColumn;
				this.parameterSpan.EndOffset = this.parameterSpan.StartOffset;

				if(!CompilationUnitStore.NextToken.Equals(Token2.Punctuation3))
				{
					this.Parameters = CompilationUnitStore.ParameterList(this);
				}
				CompilationUnitStore.Step(Token2.Punctuation3);
			}
			int tok = CompilationUnitStore.NextToken.Type;
			// A type-1 token followed by both operators is parsed as a single parameter without
			// punctuation.
			if(tok == 1)
			{
				if(CompilationUnitStore.LookUpToken(1).Equals(Token2.Operator10))
				{
					if(CompilationUnitStore.LookUpToken(2).Equals(Token2.Operator12))
					{
						ParameterDeclaration para = new ParameterDeclaration(CompilationUnitStore, this);
						para.Parse();
						Parameters.Add(para);
					}
				}
			}
			if(CompilationUnitStore.NextToken.Equals(Token2.Operator10))
			{
				if(CompilationUnitStore.LookUpToken(1).Equals(Token2.Operator12))
				{
					CompilationUnitStore.Step(Token2.Operator10);
					CompilationUnitStore.Step(Token2.Operator12);
				}
			}
			this.statementBlock = new ParsedStatement(this, CompilationUnitStore, this.statement);
			// A body that starts with this punctuation is parsed as a block. Anything else is
			// parsed as one expression wrapped in a new statement added to the block.
			if(CompilationUnitStore.NextToken.Equals(Token2.Punctuation0))
			{
				((ParsedStatement)statementBlock).ParseDeclaration();
			}
			else
			{
				ParsedStatement stats = new ParsedStatement(this, CompilationUnitStore, statementBlock as IStatement);
				ExpressionNode3 exps = new ExpressionNode3(CompilationUnitStore, stats);
				exps.ParseBlock();
				stats.Expressions.Add(exps);
				statementBlock.Statements.Add(stats);
			}

			CompilationUnitStore.CurrentToken.UpdateEndOfRegion(this.RegionStore);
		}
	}
}
