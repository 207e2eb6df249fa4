namespace DocumentationMaintenance
{
    partial class TestFilePatternsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.PassedTestLabel = new System.Windows.Forms.Label();
            this.PassedTextBox = new System.Windows.Forms.TextBox();
            this.FailedTextBox = new System.Windows.Forms.TextBox();
            this.FailedLabel = new System.Windows.Forms.Label();
            this.OKButton = new System.Windows.Forms.Button();

            this.SuspendLayout();

            this.PassedTestLabel.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.PassedTestLabel.AutoSize = true;
            this.PassedTestLabel.Location = new System.Drawing.Point(8, 9);
            this.PassedTestLabel.Name = "PassedTestLabel";
            this.PassedTestLabel.Size = new System.Drawing.Size(45, 13);
            this.PassedTestLabel.TabIndex = 1;
            this.PassedTestLabel.Tag = "";
            this.PassedTestLabel.Text = @"Solution file that match the patterns:";
            // 
            // PassedTextBox
            // 
            this.PassedTextBox.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.PassedTextBox.Location = new System.Drawing.Point(10, 25);
            this.PassedTextBox.Multiline = true;
            this.PassedTextBox.Name = "PassedTextBox";
            this.PassedTextBox.ReadOnly = true;
            this.PassedTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.PassedTextBox.Size = new System.Drawing.Size(361, 167);
            this.PassedTextBox.TabIndex = 2;
            this.PassedTextBox.Tag = "";
            // 
            // FailedTextBox
            // 
            this.FailedTextBox.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.FailedTextBox.Location = new System.Drawing.Point(10, 219);
            this.FailedTextBox.Multiline = true;
            this.FailedTextBox.Name = "FailedTextBox";
            this.FailedTextBox.ReadOnly = true;
            this.FailedTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.FailedTextBox.Size = new System.Drawing.Size(361, 167);
            this.FailedTextBox.TabIndex = 4;
            // 
            // FailedLabel
            // 
            this.FailedLabel.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.FailedLabel.AutoSize = true;
            this.FailedLabel.Location = new System.Drawing.Point(8, 203);
            this.FailedLabel.Name = "FailedLabel";
            this.FailedLabel.Size = new System.Drawing.Size(38, 13);
            this.FailedLabel.TabIndex = 3;
            this.FailedLabel.Text = @"Solution files that do not match the patterns:";
            // 
            // OKButton
            // 
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.OKButton.Location = new System.Drawing.Point(297, 398);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(74, 25);
            this.OKButton.TabIndex = 5;
            this.OKButton.Text = @"OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // TestFilePatternsForm
            // 
            this.AcceptButton = this.OKButton;
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.OKButton;
            this.ClientSize = new System.Drawing.Size(383, 435);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.FailedTextBox);
            this.Controls.Add(this.FailedLabel);
            this.Controls.Add(this.PassedTextBox);
            this.Controls.Add(this.PassedTestLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Load += new System.EventHandler(this.TestFilePatternsForm_Load);
            this.Name = "TestFilePatterns";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = @"Test File Patterns";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label PassedTestLabel;
        private System.Windows.Forms.TextBox PassedTextBox;
        private System.Windows.Forms.TextBox FailedTextBox;
        private System.Windows.Forms.Label FailedLabel;
        private System.Windows.Forms.Button OKButton;
    }
}
