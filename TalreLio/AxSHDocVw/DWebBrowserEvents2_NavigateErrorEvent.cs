// Interop wrapper source (AxSHDocVw) for the web browser's DWebBrowserEvents2 (SHDocVw type library), written from the events AxWebBrowserEventMulticaster handles.
namespace AxSHDocVw
{
    /// <summary>
    /// The arguments of the browser's NavigateError event; handlers may change the by-reference ones, which go back to the browser.
    /// </summary>
    public sealed class DWebBrowserEvents2_NavigateErrorEvent
    {
        public object pDisp;
        public object uRL;
        public object frame;
        public object statusCode;
        public bool cancel;

        public DWebBrowserEvents2_NavigateErrorEvent(object pDisp, object uRL, object frame, object statusCode, bool cancel)
        {
            this.pDisp = pDisp;
            this.uRL = uRL;
            this.frame = frame;
            this.statusCode = statusCode;
            this.cancel = cancel;
        }
    }
}
