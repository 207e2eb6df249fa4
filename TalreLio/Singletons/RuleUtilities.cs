using System.IO;

namespace Singletons
{
	/// <summary>
	/// Stands for a check of FileAttributes.Hidden on a file.
	/// </summary>
	internal static class RuleUtilities
	{
		public static bool IsFileHidden(string fileName)
		{
			return (File.GetAttributes(fileName) & FileAttributes.Hidden) == FileAttributes.Hidden;
		}
	}
}
