// Interop source for the web browser's DShellWindowsEvents (SHDocVw type library), written from the event provider and sink helper that use it.
using System.Runtime.InteropServices;

namespace SHDocVw
{
    /// <summary>
    /// Event interface the source calls through IDispatch by DispId.
    /// </summary>
    [ComImport, Guid("FE4106E0-399A-11D0-A48C-00A0C90A8F39"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(0x1010)]
    public interface DShellWindowsEvents
    {
        [DispId(200)]
        void WindowRegistered(int lCookie);
        [DispId(201)]
        void WindowRevoked(int lCookie);
    }
}
