// Interop wrapper source (AxSHDocVw) for the web browser's DWebBrowserEvents2 (SHDocVw type library), written from the events AxWebBrowserEventMulticaster handles.
namespace AxSHDocVw
{
    /// <summary>
    /// The arguments of the browser's TitleChange event; handlers may change the by-reference ones, which go back to the browser.
    /// </summary>
    public sealed class DWebBrowserEvents2_TitleChangeEvent
    {
        public string text;

        public DWebBrowserEvents2_TitleChangeEvent(string text)
        {
            this.text = text;
        }
    }
}
