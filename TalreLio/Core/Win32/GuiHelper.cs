using TalreLio.LorvoLor;
using System;
using TalreLio.GhostDoc.Win32;

namespace TalreLio.Core.Win32
{
  /// <summary>
  /// Static helpers only; the private constructor stops instances from being created.
  /// </summary>
  public class GuiHelper
  {
    private const int LOGPIXELSX = 88;

    private GuiHelper()
    {
    }

    #region Public static methods

    /// <summary>
    /// This method returns the DPI set from within the Appearance tab
    /// of the display properties
    /// </summary>
    /// <returns>DPI as integer</returns>
    public static int GetDPI()
    {
      // A zero window handle gets the device context for the whole screen, which must be released
      // again below.
      IntPtr hDC = Win32Wrapper.NativeMethods.GetDC(IntPtr.Zero);
      // Reads the logical pixels per inch along the screen's width.
      int nDPI = Win32Wrapper.NativeMethods.GetDeviceCaps(hDC, LOGPIXELSX);
      Win32Wrapper.NativeMethods.ReleaseDC(IntPtr.Zero, hDC);
      return nDPI;
    }
    #endregion
  }
}
