using System.Resources;

namespace Parsing
{
	/// <summary>
	/// Parser error messages
	/// </summary>
	internal sealed class ErrorMessages
	{
		/// <summary>
		/// error: unexpected coding error : next token is null
		/// </summary>
		public const string NextTokenNull = "error: unexpected coding error : next token is null";

		/// <summary>
		/// error: identifier '{0}' expected
		/// </summary>
		public const string IdentifierExpected = "error: identifier '{0}' expected";

		/// <summary>
		/// error: identifier or keyword expected
		/// </summary>
		public const string IdentifierOrKeywordExpected = "error: identifier or keyword expected";

		/// <summary>
		/// error: identifier type '{0}' expected
		/// </summary>
		public const string IdentifierTypeExpected = "error: identifier type '{0}' expected";

		/// <summary>
		/// error: type expected
		/// </summary>
		public const string TypeExpected = "error: type expected";

		/// <summary>
		/// error: invalid type '{0}'
		/// </summary>
		public const string InvalidType = "error: invalid type '{0}'";

		/// <summary>
		/// error: EOF expected
		/// </summary>
		public const string EofExpected = "error: EOF expected";

		/// <summary>
		/// error: next char is over end of string
		/// </summary>
		public const string NextCharOverEnd = "error: next char is over end of string";

		/// <summary>
		/// error: cannot get first char
		/// </summary>
		public const string CannotGetFirstChar = "error: cannot get first char";

		/// <summary>
		/// error: '(', '{', 'this' or ',' expected
		/// </summary>
		public const string OpenParenBraceThisExpected = "error: '(', '{', 'this' or ',' expected";

		/// <summary>
		/// error: struct member expected
		/// </summary>
		public const string StructMemberExpected = "error: struct member expected";

		/// <summary>
		/// error: two 'get' keywords are not allowed
		/// </summary>
		public const string TwoGetKeywords = "error: two 'get' keywords are not allowed";

		/// <summary>
		/// error: interface type expected
		/// </summary>
		public const string InterfaceTypeExpected = "error: interface type expected";

		/// <summary>
		/// error: interface member expected
		/// </summary>
		public const string InterfaceMemberExpected = "error: interface member expected";

		/// <summary>
		/// error: integral type expected
		/// </summary>
		public const string IntegralTypeExpected = "error: integral type expected";

		/// <summary>
		/// error: class member expected
		/// </summary>
		public const string ClassMemberExpected = "error: class member expected";

		/// <summary>
		/// error: class type expected
		/// </summary>
		public const string ClassTypeExpected = "error: class type expected";

		/// <summary>
		/// error: array type expected
		/// </summary>
		public const string ArrayTypeExpected = "error: array type expected";

		/// <summary>
		/// error: jump statement expected
		/// </summary>
		public const string JumpStatementExpected = "error: jump statement expected";

		/// <summary>
		/// error: branch statement expected
		/// </summary>
		public const string BranchStatementExpected = "error: branch statement expected";

		/// <summary>
		/// error: implicit or explicit operation expected
		/// </summary>
		public const string ImplicitOrExplicitExpected = "error: implicit or explicit operation expected";

		/// <summary>
		/// error: struct doesn't have destructor
		/// </summary>
		public const string StructDestructorMissing = "error: struct doesn't have destructor";

		/// <summary>
		/// error: constructor initializer expected
		/// </summary>
		public const string ConstructorInitializerExpected = "error: constructor initializer expected";

		/// <summary>
		/// error: unknown type
		/// </summary>
		public const string UnknownType = "error: unknown type";

		/// <summary>
		/// error: '}' expected
		/// </summary>
		public const string CloseBraceExpected = "error: '}' expected";

		/// <summary>
		/// error: '(' or '[' expected
		/// </summary>
		public const string OpenParenOrBracketExpected = "error: '(' or '[' expected";

		/// <summary>
		/// error: '(', '.' or '[' expected
		/// </summary>
		public const string ParenDotOrBracketExpected = "error: '(', '.' or '[' expected";

		/// <summary>
		/// error: invalid query 'from' clause
		/// </summary>
		public const string InvalidFromClause = "error: invalid query 'from' clause";

