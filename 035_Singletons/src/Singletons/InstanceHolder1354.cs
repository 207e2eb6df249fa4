namespace Singletons
{
	/// <summary>
	/// Stands for Shape.Fill = brush.
	/// </summary>
	internal static class InstanceHolder1354
	{
		public static void Call(System.Windows.Shapes.Shape shape, System.Windows.Media.Brush brush)
		{
			shape.Fill = brush;
		}
	}
}
