/*
 * A fixed-size dialog that shows a message, an icon taken from an image list and a "don't show
 * this dialog again" check box. The constructors chain. The first builds the controls, picks the
 * picture and sets the text. The next sets the window icon, and the next may make the label taller
 * and move the controls below it. The last one chooses between the OK button and the Yes/No
 * buttons. ShowDialogAgain exposes the check box state inverted.
 */
namespace TalreLio.CodeItRight.Gui
{
  using System.Drawing;
  using System.Windows.Forms;
  
  /// <summary> Custom message box with check box</summary>
  public sealed class CustomMessageBoxWithCheckBox : Form
  {
    #region Private variables
    
    private const string NoCaption = "&No";
    private const string YesCaption = "&Yes";
    private const string OkCaption = "OK";
    private Button _okButton;
    private Button _noButton;
    private Button _yesButton;
    private PictureBox _infoPictureBox;
    private Label _warningLabel;
    private CheckBox _doNotShowCheckBox;
    private ImageList _infoImageList;
    private System.ComponentModel.IContainer components;
    #endregion
    
    public CustomMessageBoxWithCheckBox(string message, string caption, MessageBoxIcon icon)
    {
      InitializeComponent();
      // Exclamation uses image 0, Asterisk 1, Question 2 and Hand 3. Any other value, such as
      // None, leaves the picture box empty.
      switch (icon)
      {
        case MessageBoxIcon.Question:
          _infoPictureBox.Image = _infoImageList.Images[2];
          break;
        case MessageBoxIcon.Hand:
          _infoPictureBox.Image = _infoImageList.Images[3];
          break;
        case MessageBoxIcon.Exclamation:
          _infoPictureBox.Image = _infoImageList.Images[0];
          break;
        case MessageBoxIcon.Asterisk:
          _infoPictureBox.Image = _infoImageList.Images[1];
          break;
      }
      _warningLabel.Text = message;
      Text = caption;
    }
    
    public CustomMessageBoxWithCheckBox(string message, string caption, MessageBoxIcon icon, Icon appIcon)
      : this(message, caption, icon)
    {
      this.Icon = appIcon;
    }

    public CustomMessageBoxWithCheckBox(string message, string caption, MessageBoxIcon icon, Icon appIcon, int warningHeight) 
      : this(message, caption, icon, appIcon)
    {
      // Resizes only when the label, at the requested height, would reach below the icon's bottom
      // (14 + h > 12 + 30, so h > 28) and the height is larger than the current one (68 at first).
      // For example, 100 grows the label and moves the controls, while 50 changes nothing.
      if (_warningLabel.Location.Y + warningHeight > _infoPictureBox.Location.Y + _infoPictureBox.Size.Height)
      {
        if (_warningLabel.Size.Height < warningHeight)
        {
          _warningLabel.Size = new Size(_warningLabel.Size.Width, warningHeight);
          ResetControlPositon();
        }
      }
    }

    public CustomMessageBoxWithCheckBox(string message, string caption, MessageBoxIcon icon, Icon appIcon,
      int warningHeight, MessageBoxButtons buttons) 
      : this(message, caption, icon, appIcon, warningHeight)
    {
      // Any other value, such as OKCancel, keeps the designer defaults: Yes and No shown, OK
      // hidden. The shorter constructors also use those defaults.
      switch(buttons)
      {
        case MessageBoxButtons.OK:
          _noButton.Visible = false;
          _yesButton.Visible = false;
          _okButton.Visible = true;
          break;
        case MessageBoxButtons.YesNo:
          _noButton.Visible = true;
          _yesButton.Visible = true;
          _okButton.Visible = false;
          break;
      }
    }
    
    #region Public properties
     
