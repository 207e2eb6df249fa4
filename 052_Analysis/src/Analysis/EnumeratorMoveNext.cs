using System.Collections;

namespace Analysis
{
	/// <summary>
	/// Stands for IEnumerator.MoveNext.
	/// </summary>
	internal static class EnumeratorMoveNext
	{
		public static bool Invoke(IEnumerator enumerator)
		{
			return enumerator.MoveNext();
		}
	}
}
