using System;

namespace Analysis
{
	/// <summary>
	/// Stands for Version.Major.
	/// </summary>
	internal static class VersionMajorHelper
	{
		public static int GetMajor(Version version)
		{
			return version.Major;
		}
	}
}
