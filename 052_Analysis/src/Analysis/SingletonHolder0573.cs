using System.Drawing;

namespace Analysis
{
	/// <summary>
	/// Stands for SystemColors.Window.
	/// </summary>
	internal static class SingletonHolder0573
	{
		public static Color Invoke()
		{
			return SystemColors.Window;
		}
	}
}
