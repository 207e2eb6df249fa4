namespace Support
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Edits the name of one excluded region; OK only with a name typed.
    /// </summary>
    internal sealed class EditExcludeRegionForm : Form
    {
        private readonly TextBox regionTextBox = new TextBox();
        private readonly Button okButton = new Button();

        public EditExcludeRegionForm()
        {
            Text = "Edit Excluded Region";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 72);
            regionTextBox.SetBounds(8, 8, 304, 20);
            regionTextBox.TextChanged += delegate { okButton.Enabled = ExcludedRegion.Length > 0; };
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.Enabled = false;
            okButton.SetBounds(156, 40, 75, 23);
            Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancelButton.SetBounds(237, 40, 75, 23);
            Controls.AddRange(new Control[] { regionTextBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        public string ExcludedRegion
        {
            get { return regionTextBox.Text.Trim(); }
            set { regionTextBox.Text = value; }
        }
    }
}
