using System.Collections;

namespace Analysis
{
	/// <summary>
	/// Stands for ArrayList.Count.
	/// </summary>
	internal static class SingletonHolder120
	{
		public static int GetCount(ArrayList list)
		{
			return list.Count;
		}
	}
}
