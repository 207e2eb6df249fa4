using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// Stands for Form.Show.
	/// </summary>
	internal static class InstanceHolder1363
	{
		public static void Invoke(Form form)
		{
			form.Show();
		}
	}
}
