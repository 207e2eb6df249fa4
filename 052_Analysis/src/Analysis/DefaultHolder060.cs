namespace Analysis
{
	/// <summary>
	/// Stands for Path.GetFileNameWithoutExtension(value): the class name of a new item's file name (Rule1.cs
	/// gives Rule1).
	/// </summary>
	internal static class DefaultHolder060
	{
		public static string cb5aa1e1d66d0fe9e5d3b600e571717c8(string value)
		{
			return System.IO.Path.GetFileNameWithoutExtension(value);
		}
	}
}
