using System.IO;

namespace Analysis
{
	/// <summary>
	/// Stands for Path.Combine.
	/// </summary>
	internal static class ObserverSignal
	{
		public static string Combine(string path1, string path2)
		{
			return Path.Combine(path1, path2);
		}
	}
}
