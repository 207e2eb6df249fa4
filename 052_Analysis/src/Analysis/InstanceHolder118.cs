using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// Stands for Form.Close.
	/// </summary>
	internal static class InstanceHolder118
	{
		public static void Invoke(Form form)
		{
			form.Close();
		}
	}
}
