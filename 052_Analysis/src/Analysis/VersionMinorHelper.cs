using System;

namespace Analysis
{
	/// <summary>
	/// Stands for Version.Minor.
	/// </summary>
	internal static class VersionMinorHelper
	{
		public static int GetMinor(Version version)
		{
			return version.Minor;
		}
	}
}
