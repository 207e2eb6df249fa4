namespace TalreLio.CodeItRight.Plugins.StyleCop.Properties
{
	/// <summary>
	/// Text helpers the ordering fixes share.
	/// </summary>
	internal static class Helpers
	{
		internal static class Misc
		{
			public const string ConstNewLineStr = "\r\n";

			/// <summary>
			/// The white space a line starts with.
			/// </summary>
			public static string GetLineIndent(string line)
			{
				return line.Substring(0, line.Length - line.TrimStart().Length);
			}
		}
	}
}
