/*
 * Shows a message as an alert balloon that closes on its own, in place of a message box. The
 * constructor builds an icon, a caption and a text label, sets auto-close with a timeout of 10 and
 * a bottom-to-top animation, and picks the icon from the message type. It then sizes the balloon
 * to fit the text. Clicking the balloon disposes it, and markup links in the text open through the
 * shell.
 */
using System;
using System.Diagnostics;

using System.Windows.Forms;
using DevComponents.DotNetBar;
using TalreLio.GhostDoc.Platform;
using Sentinels;

namespace TalreLio.GhostDoc.Gui.Growls
{
  /// <summary>
  /// The balloon control that replaces the <see cref="MessageBox"/>.
  /// </summary>
  public sealed class MessageBoxBalloon : Balloon
  {
    private System.ComponentModel.IContainer components;
    private PictureBox _balloonImage;
    private LabelX _captionLabelX;
    private LabelX _textLabelX;

    public MessageBoxBalloon(string text, MessageBoxIcon messageType)
    {
      InitializeComponent(text);
      AutoClose = true;
      AutoCloseTimeOut = 10;
      AnimationType = eAlertAnimation.BottomToTop;
      AnimationTicks = 300;

      // Any other icon type keeps the image that InitializeComponent loaded from resources.
      switch (messageType)
      {
        case MessageBoxIcon.Error:
          _balloonImage.Image = AppIconResource.BalloonError;
          break;
        case MessageBoxIcon.Warning:
          _balloonImage.Image = AppIconResource.BalloonWarning;
          break;
        case MessageBoxIcon.Information:
          _balloonImage.Image = AppIconResource.BalloonInfo;
          break;
      }

      CloseButtonImage = ButtonImage = ButtonImagePressed = AppIconResource.BalloonClose;
      // Must run after InitializeComponent, because it measures the text and font set there.
      AutoResize();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent(string text)
    {
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomMessageBox));
      _balloonImage = new PictureBox();
      _captionLabelX = new LabelX();
      _textLabelX = new LabelX();
      SuspendLayout();
      // 
      // _balloonImage
      // 
      _balloonImage.BackColor = System.Drawing.Color.Transparent;
      _balloonImage.Image = ((System.Drawing.Image)(resources.GetObject("_balloonImage.Image")));
      _balloonImage.Location = new System.Drawing.Point(10, 10);
      _balloonImage.Name = "_balloonImage";
      _balloonImage.Size = new System.Drawing.Size(32, 32);
      _balloonImage.TabIndex = 0;
      // 
      // _captionLabelX
      // 
      _captionLabelX.BackColor = System.Drawing.Color.Transparent;
      _captionLabelX.Location = new System.Drawing.Point(60, 20);
      _captionLabelX.Name = "_captionLabelX";
      _captionLabelX.Size = new System.Drawing.Size(184, 16);
      _captionLabelX.TabIndex = 2;
      _captionLabelX.Text = "<b>" + Platform.GhostDoc.VersionIndependentName + "</b>";
      // 
      // _textLabelX
      // 
      _textLabelX.BackColor = System.Drawing.Color.Transparent;
      _textLabelX.Location = new System.Drawing.Point(60, 40);
      _textLabelX.Name = "_textLabelX";
      _textLabelX.Size = new System.Drawing.Size(260, 80);
      _textLabelX.TabIndex = 3;
      _textLabelX.Text = text;
      _textLabelX.TextAlignment = System.Drawing.StringAlignment.Near;
      _textLabelX.WordWrap = true;
      _textLabelX.MarkupLinkClick += LabelX_MarkupLinkClick;
      Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
      CaptionFont = new System.Drawing.Font("Tahoma", 8.25F);
      Size = new System.Drawing.Size(330, 100);
      Controls.AddRange(new Control[] { _textLabelX, _captionLabelX, _balloonImage });
      Name = "MessageBoxBalloon";
      Style = DevComponents.DotNetBar.eBallonStyle.Office2007Alert;
      Load += MessageBoxBalloon_Load;

      Click += MessageBoxBalloon_Click;

      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      ResumeLayout(false);
    }

    private void LabelX_MarkupLinkClick(object sender, MarkupLinkClickEventArgs e)
    {
      try
      {
        // The link's HRef opens through the shell; any exception is logged and goes no further
        // than this handler.
        Process.Start(new ProcessStartInfo() { UseShellExecute = true, FileName = e.HRef, WindowStyle = ProcessWindowStyle.Normal });
      }
      catch (Exception ex)
      {
        SmLogger.Error("LabelX_MarkupLinkClick", ex);
      }
    }

    private void MessageBoxBalloon_Load(object sender, EventArgs e)
    {
      ForeColor = System.Drawing.Color.Black;
      BorderColor = BackColor2 = BackColor = System.Drawing.Color.FromArgb(63, 181, 233);
    }

    private void MessageBoxBalloon_Click(object sender, EventArgs e)
    {
      Dispose();
    }

    private void AutoResize()
    {
      using (System.Drawing.Graphics graphics = this.CreateGraphics())
      {
        // Text is wrapped at the label's designer width of 260, so a long message mostly grows in
        // height.
        var size = graphics.MeasureString(_textLabelX.Text, _textLabelX.Font, _textLabelX.Size.Width, System.Drawing.StringFormat.GenericDefault);

        this._textLabelX.Size = new System.Drawing.Size((int)size.Width, (int)size.Height + 11);
      }
      // Adds a 20-pixel margin past the label's right and bottom edges: a label at (60,40) sized
      // 200x50 gives a 280x110 balloon.
      Size = new System.Drawing.Size(_textLabelX.Left + _textLabelX.Width + 20, _textLabelX.Top + _textLabelX.Height + 20);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
    }
  }
}
