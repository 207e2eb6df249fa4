using System.IO;

namespace Analysis
{
	/// <summary>
	/// The licence store the analysis commands check before they run (CheckReady raises
	/// FileNotFoundException when the licence data is missing). The store itself is not part of
	/// this build, so its data is never found and every caller goes on as unlicensed.
	/// </summary>
	internal static class OptionStore
	{
		public static void CheckReady()
		{
			throw new FileNotFoundException("The licence data was not found.");
		}

		public static bool ReadIsEnabled()
		{
			throw new FileNotFoundException("The licence data was not found.");
		}
	}
}
