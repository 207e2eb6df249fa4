// Interop wrapper source (AxSHDocVw) for the web browser's DWebBrowserEvents2 (SHDocVw type library), written from the events AxWebBrowserEventMulticaster handles.
namespace AxSHDocVw
{
    /// <summary>
    /// The arguments of the browser's OnVisible event; handlers may change the by-reference ones, which go back to the browser.
    /// </summary>
    public sealed class DWebBrowserEvents2_OnVisibleEvent
    {
        public bool visible;

        public DWebBrowserEvents2_OnVisibleEvent(bool visible)
        {
            this.visible = visible;
        }
    }
}
