using System.Collections;

namespace Analysis
{
	/// <summary>
	/// Stands for ArrayList.Add.
	/// </summary>
	internal static class SingletonHolder1272
	{
		public static int Add(ArrayList list, object value)
		{
			return list.Add(value);
		}
	}
}
