using System.Drawing;
using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// Shown when a command finds no valid license (its connection check throws
	/// FileNotFoundException): tells the user so and closes on OK. Callers do not read its result.
	/// </summary>
	internal sealed class LicenseDialog : Form
	{
		private Label messageLabel;

		private Button okButton;

		public LicenseDialog()
		{
			this.messageLabel = new Label();
			this.okButton = new Button();
			this.SuspendLayout();
			this.messageLabel.Location = new Point(12, 12);
			this.messageLabel.Size = new Size(360, 48);
			this.messageLabel.Text = TalreLio.Core.Constants.ApplicationShortName + " is not licensed, or its license is not valid. Please register the product to use this command.";
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point(297, 68);
			this.okButton.Size = new Size(75, 23);
			this.okButton.Text = "OK";
			this.AcceptButton = this.okButton;
			this.ClientSize = new Size(384, 103);
			this.Controls.Add(this.messageLabel);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = TalreLio.Core.Constants.ApplicationShortName;
			this.ResumeLayout(false);
		}
	}
}
