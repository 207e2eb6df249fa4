using System.Collections;

namespace Analysis
{
	/// <summary>
	/// ConfigurationCache.GetEntries: the licence entries come only from the hidden licence data, so the list is empty.
	/// </summary>
	internal static class InstanceHolder025
	{
		public static ArrayList AlternateInstance()
		{
			return new ArrayList();
		}
	}
}
