using System.Collections;

namespace Analysis
{
	/// <summary>
	/// Stands for new ArrayList().
	/// </summary>
	internal static class JasperHolder
	{
		public static ArrayList CreateList()
		{
			return new ArrayList();
		}
	}
}
