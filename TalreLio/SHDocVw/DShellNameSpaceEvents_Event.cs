// Interop source for the web browser's DShellNameSpaceEvents (SHDocVw type library), written from the event provider and sink helper that use it.
namespace SHDocVw
{
    /// <summary>
    /// The DShellNameSpaceEvents events as .NET events; DShellNameSpaceEvents_EventProvider connects them to the source.
    /// </summary>
    public interface DShellNameSpaceEvents_Event
    {
        event DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler FavoritesSelectionChange;
        event DShellNameSpaceEvents_SelectionChangeEventHandler SelectionChange;
        event DShellNameSpaceEvents_DoubleClickEventHandler DoubleClick;
        event DShellNameSpaceEvents_InitializedEventHandler Initialized;
    }
}
