using System.IO;

namespace Analysis
{
	/// <summary>
	/// The licence check of the IDE commands (HasAccess raises when there is no access, a
	/// FileNotFoundException when the licence data is missing). The licence data is not part of
	/// this build, so it is never found and every caller goes on as unlicensed.
	/// </summary>
	internal static class HostBridge
	{
		public static void HasAccess()
		{
			throw new FileNotFoundException("The licence data was not found.");
		}

		public static bool IsTraceOn()
		{
			throw new FileNotFoundException("The licence data was not found.");
		}
	}
}
