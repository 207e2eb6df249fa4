// Interop wrapper source (AxSHDocVw) for the web browser's DWebBrowserEvents2 (SHDocVw type library), written from the events AxWebBrowserEventMulticaster handles.
namespace AxSHDocVw
{
    /// <summary>
    /// The arguments of the browser's SetSecureLockIcon event; handlers may change the by-reference ones, which go back to the browser.
    /// </summary>
    public sealed class DWebBrowserEvents2_SetSecureLockIconEvent
    {
        public int secureLockIcon;

        public DWebBrowserEvents2_SetSecureLockIconEvent(int secureLockIcon)
        {
            this.secureLockIcon = secureLockIcon;
        }
    }
}
