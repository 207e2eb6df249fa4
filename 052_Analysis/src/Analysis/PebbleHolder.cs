using System.Collections;

namespace Analysis
{
	/// <summary>
	/// Stands for Hashtable.ContainsKey.
	/// </summary>
	internal static class PebbleHolder
	{
		public static bool Call(Hashtable table, object key)
		{
			return table.ContainsKey(key);
		}
	}
}
