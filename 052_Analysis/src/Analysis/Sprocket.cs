using System.Collections;

namespace Analysis
{
	/// <summary>
	/// Stands for Hashtable.Clear.
	/// </summary>
	internal static class Sprocket
	{
		public static void Clear(Hashtable table)
		{
			table.Clear();
		}
	}
}
