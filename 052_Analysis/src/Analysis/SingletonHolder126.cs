using System.Collections;

namespace Analysis
{
	/// <summary>
	/// Stands for the Hashtable indexer (get).
	/// </summary>
	internal static class SingletonHolder126
	{
		public static object GetItem(Hashtable table, object key)
		{
			return table[key];
		}

		public static object Call(Hashtable table, object key)
		{
			return table[key];
		}
	}
}
