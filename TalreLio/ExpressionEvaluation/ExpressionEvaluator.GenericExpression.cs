using TalreLio.CodeObjectModel.Reflection;

namespace ExpressionEvaluation
{
	/// <summary>
	/// Used for expression kinds that need no resolution: Value and ReturnType are left exactly as
	/// they are.
	/// </summary>
	internal sealed class NoOpResolver
	{
		///<summary>
		/// Leaves the expression unresolved.
		/// </summary>
		///<param name="expression">The expression.</param>
		///<param name="isCaseSensitive">true for case-sensitive evaluation; otherwise, false.</param>
		internal static void ResolveEmpty(IExpression expression, bool isCaseSensitive)
		{
		}
	}
}
