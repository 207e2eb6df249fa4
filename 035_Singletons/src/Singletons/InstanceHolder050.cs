namespace Singletons
{
	/// <summary>
	/// Stands for Freezable.Freeze.
	/// </summary>
	internal static class InstanceHolder050
	{
		public static void Call(System.Windows.Freezable freezable)
		{
			freezable.Freeze();
		}
	}
}
