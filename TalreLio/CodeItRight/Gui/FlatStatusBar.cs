using System;
using System.Drawing;
using System.Windows.Forms;
using Support;

namespace TalreLio.CodeItRight.Gui
{
/// <summary>
/// Status bar whose message area is a framed child control sized to the bar, and whose owner-draw
/// panels draw themselves.
/// </summary>
public sealed class FlatStatusBar : StatusBar
{
  private MessageLabel panelMessage =
    new MessageLabel();

  public FlatStatusBar()
  {
    this.SuspendLayout();

    SetStyle(ControlStyles.UserPaint, true);
    SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

    // Initialize the status bar with predefined values.
    Font = new Font("Tahoma", 8.25F);
    Height = 20;
    // Starting width only; OnResize sets the real width whenever the bar is resized.
    panelMessage.Width = Width - 2;
    panelMessage.Location = new Point(0, 2);
    panelMessage.Visible = true;
    Controls.AddRange(new Control[] { this.panelMessage });

    ResumeLayout(false);
  }

  /// <summary>Handles the DrawItem event.</summary>
  /// <param name="sbdievent">An
  /// <see cref="T:System.Windows.Forms.StatusBarDrawItemEventArgs"/> that
  /// contains the event data.</param>
  protected override void OnDrawItem(StatusBarDrawItemEventArgs sbdievent)
  {
    // Panels not derived from OwnerDrawPanel keep the default DrawItem handling.
    if (sbdievent.Panel is OwnerDrawPanel panel)
    {
      panel.DrawItemContent(sbdievent);
    }
    else
    {
      base.OnDrawItem(sbdievent);
    }
  }

  /// <summary>Raises the Resize event.</summary>
  /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the
  /// event data.</param>
  protected override void OnResize(System.EventArgs e)
  {
    SuspendLayout();

    // When the win form has been minimized, this control is resized to its
    // minimum size.  As long as the control is minimized, there is nothing
    // we need to do here.
    // In the normal window state, room is left for the sizing grip.
    int marginRight = 0;
    // With no parent form the margin stays zero and the message area spans the full width.
    if (FindForm() is Form form)
    {
      // A minimized window shrinks the bar to its minimum size, so the message width is left as it
      // was until the window is restored.
      if (form.WindowState == FormWindowState.Minimized)
      {
        ResumeLayout(false);
        return;
      }
      if (form.WindowState == FormWindowState.Normal)
      {
        // Only a normal window shows the sizing grip, so 20 pixels stay free on the right; a
        // maximized window uses the full width.
        marginRight = 20;
      }
    }

    panelMessage.Width = Width - marginRight;

    ResumeLayout(false);
  }

  /// <summary>Raises the PaintBackground event.</summary>
  /// <param name="pevent">A
  /// <see cref="T:System.Windows.Forms.PaintEventArgs"/> that contains the
  /// event data.</param>
  protected override void OnPaintBackground(PaintEventArgs pevent)
  {
    base.OnPaintBackground(pevent);

    // Fill the area that is being painted.
    pevent.Graphics.FillRectangle(SystemBrushes.Control, pevent.ClipRectangle);
  }

  /// <summary>Sets the message.</summary>
  public void SetMessage(string message)
  {
    panelMessage.SetMessage(message);
  }
}
}
