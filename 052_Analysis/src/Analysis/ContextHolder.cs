using System.IO;

namespace Analysis
{
	/// <summary>
	/// Stands for string.ToLower and Path.GetExtension.
	/// </summary>
	internal static class ContextHolder
	{
		public static string Normalize(string value)
		{
			return value.ToLower();
		}

		public static string GetExtension(string path)
		{
			return Path.GetExtension(path);
		}
	}
}
