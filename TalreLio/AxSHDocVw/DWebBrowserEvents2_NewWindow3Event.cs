// Interop wrapper source (AxSHDocVw) for the web browser's DWebBrowserEvents2 (SHDocVw type library), written from the events AxWebBrowserEventMulticaster handles.
namespace AxSHDocVw
{
    /// <summary>
    /// The arguments of the browser's NewWindow3 event; handlers may change the by-reference ones, which go back to the browser.
    /// </summary>
    public sealed class DWebBrowserEvents2_NewWindow3Event
    {
        public object ppDisp;
        public bool cancel;
        public uint dwFlags;
        public string bstrUrlContext;
        public string bstrUrl;

        public DWebBrowserEvents2_NewWindow3Event(object ppDisp, bool cancel, uint dwFlags, string bstrUrlContext, string bstrUrl)
        {
            this.ppDisp = ppDisp;
            this.cancel = cancel;
            this.dwFlags = dwFlags;
            this.bstrUrlContext = bstrUrlContext;
            this.bstrUrl = bstrUrl;
        }
    }
}
