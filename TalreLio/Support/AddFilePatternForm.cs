namespace Support
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Asks for one file pattern of the solution ignore list; OK only with a pattern typed.
    /// </summary>
    internal sealed class AddFilePatternForm : Form
    {
        private readonly TextBox patternTextBox = new TextBox();
        private readonly Button okButton = new Button();

        public AddFilePatternForm(string caption)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 72);
            patternTextBox.SetBounds(8, 8, 304, 20);
            patternTextBox.TextChanged += delegate { okButton.Enabled = Pattern.Length > 0; };
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.Enabled = false;
            okButton.SetBounds(156, 40, 75, 23);
            Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancelButton.SetBounds(237, 40, 75, 23);
            Controls.AddRange(new Control[] { patternTextBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        public string Pattern
        {
            get { return patternTextBox.Text.Trim(); }
            set { patternTextBox.Text = value; }
        }
    }
}
