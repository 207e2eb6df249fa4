/*
 * Shows a modal message dialog with an icon, a message label, Yes/No or OK buttons and a "don't
 * show again" check box. The constructors chain from fewest to most arguments, each adding one
 * step: the three-argument one builds the controls, picks the image and sets the texts, then the
 * window icon is set, then the label height and layout, and last the buttons. The static Show
 * methods pass a null icon and zero height, so the layout keeps its designer sizes. They dispose
 * the box once the dialog closes.
 */
#region

using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using Infragistics.Win.Misc;

#endregion

namespace TalreLio.CodeItRight.Gui
{
	public sealed class CustomMessageBox : Form
	{
		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomMessageBox"/> class.
		/// </summary>
		public CustomMessageBox(string message, string caption, MessageBoxIcon icon)
		{
			this.InitializeComponent();

			// Icon values not listed here, such as None, leave the picture box empty. Aliases like
			// Hand or Information share the value of a listed case and land there.
			switch (icon)
			{
				case MessageBoxIcon.Asterisk:
					this.infoPictureBox.Image = this.infoImageList.Images[1];
					break;

				case MessageBoxIcon.Exclamation:
					this.infoPictureBox.Image = this.infoImageList.Images[0];
					break;

				case MessageBoxIcon.Error:
					this.infoPictureBox.Image = this.infoImageList.Images[3];
					break;

				case MessageBoxIcon.Question:
					this.infoPictureBox.Image = this.infoImageList.Images[2];
					break;
			}

			this.warningLabel.Text = message;
			this.Text = caption;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomMessageBox"/> class.
		/// </summary>
		public CustomMessageBox(string message, string caption, MessageBoxIcon icon, Icon appIcon)
			: this(message, caption, icon)
		{
			this.Icon = appIcon;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomMessageBox"/> class.
		/// </summary>
		public CustomMessageBox(
			string message, string caption, MessageBoxIcon icon, Icon appIcon, int warningHeight)
			: this(message, caption, icon, appIcon)
		{
			// The label starts at Y 14 and the picture box ends at Y 40, so only heights above 26
			// take effect. For example, 100 gives 114, which is greater than 40, so the label
			// becomes 100 high. Smaller heights keep the designer height of 68.
			if (this.warningLabel.Top + warningHeight >
				this.infoPictureBox.Top + this.infoPictureBox.Height)
			{
				this.warningLabel.Height = warningHeight;

				this.ResizeForm();
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomMessageBox"/> class.
		/// </summary>
		public CustomMessageBox(
			string message,
			string caption,
			MessageBoxIcon icon,
			Icon appIcon,
			int warningHeight,
			MessageBoxButtons buttons)
			: this(message, caption, icon, appIcon, warningHeight)
		{
			// Any other button set keeps the designer state: Yes and No are shown and OK is
			// hidden.
			if (buttons == MessageBoxButtons.YesNo)
			{
				this.yesButton.Visible = true;
				this.noBtn.Visible = true;
				this.okButton.Visible = false;
			}
			else if (buttons == MessageBoxButtons.OK)
			{
				this.yesButton.Visible = false;
				this.noBtn.Visible = false;
				this.okButton.Visible = true;
			}
		}

		#endregion

		/// <summary>
		/// Shows the box modally with the given message, buttons and icon, and returns the button chosen.
		/// </summary>
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			// The using block disposes the box after ShowDialog returns, so the check box state
			// cannot be read afterwards.
			using (CustomMessageBox box = new CustomMessageBox(text, caption, icon, null, 0, buttons))
			{
				return box.ShowDialog(owner);
			}
		}

		/// <summary>
		/// Shows the box modally, without an owner window.
		/// </summary>
		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return Show(null, text, caption, buttons, icon);
		}

		#region Properties

		/// <summary>
		/// True while the check box is unchecked. To read it, callers must build and show the box
		/// themselves rather than use Show.
		/// </summary>
		public bool ShowDialogAgain
		{
			get
			{
				return !this.DoNotShowCheckBox.Checked;
			}

			set
			{
				this.DoNotShowCheckBox.Checked = !value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The container owns the image list, so disposing it releases the images.
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources =
				new System.Resources.ResourceManager(typeof(CustomMessageBox));

			this.noBtn = new UltraButton();
			this.okButton = new UltraButton();
			this.yesButton = new UltraButton();
			this.infoPictureBox = new PictureBox();
			this.warningLabel = new Label();
			this.DoNotShowCheckBox = new CheckBox();
			this.infoImageList = new ImageList(this.components);
			this.SuspendLayout();

			//
			// okButton
			//
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point(138, 88);
			this.okButton.Name = "OkButton";
			this.okButton.Size = new Size(74, 25);
			this.okButton.TabIndex = 12;
			this.okButton.Text = OkButton;
			this.okButton.Visible = false;

			//
			// noBtn
			//
			this.noBtn.DialogResult = DialogResult.No;
			this.noBtn.Location = new Point(186, 88);
			this.noBtn.Name = "NoBtn";
			this.noBtn.Size = new Size(74, 25);
			this.noBtn.TabIndex = 13;
			this.noBtn.Text = NoButton;

			//
			// yesButton
			//
			this.yesButton.DialogResult = DialogResult.Yes;
			this.yesButton.Location = new Point(106, 88);
			this.yesButton.Name = "YesButton";
			this.yesButton.Size = new Size(74, 25);
			this.yesButton.TabIndex = 12;
			this.yesButton.Text = YesButton;

			//
			// infoPictureBox
			//
			this.infoPictureBox.Location = new Point(10, 12);
			this.infoPictureBox.Name = "InfoPictureBox";
			this.infoPictureBox.Size = new Size(36, 30);
			this.infoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
			this.infoPictureBox.TabIndex = 14;
			this.infoPictureBox.TabStop = false;

			//
			// warningLabel
			//
			this.warningLabel.Location = new Point(58, 14);
			this.warningLabel.Name = "WarningLabel";
			this.warningLabel.Size = new Size(288, 68);
			this.warningLabel.TabIndex = 15;

			//
			// DoNotShowCheckBox
			//
			this.DoNotShowCheckBox.Location = new Point(6, 128);
			this.DoNotShowCheckBox.Name = "DoNotShowCheckBox";
			this.DoNotShowCheckBox.Size = new Size(172, 21);
			this.DoNotShowCheckBox.TabIndex = 16;
			this.DoNotShowCheckBox.Text = "&Don't show this dialog again";
			this.DoNotShowCheckBox.CheckAlign = ContentAlignment.TopLeft;

			//
			// infoImageList
			//
			this.infoImageList.ImageSize = new Size(32, 32);
			this.infoImageList.ImageStream =
				((ImageListStreamer)(resources.GetObject("InfoImageList.ImageStream")));
			this.infoImageList.TransparentColor = Color.Transparent;

			//
			// CustomMessageBox
			//
#pragma warning disable 618
			this.AutoScale = true;
#pragma warning restore 618
			this.AcceptButton = this.noBtn;
			this.ClientSize = new Size(350, 154);
			this.Controls.Add(this.DoNotShowCheckBox);
			this.Controls.Add(this.warningLabel);
			this.Controls.Add(this.infoPictureBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.noBtn);
			this.Controls.Add(this.yesButton);
			this.Font = new Font("Tahoma", 8.25F);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomMessageBox";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Text";
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Moves the buttons and the check box below the message and re-sizes the form accordingly.
		/// </summary>
		private void ResizeForm()
		{
			// Each button goes 4 pixels below the label. With the label at Y 14 and 100 high, the
			// buttons land at Y 118.
			this.yesButton.Location = new Point(
				this.yesButton.Location.X,
				this.warningLabel.Location.Y + this.warningLabel.Height + 4);

			this.noBtn.Location = new Point(
				this.noBtn.Location.X,
				this.warningLabel.Location.Y + this.warningLabel.Height + 4);

			this.okButton.Location = new Point(
				this.okButton.Location.X,
				this.warningLabel.Location.Y + this.warningLabel.Height + 4);

			// The check box sits 40 pixels below the buttons, at Y 158 in the same example.
			this.DoNotShowCheckBox.Location = new Point(
				this.DoNotShowCheckBox.Location.X,
				this.warningLabel.Location.Y + this.warningLabel.Height + 44);

			// The client height ends 7 pixels under the check box: 158 + 21 + 7 = 186.
			this.ClientSize = new Size(this.ClientSize.Width,
				this.DoNotShowCheckBox.Location.Y +
				this.DoNotShowCheckBox.Height + 7);
		}

		#endregion

		#region Fields

		/// <summary>
		/// The ampersand makes the following letter the button's access key.
		/// </summary>
		private const string NoButton = "&No";

		private const string YesButton = "&Yes";

		private const string OkButton = "OK";

		private UltraButton noBtn;

		private UltraButton okButton;

		private UltraButton yesButton;

		private PictureBox infoPictureBox;

		private Label warningLabel;

		private CheckBox DoNotShowCheckBox;

		private ImageList infoImageList;

		private IContainer components;

		#endregion
	}
}
