using System.Collections.Generic;

namespace Analysis
{
	/// <summary>
	/// Stands for the dictionary indexer (set).
	/// </summary>
	internal static class SharedInstanceHolder50
	{
		public static void ccb5042269a559d2f82228c68a55c0537(IDictionary<int, string> dictionary, int key, string value)
		{
			dictionary[key] = value;
		}
	}
}
