using System.Collections;

namespace Analysis
{
	/// <summary>
	/// Stands for Hashtable.ContainsKey.
	/// </summary>
	internal static class Temper
	{
		public static bool Contains(Hashtable table, object key)
		{
			return table.ContainsKey(key);
		}
	}
}
