// Interop source for the web browser's DWebBrowserEvents2 (SHDocVw type library), written from the events AxWebBrowserEventMulticaster handles.
namespace SHDocVw
{
    public delegate void DWebBrowserEvents2_ProgressChangeEventHandler(int progress, int progressMax);
}
