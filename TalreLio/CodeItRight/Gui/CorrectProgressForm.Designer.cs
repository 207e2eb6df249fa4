#pragma warning disable 1591

namespace TalreLio.CodeItRight.Gui
{
    public sealed partial class CorrectProgressForm
    {
        // NOTE: The following procedure is required by the Windows Form Designer
        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.ProgressLabel = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.progressBar1 = new TalreLio.CodeItRight.Gui.CustomProgressBar();
            this.HeaderLabel = new System.Windows.Forms.Label();
            this.ElapsedTimeLabel = new System.Windows.Forms.Label();
            this.EstimatedTotalTimeLabel = new System.Windows.Forms.Label();
            this.ElapsedTimeInfoLabel = new System.Windows.Forms.Label();
            this.EstimatedTotalTimeInfoLabel = new System.Windows.Forms.Label();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(14, 14);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            // 
            // HeaderLabel
            // 
            this.HeaderLabel.Location = new System.Drawing.Point(61, 16);
            this.HeaderLabel.Name = "HeaderLabel";
            this.HeaderLabel.AutoSize = false;
            this.HeaderLabel.Font = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Bold);
            this.HeaderLabel.Size = new System.Drawing.Size(374, 15);
            this.HeaderLabel.TabIndex = 1;
            this.HeaderLabel.Text = "...";
            this.HeaderLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.HeaderLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            // 
            // ProgressLabel
            // 
            this.ProgressLabel.Location = new System.Drawing.Point(61, 45);
            this.ProgressLabel.Name = "ProgressLabel";
            this.ProgressLabel.Size = new System.Drawing.Size(374, 15);
            this.ProgressLabel.TabIndex = 2;
            this.ProgressLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.ProgressLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.progressBar1);
            this.panel1.Location = new System.Drawing.Point(61, 74);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(371, 25);
            this.panel1.TabIndex = 3;
            this.panel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.panel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.progressBar1.Location = new System.Drawing.Point(0, 0);
            this.progressBar1.Maximum = 0;
            this.progressBar1.Minimum = 0;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(367, 19);
            this.progressBar1.TabIndex = 4;
            this.progressBar1.Value = 0;
            this.progressBar1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.progressBar1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            // 
            // ElapsedTimeLabel
            // 
            this.ElapsedTimeLabel.Location = new System.Drawing.Point(61, 107);
            this.ElapsedTimeLabel.Name = "ElapsedTimeLabel";
            this.ElapsedTimeLabel.AutoSize = true;
            this.ElapsedTimeLabel.Size = new System.Drawing.Size(150, 21);
            this.ElapsedTimeLabel.TabIndex = 7;
            this.ElapsedTimeLabel.Text = "Elapsed Time: ";
            this.ElapsedTimeLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.ElapsedTimeLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            // 
            // ElapsedTimeInfoLabel
            // 
            this.ElapsedTimeInfoLabel.Location = new System.Drawing.Point(61, 107);
            this.ElapsedTimeInfoLabel.Name = "ElapsedTimeInfoLabel";
            this.ElapsedTimeInfoLabel.AutoSize = true;
            this.ElapsedTimeInfoLabel.Size = new System.Drawing.Size(150, 21);
            this.ElapsedTimeInfoLabel.TabIndex = 7;
            this.ElapsedTimeInfoLabel.Text = "0:00:00";
            this.ElapsedTimeInfoLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.ElapsedTimeInfoLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            // 
            // EstimatedTotalTimeLabel
            // 
            this.EstimatedTotalTimeLabel.Location = new System.Drawing.Point(250, 107);
            this.EstimatedTotalTimeLabel.Name = "EstimatedTotalTimeLabel";
            this.EstimatedTotalTimeLabel.AutoSize = true;
            this.EstimatedTotalTimeLabel.Size = new System.Drawing.Size(150, 21);
            this.EstimatedTotalTimeLabel.TabIndex = 8;
            this.EstimatedTotalTimeLabel.Text = "Estimated Total: ";
            this.EstimatedTotalTimeLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.EstimatedTotalTimeLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            // 
            // EstimatedTotalTimeInfoLabel
            // 
            this.EstimatedTotalTimeInfoLabel.Location = new System.Drawing.Point(250, 107);
            this.EstimatedTotalTimeInfoLabel.Name = "EstimatedTotalTimeLabel";
            this.EstimatedTotalTimeInfoLabel.AutoSize = true;
            this.EstimatedTotalTimeInfoLabel.Size = new System.Drawing.Size(150, 21);
            this.EstimatedTotalTimeInfoLabel.TabIndex = 8;
            this.EstimatedTotalTimeInfoLabel.Text = "0:00:00";
            this.EstimatedTotalTimeInfoLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.EstimatedTotalTimeInfoLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelBtn.Location = new System.Drawing.Point(354, 138);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(74, 22);
            this.CancelBtn.TabIndex = 29;
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.Click += new System.EventHandler(this.OnCancelClicked);
            // 
            // CorrectProgressForm
            // 
            this.AcceptButton = this.CancelBtn;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new System.Drawing.Size(440, 172);
            this.ControlBox = false;
            this.Controls.Add(this.HeaderLabel);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.ProgressLabel);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.ElapsedTimeLabel);
            this.Controls.Add(this.EstimatedTotalTimeLabel);
            this.Controls.Add(this.ElapsedTimeInfoLabel);
            this.Controls.Add(this.EstimatedTotalTimeInfoLabel);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CorrectProgressForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnClosing);
            this.Load += new System.EventHandler(this.OnFormLoad);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        private System.Windows.Forms.Label ProgressLabel;
        private System.Windows.Forms.Label HeaderLabel;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel panel1;
        private CustomProgressBar progressBar1;
        private System.Windows.Forms.Label ElapsedTimeLabel;
        private System.Windows.Forms.Label EstimatedTotalTimeLabel;
        private System.Windows.Forms.Label ElapsedTimeInfoLabel;
        private System.Windows.Forms.Label EstimatedTotalTimeInfoLabel;
        private System.Windows.Forms.Button CancelBtn;
    }
}
#pragma warning restore 1591
