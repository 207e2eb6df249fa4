namespace TalreLio.Core.Workspace.Wizards {
    using System;
    
    
    public sealed partial class WizardWindow : TalreLio.Core.Workspace.Controls.XPStyleForm {
        
        private System.Windows.Forms.Panel _bottomPanel;
        
        private System.Windows.Forms.Button _backButton;
        
        private System.Windows.Forms.Button _nextButton;
        
        private System.Windows.Forms.Button _cancelButton;
        
        private System.Windows.Forms.Button _finishButton;
        
        private System.Windows.Forms.Label _bottomDivider;
        
        private System.Windows.Forms.ToolTip _tooltip;
        
        private System.ComponentModel.Container components;
        
        private WizardPage _firstPage;
        
        private bool _firstPageLoaded;
        
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this._bottomPanel = new System.Windows.Forms.Panel();
            this._backButton = new System.Windows.Forms.Button();
            this._nextButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._bottomDivider = new System.Windows.Forms.Label();
            this._finishButton = new System.Windows.Forms.Button();
            this._bottomPanel.SuspendLayout();
            this._tooltip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // _cancelButton
            // 
            this._cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Location = new System.Drawing.Point(285, 16);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(75, 25);
            this._cancelButton.TabIndex = 20;
            this._cancelButton.Text = "Cancel";
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // _backButton
            // 
            this._backButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._backButton.Location = new System.Drawing.Point(372, 16);
            this._backButton.Name = "_backButton";
            this._backButton.Size = new System.Drawing.Size(75, 25);
            this._backButton.TabIndex = 21;
            this._backButton.Text = "< &Back";
            this._backButton.Click += new System.EventHandler(this._backButton_Click);
            // 
            // _nextButton
            // 
            this._nextButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._nextButton.Location = new System.Drawing.Point(448, 16);
            this._nextButton.Name = "_nextButton";
            this._nextButton.Size = new System.Drawing.Size(75, 25);
            this._nextButton.TabIndex = 22;
            this._nextButton.Text = "&Next >";
            this._nextButton.Click += new System.EventHandler(this._nextButton_Click);
            // 
            // _bottomDivider
            // 
            this._bottomDivider.Dock = System.Windows.Forms.DockStyle.Top;
            this._bottomDivider.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._bottomDivider.Location = new System.Drawing.Point(0, 0);
            this._bottomDivider.Name = "_bottomDivider";
            this._bottomDivider.Size = new System.Drawing.Size(620, 1);
            this._bottomDivider.TabStop = false;
            // 
            // _finishButton
            // 
            this._finishButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._finishButton.Location = new System.Drawing.Point(535, 16);
            this._finishButton.Name = "_finishButton";
            this._finishButton.Size = new System.Drawing.Size(75, 25);
            this._finishButton.TabIndex = 23;
            this._finishButton.Text = "&Finish";
            this._finishButton.Click += new System.EventHandler(this._finishButton_Click);
            // 
            // _bottomPanel
            // 
            this._bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._bottomPanel.Location = new System.Drawing.Point(0, 304);
            this._bottomPanel.Name = "_bottomPanel";
            this._bottomPanel.Size = new System.Drawing.Size(620, 56);
            this._bottomPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
                        this._finishButton,
                        this._bottomDivider,
                        this._backButton,
                        this._nextButton,
                        this._cancelButton});
            this._bottomPanel.TabStop = false;
            // 
            // WizardWindow
            // 
            this.AcceptButton = this._nextButton;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new System.Drawing.Size(620, 428);
            this.AutoSize = true;
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                        this._bottomPanel});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "WizardWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "WizardWindow";
            this.Load += new System.EventHandler(this.WizardWindow_Load);
            this.Shown += new System.EventHandler(this.WizardWindow_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.WizardWindow_KeyDown);
            this._bottomPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
