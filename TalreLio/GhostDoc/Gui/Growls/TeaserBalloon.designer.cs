namespace TalreLio.GhostDoc.Gui.Growls
{
	using System;
	using System.Diagnostics;
	using System.Windows.Forms;
	using System.Drawing;
	using DevComponents.DotNetBar;
	using TalreLio.GhostDoc;

	public sealed class TeaserBalloon : Balloon
	{
		#region Constructors

		public TeaserBalloon(string text1, string text2) : this(text1, text2, 80, 40)
		{
		}

		public TeaserBalloon(string text1, string text2, int text1Height, int text2Height)
		{
			this.InitializeComponent(text1, text2, text1Height, text2Height);

			this.AutoClose = true;
			this.AutoCloseTimeOut = 10;
			this.AlertAnimation = eAlertAnimation.BottomToTop;
			this.AlertAnimationDuration = 300;
			
			var picture = Properties.Resources.BalloonWarning;
			this.balloonImage.Image = picture;

			var closeImage = Properties.Resources.BalloonClose;
			this.CloseButtonPressed = this.CloseButtonHot = this.CloseButtonNormal = closeImage;
		}

		#endregion

		#region Methods

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Instance methods

		private void InitializeComponent(string text1, string text2, int text1Height, int text2Height)
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CustomMessageBox));
			this.balloonImage = new PictureBox();
			this.label1 = new LabelX();
			this.label2 = new LabelX();
			this.label3 = new LabelX();
			this.SuspendLayout();
			// 
			// balloonImage
			// 
			this.balloonImage.BackColor = Color.Transparent;
			this.balloonImage.Image = SystemIcons.Information.ToBitmap();
			this.balloonImage.Location = new Point(10, 10);
			this.balloonImage.Name = "balloonImage";
			this.balloonImage.Size = new System.Drawing.Size(32, 32);
			this.balloonImage.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.BackColor = Color.Transparent;
			this.label1.Location = new Point(60, 20);
			this.label1.Name = "labelX1";
			this.label1.Size = new System.Drawing.Size(184, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = string.Format("<b>{0}</b>", Platform.GhostDoc.VersionIndependentName);
			// 
			// label2
			// 
			this.label2.BackColor = Color.Transparent;
			this.label2.Location = new Point(60, 40);
			this.label2.Name = "labelX2";
            this.label2.Size = new System.Drawing.Size(260, text1Height);
			this.label2.TabIndex = 3;
			this.label2.Text = text1;
			this.label2.TextLineAlignment = StringAlignment.Near;
			this.label2.WordWrap = true;
			this.label2.MarkupLinkClick += label_MarkupLinkClick;
			// 
			// label3
			// 
			this.label3.BackColor = Color.Transparent;
			this.label3.Location = new Point(60, 20 + text1Height + 20);
			this.label3.Name = "labelX3";
			this.label3.Size = new System.Drawing.Size(260, text2Height);
			this.label3.TabIndex = 4;
			this.label3.Text = text2;
			this.label3.TextLineAlignment = StringAlignment.Near;
			this.label3.WordWrap = true;
			this.label3.MarkupLinkClick += label_MarkupLinkClick;
			// 
			// TeaserBalloon
			// 
			this.CaptionFont = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold);
			this.Font = new System.Drawing.Font("Tahoma", 8.25f);
			this.ClientSize = new System.Drawing.Size(330, text1Height + text2Height + 57);
			this.Controls.AddRange(new Control[] { this.label3, this.label2, this.label1, this.balloonImage });
			this.Name = "TeaserBalloon";
			this.Style = eBallonStyle.Office2007Alert;
			this.Load += TeaserBalloon_Load;
			this.Click += TeaserBalloon_Click;
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.ResumeLayout(false);
		}

		private void label_MarkupLinkClick(object sender, MarkupLinkClickEventArgs e)
		{
			try
			{
				var psi = new ProcessStartInfo
				{
					UseShellExecute = true,
					FileName = e.HRef,
					WindowStyle = ProcessWindowStyle.Normal
				};
				Process.Start(psi);
			}
			catch (Exception ex)
			{
				Logging.WriteError("LabelX_MarkupLinkClick", ex);
			}
		}

		private void TeaserBalloon_Load(object sender, EventArgs e)
		{
			this.ForeColor = Color.White;
			this.BackColor = this.BackColor2 = this.BorderColor = Color.FromArgb(63, 181, 233);
		}

		private void TeaserBalloon_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		#endregion

		#region Instance fields

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox balloonImage;
		private DevComponents.DotNetBar.LabelX label1;
		private DevComponents.DotNetBar.LabelX label2;
		private DevComponents.DotNetBar.LabelX label3;

		#endregion
	}
}
