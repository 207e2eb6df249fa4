using System;
using System.IO;

namespace TalreLio.CodeItRight.Gui
{
	/// <summary>
	/// Path checks of the folder pickers.
	/// </summary>
	public static class FileUtility
	{
		/// <summary>
		/// The root of the drive (or share) the path lies on, as "C:\".
		/// </summary>
		public static string GetRootDrive(string path)
		{
			return Path.GetPathRoot(Path.GetFullPath(path));
		}

		/// <summary>
		/// True for a network path of the form \\server\share...; a shared folder must be one.
		/// </summary>
		public static bool IsValidUNCPath(string path)
		{
			Uri uri;
			return !string.IsNullOrEmpty(path) && path.StartsWith(@"\\", StringComparison.Ordinal)
				&& Uri.TryCreate(path, UriKind.Absolute, out uri) && uri.IsUnc;
		}
	}
}
