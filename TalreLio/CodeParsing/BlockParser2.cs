/*
 * Reads a method body from the compilation unit's token stream into the ParsedStatement it was
 * given, filling that object's regions, Statements and Expressions. ParseBody steps past the
 * opening tokens and hands one construct to ParseStatementBlock. It then steps past Punctuation3
 * and parses what follows with a new ParsedStatement. ParseStatementBlock decides between a
 * variable declaration and an expression. It looks at the next token and up to two lookahead
 * tokens. Declarations are read with ReturnTypeParser and ParseVariableDeclarators, and
 * expressions with ExpressionNode3. Every sub-parser reads from the shared unit, so each one
 * starts where the previous one stopped.
 */
namespace CodeParsing
{
	using TalreLio.CodeObjectModel.Reflection;
	
	sealed class BlockParser2
	{
		/// <summary>
		/// Receives every region, statement and expression found here, and is passed as the parent
		/// to each parser created below.
		/// </summary>
		private ParsedStatement _method;
		/// <summary>
		/// Shared token source; its position moves as sub-parsers read, so the order of calls fixes
		/// what each one sees.
		/// </summary>
		private ICompilationUnit _unit;
		
		public BlockParser2(ICompilationUnit unit, ParsedStatement method)
		{
			_unit   = unit;
			_method = method;
		}

		internal void ParseBody() 
		{
			// StartRegion gets its own clone of Region, so the two can be given different end
			// positions below.
			_method.StartRegion = _method.Region.Clone();

			bool hasNext  = _unit.Step(Token2.Keyword73);
			bool hasNext2 = _unit.Step(Token2.Punctuation2);

			ParseStatementBlock();

			// Region ends at the token that is next before Punctuation3 is stepped, while
			// StartRegion ends at the current token after that step.
			_unit.NextToken.UpdateEndOfRegion(_method.Region);

			bool hasNext3 = _unit.Step(Token2.Punctuation3);

			_unit.CurrentToken.UpdateEndOfRegion(_method.StartRegion);

			// The statement after the block shares this unit and parent, so it begins at the token
			// following Punctuation3.
			ParsedStatement statementParser = new ParsedStatement(_method.Member, _unit, _method);
			statementParser.ParseStatement();

			_method.Statements.Add(statementParser);

			_method.Region.EndLine    = statementParser.Region.EndLine;
			_method.Region.EndColumn  = statementParser.Region.EndColumn;
			_method.Region.EndOffset  = statementParser.Region.EndOffset;
			_method.EndRegion = _unit.CurrentToken.Region.Clone();
		}

