using System.Diagnostics;

namespace Analysis
{
	/// <summary>
	/// Stands for setting ProcessStartInfo.FileName.
	/// </summary>
	internal static class StaticHolder043
	{
		public static void Invoke(ProcessStartInfo startInfo, string fileName)
		{
			startInfo.FileName = fileName;
		}
	}
}
