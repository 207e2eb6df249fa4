// Interop wrapper source (AxSHDocVw) for the web browser's DWebBrowserEvents2 (SHDocVw type library), written from the events AxWebBrowserEventMulticaster handles.
namespace AxSHDocVw
{
    /// <summary>
    /// The arguments of the browser's OnTheaterMode event; handlers may change the by-reference ones, which go back to the browser.
    /// </summary>
    public sealed class DWebBrowserEvents2_OnTheaterModeEvent
    {
        public bool theaterMode;

        public DWebBrowserEvents2_OnTheaterModeEvent(bool theaterMode)
        {
            this.theaterMode = theaterMode;
        }
    }
}