		private void ParseStatementBlock()
		{
			// Keeps the construct's first token; later branches pass it to SetStartToken after
			// lookahead has consumed tokens.
			IToken token = _unit.NextToken;

			// A type keyword is read as a declaration; when Punctuation6 follows, only an
			// expression is parsed.
			if (_unit.NextToken.Type == TokenKind.Keyword) {
				if (_unit.Analyzer.Keywords.IsType((int)_unit.NextToken.Value)) {
					if (_unit.LookUpToken(1).Equals(Token2.Punctuation6)) {
						ExpressionNode3 expressionParser = new ExpressionNode3(_unit, _method);
						expressionParser.ParseBlock();
						_method.Expressions.Add(expressionParser);
						return;
					}

					// The region is taken before ParseTypeName advances, so the declaration's
					// region begins at the type keyword.
					IRegion region = _unit.NextToken.Region;
					ReturnTypeParser returnTypeParser = new ReturnTypeParser();
					returnTypeParser.ParseTypeName(_unit);

					ParsedStatement statementParser = new ParsedStatement(_method.Member, _unit, _method);
					statementParser.ParseVariableDeclarators(region, returnTypeParser);
				
					_method.Statements.Add(statementParser);        // <int> <x> = 5;
				} else if (_unit.NextToken.Equals(Token2.Keyword52)) {
					IRegion region = _unit.NextToken.Region;
					ReturnTypeParser returnTypeParser = new ReturnTypeParser();
					returnTypeParser.ParseTypeName(_unit, true, false);

					ParsedStatement statementParser = new ParsedStatement(_method.Member, _unit, _method);
					statementParser.ParseVariableDeclarators(region, returnTypeParser);
					
					_method.Statements.Add(statementParser);
				} else {
					ExpressionNode3 expressionParser = new ExpressionNode3(_unit, _method);
					expressionParser.ParseBlock();
					_method.Expressions.Add(expressionParser);
				}
			} else if (token.Equals(Token2.ContextualAwait)) {
				ExpressionNode3 expressionParser = new ExpressionNode3(_unit, _method);
				expressionParser.ParseParenthesized();
				_method.Expressions.Add(expressionParser);
			} else {
				IRegion region;
				ReturnTypeParser returnTypeParser;	
				ParsedStatement statementParser;

				if (_unit.NextToken.Type == TokenKind.Identifier) {
					IToken nextToken = _unit.LookUpToken(1);

					// Identifier, Punctuation4, Punctuation7 is read as a declaration; Identifier,
					// Punctuation4, then any token other than Punctuation7 or Punctuation5 falls
					// to the expression branch.
					if (nextToken.Equals(Token2.Punctuation4)) {
						IToken followingToken = _unit.LookUpToken(2);

						if (followingToken.Equals(Token2.Punctuation7) || followingToken.Equals(Token2.Punctuation5)) {
							region = _unit.NextToken.Region;
							returnTypeParser = new ReturnTypeParser();
							returnTypeParser.ParseTypeName(_unit);

							statementParser = new ParsedStatement(_method.Member, _unit, _method);
							statementParser.ParseVariableDeclarators(region, returnTypeParser);
						
							_method.Statements.Add(statementParser);
						} else {
							ExpressionNode3 expressionParser = new ExpressionNode3(_unit, _method);
							expressionParser.ParseBlock();
							
							_method.Expressions.Add(expressionParser);
						}
					} else if (nextToken.Equals(Token2.Operator11) || nextToken.Type == TokenKind.Identifier) {
						region = _unit.NextToken.Region;
						returnTypeParser = new ReturnTypeParser();
						returnTypeParser.ParseTypeName(_unit);

						statementParser = new ParsedStatement(_method.Member, _unit, _method);
						statementParser.ParseVariableDeclarators(region, returnTypeParser);
					
						_method.Statements.Add(statementParser);
					} else if (nextToken.Equals(Token2.Punctuation6) || nextToken.Equals(Token2.Operator35) || nextToken.Equals(Token2.Operator2)) {
						IdentifierCollection identifers = new IdentifierCollection();

						// Resolving the full name consumes its tokens, so the token after the
						// whole dotted or qualified name decides the branch below.
						string namespaceOrTypeFullName = _unit.ResolveNamespaceOrTypeFullName(identifers, true);

						if (_unit.NextToken.Type == TokenKind.Identifier) {
							_unit.SetStartToken(token);

							returnTypeParser = new ReturnTypeParser();
							returnTypeParser.ParseTypeName(_unit, false, true);

							region = _unit.NextToken.Region;
							statementParser = new ParsedStatement(_method.Member, _unit, _method);
							statementParser.ParseVariableDeclarators(region, returnTypeParser);
						
							_method.Statements.Add(statementParser);
						} else if (_unit.NextToken.Equals(Token2.Punctuation4) && 
							(_unit.LookUpToken(1).Equals(Token2.Punctuation7) || _unit.LookUpToken(1).Equals(Token2.Punctuation5))) {
							_unit.SetStartToken(token);

							returnTypeParser = new ReturnTypeParser();
							returnTypeParser.ParseTypeName(_unit, true, false);
						
							// This branch passed the Punctuation4 lookahead test, so a type
							// without array rank is rejected here.
							if (returnTypeParser.ArrayCount == 0) {
								throw new ParserException("error: array type expected", _unit);
							}
						
							region = _unit.NextToken.Region;
							statementParser = new ParsedStatement(_method.Member, _unit, _method);
							statementParser.ParseVariableDeclarators(region, returnTypeParser);
						
							_method.Statements.Add(statementParser);
						} else if (_unit.NextToken.Equals(Token2.Operator2)) {
							// Every consecutive Operator2 is stepped over before the start is
							// reset and the type is parsed.
							while (_unit.NextToken.Equals(Token2.Operator2)) {
								_unit.Step(Token2.Operator2);
							}

							_unit.SetStartToken(token);

							returnTypeParser = new ReturnTypeParser();
							returnTypeParser.ParseTypeName(_unit);

							region = _unit.NextToken.Region;
							statementParser = new ParsedStatement(_method.Member, _unit, _method);
							statementParser.ParseVariableDeclarators(region, returnTypeParser);
						
							_method.Statements.Add(statementParser);
						} else if (_unit.NextToken.Equals(Token2.Operator11)) {
							_unit.SetStartToken(token);

							returnTypeParser = new ReturnTypeParser();
							returnTypeParser.ParseTypeName(_unit);

							region = _unit.NextToken.Region;
							statementParser = new ParsedStatement(_method.Member, _unit, _method);
							statementParser.ParseVariableDeclarators(region, returnTypeParser);
						
							_method.Statements.Add(statementParser);
						} else {
							// Not a declaration, so the name is parsed as a primary expression.
							_unit.SetStartToken(token);

							ExpressionNode3 statementExpressionParser = new ExpressionNode3(_unit, _method);
							statementExpressionParser.ParsePrimary2();

							_method.Expressions.Add(statementExpressionParser);

							// When TryConsumeUnaryOperator succeeds, the rest is parsed as a
							// second expression, so this path adds two entries to Expressions.
							if (statementExpressionParser.TryConsumeUnaryOperator()) {
								ExpressionNode3 expressionParser = new ExpressionNode3(_unit, _method);
								expressionParser.ParseBlock();
							
								_method.Expressions.Add(expressionParser);
							}
						}
					} else {
						ExpressionNode3 expressionParser = new ExpressionNode3(_unit, _method);
						expressionParser.ParseBlock();
						
						_method.Expressions.Add(expressionParser);
					}
				} else {
					// Any start that is neither a keyword, ContextualAwait nor an identifier is
					// parsed as an expression.
					ExpressionNode3 expressionParser = new ExpressionNode3(_unit, _method);
					expressionParser.ParseBlock();
					
					_method.Expressions.Add(expressionParser);
				}
			}
		}		
	}
}
