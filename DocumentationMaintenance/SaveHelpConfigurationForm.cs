using System;
using System.Drawing;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The "Save As" dialog of the help configuration: asks the name to save the configuration
    /// under, starting with the name of the selected one. OK is enabled only for a non-blank name.
    /// </summary>
    internal sealed class SaveHelpConfigurationForm : Form
    {
        private readonly TextBox nameTextBox = new TextBox();
        private readonly Button okButton = new Button();

        public SaveHelpConfigurationForm(TalreLio.Spelling.Services.HelpConfigurations configurations, int selectedIndex)
        {
            Text = "Save Help Configuration";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 90);

            Label nameLabel = new Label { Text = "Configuration &name:", Location = new Point(8, 10), AutoSize = true };
            nameTextBox.Location = new Point(8, 28);
            nameTextBox.Width = 284;
            nameTextBox.TextChanged += delegate { okButton.Enabled = nameTextBox.Text.Trim().Length > 0; };
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(136, 58);
            Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(217, 58) };
            Controls.AddRange(new Control[] { nameLabel, nameTextBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;

            okButton.Enabled = false;
            if (configurations != null && configurations._helpConfigurations != null
                && selectedIndex >= 0 && selectedIndex < configurations._helpConfigurations.Length)
            {
                nameTextBox.Text = configurations._helpConfigurations[selectedIndex].Name;
            }
            nameTextBox.SelectAll();
        }

        public string GetNewName()
        {
            return nameTextBox.Text.Trim();
        }
    }
}
