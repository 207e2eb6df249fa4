namespace TalreLio.Core.Workspace.Controls
{
	using System.Windows.Forms;

	/// <summary>
	/// Base of the add-in's dialogs: a form drawn with the system's visual styles.
	/// </summary>
	public class XPStyleForm : Form
	{
		public XPStyleForm()
		{
			Application.EnableVisualStyles();
		}
	}
}
