using System.Collections;

namespace Analysis
{
	/// <summary>
	/// Stands for new Hashtable().
	/// </summary>
	internal static class ThetaHolder
	{
		public static Hashtable CreateTable()
		{
			return new Hashtable();
		}

		public static Hashtable Invoke()
		{
			return new Hashtable();
		}
	}
}
