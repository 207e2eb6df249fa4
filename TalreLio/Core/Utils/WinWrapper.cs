/*
 * Lets the DTE2 object act as a WinForms IWin32Window owner. Its handle comes from
 * WindowWrapper.GetHWnd, or is zero while applicationObject is unset.
 */
using EnvDTE80;
using System;
using System.Windows.Forms;
using TalreLio.Core.Wrappers;

namespace TalreLio.Core.Utils
{
  public sealed class WinWrapper : IWin32Window
  {
    public DTE2 applicationObject;

    public WinWrapper()
    {
    }

    IntPtr IWin32Window.Handle
    {
      get
      {
        if (applicationObject != null)
        {
          return WindowWrapper.GetHWnd(applicationObject);
        }

        return IntPtr.Zero;
      }
    }

    /// <summary>
    /// The IDE main window handle, as Handle gives it.
    /// </summary>
    public IntPtr GetHWnd()
    {
      // The cast is needed because Handle is implemented explicitly and is not visible on
      // WinWrapper itself.
      return ((IWin32Window)this).Handle;
    }
  }
}