		/// <summary>
		/// error: invalid query 'select' clause
		/// </summary>
		public const string InvalidSelectClause = "error: invalid query 'select' clause";

		/// <summary>
		/// error: invalid query 'where' clause
		/// </summary>
		public const string InvalidWhereClause = "error: invalid query 'where' clause";

		/// <summary>
		/// error: invalid query 'let' clause
		/// </summary>
		public const string InvalidLetClause = "error: invalid query 'let' clause";

		/// <summary>
		/// error: invalid query 'join' clause
		/// </summary>
		public const string InvalidJoinClause = "error: invalid query 'join' clause";

		/// <summary>
		/// error: invalid query 'group' clause
		/// </summary>
		public const string InvalidGroupClause = "error: invalid query 'group' clause";

		/// <summary>
		/// error: invalid query 'orderby' clause
		/// </summary>
		public const string InvalidOrderByClause = "error: invalid query 'orderby' clause";

		/// <summary>
		/// error: invalid query 'thenby' clause
		/// </summary>
		public const string InvalidThenByClause = "error: invalid query 'thenby' clause";

		/// <summary>
		/// error: unspecified error
		/// </summary>
		public const string UnspecifiedError = "error: unspecified error";

		/// <summary>
		/// error: cannot read char '{0}'
		/// </summary>
		public const string CannotReadChar = "error: cannot read char '{0}'";

		/// <summary>
		/// error: hexadecimal floating point value is not allowed
		/// </summary>
		public const string HexFloatNotAllowed = "error: hexadecimal floating point value is not allowed";

		/// <summary>
		/// error: binary floating point value is not allowed
		/// </summary>
		public const string BinaryFloatNotAllowed = "error: binary floating point value is not allowed";

		/// <summary>
		/// error: return value is not allowed
		/// </summary>
		public const string ReturnValueNotAllowed = "error: return value is not allowed";

		/// <summary>
		/// error: '"' expected
		/// </summary>
		public const string QuoteExpected = "error: '\"' expected";

		/// <summary>
		/// error: digit expected: 
		/// </summary>
		public const string DigitExpected = "error: digit expected: ";

		/// <summary>
		/// error: EOF is not expected
		/// </summary>
		public const string EofNotExpected = "error: EOF is not expected";

		/// <summary>
		/// error: unknown escape sequence '{0}'
		/// </summary>
		public const string UnknownEscapeSequence = "error: unknown escape sequence '{0}'";

		/// <summary>
		/// error: &quot;'&quot; expected
		/// </summary>
		public const string ApostropheExpected = "error: \"'\" expected";

		/// <summary>
		/// error: ']' expected
		/// </summary>
		public const string CloseBracketExpected = "error: ']' expected";

		/// <summary>
		/// error: invalid char '{0}'
		/// </summary>
		public const string InvalidChar = "error: invalid char '{0}'";

		/// <summary>
		/// error: cast keyword expected
		/// </summary>
		public const string CastKeywordExpected = "error: cast keyword expected";

		/// <summary>
		/// error: expression part expected
		/// </summary>
		public const string ExpressionPartExpected = "error: expression part expected";

		/// <summary>
		/// error: invalid preprocessing declaration
		/// </summary>
		public const string InvalidPreprocessorDeclaration = "error: invalid preprocessing declaration";

		/// <summary>
		/// error: unknown identifier '{0}'
		/// </summary>
		public const string UnknownIdentifier = "error: unknown identifier '{0}'";

		/// <summary>
		/// error: unknown type '{0}'
		/// </summary>
		public const string UnknownTypeName = "error: unknown type '{0}'";

		/// <summary>
		/// error: unknown delegate type '{0}'
		/// </summary>
		public const string UnknownDelegateType = "error: unknown delegate type '{0}'";

		/// <summary>
		/// error: unknown enumeration type '{0}'
		/// </summary>
		public const string UnknownEnumType = "error: unknown enumeration type '{0}'";

		/// <summary>
		/// Private constructor: this class only holds constants and is never created.
		/// </summary>
		private ErrorMessages()
		{
		}
	}
}
