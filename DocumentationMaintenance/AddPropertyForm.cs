using System;
using System.Drawing;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Asks for a new solution property: its name, value and description. OK is enabled once a
    /// name is given; the values are read from the properties after OK.
    /// </summary>
    internal class AddPropertyForm : Form
    {
        private TextBox nameTextBox;
        private TextBox valueTextBox;
        private TextBox descriptionTextBox;
        private Button okButton;
        private Button cancelButton;

        public AddPropertyForm()
        {
            InitializeComponent();
        }

        public string PropertyName
        {
            get { return nameTextBox.Text.Trim(); }
        }

        public string PropertyValue
        {
            get { return valueTextBox.Text; }
        }

        public string PropertyDescription
        {
            get { return descriptionTextBox.Text; }
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            nameTextBox = AddRow("&Name:", "NameTextBox", 12);
            valueTextBox = AddRow("&Value:", "ValueTextBox", 40);
            descriptionTextBox = AddRow("&Description:", "DescriptionTextBox", 68);
            nameTextBox.TextChanged += new EventHandler(OnNameTextChanged);
            okButton = new Button { Name = "OkButton", Text = "OK", DialogResult = DialogResult.OK, Enabled = false, Location = new Point(206, 104), Size = new Size(75, 23) };
            cancelButton = new Button { Name = "CancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(287, 104), Size = new Size(75, 23) };
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(374, 139);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "AddPropertyForm";
            Text = "Add Property";
            ResumeLayout(false);
        }

        private TextBox AddRow(string caption, string name, int top)
        {
            Controls.Add(new Label { Text = caption, Location = new Point(12, top + 3), AutoSize = true });
            TextBox box = new TextBox { Name = name, Location = new Point(96, top), Size = new Size(266, 20) };
            Controls.Add(box);
            return box;
        }

        private void OnNameTextChanged(object sender, EventArgs e)
        {
            okButton.Enabled = PropertyName.Length > 0;
        }
    }
}
