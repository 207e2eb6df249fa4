using System.Collections;
using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for AddIns.GetEnumerator.
	/// </summary>
	internal static class AddInsEnumerator
	{
		public static IEnumerator Invoke(AddIns addIns)
		{
			return addIns.GetEnumerator();
		}
	}
}
