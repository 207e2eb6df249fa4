using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	/// <summary>
	/// Constants hold defferent kind of constant string value.
	/// There are more kind of errors a parser can throws.
	/// </summary>
	internal sealed class ParserErrorMessages
	{
		/// <summary>
		/// Unexpected coding error.
		/// </summary>
		public const string UnexpectedNullToken = "error: unexpected coding error : next token is null";
		
		/// <summary>
		/// Identifier expected.
		/// </summary>
		public const string IdentifierExpected = "error: identifier '{0}' expected";
		
		/// <summary>
		/// Identifier expected.
		/// </summary>
		public const string IdentifierOrKeywordExpected = "error: identifier or keyword expected";

		/// <summary>
		/// Identifier expected.
		/// </summary>
		public const string IdentifierTypeExpected = "error: identifier type '{0}' expected";

		/// <summary>
		/// Type expected.
		/// </summary>
		public const string TypeExpected = "error: type expected";

		/// <summary>
		/// Invalid type.
		/// </summary>
		public const string InvalidType = "error: invalid type '{0}'";

		/// <summary>
		/// EOF expected.
		/// </summary>
		public const string EofExpected = "error: EOF expected";

		/// <summary>
		/// End of string error.
		/// </summary>
		public const string NextCharOutOfRange = "error: next char is over end of string";

		/// <summary>
		/// Begin of string error.
		/// </summary>
		public const string CannotGetFirstChar = "error: cannot get first char";

		/// <summary>
		/// '(', '{', 'this' or ',' expected.
		/// </summary>
		public const string ParenBraceThisOrCommaExpected = "error: '(', '{', 'this' or ',' expected";

		/// <summary>
		/// Struct member expected.
		/// </summary>
		public const string StructMemberExpected = "error: struct member expected";
		
		/// <summary>
		/// Get allowed only once per property definition.
		/// </summary>
		public const string DuplicateGetKeyword = "error: two 'get' keywords are not allowed";
		
		/// <summary>
		/// interface expected.
		/// </summary>
		public const string InterfaceTypeExpected = "error: interface type expected";
		
		/// <summary>
		/// Interface member expected.
		/// </summary>
		public const string InterfaceMemberExpected = "error: interface member expected";

		/// <summary>
		/// Integral type expected.
		/// </summary>
		public const string IntegralTypeExpected = "error: integral type expected";

		/// <summary>
		/// Class member expected.
		/// </summary>
		public const string ClassMemberExpected = "error: class member expected";
		
		/// <summary>
		/// Constant class type expected.
		/// </summary>
		public const string ClassTypeExpected = "error: class type expected";
		
		/// <summary>
		/// Array type expected.
		/// </summary>
		public const string ArrayTypeExpected = "error: array type expected";
		
		/// <summary>
		/// Jump statement expected.
		/// </summary>
		public const string JumpStatementExpected = "error: jump statement expected";

		/// <summary>
		/// Branch statement expected.
		/// </summary>
		public const string BranchStatementExpected = "error: branch statement expected";

		/// <summary>
		/// Operation exected.
		/// </summary>
		public const string ImplicitOrExplicitOperationExpected = "error: implicit or explicit operation expected";

		/// <summary>
		/// Destructor not allowed on struct.
		/// </summary>
		public const string StructDestructorNotAllowed = "error: struct doesn't have destructor";

		/// <summary>
		/// Constructor initializer expected.
		/// </summary>
		public const string ConstructorInitializerExpected = "error: constructor initializer expected";

		/// <summary>
		/// Type is unknown
		/// </summary>
		public const string UnknownType = "error: unknown type";

		/// <summary>
		/// '}' expected.
		/// </summary>
		public const string CloseBraceExpected = "error: '}' expected";

		/// <summary>
		/// '(' or '[' expected.
		/// </summary>
		public const string ParenOrBracketExpected = "error: '(' or '[' expected";

		/// <summary>
		/// '(', '.' or '[' expected.
		/// </summary>
		public const string ParenDotOrBracketExpected = "error: '(', '.' or '[' expected";
		
		/// <summary>
		/// Invalid linq 'from' clasue expected.
		/// </summary>
		public const string InvalidQueryFromClause = "error: invalid query 'from' clause";
		
		/// <summary>
		/// Linq 'select' expected.
		/// </summary>
		public const string InvalidQuerySelectClause = "error: invalid query 'select' clause";

		/// <summary>
		/// Linq 'where' expected.
		/// </summary>
		public const string InvalidQueryWhereClause = "error: invalid query 'where' clause";

		/// <summary>
		/// Linq 'let' expected.
		/// </summary>
		public const string InvalidQueryLetClause = "error: invalid query 'let' clause";

		/// <summary>
		/// Linq 'join' expected.
		/// </summary>
		public const string InvalidQueryJoinClause = "error: invalid query 'join' clause";
		
		/// <summary>
		/// Linq 'group' expected.
		/// </summary>
		public const string InvalidQueryGroupClause = "error: invalid query 'group' clause";

		/// <summary>
		/// Linq 'orderby' expected.
		/// </summary>
		public const string InvalidQueryOrderByClause = "error: invalid query 'orderby' clause";

		/// <summary>
		/// Linq 'thenby' expected.
		/// </summary>
		public const string InvalidQueryThenByClause = "error: invalid query 'thenby' clause";
		
		/// <summary>
		/// Unspecified source code parser error.
		/// </summary>
		public const string UnspecifiedError = "error: unspecified error";

		/// <summary>
		/// Read char error.
		/// </summary>
		public const string CannotReadChar = "error: cannot read char '{0}'";

		/// <summary>
		/// Hexadecimal floating error.
		/// </summary>
		public const string HexFloatingPointNotAllowed = "error: hexadecimal floating point value is not allowed";

		/// <summary>
		/// Binary floating error.
		/// </summary>
		public const string BinaryFloatingPointNotAllowed = "error: binary floating point value is not allowed";

		/// <summary>
		/// Return alone error.
		/// </summary>
		public const string ReturnValueNotAllowed = "error: return value is not allowed"; 

		/// <summary>
		/// '"' expected error.
		/// </summary>
		public const string DoubleQuoteExpected = "error: '\"' expected";

		/// <summary>
		/// Digit expected.
		/// </summary>
		public const string DigitExpected = "error: digit expected: ";

		/// <summary>
		/// End of string is not expected.
		/// </summary>
		public const string UnexpectedEof = "error: EOF is not expected";

		/// <summary>
		/// Unknown escape sequence.
		/// </summary>
		public const string UnknownEscapeSequence = "error: unknown escape sequence '{0}'";

		/// <summary>
		/// Quote expected.
		/// </summary>
		public const string SingleQuoteExpected = "error: \"'\" expected";

		/// <summary>
		/// ']' expected.
		/// </summary>
		public const string CloseBracketExpected = "error: ']' expected";

		/// <summary>
		/// invalid char error.
		/// </summary>
		public const string InvalidChar = "error: invalid char '{0}'";
		
		/// <summary>
		/// Cast keyword expected
		/// </summary> 
		public const string CastKeywordExpected = "error: cast keyword expected";
		
		/// <summary>
		/// Expression part expected
		/// </summary> 
		public const string ExpressionPartExpected = "error: expression part expected";

		/// <summary>
		/// Invalid preprocessing declaration
		/// </summary> 
		public const string InvalidPreprocessingDeclaration = "error: invalid preprocessing declaration";
		
		/// <summary>
		/// Unknown identifier
		/// </summary> 
		public const string UnknownIdentifier = "error: unknown identifier '{0}'";
		
		/// <summary>
		/// Unknown type
		/// </summary> 
		public const string UnknownTypeName = "error: unknown type '{0}'";

		/// <summary>
		/// Unknown delegate type
		/// </summary> 
		public const string UnknownDelegateType = "error: unknown delegate type '{0}'";
		
		/// <summary>
		/// Unknown enumeration type
		/// </summary> 
		public const string UnknownEnumerationType = "error: unknown enumeration type '{0}'";

		/// <summary>
		/// Disallow instantiating
		/// </summary>
		private ParserErrorMessages()
		{
		}
	}
}
