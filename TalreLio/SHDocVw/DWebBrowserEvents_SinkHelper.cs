// Interop source for the web browser's DWebBrowserEvents (SHDocVw type library), written from the event provider and sink helper that use it.
using System.Runtime.InteropServices;

namespace SHDocVw
{
    /// <summary>
    /// The object the source's connection point calls: each event goes to the delegate added for it, if any.
    /// Cookie is the connection the provider passes back to Unadvise.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class DWebBrowserEvents_SinkHelper : DWebBrowserEvents
    {
        public int Cookie;

        public DWebBrowserEvents_BeforeNavigateEventHandler BeforeNavigateDelegate;
        public DWebBrowserEvents_NavigateCompleteEventHandler NavigateCompleteDelegate;
        public DWebBrowserEvents_StatusTextChangeEventHandler StatusTextChangeDelegate;
        public DWebBrowserEvents_ProgressChangeEventHandler ProgressChangeDelegate;
        public DWebBrowserEvents_DownloadCompleteEventHandler DownloadCompleteDelegate;
        public DWebBrowserEvents_CommandStateChangeEventHandler CommandStateChangeDelegate;
        public DWebBrowserEvents_DownloadBeginEventHandler DownloadBeginDelegate;
        public DWebBrowserEvents_NewWindowEventHandler NewWindowDelegate;
        public DWebBrowserEvents_TitleChangeEventHandler TitleChangeDelegate;
        public DWebBrowserEvents_FrameBeforeNavigateEventHandler FrameBeforeNavigateDelegate;
        public DWebBrowserEvents_FrameNavigateCompleteEventHandler FrameNavigateCompleteDelegate;
        public DWebBrowserEvents_FrameNewWindowEventHandler FrameNewWindowDelegate;
        public DWebBrowserEvents_QuitEventHandler QuitDelegate;
        public DWebBrowserEvents_WindowMoveEventHandler WindowMoveDelegate;
        public DWebBrowserEvents_WindowResizeEventHandler WindowResizeDelegate;
        public DWebBrowserEvents_WindowActivateEventHandler WindowActivateDelegate;
        public DWebBrowserEvents_PropertyChangeEventHandler PropertyChangeDelegate;

        public void BeforeNavigate(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel)
        {
            if (BeforeNavigateDelegate != null)
            {
                BeforeNavigateDelegate(URL, Flags, TargetFrameName, ref PostData, Headers, ref Cancel);
            }
        }

        public void NavigateComplete(string URL)
        {
            if (NavigateCompleteDelegate != null)
            {
                NavigateCompleteDelegate(URL);
            }
        }

        public void StatusTextChange(string Text)
        {
            if (StatusTextChangeDelegate != null)
            {
                StatusTextChangeDelegate(Text);
            }
        }

        public void ProgressChange(int Progress, int ProgressMax)
        {
            if (ProgressChangeDelegate != null)
            {
                ProgressChangeDelegate(Progress, ProgressMax);
            }
        }

        public void DownloadComplete()
        {
            if (DownloadCompleteDelegate != null)
            {
                DownloadCompleteDelegate();
            }
        }

        public void CommandStateChange(int Command, bool Enable)
        {
            if (CommandStateChangeDelegate != null)
            {
                CommandStateChangeDelegate(Command, Enable);
            }
        }

        public void DownloadBegin()
        {
            if (DownloadBeginDelegate != null)
            {
                DownloadBeginDelegate();
            }
        }

        public void NewWindow(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Processed)
        {
            if (NewWindowDelegate != null)
            {
                NewWindowDelegate(URL, Flags, TargetFrameName, ref PostData, Headers, ref Processed);
            }
        }

        public void TitleChange(string Text)
        {
            if (TitleChangeDelegate != null)
            {
                TitleChangeDelegate(Text);
            }
        }

        public void FrameBeforeNavigate(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel)
        {
            if (FrameBeforeNavigateDelegate != null)
            {
                FrameBeforeNavigateDelegate(URL, Flags, TargetFrameName, ref PostData, Headers, ref Cancel);
            }
        }

        public void FrameNavigateComplete(string URL)
        {
            if (FrameNavigateCompleteDelegate != null)
            {
                FrameNavigateCompleteDelegate(URL);
            }
        }

        public void FrameNewWindow(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Processed)
        {
            if (FrameNewWindowDelegate != null)
            {
                FrameNewWindowDelegate(URL, Flags, TargetFrameName, ref PostData, Headers, ref Processed);
            }
        }

        public void Quit(ref bool Cancel)
        {
            if (QuitDelegate != null)
            {
                QuitDelegate(ref Cancel);
            }
        }

        public void WindowMove()
        {
            if (WindowMoveDelegate != null)
            {
                WindowMoveDelegate();
            }
        }

        public void WindowResize()
        {
            if (WindowResizeDelegate != null)
            {
                WindowResizeDelegate();
            }
        }

        public void WindowActivate()
        {
            if (WindowActivateDelegate != null)
            {
                WindowActivateDelegate();
            }
        }

        public void PropertyChange(string Property)
        {
            if (PropertyChangeDelegate != null)
            {
                PropertyChangeDelegate(Property);
            }
        }
    }
}
