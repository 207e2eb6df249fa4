using System.Collections;

namespace Analysis
{
	/// <summary>
	/// Stands for the Hashtable indexer (set).
	/// </summary>
	internal static class SingletonHolder1352
	{
		public static void SetItem(Hashtable table, object key, object value)
		{
			table[key] = value;
		}

		public static void Call(Hashtable table, object key, object value)
		{
			table[key] = value;
		}
	}
}
