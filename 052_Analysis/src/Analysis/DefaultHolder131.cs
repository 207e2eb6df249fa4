using System;
using System.Runtime.InteropServices;

namespace Analysis
{
	/// <summary>
	/// Stands for Marshal.GetObjectForNativeVariant.
	/// </summary>
	internal static class DefaultHolder131
	{
		public static object Invoke(IntPtr variant)
		{
			return Marshal.GetObjectForNativeVariant(variant);
		}
	}
}
