using System.IO;

namespace Analysis
{
	/// <summary>
	/// Stands for Path.GetFileName(path).
	/// </summary>
	internal static class AssemblyManager
	{
		public static string GetFileName(string path)
		{
			return Path.GetFileName(path);
		}
	}
}
