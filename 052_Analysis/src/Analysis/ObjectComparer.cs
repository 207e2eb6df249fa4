namespace Analysis
{
	/// <summary>
	/// Stands for object.Equals.
	/// </summary>
	internal static class ObjectComparer
	{
		public static bool Invoke(object left, object right)
		{
			return object.Equals(left, right);
		}
	}
}
