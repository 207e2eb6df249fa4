using TalreLio.CodeObjectModel.Reflection;

namespace ExpressionEvaluation
{
	/// <summary>
	/// Holder for the test whether a statement stands directly in a block.
	/// </summary>
	internal static class BlockStatementTest
	{
		public static bool ContainsStatementInBlock(IStatement statement, IBlock block)
		{
			return block.Statements.IndexOf(statement) >= 0;
		}
	}
}
