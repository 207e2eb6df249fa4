// Interop source for the web browser's _SearchAssistantEvents (SHDocVw type library), written from the event provider and sink helper that use it.
using System.Runtime.InteropServices;

namespace SHDocVw
{
    /// <summary>
    /// Event interface the source calls through IDispatch by DispId.
    /// </summary>
    [ComImport, Guid("1611FDDA-445B-11D2-85DE-00C04FA35C89"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(0x1010)]
    public interface _SearchAssistantEvents
    {
        [DispId(1)]
        void OnNextMenuSelect(int SelectedMenuIndex);
        [DispId(2)]
        void OnNewSearch();
    }
}
