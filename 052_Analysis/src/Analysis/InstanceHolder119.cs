using System.Diagnostics;

namespace Analysis
{
	/// <summary>
	/// Stands for setting ProcessStartInfo.UseShellExecute.
	/// </summary>
	internal static class InstanceHolder119
	{
		public static void Invoke(ProcessStartInfo startInfo, bool useShellExecute)
		{
			startInfo.UseShellExecute = useShellExecute;
		}
	}
}
