// Interop wrapper source (AxSHDocVw) for the web browser's DWebBrowserEvents2 (SHDocVw type library), written from the events AxWebBrowserEventMulticaster handles.
namespace AxSHDocVw
{
    /// <summary>
    /// The arguments of the browser's OnStatusBar event; handlers may change the by-reference ones, which go back to the browser.
    /// </summary>
    public sealed class DWebBrowserEvents2_OnStatusBarEvent
    {
        public bool statusBar;

        public DWebBrowserEvents2_OnStatusBarEvent(bool statusBar)
        {
            this.statusBar = statusBar;
        }
    }
}
