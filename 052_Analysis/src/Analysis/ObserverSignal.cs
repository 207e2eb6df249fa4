using System.IO;

namespace Analysis
{
	/// <summary>
	/// Stands for Path.Combine(path1, path2); its callers spell it two ways.
	/// </summary>
	internal static class ObserverSignal
	{
		public static string Combine(string path1, string path2)
		{
			return Path.Combine(path1, path2);
		}

		public static string cb5aa1e1d66d0fe9e5d3b600e571717c8(string path1, string path2)
		{
			return Path.Combine(path1, path2);
		}
	}
}
