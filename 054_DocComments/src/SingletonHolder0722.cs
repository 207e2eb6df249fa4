using System;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DocComments
{
    /// <summary>
    /// Stands for textView.GetWindowHandle().
    /// </summary>
    internal static class SingletonHolder0722
    {
        public static IntPtr Invoke(IVsTextView textView)
        {
            return textView.GetWindowHandle();
        }
    }
}
