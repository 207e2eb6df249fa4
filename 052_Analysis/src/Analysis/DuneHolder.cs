using System.Diagnostics;

namespace Analysis
{
	/// <summary>
	/// Stands for new ProcessStartInfo().
	/// </summary>
	internal static class DuneHolder
	{
		public static ProcessStartInfo Invoke()
		{
			return new ProcessStartInfo();
		}
	}
}
