/*
 * Defines integer code tables for token categories, operators and punctuators, with lookups from
 * operator and punctuator codes to their source text, plus a block parser that reads statements
 * from a compilation unit's token stream. BlockParser3 records the next token's region when it is
 * built. ParseStatements then either hands the next token to the active page parser's ProcessTag,
 * or loops, parsing statements split by a separator token and attaching each to the parent
 * statement if there is one, else to itself. It then widens regions to cover the last statement
 * and matches a statement terminator. On any exception it widens the owner member's and enclosing
 * type declarations' regions to the current token, then rethrows.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
namespace CodeParsing
{
    /// <summary>
    /// Sixteen consecutive codes, 0 through 15; the private constructor keeps the class from being
    /// instantiated, so it serves only as a holder of constants.
    /// </summary>
    internal sealed class TokenCategory
    {
        public const int Kind0 = 0;
        public const int Kind1 = 1;
        public const int Kind2 = 2;
        public const int Kind3 = 3;
        public const int Kind4 = 4;
        public const int Kind5 = 5;
        public const int Kind6 = 6;
        public const int Kind7 = 7;
        public const int Kind8 = 8;
        public const int Kind9 = 9;
        public const int Kind10 = 10;
        public const int Kind11 = 11;
        public const int Kind12 = 12;
        public const int Kind13 = 13;
        public const int Kind14 = 14;
        public const int Kind15 = 15;

        private TokenCategory()
        {
        }
    }

    /// <summary>
    /// The operator codes are not contiguous: 4, 15 and 21 to 30 have no constant, and any such
    /// code falls to the default case of GetOperatorText.
    /// </summary>
    internal sealed class OperatorKind
    {
        public const int  Add = 0;
        public const int  Subtract = 1;
        public const int  Multiply = 2;
        public const int  Divide = 3;
        public const int  IntegerDivide = 5;
        public const int  Power = 6;
        public const int  Assign = 7;
        public const int  PowerAssign = 8;
        public const int  MultiplyAssign = 9;
        public const int  DivideAssign = 10;
        public const int  IntegerDivideAssign = 11;
        public const int  AddAssign = 12;
        public const int  SubtractAssign = 13;
        public const int  ConcatAssign = 14;
        public const int  NotEqual = 16;
        public const int  Greater = 17;
        public const int  Less = 18;
        public const int  LessEqual = 19;
        public const int  GreaterEqual = 20;
        public const int  ShiftLeft = 31;
        public const int  ShiftRight = 32;
        public const int  BitwiseAnd = 33;
        public const int  Unspecified34 = 34;

        private OperatorKind()
        {
        }

        /// <summary>
        /// Maps an operator code to its source text by a switch over the constants above, e.g. 12
        /// returns "+=", while 4, which no constant uses, and Unspecified34, which has no case,
        /// both return "unknown".
        /// </summary>
        public static string GetOperatorText(int tokenType)
        {
            switch (tokenType)
            {
                case Add:
                    return "+";
                case Subtract:
                    return "-";
                case Multiply:
                    return "*";
                case Divide:
                    return "/";
                case IntegerDivide:
                    // The C# literal "\\" is a single backslash character.
                    return "\\";
                case Power:
                    return "^";
                case Assign:
                    return "=";
                case PowerAssign:
                    return "^=";
                case MultiplyAssign:
                    return "*=";
                case DivideAssign:
                    return "/=";
                case IntegerDivideAssign:
                    return "\\=";
                case AddAssign:
                    return "+=";
                case SubtractAssign:
                    return "-=";
                case ConcatAssign:
                    return "&=";
                case NotEqual:
                    return "<>";
                case Greater:
                    return ">";
                case Less:
                    return "<";
                case LessEqual:
                    return "<=";
                case GreaterEqual:
                    return ">=";
                case ShiftLeft:
                    return "<<";
                case ShiftRight:
                    return ">>";
                case BitwiseAnd:
                    return "&";
                default:
                    return "unknown";
            }
        }
    }

    /// <summary>
    /// Codes 11, 13, 14 and 15 have constants but no case in GetPunctuatorText, so they map to
    /// "unknown".
    /// </summary>
    internal sealed class PunctuatorKind
    {
        public const int  OpenBrace = 0;
        public const int  CloseBrace = 1;
        public const int  OpenParen = 2;
        public const int  CloseParen = 3;
        public const int  Dot = 4;
        public const int  Comma = 5;
        public const int  Colon = 6;
        public const int  Semicolon = 7;
        public const int  Hash = 8;
        public const int  Bang = 9;
        public const int  Dollar = 10;
        public const int  Unspecified11 = 11;
        public const int  Question = 12;
        public const int  Reserved13 = 13;
        public const int  Reserved14 = 14;
        public const int  Reserved15 = 15;

        private PunctuatorKind()
        {
        }

        /// <summary>
        /// Works like GetOperatorText, e.g. 5 returns "," and 11 returns "unknown".
        /// </summary>
        public static string GetPunctuatorText(int tokenType)
        {
            switch (tokenType)
            {
                case OpenBrace:
                    return "{";
                case CloseBrace:
                    return "}";
                case OpenParen:
                    return "(";
                case CloseParen:
                    return ")";
                case Dot:
                    return ".";
                case Comma:
                    return ",";
                case Colon:
                    return ":";
                case Semicolon:
                    return ";";
                case Hash:
                    return "#";
                case Bang:
                    return "!";
                case Dollar:
                    return "$";
                case Question:
                    return "?";
                default:
                    return "unknown";
            }
        }
    }

    /// <summary>
    /// A statement block that fills itself, or a parent statement, by driving statement parsers
    /// over a shared compilation unit.
    /// </summary>
    internal sealed class BlockParser3 : StatementBlockBase
    {
        /// <summary>
        /// The unit whose NextToken, CurrentToken and TokenList are read and advanced here; each
        /// StatementParser created below gets the same unit, so parsing moves one shared position
        /// forward.
        /// </summary>
        private ICompilationUnit CompilationUnit;

        /// <summary>
        /// Creates a statement block for the specified member and compilation unit.
        /// </summary>
        /// <param name="parent">The member that contains the block.</param>
        /// <param name="unit">The compilation unit to read tokens from.</param>
        /// <param name="statement">The statement that contains the block.</param>
        public BlockParser3(IMember parent, ICompilationUnit unit, IStatement statement)
        {
            // Taken before any parsing, so it marks where the block begins; it is null when there
            // is no next token, and that null region is later passed to UpdateEndOfRegion.
            this.sourceRegion = unit.NextToken == null ? null : unit.NextToken.Region;
            this.ownerMember = parent;
            this.CompilationUnit = unit;
            this.parentStatement = statement;
            // Both constructors give the block the VariableDeclaration kind.
            this.statementKind = StatementType.VariableDeclaration;
        }

        /// <summary>
        /// With no parent statement, ParseStatements adds every parsed statement to this block's
        /// own Statements list.
        /// </summary>
        public BlockParser3(IMember parent, ICompilationUnit compilationUnit)
        {
            this.sourceRegion = compilationUnit.NextToken == null ? null : compilationUnit.NextToken.Region;
            this.ownerMember = parent;
            this.CompilationUnit = compilationUnit;
            this.parentStatement = null;
            this.statementKind = StatementType.VariableDeclaration;
        }

        /// <summary>
        /// Parses the statements encapsulated by this block and adds them to the containing
        /// statement, or to this block if there is none.
        /// </summary>
        /// <param name="endOfRegion"></param>
        internal void ParseStatements(IRegion endOfRegion)
        {
            try
            {
                StatementParser statement = null;

                // The tag path is taken only when the next token is SeparatorCode14 and the unit's
                // parser reports an active parser; otherwise control falls through to the ordinary
                // statement loop.
                if (CompilationUnit.NextToken.Equals(Token.SeparatorCode14))
                {
                    ParserBase parser = CompilationUnit as ParserBase;
                    if (parser.GetActiveParser() != null)
                    {
                        statement = new StatementParser(ownerMember, CompilationUnit, parentStatement);
                        ((AspNetPageParser) parser.GetActiveParser()).ProcessTag(null, statement, CompilationUnit.NextToken.Region);
                        // After the tag is processed the start token is cleared and a terminator
                        // is matched before the early return.
                        CompilationUnit.TokenList.SetStartToken(null);
                        CompilationUnit.MatchStatementTerminator();

                        // A tag that yielded no expressions is dropped, and the return below skips
                        // the loop and all region updates.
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

                        return;
                    }
                }

                // Runs at least once, so statement is never null after the loop; a leading
                // SeparatorCode6 is stepped over, and the loop repeats while that separator
                // follows, so "a SEP b SEP c" yields three statements in source order.
                do
                {
                    if (CompilationUnit.NextToken.Equals(Token.SeparatorCode6))
                    {
                        CompilationUnit.Step(Token.SeparatorCode6);
                    }

                    statement = new StatementParser(ownerMember, CompilationUnit, parentStatement);
                    statement.ParseStatement();

                    if (parentStatement != null)
                    {
                        parentStatement.Statements.Add(statement);
                    }
                    else
                    {
                        Statements.Add(statement);
                    }
                } while (CompilationUnit.NextToken.Equals(Token.SeparatorCode6));

                // Given an end region, it is widened to the last statement, and the block's start
                // region is widened to the next token.
                if (endOfRegion != null)
                {
                    CompilationUnit.UpdateEndOfRegion(statement.Region, endOfRegion);
                    CompilationUnit.NextToken.UpdateEndOfRegion(sourceRegion);
                }

                // The block's region always ends at the last parsed statement, whether or not an
                // end region was given.
                CompilationUnit.UpdateEndOfRegion(statement.Region, sourceRegion);

                // The parent's region is widened to the end region only when both exist.
                if (parentStatement != null && endOfRegion != null)
                {
                    CompilationUnit.UpdateEndOfRegion(endOfRegion, parentStatement.Region);
                }

                // The terminator is matched only after every region has been set.
                CompilationUnit.MatchStatementTerminator();
            }
            catch (Exception)
            {
                // Recovery runs only for blocks owned by a member; whatever happens, the exception
                // is rethrown below.
                if (ownerMember != null)
                {
                    CompilationUnit.CurrentToken.UpdateEndOfRegion(ownerMember.Region);
                    IType type = ownerMember.Parent;
                    // Walks outward through enclosing types until Parent is null; a type with a
                    // null or empty declaration list, or with no declaration keyed by the member's
                    // project file full name, is skipped, but the walk goes on, so every matching
                    // ancestor declaration reaches the current token.
                    while (type != null)
                    {
                        ITypeDeclaration typedecl = null;

                        if (type.TypeDeclarations != null)
                        {
                            if (type.TypeDeclarations.Count > 0)
                            {
                                if (type.TypeDeclarations.Contains(ownerMember.ProjectFile.FullName))
                                {
                                    typedecl = type.TypeDeclarations[ownerMember.ProjectFile.FullName];
                                    CompilationUnit.CurrentToken.UpdateEndOfRegion(typedecl.Region);
                                }
                            }
                        }

                        type = type.Parent;
                    }
                }

                // A bare throw rethrows the same exception with its original stack trace, after
                // the regions have been widened.
                throw;
            }
        }
    }
}
