using System;

namespace Analysis
{
	/// <summary>
	/// Stands for Array.Copy.
	/// </summary>
	internal static class InstanceHolder072
	{
		public static void Invoke(Array source, int sourceIndex, Array destination, int destinationIndex, int length)
		{
			Array.Copy(source, sourceIndex, destination, destinationIndex, length);
		}
	}
}
