/*
 * Shows a modal choice between loading one project, loading all projects, or cancelling. Each
 * button sets the form's DialogResult: Yes for one project, OK for all, Cancel to abort.
 */
using System;
using System.Windows.Forms;

using TalreLio.CodeObjectModel.Reflection;

namespace DocumentationMaintenance
{
    internal sealed class DeferredProjectsWarningForm : Form
    {
        // Fields

        private System.Windows.Forms.Button loadButton;
        private System.Windows.Forms.Button loadAllButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label messageLabel;
        private System.Windows.Forms.Label informationLabel;

        // Constructors

        public DeferredProjectsWarningForm(string projectFilesPath, IProject project)
        {
            InitializeComponent();

            // The window title shows the passed path rather than a fixed caption.
            this.Text = projectFilesPath;

            if (project != null)
            {
                // Replaces the {0} placeholder with the project's name; with a null project the
                // literal placeholder stays visible.
                messageLabel.Text =
                    String.Format(messageLabel.Text, project.Name);
            }
        }

        // Methods

        private void InitializeComponent()
        {
            loadButton = new System.Windows.Forms.Button();
            loadAllButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            messageLabel = new System.Windows.Forms.Label();
            informationLabel = new System.Windows.Forms.Label();

            SuspendLayout();
            // 
            // messageLabel
            // 
            messageLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            messageLabel.Location = new System.Drawing.Point(8, 8);
            messageLabel.Name = "Label1";
            messageLabel.Size = new System.Drawing.Size(400, 40);
            messageLabel.TabIndex = 1;
            messageLabel.Text =
                "Your solution is open in Deferred Mode. This action requires loading project " +
                "{0} in the Solution Explorer.";
            // 
            // informationLabel
            // 
            informationLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            informationLabel.Location = new System.Drawing.Point(8, 48);
            informationLabel.Name = "Label2";
            informationLabel.Size = new System.Drawing.Size(400, 20);
            informationLabel.TabIndex = 2;
            informationLabel.Text = "You can also choose to load all projects in the Solution Explorer.";
            // 
            // loadButton
            // 
            loadButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            loadButton.Location = new System.Drawing.Point(178, 101);
            loadButton.DialogResult = DialogResult.Yes;
            loadButton.Name = "LoadButton";
            loadButton.Size = new System.Drawing.Size(74, 25);
            loadButton.TabIndex = 3;
            loadButton.Text = "&Load";
            loadButton.Click += new EventHandler(LoadCurrentButton_Click);
            // 
            // loadAllButton
            // 
            loadAllButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            loadAllButton.Location = new System.Drawing.Point(256, 101);
            loadAllButton.DialogResult = DialogResult.OK;
            loadAllButton.Name = "LoadAllButton";
            loadAllButton.Size = new System.Drawing.Size(74, 25);
            loadAllButton.TabIndex = 4;
            loadAllButton.Text = "Load &All";
            loadAllButton.Click += new EventHandler(LoadAllButton_Click);
            // 
            // cancelButton
            // 
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new System.Drawing.Point(334, 101);
            cancelButton.Name = "CancelBtn";
            cancelButton.Size = new System.Drawing.Size(74, 25);
            cancelButton.TabIndex = 11;
            cancelButton.Text = "Cancel";
            cancelButton.Click += new EventHandler(CancelButton_Click);
            // 
            // DeferredProjectsWarningForm
            // 
            AcceptButton = loadButton;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(412, 135);
            Controls.Add(messageLabel);
            Controls.Add(informationLabel);
            Controls.Add(cancelButton);
            Controls.Add(loadButton);
            Controls.Add(loadAllButton);
            Font = new System.Drawing.Font("Tahoma", 8.25F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MaximumSize = new System.Drawing.Size(1280, 206);
            MinimizeBox = false;
            Name = "DeferredProjectsWarningForm";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoScaleMode = AutoScaleMode.Font;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            ResumeLayout(false);
        }

        /// <summary>
        /// Close keeps the Yes result already set by the button.
        /// </summary>
        private void LoadCurrentButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void LoadAllButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
