// Interop source for the web browser's DShellNameSpaceEvents (SHDocVw type library), written from the event provider and sink helper that use it.
namespace SHDocVw
{
    public delegate void DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler(int cItems, int hItem, string strName, string strUrl, int cVisits, string strDate, int fAvailableOffLine);
}
