using System;
using EnvDTE;
using EnvDTE80;

namespace TalreLio.Core.Wrappers
{
    /// <summary>
    /// The native handle of an IDE window, for owning WinForms dialogs.
    /// </summary>
    public static class WindowWrapper
    {
        public static IntPtr GetHWnd(DTE2 applicationObject)
        {
            return GetHWnd(applicationObject.MainWindow);
        }

        public static IntPtr GetHWnd(Window window)
        {
            return window.HWnd;
        }
    }
}
