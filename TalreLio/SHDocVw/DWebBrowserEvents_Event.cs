// Interop source for the web browser's DWebBrowserEvents (SHDocVw type library), written from the event provider and sink helper that use it.
namespace SHDocVw
{
    /// <summary>
    /// The DWebBrowserEvents events as .NET events; DWebBrowserEvents_EventProvider connects them to the source.
    /// </summary>
    public interface DWebBrowserEvents_Event
    {
        event DWebBrowserEvents_BeforeNavigateEventHandler BeforeNavigate;
        event DWebBrowserEvents_NavigateCompleteEventHandler NavigateComplete;
        event DWebBrowserEvents_StatusTextChangeEventHandler StatusTextChange;
        event DWebBrowserEvents_ProgressChangeEventHandler ProgressChange;
        event DWebBrowserEvents_DownloadCompleteEventHandler DownloadComplete;
        event DWebBrowserEvents_CommandStateChangeEventHandler CommandStateChange;
        event DWebBrowserEvents_DownloadBeginEventHandler DownloadBegin;
        event DWebBrowserEvents_NewWindowEventHandler NewWindow;
        event DWebBrowserEvents_TitleChangeEventHandler TitleChange;
        event DWebBrowserEvents_FrameBeforeNavigateEventHandler FrameBeforeNavigate;
        event DWebBrowserEvents_FrameNavigateCompleteEventHandler FrameNavigateComplete;
        event DWebBrowserEvents_FrameNewWindowEventHandler FrameNewWindow;
        event DWebBrowserEvents_QuitEventHandler Quit;
        event DWebBrowserEvents_WindowMoveEventHandler WindowMove;
        event DWebBrowserEvents_WindowResizeEventHandler WindowResize;
        event DWebBrowserEvents_WindowActivateEventHandler WindowActivate;
        event DWebBrowserEvents_PropertyChangeEventHandler PropertyChange;
    }
}