    /// <summary>
    /// True when the check box is unchecked. The check box starts checked, so this starts false.
    /// </summary>
    public bool ShowDialogAgain 
    {
      get {return (!_doNotShowCheckBox.Checked); } 
      set {_doNotShowCheckBox.Checked = (!value); } 
    }
    #endregion
    
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        // The container owns the image list, so disposing it releases the images.
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// This method is required for Windows Forms designer support.
    /// Do not change the method contents inside the source code editor. The Forms designer might
    /// not be able to load this method if it was changed manually.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CustomMessageBoxWithCheckBox));
      this._noButton = new System.Windows.Forms.Button();
      this._okButton = new System.Windows.Forms.Button();
      this._yesButton = new System.Windows.Forms.Button();
      this._infoPictureBox = new System.Windows.Forms.PictureBox();
      this._warningLabel = new System.Windows.Forms.Label();
      this._doNotShowCheckBox = new System.Windows.Forms.CheckBox();
      this._infoImageList = new System.Windows.Forms.ImageList(this.components);
      this.SuspendLayout();
      // 
      // _okButton
      // 
      this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this._okButton.Location = new System.Drawing.Point(138, 88);
      this._okButton.Name = "OkButton";
      this._okButton.Size = new System.Drawing.Size(74, 25);
      this._okButton.TabIndex = 12;
      this._okButton.Text = OkCaption;
      this._okButton.Visible = false;
      // 
      // _noButton
      // 
      this._noButton.DialogResult = System.Windows.Forms.DialogResult.No;
      this._noButton.Location = new System.Drawing.Point(186, 88);
      this._noButton.Name = "NoBtn";
      this._noButton.Size = new System.Drawing.Size(74, 25);
      this._noButton.TabIndex = 13;
      this._noButton.Text = NoCaption;
      // 
      // _yesButton
      // 
      this._yesButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
      this._yesButton.Location = new System.Drawing.Point(106, 88);
      this._yesButton.Name = "YesButton";
      this._yesButton.Size = new System.Drawing.Size(74, 25);
      this._yesButton.TabIndex = 12;
      this._yesButton.Text = YesCaption;
      // 
      // _infoPictureBox
      // 
      this._infoPictureBox.Location = new System.Drawing.Point(10, 12);
      this._infoPictureBox.Name = "InfoPictureBox";
      this._infoPictureBox.Size = new System.Drawing.Size(36, 30);
      this._infoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
      this._infoPictureBox.TabIndex = 14;
      this._infoPictureBox.TabStop = false;
      // 
      // _warningLabel
      // 
      this._warningLabel.Location = new System.Drawing.Point(58, 14);
      this._warningLabel.Name = "WarningLabel";
      this._warningLabel.Size = new System.Drawing.Size(288, 68);
      this._warningLabel.TabIndex = 15;
      // 
      // _doNotShowCheckBox
      // 
      this._doNotShowCheckBox.Checked = true;
      this._doNotShowCheckBox.Location = new System.Drawing.Point(6, 128);
      this._doNotShowCheckBox.Name = "DoNotShowCheckBox";
      this._doNotShowCheckBox.Size = new System.Drawing.Size(172, 21);
      this._doNotShowCheckBox.TabIndex = 16;
      this._doNotShowCheckBox.Text = "&Don't show this dialog again";
      this._doNotShowCheckBox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
      // 
      // _infoImageList
      // 
      this._infoImageList.ImageSize = new System.Drawing.Size(32, 32);
      this._infoImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("InfoImageList.ImageStream")));
      this._infoImageList.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // CustomMessageBoxWithCheckBox
      // 
      this.AutoScale = true;
      this.AcceptButton = this._noButton;
      this.ClientSize = new System.Drawing.Size(350, 154);
      this.Controls.Add(this._doNotShowCheckBox);
      this.Controls.Add(this._warningLabel);
      this.Controls.Add(this._infoPictureBox);
      this.Controls.Add(this._okButton);
      this.Controls.Add(this._noButton);
      this.Controls.Add(this._yesButton);
      this.Font = new System.Drawing.Font("Tahoma", 8.25F);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "CustomMessageBox";
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Text";
      this.AutoScaleMode = AutoScaleMode.Font;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.ResumeLayout(false);
    }

    private void ResetControlPositon()
    {
      // Buttons go 4 px below the label's bottom and the check box 44 px below. For a label at Y
      // 14 with height 100, buttons move to 118 and the check box to 158.
      _yesButton.Location = new Point(_yesButton.Location.X, _warningLabel.Location.Y + _warningLabel.Size.Height + 4);
      _noButton.Location = new Point(_noButton.Location.X, _warningLabel.Location.Y + _warningLabel.Size.Height + 4);
      _okButton.Location = new Point(_okButton.Location.X, _warningLabel.Location.Y + _warningLabel.Size.Height + 4);
      _doNotShowCheckBox.Location = new Point(_doNotShowCheckBox.Location.X, _warningLabel.Location.Y + _warningLabel.Size.Height + 44);

      // The client height ends 7 px below the check box: 158 + 21 + 7 = 186 in the example.
      this.ClientSize = new Size(this.ClientSize.Width, _doNotShowCheckBox.Location.Y + _doNotShowCheckBox.Size.Height+7);    
    
    }
  }
}
