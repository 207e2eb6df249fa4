// Interop source for the web browser's DWebBrowserEvents (SHDocVw type library), written from the event provider and sink helper that use it.
using System.Runtime.InteropServices;

namespace SHDocVw
{
    /// <summary>
    /// Event interface the source calls through IDispatch by DispId.
    /// </summary>
    [ComImport, Guid("EAB22AC2-30C1-11CF-A7EB-0000C05BAE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(0x1010)]
    public interface DWebBrowserEvents
    {
        [DispId(100)]
        void BeforeNavigate(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel);
        [DispId(101)]
        void NavigateComplete(string URL);
        [DispId(102)]
        void StatusTextChange(string Text);
        [DispId(108)]
        void ProgressChange(int Progress, int ProgressMax);
        [DispId(104)]
        void DownloadComplete();
        [DispId(105)]
        void CommandStateChange(int Command, bool Enable);
        [DispId(106)]
        void DownloadBegin();
        [DispId(107)]
        void NewWindow(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Processed);
        [DispId(113)]
        void TitleChange(string Text);
        [DispId(200)]
        void FrameBeforeNavigate(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel);
        [DispId(201)]
        void FrameNavigateComplete(string URL);
        [DispId(204)]
        void FrameNewWindow(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Processed);
        [DispId(103)]
        void Quit(ref bool Cancel);
        [DispId(109)]
        void WindowMove();
        [DispId(110)]
        void WindowResize();
        [DispId(111)]
        void WindowActivate();
        [DispId(112)]
        void PropertyChange(string Property);
    }
}
