using System.Collections;

namespace Analysis
{
	/// <summary>
	/// Stands for IEnumerator.Current.
	/// </summary>
	internal static class EnumeratorCurrentGetter
	{
		public static object Invoke(IEnumerator enumerator)
		{
			return enumerator.Current;
		}
	}
}
