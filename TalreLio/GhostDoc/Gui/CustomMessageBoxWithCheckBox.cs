/*
 * Shows a message with one of four icons, Yes/No or OK buttons and a "don't show this dialog
 * again" check box. Each richer constructor first runs the simpler one, so the designer controls,
 * icon image, text and caption exist before the window icon, the label height and the buttons are
 * changed. Controls move only when a larger message height is requested; otherwise the designer
 * layout stays. Callers read ShowDialogAgain after the dialog closes to learn the check box state.
 */
using System.Drawing;
using System.Windows.Forms;
using TalreLio.Core.Utils;
namespace TalreLio.GhostDoc.Gui {
  /// <summary>
  /// Custom message box with checkbox
  /// </summary>
  public sealed class CustomMessageBoxWithCheckBox : Form {
    private const string NoString = "&No";
    private const string YesString = "&Yes";
    private const string OkString = "OK";

    /// <summary>
    /// Constructor
    /// </summary>
    public CustomMessageBoxWithCheckBox(string message, string caption, MessageBoxIcon icon) {
      InitializeComponent();

      // Warning, Information, Question and Error pick images 0 to 3; any other icon value leaves
      // the picture box empty.
      switch (icon) {
        case MessageBoxIcon.Warning:
          InfoPictureBox.Image = InfoImageList.Images[0];
          break;
        case MessageBoxIcon.Information:
          InfoPictureBox.Image = InfoImageList.Images[1];
          break;
        case MessageBoxIcon.Question:
          InfoPictureBox.Image = InfoImageList.Images[2];
          break;
        case MessageBoxIcon.Error:
          InfoPictureBox.Image = InfoImageList.Images[3];
          break;
      }

      WarningLabel.Text = message;
      Text = caption;
    } // constructor

    /// <summary>
    /// Constructor
    /// </summary>
    public CustomMessageBoxWithCheckBox(string message, string caption, MessageBoxIcon icon, Icon appIcon)
      : this(message, caption, icon) {
      Icon = appIcon;
    } // constructor

    /// <summary>
    /// Constructor
    /// </summary>
    public CustomMessageBoxWithCheckBox(string message, string caption, MessageBoxIcon icon, Icon appIcon, int warningHeight)
      : this(message, caption, icon, appIcon) {
      // Recalculate controls location
      if (WarningLabel.Top + warningHeight > InfoPictureBox.Top + InfoPictureBox.Height) {
        // The label grows only when the requested height reaches below the picture box and also
        // exceeds its current height. For example, a top of 14 and a height of 100 give 114, which
        // is past the box bottom of 42, and 68 < 100, so the height becomes 100 and the layout is
        // redone.
        if (WarningLabel.Height < warningHeight) {
          WarningLabel.Height = warningHeight;
          FixLocations();
        }
      }
    } // constructor

    /// <summary>
    /// Constructor
    /// </summary>
    public CustomMessageBoxWithCheckBox(string message, string caption, MessageBoxIcon icon, Icon appIcon, int warningHeight, MessageBoxButtons buttons)
      : this(message, caption, icon, appIcon, warningHeight) {
      // Change buttons
      switch (buttons) {
        // Only YesNo and OK change the buttons; other values keep the designer default of Yes and
        // No visible and OK hidden.
        case MessageBoxButtons.YesNo:
          YesButton.Visible = true;
          NoBtn.Visible = true;
          OkButton.Visible = false;
          break;
        case MessageBoxButtons.OK:
          YesButton.Visible = false;
          NoBtn.Visible = false;
          OkButton.Visible = true;
          break;
      }
    } // constructor

    /// <summary>
    /// Returns a flag that indicates if the current dialog should be shown again
    /// </summary>
    public bool ShowDialogAgain {
      // Inverted from the check box: ticking it means the dialog should not be shown again.
      get { return !DoNotShowCheckBox.Checked; }
      set { DoNotShowCheckBox.Checked = !value; }
    }

