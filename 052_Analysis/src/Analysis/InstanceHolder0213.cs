using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// Stands for Form.ShowDialog with an owner.
	/// </summary>
	internal static class InstanceHolder0213
	{
		public static DialogResult Invoke(Form form, IWin32Window owner)
		{
			return form.ShowDialog(owner);
		}

		public static DialogResult Call(Form form, IWin32Window owner)
		{
			return form.ShowDialog(owner);
		}
	}
}
