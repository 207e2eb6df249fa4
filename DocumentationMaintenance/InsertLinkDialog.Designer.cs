namespace DocumentationMaintenance
{
    partial class InsertLinkDialog
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.OKButton = new Infragistics.Win.Misc.UltraButton();
            this.CancelBtn = new Infragistics.Win.Misc.UltraButton();
            this.TitleTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.UrlLabel = new System.Windows.Forms.Label();
            this.UrlTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.TextLabel = new System.Windows.Forms.Label();
            this.OpenInNewWindowCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            this.OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OKButton.Enabled = false;
            this.OKButton.Location = new System.Drawing.Point(178, 124);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(74, 25);
            this.OKButton.TabIndex = 7;
            this.OKButton.Text = "Insert";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Location = new System.Drawing.Point(260, 124);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(74, 25);
            this.CancelBtn.TabIndex = 8;
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // TitleTextBox
            // 
            this.TitleTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.TitleTextBox.Location = new System.Drawing.Point(8, 73);
            this.TitleTextBox.Name = "TitleTextBox";
            this.TitleTextBox.Size = new System.Drawing.Size(326, 22);
            this.TitleTextBox.TabIndex = 6;
            // 
            // UrlLabel
            // 
            this.UrlLabel.AutoSize = true;
            this.UrlLabel.Location = new System.Drawing.Point(8, 8);
            this.UrlLabel.Name = "UrlLabel";
            this.UrlLabel.Size = new System.Drawing.Size(74, 13);
            this.UrlLabel.TabIndex = 1;
            this.UrlLabel.Text = "&Web address:";
            // 
            // UrlTextBox
            // 
            this.UrlTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.UrlTextBox.Location = new System.Drawing.Point(8, 26);
            this.UrlTextBox.Name = "UrlTextBox";
            this.UrlTextBox.Size = new System.Drawing.Size(326, 22);
            this.UrlTextBox.TabIndex = 2;
            this.UrlTextBox.TextBox.TextChanged += new System.EventHandler(this.UrlTextBox_TextChanged);
            // 
            // TextLabel
            // 
            this.TextLabel.AutoSize = true;
            this.TextLabel.Location = new System.Drawing.Point(8, 55);
            this.TextLabel.Name = "TextLabel";
            this.TextLabel.Size = new System.Drawing.Size(109, 13);
            this.TextLabel.TabIndex = 5;
            this.TextLabel.Text = "&Text to be displayed:";
            // 
            // OpenInNewWindowCheckBox
            // 
            this.OpenInNewWindowCheckBox.AutoSize = true;
            this.OpenInNewWindowCheckBox.Location = new System.Drawing.Point(8, 101);
            this.OpenInNewWindowCheckBox.Name = "OpenInNewWindowCheckBox";
            this.OpenInNewWindowCheckBox.Size = new System.Drawing.Size(143, 17);
            this.OpenInNewWindowCheckBox.TabIndex = 7;
            this.OpenInNewWindowCheckBox.Text = "&Open link in new window";
            this.OpenInNewWindowCheckBox.UseVisualStyleBackColor = true;
            // 
            // InsertLinkDialog
            // 
            this.AcceptButton = this.OKButton;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new System.Drawing.Size(344, 158);
            this.Controls.Add(this.OpenInNewWindowCheckBox);
            this.Controls.Add(this.UrlTextBox);
            this.Controls.Add(this.UrlLabel);
            this.Controls.Add(this.TextLabel);
            this.Controls.Add(this.TitleTextBox);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.CancelBtn);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InsertLinkForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Insert Link";
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label UrlLabel;
        private TalreLio.CodeItRight.Gui.FlatTextBox UrlTextBox;
        private System.Windows.Forms.Label TextLabel;
        private TalreLio.CodeItRight.Gui.FlatTextBox TitleTextBox;
        private Infragistics.Win.Misc.UltraButton OKButton;
        private Infragistics.Win.Misc.UltraButton CancelBtn;
        private System.Windows.Forms.CheckBox OpenInNewWindowCheckBox;
    }
}
