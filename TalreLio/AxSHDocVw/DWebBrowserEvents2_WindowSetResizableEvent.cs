// Interop wrapper source (AxSHDocVw) for the web browser's DWebBrowserEvents2 (SHDocVw type library), written from the events AxWebBrowserEventMulticaster handles.
namespace AxSHDocVw
{
    /// <summary>
    /// The arguments of the browser's WindowSetResizable event; handlers may change the by-reference ones, which go back to the browser.
    /// </summary>
    public sealed class DWebBrowserEvents2_WindowSetResizableEvent
    {
        public bool resizable;

        public DWebBrowserEvents2_WindowSetResizableEvent(bool resizable)
        {
            this.resizable = resizable;
        }
    }
}
