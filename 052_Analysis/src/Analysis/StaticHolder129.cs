using System;

namespace Analysis
{
	/// <summary>
	/// Stands for date.ToShortDateString().
	/// </summary>
	internal static class StaticHolder129
	{
		public static string cb5aa1e1d66d0fe9e5d3b600e571717c8(ref DateTime date)
		{
			return date.ToShortDateString();
		}
	}
}
