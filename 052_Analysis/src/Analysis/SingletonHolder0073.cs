using System;
using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// Stands for control.SizeChanged += handler.
	/// </summary>
	internal static class SingletonHolder0073
	{
		public static void Invoke(Control control, EventHandler handler)
		{
			control.SizeChanged += handler;
		}
	}
}
