using Microsoft.VisualStudio.TextManager.Interop;

namespace DocComments
{
    /// <summary>
    /// Stands for codeWindow.GetPrimaryView(out view).
    /// </summary>
    internal static class InstanceHolder0873
    {
        public static int Invoke(IVsCodeWindow codeWindow, out IVsTextView view)
        {
            return codeWindow.GetPrimaryView(out view);
        }
    }
}
