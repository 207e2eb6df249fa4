using System.IO;

namespace Analysis
{
	/// <summary>
	/// Stands for Path.Combine(path1, path2).
	/// </summary>
	internal static class ObserverSignal
	{
		public static string cb5aa1e1d66d0fe9e5d3b600e571717c8(string path1, string path2)
		{
			return Path.Combine(path1, path2);
		}
	}
}
