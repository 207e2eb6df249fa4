// Interop source for the web browser's DShellNameSpaceEvents (SHDocVw type library), written from the event provider and sink helper that use it.
namespace SHDocVw
{
    public delegate void DShellNameSpaceEvents_InitializedEventHandler();
}
