using System;

namespace Analysis
{
	/// <summary>
	/// Stands for Environment.NewLine.
	/// </summary>
	internal static class MarkerHolder
	{
		public static string Call()
		{
			return Environment.NewLine;
		}
	}
}
