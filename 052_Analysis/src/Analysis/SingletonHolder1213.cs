using System.Diagnostics;

namespace Analysis
{
	/// <summary>
	/// Stands for setting ProcessStartInfo.WindowStyle.
	/// </summary>
	internal static class SingletonHolder1213
	{
		public static void Invoke(ProcessStartInfo startInfo, ProcessWindowStyle windowStyle)
		{
			startInfo.WindowStyle = windowStyle;
		}
	}
}
