// Interop wrapper source (AxSHDocVw) for the web browser's DWebBrowserEvents2 (SHDocVw type library), written from the events AxWebBrowserEventMulticaster handles.
namespace AxSHDocVw
{
    /// <summary>
    /// The arguments of the browser's ClientToHostWindow event; handlers may change the by-reference ones, which go back to the browser.
    /// </summary>
    public sealed class DWebBrowserEvents2_ClientToHostWindowEvent
    {
        public int cX;
        public int cY;

        public DWebBrowserEvents2_ClientToHostWindowEvent(int cX, int cY)
        {
            this.cX = cX;
            this.cY = cY;
        }
    }
}
