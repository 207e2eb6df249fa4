using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// Stands for Control.Parent.
	/// </summary>
	internal static class OpalHolder2
	{
		public static Control Invoke(Control control)
		{
			return control.Parent;
		}

		public static Control Get(Control control)
		{
			return control.Parent;
		}

		public static Control GetParent(Control control)
		{
			return control.Parent;
		}
	}
}
