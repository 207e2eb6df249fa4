using System.Globalization;

namespace DocumentationMaintenance
{
	/// <summary>
	/// Short forms of framework string calls the comment builders write as extension methods.
	/// </summary>
	internal static class StringExtensions
	{
		public static string InvariantFormat(this string format, params object[] args)
		{
			return string.Format(CultureInfo.InvariantCulture, format, args);
		}

		public static bool IsEmptyOrWhiteSpace(this string value)
		{
			return string.IsNullOrWhiteSpace(value);
		}
	}
}
