/*
 * A DotNetBar alert balloon that shows a text message with an icon chosen from a MessageBoxIcon
 * value, slides in from the bottom and closes itself after a timeout or when clicked. The
 * constructor first builds the controls in InitializeComponent, then picks the image and close
 * button images, and only then calls SetSizeBasedOnText, which needs the label text to be set
 * already. Links in the message markup are opened through the shell.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace TalreLio.GhostDoc.Gui.Growls
{
	public sealed class MessageBoxBalloon : Balloon
	{
		public MessageBoxBalloon(string text, MessageBoxIcon messageType)
		{
			this.InitializeComponent(text);

			this.AutoClose = true;
			this.AutoCloseTimeOut = 10;
			this.AlertAnimation = eAlertAnimation.BottomToTop;
			this.AlertAnimationDuration = 300;

			// Values other than Exclamation, Information and Error, such as None or Question, keep
			// the information system icon set in InitializeComponent.
			switch (messageType)
			{
				case MessageBoxIcon.Exclamation:
					{
						this._balloonImage.Image = Properties.Resources.BalloonWarning;
						break;
					}
				case MessageBoxIcon.Information:
					{
						this._balloonImage.Image = Properties.Resources.BalloonInfo;
						break;
					}
				case MessageBoxIcon.Error:
					{
						this._balloonImage.Image = Properties.Resources.BalloonError;
						break;
					}
			}

			this.CloseButtonPressed = this.CloseButtonNormal = 
				this.CloseButtonHot = Properties.Resources.BalloonClose;

			this.SetSizeBasedOnText();
		}

		#region Eventhandlers

		private void OnLoad(object sender, EventArgs e)
		{
			this.ForeColor = Color.White;
			this.BorderColor = this.BackColor2 = this.BackColor = 
				Color.FromArgb(63, 181, 233);
		}

		/// <summary>
		/// Opens the clicked link's HRef through the shell; any failure is logged instead of
		/// thrown, so a bad link cannot break the balloon.
		/// </summary>
		private void LabelX_MarkupLinkClick(object sender, MarkupLinkClickEventArgs e)
		{
			try
			{
				Process process = Process.Start(new ProcessStartInfo
				{
					UseShellExecute = true,
					FileName = e.HRef,
					WindowStyle = ProcessWindowStyle.Normal
				});
			}
			catch (Exception exception)
			{
				Logging.WriteError("LabelX_MarkupLinkClick", exception);
			}
		}

		private void OnClick(object sender, EventArgs e)
		{
			base.Close();
		}

		#endregion

		#region Methods

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this._container != null)
				{
					this._container.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent(string text)
		{
			this._container = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = 
				new System.Resources.ResourceManager(typeof(CustomMessageBox));
			this._balloonImage = new System.Windows.Forms.PictureBox();
			this._captionLabelX = new DevComponents.DotNetBar.LabelX();
			this._textLabelX = new DevComponents.DotNetBar.LabelX();
			this.SuspendLayout();
			// 
			// _balloonImage
			// 
			this._balloonImage.BackColor = System.Drawing.Color.Transparent;
			this._balloonImage.Image = SystemIcons.Information.ToBitmap();
			this._balloonImage.Location = new System.Drawing.Point(10, 10);
			this._balloonImage.Name = "_balloonImage";
			this._balloonImage.Size = new System.Drawing.Size(32, 32);
			this._balloonImage.TabIndex = 0;
			// 
			// _captionLabelX
			// 
			this._captionLabelX.BackColor = System.Drawing.Color.Transparent;
			this._captionLabelX.Location = new System.Drawing.Point(60, 20);
			this._captionLabelX.Name = "_captionLabelX";
			this._captionLabelX.Size = new System.Drawing.Size(184, 16);
			this._captionLabelX.TabIndex = 2;
			this._captionLabelX.Text = "<b>" + Platform.GhostDoc.VersionIndependentName + "</b>";
			// 
			// _textLabelX
			// 
			this._textLabelX.BackColor = System.Drawing.Color.Transparent;
			this._textLabelX.Location = new System.Drawing.Point(60, 40);
			this._textLabelX.Name = "_textLabelX";
			this._textLabelX.Size = new System.Drawing.Size(260, 80);
			this._textLabelX.TabIndex = 3;
			this._textLabelX.Text = text;
			this._textLabelX.TextLineAlignment = System.Drawing.StringAlignment.Near;
			this._textLabelX.WordWrap = true;
			this._textLabelX.MarkupLinkClick += new DevComponents.DotNetBar.MarkupLinkClickEventHandler(LabelX_MarkupLinkClick);
			// 
			// MessageBoxBalloon
			// 
			this.CaptionFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.ClientSize = new System.Drawing.Size(330, 100);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this._textLabelX,
																		  this._captionLabelX,
																		  this._balloonImage});
			this.Name = "MessageBoxBalloon";
			this.Style = DevComponents.DotNetBar.eBallonStyle.Office2007Alert;
			this.Load += new System.EventHandler(this.OnLoad);
			this.Click += new EventHandler(this.OnClick);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The text is measured within the label's initial 260-pixel width, so long text wraps and
		/// grows taller. Width and height are truncated to whole pixels. The height gets 11 extra
		/// pixels, and the client area gets a 20-pixel margin past the label's right and bottom
		/// edges. For example, text measuring 250×40 makes the label 250×51 and the client area
		/// (60+250+20)×(40+51+20), that is 330×111.
		/// </summary>
		private void SetSizeBasedOnText()
		{
			using (Graphics graphics = this.CreateGraphics())
			{
				SizeF sizeF = graphics.MeasureString(this._textLabelX.Text, 
					this._textLabelX.Font, this._textLabelX.Size, StringFormat.GenericDefault);

				this._textLabelX.Size = new Size((int)sizeF.Width, (int)sizeF.Height + 11);
			}

			this.ClientSize = new Size(this._textLabelX.Left + 
				this._textLabelX.Width + 20, this._textLabelX.Top + 
				this._textLabelX.Height + 20);

			this.AutoScaleMode = AutoScaleMode.Dpi;
		}

		#endregion

		private System.ComponentModel.IContainer _container = null;
		private System.Windows.Forms.PictureBox _balloonImage;
		private DevComponents.DotNetBar.LabelX _captionLabelX;
		private DevComponents.DotNetBar.LabelX _textLabelX;
	}
}
