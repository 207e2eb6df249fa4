namespace DocumentationMaintenance {
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Dialog that asks for one file extension for the spelling ignore list, empty for a new entry
    /// or filled with the entry being edited.
    /// </summary>
    internal class AddEditExcludeExtensionForm : Form {
        private Label infoLabel = new Label();
        private TextBox extensionTextBox = new TextBox();
        private Button okButton = new Button();
        private Button cancelButton = new Button();

        public AddEditExcludeExtensionForm() {
            infoLabel.Location = new Point(10, 12);
            infoLabel.Size = new Size(242, 20);
            infoLabel.Text = "Ignore Files by Extension:";
            extensionTextBox.Location = new Point(10, 34);
            extensionTextBox.Size = new Size(242, 21);
            extensionTextBox.TextChanged += new EventHandler(ExtensionTextBox_TextChanged);
            okButton.Location = new Point(100, 65);
            okButton.Size = new Size(74, 25);
            okButton.Text = "OK";
            okButton.Click += new EventHandler(OkButton_Click);
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(179, 65);
            cancelButton.Size = new Size(74, 25);
            cancelButton.Text = "Cancel";
            Controls.AddRange(new Control[] { infoLabel, extensionTextBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(262, 98);
            Font = new Font("Tahoma", 8.25F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Ignore Files by Extension";
            ExtensionTextBox_TextChanged(this, EventArgs.Empty);
        }

        public string Extension {
            get { return extensionTextBox.Text; }
            set { extensionTextBox.Text = value; }
        }

        private void ExtensionTextBox_TextChanged(object sender, EventArgs e) {
            okButton.Enabled = extensionTextBox.Text.Trim().Length > 0;
        }

        private void OkButton_Click(object sender, EventArgs e) {
            extensionTextBox.Text = extensionTextBox.Text.Trim();
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
