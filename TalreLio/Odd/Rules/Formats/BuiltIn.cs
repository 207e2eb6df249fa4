using System.Drawing;

namespace Odd.Rules.Formats
{
	/// <summary>
	/// The two row colours of the profile merge grid: Default marks a rule added to or merged into
	/// the target profile (light green), Mismatch a source rule already taken over (light gray).
	/// RuleDataSource keeps either one from overwriting the other.
	/// </summary>
	internal static class BuiltIn
	{
		public static readonly Color Default = Color.LightGreen;

		public static readonly Color Mismatch = Color.LightGray;
	}
}
