// Interop source for the web browser's DShellWindowsEvents (SHDocVw type library), written from the event provider and sink helper that use it.
namespace SHDocVw
{
    public delegate void DShellWindowsEvents_WindowRegisteredEventHandler(int lCookie);
}
