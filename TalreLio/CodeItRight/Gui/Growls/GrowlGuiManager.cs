namespace TalreLio.CodeItRight.Gui.Growls
{
  using System.Windows.Forms;
  using Support;
  
  /// <summary>
  /// Gui method to show contexst-sensitive messages in the right lower corner of the screen.
  /// </summary>
  public static class GrowlGuiManager
  {
    /// <summary>
    /// Shows a message window in the right lower corner.
    /// </summary>
    /// <param name="text">Text to display.</param>
    /// <param name="right">X-coordinate.</param>
    /// <param name="top">Y-coordinate.</param>
    /// <param name="messageType">Type of the message.</param>
    public static void ShowGrowlMessageBox(string text, int right, int top, MessageBoxIcon messageType)
    {
      // The balloon's width is needed before placement, so it is created first.
      MessageBoxBalloon cmb=new MessageBoxBalloon(text, messageType);
      // Subtracting the width makes the balloon's right edge land on the given x. For example,
      // right 1000 and width 200 give left 800.
      cmb.Location=new System.Drawing.Point(right-cmb.Width,top);
      cmb.Show(false);
    }
  }
}
