using Microsoft.VisualStudio.TextManager.Interop;

namespace DocComments
{
    /// <summary>
    /// Stands for codeWindow.GetSecondaryView(out view).
    /// </summary>
    internal static class AmberPandaHolder
    {
        public static int Invoke(IVsCodeWindow codeWindow, out IVsTextView view)
        {
            return codeWindow.GetSecondaryView(out view);
        }
    }
}
