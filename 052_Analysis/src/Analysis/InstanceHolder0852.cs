using System;

namespace Analysis
{
	/// <summary>
	/// Stands for Delegate.Combine.
	/// </summary>
	internal static class InstanceHolder0852
	{
		public static Delegate Combine(Delegate a, Delegate b)
		{
			return Delegate.Combine(a, b);
		}
	}
}
