// Interop source for the web browser's DShellWindowsEvents (SHDocVw type library), written from the event provider and sink helper that use it.
namespace SHDocVw
{
    /// <summary>
    /// The DShellWindowsEvents events as .NET events; DShellWindowsEvents_EventProvider connects them to the source.
    /// </summary>
    public interface DShellWindowsEvents_Event
    {
        event DShellWindowsEvents_WindowRegisteredEventHandler WindowRegistered;
        event DShellWindowsEvents_WindowRevokedEventHandler WindowRevoked;
    }
}