    /// <summary>
    /// Releases the resources used by the Form.
    /// </summary>
    /// <param name="disposing">true if called from IDispose.Dispose; otherwise false.</param>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null) components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CustomMessageBoxWithCheckBox));
      NoBtn = new Button();
      OkButton = new Button();
      YesButton = new Button();
      InfoPictureBox = new PictureBox();
      WarningLabel = new Label();
      DoNotShowCheckBox = new CheckBox();
      InfoImageList = new ImageList(components);
      SuspendLayout();
      //
      // OkButton
      //
      OkButton.DialogResult = DialogResult.OK;
      OkButton.Location = new Point(138, 88);
      OkButton.Name = "OkButton";
      OkButton.Size = new Size(74, 25);
      OkButton.TabIndex = 12;
      OkButton.Text = OkString;
      OkButton.Visible = false;
      //
      // NoBtn
      //
      NoBtn.DialogResult = DialogResult.No;
      NoBtn.Location = new Point(186, 88);
      NoBtn.Name = "NoBtn";
      NoBtn.Size = new Size(74, 25);
      NoBtn.TabIndex = 13;
      NoBtn.Text = NoString;
      //
      // YesButton
      //
      YesButton.DialogResult = DialogResult.Yes;
      YesButton.Location = new Point(106, 88);
      YesButton.Name = "YesButton";
      YesButton.Size = new Size(74, 25);
      YesButton.TabIndex = 12;
      YesButton.Text = YesString;
      //
      // InfoPictureBox
      //
      InfoPictureBox.Location = new Point(10, 12);
      InfoPictureBox.Name = "InfoPictureBox";
      InfoPictureBox.Size = new Size(36, 30);
      InfoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
      InfoPictureBox.TabIndex = 14;
      InfoPictureBox.TabStop = false;
      //
      // WarningLabel
      //
      WarningLabel.Location = new Point(58, 14);
      WarningLabel.Name = "WarningLabel";
      WarningLabel.Size = new Size(288, 68);
      WarningLabel.TabIndex = 15;
      //
      // DoNotShowCheckBox
      //
      DoNotShowCheckBox.AutoSize = true;
      DoNotShowCheckBox.Location = new Point(6, 128);
      DoNotShowCheckBox.Name = "DoNotShowCheckBox";
      DoNotShowCheckBox.Size = new Size(172, 21);
      DoNotShowCheckBox.TabIndex = 16;
      DoNotShowCheckBox.Text = "&Don't show this dialog again";
      DoNotShowCheckBox.TextAlign = ContentAlignment.TopLeft;
      //
      // InfoImageList
      //
      InfoImageList.ImageSize = new Size(32, 32);
      InfoImageList.ImageStream = (ImageListStreamer)resources.GetObject("InfoImageList.ImageStream");
      InfoImageList.TransparentColor = Color.Magenta;
      //
      // CustomMessageBox
      //
      AutoScroll = true;
      CancelButton = NoBtn;
      ClientSize = new Size(350, 154);
      Controls.Add(DoNotShowCheckBox);
      Controls.Add(WarningLabel);
      Controls.Add(InfoPictureBox);
      Controls.Add(OkButton);
      Controls.Add(NoBtn);
      Controls.Add(YesButton);
      Font = new Font("Tahoma", 8.25F);
      FormBorderStyle = FormBorderStyle.FixedSingle;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "CustomMessageBox";
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      Text = "Text";
      AutoScaleMode = AutoScaleMode.Font;
      AutoScaleDimensions = new SizeF(6F, 13F);
      ResumeLayout(false);
    }
    #endregion
    private Button NoBtn;
    private Button OkButton;
    private Button YesButton;
    private PictureBox InfoPictureBox;
    private Label WarningLabel;
    private CheckBox DoNotShowCheckBox;
    private ImageList InfoImageList;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Recalculate location of controls depending on the message height
    /// </summary>
    private void FixLocations() {
      // Keeps each button's designer left position and moves only its top, DPI(4) below the
      // label's bottom.
      YesButton.Location = new Point(YesButton.Left, WarningLabel.Top + WarningLabel.Height + ControlScale.DPI(4));
      NoBtn.Location = new Point(NoBtn.Left, WarningLabel.Top + WarningLabel.Height + ControlScale.DPI(4));
      OkButton.Location = new Point(OkButton.Left, WarningLabel.Top + WarningLabel.Height + ControlScale.DPI(4));
      DoNotShowCheckBox.Location = new Point(DoNotShowCheckBox.Left, (WarningLabel.Top + WarningLabel.Height + ControlScale.DPI(44)));
      // The form height follows the moved check box, so it shrinks or grows with the label.
      ClientSize = new Size(ClientSize.Width, DoNotShowCheckBox.Top + DoNotShowCheckBox.Height + ControlScale.DPI(7));
    }
  } // CustomMessageBoxWithCheckBox
} // TalreLio.GhostDoc.Gui
