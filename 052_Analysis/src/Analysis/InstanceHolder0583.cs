using System;

namespace Analysis
{
	/// <summary>
	/// Stands for value.Value, the date a DateTime? holds.
	/// </summary>
	internal static class InstanceHolder0583
	{
		public static DateTime cb5aa1e1d66d0fe9e5d3b600e571717c8(ref DateTime? value)
		{
			return value.Value;
		}
	}
}
