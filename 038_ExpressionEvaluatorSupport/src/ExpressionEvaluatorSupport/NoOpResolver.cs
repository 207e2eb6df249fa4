using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Refactoring.ExpressionEvaluator;

namespace ExpressionEvaluatorSupport
{
	/// <summary>
	/// Callback that leaves "is" reference expressions unresolved.
	/// </summary>
	internal sealed class NoOpResolver
	{
		#region ResolveNoop

		/// <summary>
		/// Resolve an "is" reference expression (no action is taken).
		/// </summary>
		/// <param name="expression">"is" reference expression to be resolved.</param>
		/// <param name="useCache">use cache?</param>
		internal static void ResolveNoop(IExpression expression, bool useCache)
		{
		}
		#endregion
	}
}
