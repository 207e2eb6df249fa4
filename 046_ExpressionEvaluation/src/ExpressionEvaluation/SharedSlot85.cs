using TalreLio.CodeObjectModel.Reflection;

namespace ExpressionEvaluation
{
	/// <summary>
	/// Holder for the dotted name of an identifier sequence.
	/// </summary>
	internal static class SharedSlot85
	{
		public static string BuildFullNameSequence(IdentifierCollection identifiers)
		{
			return identifiers.ToString();
		}
	}
}
