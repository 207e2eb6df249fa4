/*
 * Shows a borderless waiting window with an animated image and an optional caption. It opens
 * centered on the screen, over a parent form, or at a given point. The constructor starts the
 * image animation, and each frame change invalidates the form. The Paint handler then redraws the
 * background, caption, image and border in one pass. Setting Caption widens the client area to fit
 * the text, and painting can widen the form further.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.GhostDoc.Gui.Dialogs
{
  public sealed class WaitDialogForm : Form
  {
    #region Fields and Constants

    private string _caption;

    private Bitmap _image;

    #endregion Fields and Constants

    #region Constructors and Destructors

    /// <summary>
    /// Every shorter constructor chains into the four-argument one; without a size the client area
    /// is 44 by 44, and without a parent the form opens centered on the screen.
    /// </summary>
    public WaitDialogForm() : this(string.Empty)
    { }

    public WaitDialogForm(string caption) : this(caption, string.Empty)
    { }

    public WaitDialogForm(string caption, Size size) : this(caption, string.Empty, size, null)
    { }

    public WaitDialogForm(string caption, string title) : this(caption, title, new Size(44, 44), null)
    { }

    public WaitDialogForm(string caption, string title, Size size) : this(caption, title, size, null)
    { }

    public WaitDialogForm(string caption, string title, Size size, Form parent)
    {
      SetStyle(
        ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer,
        true);

      _image = global::Sentinels.AppIconResource.BigRotation;

      // Registers OnFrameChanged for frame changes; Dispose passes the same handler to StopAnimate
      // to remove it.
      ImageAnimator.Animate(_image, this.OnFrameChanged);

      this.SuspendLayout();
      this.FormBorderStyle = FormBorderStyle.None;
      this.KeyPreview = false;

      if (parent == null)
      {
        this.StartPosition = FormStartPosition.CenterScreen;
      }
      else
      {
        this.StartPosition = FormStartPosition.Manual;
        this.Left = parent.Left + (parent.Width - this.Width) / 2;
        this.Top = parent.Top + (parent.Height - this.Height) / 2;
      }

      this.ControlBox = false;

      this.AutoSizeMode = AutoSizeMode.GrowOnly;
      this.MinimumSize = new Size(1, 1);
      this.Font = new Font("Microsoft Sans Serif", 10, FontStyle.Regular);
      this.DoubleBuffered = false;
      this.Paint += this.OnPaint;

      this.ClientSize = size;
      // Set after ClientSize so the Caption setter keeps the given height and only replaces the
      // width.
      this.Caption = caption;
      this.AutoScaleMode = AutoScaleMode.Font;
      this.AutoScaleDimensions = new SizeF(6F, 13F);

      this.ResumeLayout(false);
    }

    private void OnPaint(object sender, PaintEventArgs e)
    {
      // The OnPaintBackground override is empty, so the background is painted here, in the same
      // pass as the content.
      base.OnPaintBackground(e);

      try
      {
        StringFormat format;

        format = new StringFormat();
        try
        {
          var dpi = TalreLio.Core.Win32.GuiHelper.GetDPI();
          // Scales the image size from 96 DPI; at 144 DPI a 32-pixel image is drawn 48 pixels
          // wide.
          int iconSize = (int)Math.Round((float)(_image.Width * dpi / 96), 0, MidpointRounding.AwayFromZero);
          int iconOffsetY = (int)Math.Round((float)(_image.Height * dpi / 96), 0, MidpointRounding.AwayFromZero);

          if (!string.IsNullOrEmpty(_caption))
          {
            IThemeService themeService = (IThemeService)ServiceManager.Services.GetService(
              typeof(IThemeService));
            SolidBrush brush = new SolidBrush(themeService.GetPlainTextForeColor());

            try
            {
              format.Alignment = StringAlignment.Near;
              format.LineAlignment = StringAlignment.Center;
              format.Trimming = StringTrimming.EllipsisCharacter;

              var sz = e.Graphics.MeasureString(_caption, this.Font);

              var phi = this.ClientRectangle;
              phi.X += (int)Math.Round((float)(38 * dpi / 96), 0, MidpointRounding.AwayFromZero);
              phi.Width = (int)sz.Width + (int)Math.Round((float)(5 * dpi / 96), 0, MidpointRounding.AwayFromZero);
              phi.Height = (int)sz.Height;
              // Centers the text vertically: with a 44-pixel client height and 16-pixel text, Y
              // grows by 22 - 8 = 14.
              phi.Y += ClientSize.Height / 2 - (int)sz.Height / 2;

              if (phi.Right > ClientSize.Width)
              {
                // Widens the form so the text plus a 7-pixel scaled margin fits; ResizeRedraw then
                // repaints at the new size.
                this.Width = phi.Right + (int)Math.Round((float)(7 * dpi / 96), 0, MidpointRounding.AwayFromZero);
              }

              e.Graphics.DrawString(_caption, Font, brush, phi, format);
            }
            finally
            {
              if (brush != null)
              {
                brush.Dispose();
              }
            }
          }

          // The image starts half its scaled width from the left edge and is centered vertically,
          // left of the text that begins 38 scaled pixels in.
          e.Graphics.DrawImage(_image, iconSize / 2, this.ClientRectangle.Height / 2 - iconOffsetY / 2,
            iconSize, iconOffsetY);

          ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, Color.FromArgb(221, 221, 221),
            ButtonBorderStyle.Solid);
        }
        finally
        {
          if (format != null)
          {
            format.Dispose();
          }
        }
      }
      catch (Exception)
      {
      }
    }

    #endregion Constructors and Destructors

    #region Public Properties

    public string Caption
    {
      get
      {
        return _caption;
      }

      set
      {
        _caption = value;

        if (!string.IsNullOrEmpty(value))
        {
          Graphics g = this.CreateGraphics();
          try
          {
            SizeF sz = g.MeasureString(_caption, this.Font);
            // Adds 44 pixels to the measured text width, so a caption 120 pixels wide gives a
            // 164-pixel client width; a null or empty caption leaves the size unchanged.
            this.ClientSize = new Size((int)sz.Width + 44, this.ClientSize.Height);
          }
          finally
          {
            if (g != null)
            {
              g.Dispose();
            }
          }
        }
      }
    }

    public void ShowWindow(IWin32Window parentWindow, int left, int top, int right, int bottom)
    {
      this.StartPosition = FormStartPosition.Manual;
      // Puts the form's top-left corner at the midpoint of the given rectangle: left 100 and right
      // 500 give Left 300.
      this.Left = left + (right - left) / 2;
      this.Top = top + (bottom - top) / 2;
      this.Show(parentWindow);
    }

    #endregion Public Properties

    #region Methods

    protected override void OnPaintBackground(PaintEventArgs e)
    { }

    protected override void Dispose(bool disposing)
    {
      if (disposing && _image != null)
      {
        ImageAnimator.StopAnimate(_image, this.OnFrameChanged);
      }

      base.Dispose(disposing);
    }

    private void OnFrameChanged(object sender, EventArgs e)
    {
      try
      {
        // Advances the animated image to its current frame; Invalidate then queues the repaint
        // that draws it.
        ImageAnimator.UpdateFrames();
        this.Invalidate();
      }
      catch (Exception)
      {
      }
    }

    #endregion Methods
  }
}
