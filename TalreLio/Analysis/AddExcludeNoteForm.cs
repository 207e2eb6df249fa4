using System.Drawing;
using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// Asks for the note stored with an exclusion; the caller reads NoteText after OK.
	/// </summary>
	internal sealed class AddExcludeNoteForm : Form
	{
		private Label noteLabel;

		private TextBox noteTextBox;

		private Button okButton;

		private Button cancelButton;

		public AddExcludeNoteForm()
		{
			this.noteLabel = new Label();
			this.noteTextBox = new TextBox();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			this.noteLabel.Location = new Point(12, 9);
			this.noteLabel.Size = new Size(360, 18);
			this.noteLabel.Text = "Exclusion note:";
			this.noteTextBox.Location = new Point(12, 30);
			this.noteTextBox.Multiline = true;
			this.noteTextBox.Size = new Size(360, 80);
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point(216, 120);
			this.okButton.Size = new Size(75, 23);
			this.okButton.Text = "OK";
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(297, 120);
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.Text = "Cancel";
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(384, 155);
			this.Controls.Add(this.noteLabel);
			this.Controls.Add(this.noteTextBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Add Exclusion Note";
			this.ResumeLayout(false);
		}

		public string NoteText
		{
			get
			{
				return this.noteTextBox.Text;
			}
		}
	}
}
