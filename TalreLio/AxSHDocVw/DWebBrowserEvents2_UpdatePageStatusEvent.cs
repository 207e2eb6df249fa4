// Interop wrapper source (AxSHDocVw) for the web browser's DWebBrowserEvents2 (SHDocVw type library), written from the events AxWebBrowserEventMulticaster handles.
namespace AxSHDocVw
{
    /// <summary>
    /// The arguments of the browser's UpdatePageStatus event; handlers may change the by-reference ones, which go back to the browser.
    /// </summary>
    public sealed class DWebBrowserEvents2_UpdatePageStatusEvent
    {
        public object pDisp;
        public object nPage;
        public object fDone;

        public DWebBrowserEvents2_UpdatePageStatusEvent(object pDisp, object nPage, object fDone)
        {
            this.pDisp = pDisp;
            this.nPage = nPage;
            this.fDone = fDone;
        }
    }
}
