using System.Globalization;

namespace Analysis
{
	/// <summary>
	/// Stands for string.Compare with case option and culture.
	/// </summary>
	internal static class CultureStringComparer
	{
		public static int Compare(string left, string right, bool ignoreCase, CultureInfo culture)
		{
			return string.Compare(left, right, ignoreCase, culture);
		}
	}
}
