using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// Stands for Form.Activate: the correction report is brought to the front after each correction
	/// (which works in the editor) and at the end of the batch, where it stays open with its report.
	/// </summary>
	internal static class InstanceHolder118
	{
		public static void Invoke(Form form)
		{
			form.Activate();
		}
	}
}
