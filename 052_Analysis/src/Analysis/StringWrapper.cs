using System.IO;

namespace Analysis
{
	/// <summary>
	/// Stands for Path.GetFileName.
	/// </summary>
	internal static class StringWrapper
	{
		public static string Invoke(string path)
		{
			return Path.GetFileName(path);
		}
	}
}
