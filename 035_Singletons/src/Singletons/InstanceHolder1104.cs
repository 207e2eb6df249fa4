using System.Drawing;

namespace Singletons
{
	/// <summary>
	/// Stands for SystemColors.ControlText.
	/// </summary>
	internal static class InstanceHolder1104
	{
		public static Color Invoke()
		{
			return SystemColors.ControlText;
		}
	}
}
