using System;

namespace Analysis
{
	/// <summary>
	/// Stands for new Exception(message).
	/// </summary>
	internal static class InstanceHolder0523
	{
		public static Exception CreateException(string message)
		{
			return new Exception(message);
		}
	}
}
