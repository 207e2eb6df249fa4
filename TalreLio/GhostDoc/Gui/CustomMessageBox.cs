/*
 * Shows a dialog with a fixed icon, a main message, a brown note beneath it and one OK button, all
 * sized to fit their text. The constructor builds the designer controls, fills both labels, the
 * title and the icon, and only then lays them out, because the layout measures the text it has
 * just assigned. The static Show does not use this form and passes straight through to the
 * standard MessageBox.
 */
using System.Drawing;
using System.Windows.Forms;
using TalreLio.Core.Utils;
namespace TalreLio.GhostDoc.Gui {
  /// <summary>
  /// Custom message box
  /// </summary>
  public sealed class CustomMessageBox : Form {
    private const string OkString = "OK";

    /// <summary>
    /// Constructor
    /// </summary>
    public CustomMessageBox(string label1Text, string label2Text) {
      InitializeComponent();
      // Always shows the fourth image of the list, whatever the message is.
      InfoPictureBox.Image = InfoImageList.Images[3];

      WarningLabel.Text = label1Text;
      WarningLabel2.Text = label2Text;

      Text = Platform.GhostDoc.VersionIndependentName;
      Icon = Properties.Resources.App;

      // Must run after both label texts are set, because the layout is derived from them.
      FixLocations();
    } // constructor

    /// <summary>
    /// Shows a message with the given buttons and icon; this box has only OK, so the standard message box shows it.
    /// </summary>
    public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) {
      return MessageBox.Show(owner, text, caption, buttons, icon);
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
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CustomMessageBox));
      OkButton = new Button();
      InfoPictureBox = new PictureBox();
      WarningLabel = new Label();
      WarningLabel2 = new Label();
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
      //
      // InfoPictureBox
      //
      InfoPictureBox.Location = new Point(10, 12);
      InfoPictureBox.Name = "InfoPictureBox";
      InfoPictureBox.Size = new Size(36, 30);
      InfoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
      InfoPictureBox.TabIndex = 1;
      InfoPictureBox.TabStop = false;
      //
      // WarningLabel
      //
      WarningLabel.AutoSize = true;
      WarningLabel.Location = new Point(68, 14);
      WarningLabel.Name = "WarningLabel";
      WarningLabel.Size = new Size(288, 68);
      WarningLabel.TabIndex = 2;
      //
      // WarningLabel2
      //
      WarningLabel2.Location = new Point(68, 94);
      WarningLabel2.Name = "WarningLabel2";
      WarningLabel2.Font = new Font(Font, FontStyle.Regular);
      WarningLabel2.ForeColor = Color.Brown;
      WarningLabel2.Size = new Size(288, 68);
      WarningLabel2.TabIndex = 3;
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
      CancelButton = OkButton;
      ClientSize = new Size(490, 124);
      Controls.Add(WarningLabel);
      Controls.Add(WarningLabel2);
      Controls.Add(InfoPictureBox);
      Controls.Add(OkButton);
      Font = new Font("Tahoma", 8.25F);
      FormBorderStyle = FormBorderStyle.FixedSingle;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "CustomMessageBox2";
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      Text = "Text";
      AutoScaleMode = AutoScaleMode.Font;
      AutoScaleDimensions = new SizeF(6F, 13F);
      ResumeLayout(false);
    }
    #endregion
    private Button OkButton;
    private PictureBox InfoPictureBox;
    private Label WarningLabel;
    private Label WarningLabel2;
    private ImageList InfoImageList;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Recalculate location of controls depending on the message size
    /// </summary>
    private void FixLocations() {
      // Places the second label just under the first one, whose automatic size already fits its
      // text.
      WarningLabel2.Location = new Point(ControlScale.DPI(68), WarningLabel.Top + WarningLabel.Height + ControlScale.DPI(12));

      // Size the second label to fit its text
      using (var graphics = CreateGraphics()) {
        // The label's current width is the wrapping width, so long text is measured as several
        // lines and the height grows with it.
        SizeF s = graphics.MeasureString(WarningLabel2.Text, WarningLabel2.Font, WarningLabel2.Width);
        WarningLabel2.Size = new Size((int)s.Width + ControlScale.DPI(20), (int)s.Height + ControlScale.DPI(11));
      }

      int width = WarningLabel2.Left + WarningLabel2.Width + ControlScale.DPI(20);
      if (WarningLabel.Width > WarningLabel2.Width)
        width = WarningLabel.Left + WarningLabel.Width + ControlScale.DPI(20);

      // Centres the button in the computed width; for example, a width of 376 and a button width
      // of 74 give a left of 188 - 37 = 151.
      OkButton.Location = new Point((width / 2) - (OkButton.Width / 2), WarningLabel2.Top + WarningLabel2.Height + ControlScale.DPI(20));
      ClientSize = new Size(width, OkButton.Top + OkButton.Height + ControlScale.DPI(10));
    }
  } // CustomMessageBox
} // TalreLio.GhostDoc.Gui
