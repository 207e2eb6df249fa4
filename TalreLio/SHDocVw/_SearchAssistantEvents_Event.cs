// Interop source for the web browser's _SearchAssistantEvents (SHDocVw type library), written from the event provider and sink helper that use it.
namespace SHDocVw
{
    /// <summary>
    /// The _SearchAssistantEvents events as .NET events; _SearchAssistantEvents_EventProvider connects them to the source.
    /// </summary>
    public interface _SearchAssistantEvents_Event
    {
        event _SearchAssistantEvents_OnNextMenuSelectEventHandler OnNextMenuSelect;
        event _SearchAssistantEvents_OnNewSearchEventHandler OnNewSearch;
    }
}
