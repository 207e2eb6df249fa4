/*
 * Names the categories of problem that can be reported while reading source text, from invalid
 * characters and unterminated strings to missing punctuation, unbalanced regions and invalid
 * modifiers.
 */
namespace Parsing
{
    /// <summary>
    /// Members have no explicit values, so they count from zero in declaration order, and a default
    /// ErrorKind reads as UnexpectedToken rather than Unknown.
    /// </summary>
    internal enum ErrorKind
    {
        UnexpectedToken,

        UnexpectedEndOfFile,

        InvalidCharacter,

        ExpectedToken,
        ExpectedIdentifier,
        ExpectedExpression,

        ExpectedStatement,

        ExpectedType,
        ExpectedOpenParenthesis,
        ExpectedCloseParenthesis,

        ExpectedOpenBrace,

        ExpectedCloseBrace,

        ExpectedSemicolon,

        ExpectedComma,

        ExpectedColon,
        ExpectedOpenBracket,
        ExpectedCloseBracket,

        ExpectedAssignment,

        MissingToken,

        UnterminatedString,

        UnterminatedComment,
        InvalidNumber,
        InvalidPreprocessorDirective,

        UnbalancedRegion,

        UnbalancedConditional,

        DuplicateModifier,
        InvalidModifier,
        InvalidDeclaration,
        /// <summary>
        /// Adding or moving a member shifts the numeric value of every member after it.
        /// </summary>
        Unknown,
    }
}
