namespace DocumentationMaintenance {
    using System;
    using System.Windows.Forms;
    internal class AddFilePatternForm : System.Windows.Forms.Form {
        private System.ComponentModel.Container components;
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (this.components != null) {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.okButton = new Infragistics.Win.Misc.UltraButton();
            this.cancelButton = new Infragistics.Win.Misc.UltraButton();
            this.infoLabel = new System.Windows.Forms.Label();
            this.filePatternTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.SuspendLayout();
            this.okButton.Anchor =  (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.okButton.Location = new System.Drawing.Point(100, 65);
            this.okButton.Name = "OKButton";
            this.okButton.Size = new System.Drawing.Size(74, 25);
            this.okButton.TabIndex = 6;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.OkButton_Click);
            this.cancelButton.Anchor =  (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(179, 65);
            this.cancelButton.Name = "CancelBtn";
            this.cancelButton.Size = new System.Drawing.Size(74, 25);
            this.cancelButton.TabIndex = 7;
            this.cancelButton.Text = "Cancel";
            this.infoLabel.Location = new System.Drawing.Point(10, 12);
            this.infoLabel.Name = "InfoLabel";
            this.infoLabel.Size = new System.Drawing.Size(242, 20);
            this.infoLabel.TabIndex = 1;
            this.infoLabel.Text = "";
            this.infoLabel.Text = "Ignore Files by Pattern:";
            this.filePatternTextBox.Anchor =  (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.
                filePatternTextBox.Location = new System.Drawing.Point(10, 34);
            this.filePatternTextBox.Name = "FilePatternTextBox";
            this.filePatternTextBox.Size = new System.Drawing.Size(242, 21);
            this.
                filePatternTextBox.TabIndex = 2;
            this.
                filePatternTextBox.TextBox.BackColor = System.Drawing.SystemColors.Window;
            this.
                filePatternTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.
                filePatternTextBox.TextBox.TextChanged += new System.EventHandler(this.FilePatternTextBox_TextChanged);
            this.CancelButton = this.cancelButton;
            this.AcceptButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(262, 98);
            this.Controls.Add(this.filePatternTextBox);
            this.Controls.Add(this.infoLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.
                FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "AddFilePatternForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Ignore Files by Pattern";
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ResumeLayout(false);
        }
        #region General
        private Infragistics.Win.Misc.UltraButton okButton;
        private Infragistics.Win.Misc.UltraButton cancelButton;
        private System.Windows.Forms.Label infoLabel;
        private TalreLio.CodeItRight.Gui.FlatTextBox filePatternTextBox;
        public AddFilePatternForm() {
            InitializeComponent();
            this.Icon = TalreLio.GhostDoc.VsPackage.IconResource400;
            FilePatternTextBox_TextChanged(this, EventArgs.Empty);
        }
        public string GetPattern() {
            return filePatternTextBox.TextBox.Text;
        }
        public void SetPattern(string pattern) {
            this.filePatternTextBox.TextBox.Text = pattern;
        }
        #endregion
        #region Events
        private void FilePatternTextBox_TextChanged(object sender, EventArgs e) {
            this.okButton.Enabled = 
                ( this.filePatternTextBox.TextBox.Text.Trim().Length > 0 );
        }
        private void OkButton_Click(object sender, EventArgs e) {
            string singlePattern = this.filePatternTextBox.TextBox.Text.Trim();
            if (singlePattern.Length > 0) {
                this.filePatternTextBox.TextBox.Text = singlePattern;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }
        #endregion
    }
}
