using System.Diagnostics;

namespace Analysis
{
	/// <summary>
	/// Stands for Process.Start.
	/// </summary>
	internal static class InstanceHolder0764
	{
		public static Process Invoke(ProcessStartInfo startInfo)
		{
			return Process.Start(startInfo);
		}
	}
}
