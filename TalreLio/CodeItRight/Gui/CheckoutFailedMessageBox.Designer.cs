namespace TalreLio.CodeItRight.Gui {
	public sealed class CheckoutFailedMessageBox : System.Windows.Forms.Form {
		private System.Windows.Forms.Button m_OKButton;
		private System.Windows.Forms.PictureBox m_InfoPictureBox;
		private System.Windows.Forms.Label m_WarningLabel;
		private System.Windows.Forms.LinkLabel m_DetailsLinkLabel;
		private System.Windows.Forms.ImageList m_InfoImageList;
		private System.ComponentModel.IContainer components;

		public CheckoutFailedMessageBox(string message, string caption, System.Drawing.Icon appIcon) {
			InitializeComponent();
			m_InfoPictureBox.Image  = m_InfoImageList.Images[3];
			m_WarningLabel.Text     = message;
			Text                    = caption;
			Icon                    = appIcon;
		}
		
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CustomMessageBox));
			this.m_OKButton = new System.Windows.Forms.Button();
			this.m_InfoPictureBox = new System.Windows.Forms.PictureBox();
			this.m_WarningLabel = new System.Windows.Forms.Label();
			this.m_DetailsLinkLabel = new System.Windows.Forms.LinkLabel();
			this.m_InfoImageList = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// m_OKButton
			// 
			this.m_OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_OKButton.Location = new System.Drawing.Point(152, 88);
			this.m_OKButton.Name = "OKButton";
			this.m_OKButton.Size = new System.Drawing.Size(74, 23);
			this.m_OKButton.TabIndex = 12;
			this.m_OKButton.Text = "OK";
			// 
			// m_InfoPictureBox
			// 
			this.m_InfoPictureBox.Location = new System.Drawing.Point(10, 12);
			this.m_InfoPictureBox.Name = "InfoPictureBox";
			this.m_InfoPictureBox.Size = new System.Drawing.Size(36, 30);
			this.m_InfoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.m_InfoPictureBox.TabIndex = 14;
			this.m_InfoPictureBox.TabStop = false;
			// 
			// m_WarningLabel
			// 
			this.m_WarningLabel.Location = new System.Drawing.Point(58, 14);
			this.m_WarningLabel.Name = "WarningLabel";
			this.m_WarningLabel.Size = new System.Drawing.Size(380, 34);
			this.m_WarningLabel.TabIndex = 15;
			// 
			// m_DetailsLinkLabel
			// 
			this.m_DetailsLinkLabel.Location = new System.Drawing.Point(56, 56);
			this.m_DetailsLinkLabel.Name = "DetailsLinkLabel";
			this.m_DetailsLinkLabel.Size = new System.Drawing.Size(172, 19);
			this.m_DetailsLinkLabel.TabIndex = 16;
			this.m_DetailsLinkLabel.TabStop = true;
			this.m_DetailsLinkLabel.Text = "&Click here for details...";
			this.m_DetailsLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.DetailsLinkLabelClicked);
			// 
			// m_InfoImageList
			// 
			this.m_InfoImageList.ImageSize = new System.Drawing.Size(32, 32);
			this.m_InfoImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("InfoImageList.ImageStream")));
			this.m_InfoImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// CheckoutFailedMessageBox
			// 
			this.AcceptButton = this.m_OKButton;
			this.CancelButton = this.m_OKButton;
			this.CausesValidation = true;
			this.ClientSize = new System.Drawing.Size(425, 120);
			this.Controls.Add(this.m_DetailsLinkLabel);
			this.Controls.Add(this.m_WarningLabel);
			this.Controls.Add(this.m_InfoPictureBox);
			this.Controls.Add(this.m_OKButton);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CheckoutFailedMessageBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Text";
			this.Shown += new System.EventHandler(this.MessageBoxShown);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ResumeLayout(false);
		}
		
		#region Event handlers

		private void MessageBoxShown(object sender, System.EventArgs e) {
			System.Drawing.Graphics graphics = CreateGraphics();
			System.Drawing.Size size;

			try {
				System.Drawing.SizeF sizeF = graphics.MeasureString(m_WarningLabel.Text, m_WarningLabel.Font, m_WarningLabel.Width);
				size = new System.Drawing.Size((int) sizeF.Width, (int) sizeF.Height);
				m_WarningLabel.Height = size.Height;
			} finally {
				graphics.Dispose();
			}

			m_DetailsLinkLabel.Location = new System.Drawing.Point(m_WarningLabel.Left, m_WarningLabel.Top + m_WarningLabel.Height + 6);

			m_OKButton.Location = new System.Drawing.Point(ClientSize.Width / 2 - m_OKButton.Width / 2, m_DetailsLinkLabel.Top + m_DetailsLinkLabel.Height + 10);

			ClientSize = new System.Drawing.Size(425, m_OKButton.Top + m_OKButton.Height + 5);
		}

		private void DetailsLinkLabelClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
			DialogResult = System.Windows.Forms.DialogResult.Yes;
			Close();
		}
		#endregion
	}
}
