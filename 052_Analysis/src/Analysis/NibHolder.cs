using System;

namespace Analysis
{
	/// <summary>
	/// Stands for Type.GetTypeFromHandle.
	/// </summary>
	internal static class NibHolder
	{
		public static Type GetTypeFromHandle2(RuntimeTypeHandle handle)
		{
			return Type.GetTypeFromHandle(handle);
		}
	}
}
