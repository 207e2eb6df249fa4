// Interop source for the web browser's _SearchAssistantEvents (SHDocVw type library), written from the event provider and sink helper that use it.
namespace SHDocVw
{
    public delegate void _SearchAssistantEvents_OnNewSearchEventHandler();
}
