namespace ExpressionEvaluation
{
	/// <summary>
	/// Fixed error texts used when an identifier or expression cannot be resolved. Those with
	/// placeholders are composite format strings for string.Format, so the number of arguments must
	/// cover the highest index used.
	/// </summary>
	internal sealed class ResolveErrorMessages
	{
		/// <summary>
		/// Looks up a localized string similar to error: during resolving the identifier '{0}', {1} at {2}, line {3}, col {4}.
		/// </summary>
		public const string ResolveIdentifierErrorWithLocation = "error: during resolving the identifier '{0}', {1} at {2}, line {3}, col {4}";
		/// <summary>
		/// Looks up a localized string similar to error: during resolving the identifier '{0}', {1}.
		/// </summary>
		public const string ResolveIdentifierError = "error: during resolving the identifier '{0}', {1}";
		/// <summary>
		/// Looks up a localized string similar to {0} at {1}, line {2}, col {3}.
		/// </summary>
		public const string LocationFormat = "{0} at {1}, line {2}, col {3}";
		/// <summary>
		/// Looks up a localized string similar to error: the member lookup ambiguous.
		/// </summary>
		public const string AmbiguousMemberLookupError = "error: the member lookup ambiguous";
		/// <summary>
		/// Looks up a localized string similar to error: invalid simple name expression.
		/// </summary>
		public const string InvalidSimpleNameError = "error: invalid simple name expression";
		/// <summary>
		/// Looks up a localized string similar to error: invalid member initializer expression.
		/// </summary>
		public const string InvalidMemberInitializerError = "error: invalid member initializer expression";
		/// <summary>
		/// Looks up a localized string similar to error: invalid simple name expression, identifier is not resolved.
		/// </summary>
		public const string UnresolvedSimpleNameError = "error: invalid simple name expression, identifier is not resolved";
		/// <summary>
		/// Looks up a localized string similar to error: invalid member access expression.
		/// </summary>
		public const string InvalidMemberAccessError = "error: invalid member access expression";
		/// <summary>
		/// Looks up a localized string similar to error: invalid xml member access expression.
		/// </summary>
		public const string InvalidXmlMemberAccessError = "error: invalid xml member access expression";
		/// <summary>
		/// Looks up a localized string similar to error: invalid member access expression for identifier '{0}'.
		/// </summary>
		public const string InvalidMemberAccessForIdentifierError = "error: invalid member access expression for identifier '{0}'";
		/// <summary>
		/// Looks up a localized string similar to error: invalid primary expression.
		/// </summary>
		public const string InvalidPrimaryExpressionError = "error: invalid primary expression";
		/// <summary>
		/// Looks up a localized string similar to error: invalid inner primary expression type.
		/// </summary>
		public const string InvalidInnerPrimaryExpressionTypeError = "error: invalid inner primary expression type";
		/// <summary>
		/// Looks up a localized string similar to error: invalid argument expression.
		/// </summary>
		public const string InvalidArgumentExpressionError = "error: invalid argument expression";
		/// <summary>
		/// Looks up a localized string similar to error: invalid unary expression.
		/// </summary>
		public const string InvalidUnaryExpressionError = "error: invalid unary expression";
		/// <summary>
		/// Looks up a localized string similar to error: invalid expression.
		/// </summary>
		public const string InvalidExpressionError = "error: invalid expression";
		/// <summary>
		/// Looks up a localized string similar to error: invalid invocation expression.
		/// </summary>
		public const string InvalidInvocationExpressionError = "error: invalid invocation expression";
		/// <summary>
		/// Looks up a localized string similar to error: invalid element access expression.
		/// </summary>
		public const string InvalidElementAccessExpressionError = "error: invalid element access expression";
		/// <summary>
		/// Looks up a localized string similar to error: invalid base access expression.
		/// </summary>
		public const string InvalidBaseAccessExpressionError = "error: invalid base access expression";
		/// <summary>
		/// Looks up a localized string similar to error: invalid My expression.
		/// </summary>
		public const string InvalidMyExpressionError = "error: invalid My expression";
		/// <summary>
		/// Looks up a localized string similar to error: invalid cast expression.
		/// </summary>
		public const string InvalidCastExpressionError = "error: invalid cast expression";
		/// <summary>
		/// Looks up a localized string similar to error: invalid parenthesized expression.
		/// </summary>
		public const string InvalidParenthesizedExpressionError = "error: invalid parenthesized expression";
		/// <summary>
		/// Looks up a localized string similar to error: invalid creation expression.
		/// </summary>
		public const string InvalidCreationExpressionError = "error: invalid creation expression";
		/// <summary>
		/// Looks up a localized string similar to error: identifier type not found.
		/// </summary>
		public const string IdentifierTypeNotFoundError = "error: identifier type not found";
		/// <summary>
		/// Looks up a localized string similar to error: identifier type absent.
		/// </summary>
		public const string IdentifierTypeAbsentError = "error: identifier type absent";
		/// <summary>
		/// Looks up a localized string similar to error: relational expression do not have return type.
		/// </summary>
		public const string RelationalExpressionNoReturnTypeError = "error: relational expression do not have return type";
	}
}
