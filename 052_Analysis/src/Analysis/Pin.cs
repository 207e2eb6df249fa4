using System;

namespace Analysis
{
	/// <summary>
	/// Stands for new NotImplementedException().
	/// </summary>
	internal static class Pin
	{
		public static Exception Invoke()
		{
			return new NotImplementedException();
		}
	}
}
