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

		public static int ReadCachedCount()
		{
			throw new FileNotFoundException("The licence data was not found.");
		}

		public static System.DateTime ReadLastUpdated()
		{
			throw new FileNotFoundException("The licence data was not found.");
		}

		public static string ReadDefaultValue()
		{
			throw new FileNotFoundException("The licence data was not found.");
		}

		/// <summary>
		/// The state flags of the store, read by the About window to word the unlicensed state: with
		/// no data the store is neither changed, loaded nor initialized, at index 0.
		/// </summary>
		public static bool ReadIsDirty()
		{
			return false;
		}

		public static bool ReadHasLoaded()
		{
			return false;
		}

		public static bool ReadIsInitialized()
		{
			return false;
		}

		public static int ReadCurrentIndex()
		{
			return 0;
		}
	}
}
