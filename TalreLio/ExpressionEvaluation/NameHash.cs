using System;

namespace ExpressionEvaluation
{
	/// <summary>
	/// Holder for the name hash used to skip names quickly; equal names in any case give equal hashes.
	/// </summary>
	internal static class NameHash
	{
		public static int GetNameHash(string name)
		{
			return StringComparer.OrdinalIgnoreCase.GetHashCode(name);
		}
	}
}
