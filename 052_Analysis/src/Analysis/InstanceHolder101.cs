using System;

namespace Analysis
{
	/// <summary>
	/// Stands for Delegate.Remove.
	/// </summary>
	internal static class InstanceHolder101
	{
		public static Delegate Remove(Delegate source, Delegate value)
		{
			return Delegate.Remove(source, value);
		}
	}
}
