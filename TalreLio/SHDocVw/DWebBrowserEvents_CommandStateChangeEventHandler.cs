// Interop source for the web browser's DWebBrowserEvents (SHDocVw type library), written from the event provider and sink helper that use it.
namespace SHDocVw
{
    public delegate void DWebBrowserEvents_CommandStateChangeEventHandler(int Command, bool Enable);
}
