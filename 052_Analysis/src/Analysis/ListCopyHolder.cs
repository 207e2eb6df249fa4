using System;
using System.Collections;

namespace Analysis
{
	/// <summary>
	/// Stands for ArrayList.CopyTo.
	/// </summary>
	internal static class ListCopyHolder
	{
		public static void CopyTo(ArrayList list, Array array)
		{
			list.CopyTo(array);
		}
	}
}
