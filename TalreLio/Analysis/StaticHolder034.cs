using System;

namespace Analysis
{
	/// <summary>
	/// Stands for Console.WriteLine: the command line prints its messages on the console.
	/// </summary>
	internal static class StaticHolder034
	{
		public static void Invoke(string value)
		{
			Console.WriteLine(value);
		}
	}
}
