using System.Drawing;
using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// The small window ReportExportPanel shows on its progress thread while a report is
	/// exported: a running bar, centred over the form the panel stands on.
	/// </summary>
	internal sealed class ExportProgressForm : Form
	{
		public ExportProgressForm(Form owner)
		{
			Label label = new Label();
			label.Text = "Exporting, please wait...";
			label.Location = new Point(12, 12);
			label.AutoSize = true;
			ProgressBar bar = new ProgressBar();
			bar.Style = ProgressBarStyle.Marquee;
			bar.Location = new Point(12, 36);
			bar.Size = new Size(256, 16);
			Controls.Add(label);
			Controls.Add(bar);
			ClientSize = new Size(280, 64);
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			ShowInTaskbar = false;
			ControlBox = false;
			Text = "Export";
			if (owner != null)
			{
				StartPosition = FormStartPosition.Manual;
				Location = new Point(owner.Left + (owner.Width - Width) / 2, owner.Top + (owner.Height - Height) / 2);
			}
			else
			{
				StartPosition = FormStartPosition.CenterScreen;
			}
		}
	}
}
