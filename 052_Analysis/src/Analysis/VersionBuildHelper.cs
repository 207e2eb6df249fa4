using System;

namespace Analysis
{
	/// <summary>
	/// Stands for Version.Build.
	/// </summary>
	internal static class VersionBuildHelper
	{
		public static int GetBuild(Version version)
		{
			return version.Build;
		}
	}
}
