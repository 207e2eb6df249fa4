/*
 * Parses a statement block from the token stream of an ICompilationUnit. Each statement becomes a
 * ParsedStatement filled by ParseDeclaration, and tags that start with Token2.Operator38 go to the
 * active AspNetPageParser. Results go into the parent statement's list when a parent was given,
 * otherwise into this block's own Statements. ParseBlock expects the stream at the token it steps
 * over as Token2.Punctuation0 and leaves it just past the closing '}'.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal sealed class BlockParser : StatementBlockBase
    {
        // Methods

        public BlockParser(IMember member, ICompilationUnit tokenList, IStatement parent)
        {
            // The block's region starts at the region of the token about to be read, or stays null
            // when the stream has no next token.
            this.sourceRegion = tokenList.NextToken == null ? null : tokenList.NextToken.Region;
            ownerMember = member;
            parentStatement = parent;
            compilationUnit = tokenList;
            this.statementKind = StatementType.Block;
        }

        /// <summary>
        /// Same as the other constructor but with no parent, so every statement collects in this
        /// block's own list.
        /// </summary>
        public BlockParser(IMember member, ICompilationUnit tokenList)
        {
            this.sourceRegion = tokenList.NextToken == null ? null : tokenList.NextToken.Region;
            ownerMember = member;
            parentStatement = null;
            compilationUnit = tokenList;
            this.statementKind = StatementType.Block;
        }

        internal void ParseBlock(IRegion regionin)
        {
            compilationUnit.Step(Token2.Punctuation0);

            if (compilationUnit.NextToken.Equals(Token2.Operator38))
            {
                ParseServerTag();
            }

            // loop while we have no closing brace
            if (compilationUnit.NextToken.Equals(Token2.Punctuation1) == false)
            {
                // Each pass consumes one statement or server tag. The loop ends on '}' or on a
                // token whose Type is 15; that second case falls through to the ParserException
                // below.
                while (true)
                {
                    if (compilationUnit.NextToken.Equals(Token2.Operator38))
                    {
                        ParseServerTag();
                    }
                    else
                    {
                        ParsedStatement statement = new ParsedStatement(ownerMember, compilationUnit, parentStatement);
                        statement.ParseDeclaration();

                        if (parentStatement != null)
                        {
                            parentStatement.Statements.Add(statement);
                        }
                        else
                        {
                            Statements.Add(statement);
                        }
                    }

                    if (compilationUnit.NextToken.Equals(Token2.Punctuation1))
                    {
                        // quit loop only when we reach '}'
                        break;
                    }
                    else
                    {
                        int type = compilationUnit.NextToken.Type;

                        if (type == 15)
                        {
                            break;
                        }
                    }
                }

                if (compilationUnit.NextToken.Equals(Token2.Punctuation1) == false)
                {
                    throw new ParserException("error: '}' expected", compilationUnit);
                }
            }

            // The closing token's position extends both the caller's region and this block's
            // region. This has to happen before the Step below moves past that token.
            if (regionin != null)
            {
                compilationUnit.NextToken.UpdateEndOfRegion(regionin);
                compilationUnit.NextToken.UpdateEndOfRegion(sourceRegion);
            }

            compilationUnit.Step(Token2.Punctuation1);
        }

        private void ParseServerTag()
        {
            // Work happens only when the unit, viewed as ParserBase, has an active parser; that
            // parser is cast to AspNetPageParser and fills a new ParsedStatement from the tag.
            ParserBase simpletconditional = compilationUnit as ParserBase;

            if (simpletconditional.GetActiveParser() != null)
            {
                ParsedStatement statement = new ParsedStatement(ownerMember, compilationUnit, parentStatement);
                ((AspNetPageParser)simpletconditional.GetActiveParser()).ProcessTag(
                    null,
                    statement,
                    null);

                compilationUnit.TokenList.SetStartToken(null);

                // A tag that produced no expressions is dropped rather than kept as an empty
                // statement.
                if (statement.Expressions.Count > 0)
                {
                    if (parentStatement != null)
                    {
                        parentStatement.Statements.Add(statement);
                    }
                    else
                    {
                        Statements.Add(statement);
                    }
                }
            }
        }

        // Fields

        private ICompilationUnit compilationUnit;
    }
}
