// Interop source for the web browser's DWebBrowserEvents2 (SHDocVw type library), written from the events AxWebBrowserEventMulticaster handles.
namespace SHDocVw
{
    public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object pDisp, ref object uRL, ref object flags, ref object targetFrameName, ref object postData, ref object headers, ref bool cancel);
}
