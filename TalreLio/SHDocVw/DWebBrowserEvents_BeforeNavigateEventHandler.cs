// Interop source for the web browser's DWebBrowserEvents (SHDocVw type library), written from the event provider and sink helper that use it.
namespace SHDocVw
{
    public delegate void DWebBrowserEvents_BeforeNavigateEventHandler(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel);
}
