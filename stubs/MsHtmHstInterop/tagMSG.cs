// Stand-in for MsHtmHstInterop.tagMSG (the window message of the MSHTML host interop assembly, a Windows COM
// library no registry serves): the message a host's TranslateAccelerator receives.
namespace MsHtmHstInterop
{
    public struct tagMSG
    {
        public System.IntPtr hwnd;

        public uint message;

        public uint wParam;

        public int lParam;

        public uint time;
    }
}
