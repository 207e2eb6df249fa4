using System;
using System.Runtime.InteropServices;

namespace TalreLio.GhostDoc.Win32
{
  /// <summary>
  /// The Windows calls the engine's screen helpers make.
  /// </summary>
  public static class Win32Wrapper
  {
    public static class NativeMethods
    {
      [DllImport("user32.dll")]
      public static extern IntPtr GetDC(IntPtr hWnd);

      [DllImport("user32.dll")]
      public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

      [DllImport("gdi32.dll")]
      public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
    }
  }
}
