/*
 * Fixed, topmost, centered dialog showing an icon, a text label and the progress bar inherited
 * from its base.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TalreLio.CodeItRight.Gui
{
	public sealed class WaitForm : AbstractWaitForm
	{
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label1;

		public WaitForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(WaitForm));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.ProgressBar = new TalreLio.CodeItRight.Gui.CustomProgressBar();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Bitmap)(resources.GetObject("PictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(14, 14);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(57, 23);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(248, 32);
			this.label1.TabIndex = 1;
			this.label1.Text = "Installing Add-In commands...";
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.panel1.Controls.Add(this.ProgressBar);
			this.panel1.Location = new System.Drawing.Point(57, 45);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(240, 21);
			this.panel1.TabIndex = 2;
			// 
			// progressBar
			// 
			this.ProgressBar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ProgressBar.Maximum = 100;
			this.ProgressBar.Minimum = 0;
			this.ProgressBar.Name = "progressBar";
			this.ProgressBar.Size = new System.Drawing.Size(236, 16);
			this.ProgressBar.TabIndex = 0;
			this.ProgressBar.Value = 10;
			// 
			// WaitForm
			// 
			this.ClientSize = new System.Drawing.Size(310, 79);
			this.ControlBox = false;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WaitForm";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.WindowState = System.Windows.Forms.FormWindowState.Normal;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		protected override void SetMessage()
		{
			label1.Text = Message;
		}
	}
}
