using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// Stands for Form.IsDisposed.
	/// </summary>
	internal static class FormStateHelper
	{
		public static bool Invoke(Form form)
		{
			return form.IsDisposed;
		}
	}
}
