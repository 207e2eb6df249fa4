using System.Globalization;

namespace Analysis
{
	/// <summary>
	/// Stands for CultureInfo.InvariantCulture.
	/// </summary>
	internal static class UmbraSignal
	{
		public static CultureInfo GetCulture()
		{
			return CultureInfo.InvariantCulture;
		}

		public static CultureInfo Invoke()
		{
			return CultureInfo.InvariantCulture;
		}

		public static CultureInfo Call()
		{
			return CultureInfo.InvariantCulture;
		}
	}
}
