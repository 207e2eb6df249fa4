/*
 * Parses the body of an anonymous method from the compilation unit's token stream, recording its
 * parameters, an optional return type and its statements. The constructor captures the enclosing
 * member, statement, expression and anonymous method, and anchors the region at the token that is
 * next when it runs. ParseMethodBody then consumes an optional leading keyword, an optional
 * parameter list and return type, and either a statement block or a single statement. The region
 * end is taken from the current token after all of that, so ParseMethodBody must be called after
 * construction, with the unit still positioned at the body's start.
 */
namespace CodeParsing
{
    using TalreLio.CodeObjectModel;
    using TalreLio.CodeObjectModel.Reflection;
    internal sealed class AnonymousMethodParser : ParsedMemberBase
    {
        /// <summary>
        /// Used as the parent of the wrapper built when the body is a single statement rather than
        /// a block.
        /// </summary>
        private IStatement containingStatement;
        public AnonymousMethodParser(ICompilationUnit unit, IMember member, IStatement statement, IExpression expression, IAnonymousMethod anonymousMethod)
        {
            // parentType is only assigned when a member is supplied; with a null member it keeps
            // whatever value it already had.
            if ((object)(member) != null)
            {
                parentType = member.Parent;
            }
            parentExpression = expression;
            parentAnonymousMethod = anonymousMethod;
            CompilationUnitStore = unit;
            parentMember = member;
            ProjectFileStore = unit.ProjectFile;
            // Only the start matters here; ParseMethodBody moves the end to the last consumed
            // token.
            RegionStore = CompilationUnitStore.NextToken.Region;
            containingStatement = statement;
        }

        internal void ParseMethodBody()
        {
            // Set when KeywordCode52 leads; it decides whether a return type is read and which
            // keyword is expected after KeywordCode41 to close the block.
            bool isFunction = false;
            if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode52))
            {
                isFunction = true;
                CompilationUnitStore.Step(Token.KeywordCode52);
            } else if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode116))
            {
                CompilationUnitStore.Step(Token.KeywordCode116);
            }
            if (CompilationUnitStore.NextToken.Equals(Token.SeparatorCode2))
            {
                // The span is collapsed to zero width at the SeparatorCode2 token, so it marks
                // only where the parameter list begins.
                parameterSpan = CompilationUnitStore.NextToken.Region;
                parameterSpan.EndLine = parameterSpan.StartLine;
                parameterSpan.EndColumn = parameterSpan.StartColumn;
                parameterSpan.EndOffset = parameterSpan.StartOffset;
                Parameters = CompilationUnitStore.ParameterList(this);
            }
            if (isFunction)
            {
                // With KeywordCode5 an explicit type follows, optionally preceded by attribute
                // sections when OperatorCode18 comes next; those sections are appended to any
                // already present rather than replacing them.
                if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode5))
                {
                    CompilationUnitStore.Step(Token.KeywordCode5);
                    if (CompilationUnitStore.NextToken.Equals(Token.OperatorCode18))
                    {
                        if ((object)(this.attributeSections) != null)
                        {
                            this.attributeSections.AddRange(CompilationUnitStore.ParseAttributes(this));
                        } else
                        {
                            this.attributeSections = CompilationUnitStore.ParseAttributes(this);
                        }
                        if ((object)(this.attributeSections) != null)
                        {
                            this.attributeSections.SetParent(this);
                        }
                    }
                    ReturnTypeStore = new TypeReference();
                    ((TypeReference)(ReturnTypeStore)).Parse(CompilationUnitStore);
                } else
                {
                    // A function-style body without an explicit type gets System.Object; other
                    // bodies get no return type at this point.
                    ReturnTypeStore = new TypeReference("System.Object");
                }
            }
            BlockParser3 block;
            IToken lookAhead;
            StatementParser statement;
            int tokenType = CompilationUnitStore.NextToken.Type;
            // Token type 12 selects the multi-statement form; any other token means the body is
            // one statement.
            if (tokenType == 12)
            {
                CompilationUnitStore.Step(12);
                block = new BlockParser3(this, CompilationUnitStore);
                lookAhead = CompilationUnitStore.LookUpToken(1);
                int nextType = CompilationUnitStore.NextToken.Type;
                // Parsing stops at token type 13, or when KeywordCode41 is followed by
                // KeywordCode116 or KeywordCode52; lookAhead is refreshed each pass because
                // ParseStatements advances the stream.
                while (!(nextType == 13) && (!CompilationUnitStore.NextToken.Equals(Token.KeywordCode41) || (!lookAhead.Equals(Token.KeywordCode116) && !lookAhead.Equals(Token.KeywordCode52))))
                {
                    block.ParseStatements(RegionStore);
                    lookAhead = CompilationUnitStore.LookUpToken(1);
                    nextType = CompilationUnitStore.NextToken.Type;
                }

                statementBlock = block;
                // The closing keyword pair is consumed only when the loop stopped on it; stopping
                // on token type 13 leaves that token in place.
                if (lookAhead.Equals(Token.KeywordCode116) || lookAhead.Equals(Token.KeywordCode52))
                {
                    CompilationUnitStore.Step(Token.KeywordCode41);
                    CompilationUnitStore.Step((isFunction) ? Token.KeywordCode52 : Token.KeywordCode116);
                }
            } else
            {
                // The wrapper takes containingStatement as its parent, and the single parsed
                // statement takes the wrapper as its parent and becomes its only child.
                statementBlock = new StatementParser(this, CompilationUnitStore, containingStatement);
                statement = new StatementParser(this, CompilationUnitStore, (statementBlock as IStatement));
                statement.ParseStatement();
                statementBlock.Statements.Add(statement);
            }
            CompilationUnitStore.CurrentToken.UpdateEndOfRegion(RegionStore);
        }
    }
}
