// Interop source for the web browser's DWebBrowserEvents2 (SHDocVw type library), written from the events AxWebBrowserEventMulticaster handles.
using System.Runtime.InteropServices;

namespace SHDocVw
{
    /// <summary>
    /// The object the browser's connection point calls: each event goes to the delegate added for it, if any.
    /// Cookie is the connection the provider passes back to Unadvise.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class DWebBrowserEvents2_SinkHelper : DWebBrowserEvents2
    {
        public int Cookie;

        public DWebBrowserEvents2_NewWindow3EventHandler NewWindow3Delegate;
        public DWebBrowserEvents2_PrivacyImpactedStateChangeEventHandler PrivacyImpactedStateChangeDelegate;
        public DWebBrowserEvents2_UpdatePageStatusEventHandler UpdatePageStatusDelegate;
        public DWebBrowserEvents2_PrintTemplateTeardownEventHandler PrintTemplateTeardownDelegate;
        public DWebBrowserEvents2_PrintTemplateInstantiationEventHandler PrintTemplateInstantiationDelegate;
        public DWebBrowserEvents2_NavigateErrorEventHandler NavigateErrorDelegate;
        public DWebBrowserEvents2_FileDownloadEventHandler FileDownloadDelegate;
        public DWebBrowserEvents2_SetSecureLockIconEventHandler SetSecureLockIconDelegate;
        public DWebBrowserEvents2_ClientToHostWindowEventHandler ClientToHostWindowDelegate;
        public DWebBrowserEvents2_WindowClosingEventHandler WindowClosingDelegate;
        public DWebBrowserEvents2_WindowSetHeightEventHandler WindowSetHeightDelegate;
        public DWebBrowserEvents2_WindowSetWidthEventHandler WindowSetWidthDelegate;
        public DWebBrowserEvents2_WindowSetTopEventHandler WindowSetTopDelegate;
        public DWebBrowserEvents2_WindowSetLeftEventHandler WindowSetLeftDelegate;
        public DWebBrowserEvents2_WindowSetResizableEventHandler WindowSetResizableDelegate;
        public DWebBrowserEvents2_OnTheaterModeEventHandler OnTheaterModeDelegate;
        public DWebBrowserEvents2_OnFullScreenEventHandler OnFullScreenDelegate;
        public DWebBrowserEvents2_OnStatusBarEventHandler OnStatusBarDelegate;
        public DWebBrowserEvents2_OnMenuBarEventHandler OnMenuBarDelegate;
        public DWebBrowserEvents2_OnToolBarEventHandler OnToolBarDelegate;
        public DWebBrowserEvents2_OnVisibleEventHandler OnVisibleDelegate;
        public DWebBrowserEvents2_OnQuitEventHandler OnQuitDelegate;
        public DWebBrowserEvents2_DocumentCompleteEventHandler DocumentCompleteDelegate;
        public DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2Delegate;
        public DWebBrowserEvents2_NewWindow2EventHandler NewWindow2Delegate;
        public DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2Delegate;
        public DWebBrowserEvents2_PropertyChangeEventHandler PropertyChangeDelegate;
        public DWebBrowserEvents2_TitleChangeEventHandler TitleChangeDelegate;
        public DWebBrowserEvents2_DownloadCompleteEventHandler DownloadCompleteDelegate;
        public DWebBrowserEvents2_DownloadBeginEventHandler DownloadBeginDelegate;
        public DWebBrowserEvents2_CommandStateChangeEventHandler CommandStateChangeDelegate;
        public DWebBrowserEvents2_ProgressChangeEventHandler ProgressChangeDelegate;
        public DWebBrowserEvents2_StatusTextChangeEventHandler StatusTextChangeDelegate;

        public void NewWindow3(ref object ppDisp, ref bool cancel, uint dwFlags, string bstrUrlContext, string bstrUrl)
        {
            if (NewWindow3Delegate != null)
            {
                NewWindow3Delegate(ref ppDisp, ref cancel, dwFlags, bstrUrlContext, bstrUrl);
            }
        }

        public void PrivacyImpactedStateChange(bool bImpacted)
        {
            if (PrivacyImpactedStateChangeDelegate != null)
            {
                PrivacyImpactedStateChangeDelegate(bImpacted);
            }
        }

        public void UpdatePageStatus(object pDisp, ref object nPage, ref object fDone)
        {
            if (UpdatePageStatusDelegate != null)
            {
                UpdatePageStatusDelegate(pDisp, ref nPage, ref fDone);
            }
        }

        public void PrintTemplateTeardown(object pDisp)
        {
            if (PrintTemplateTeardownDelegate != null)
            {
                PrintTemplateTeardownDelegate(pDisp);
            }
        }

        public void PrintTemplateInstantiation(object pDisp)
        {
            if (PrintTemplateInstantiationDelegate != null)
            {
                PrintTemplateInstantiationDelegate(pDisp);
            }
        }

        public void NavigateError(object pDisp, ref object uRL, ref object frame, ref object statusCode, ref bool cancel)
        {
            if (NavigateErrorDelegate != null)
            {
                NavigateErrorDelegate(pDisp, ref uRL, ref frame, ref statusCode, ref cancel);
            }
        }

        public void FileDownload(ref bool cancel)
        {
            if (FileDownloadDelegate != null)
            {
                FileDownloadDelegate(ref cancel);
            }
        }

        public void SetSecureLockIcon(int secureLockIcon)
        {
            if (SetSecureLockIconDelegate != null)
            {
                SetSecureLockIconDelegate(secureLockIcon);
            }
        }

        public void ClientToHostWindow(ref int cX, ref int cY)
        {
            if (ClientToHostWindowDelegate != null)
            {
                ClientToHostWindowDelegate(ref cX, ref cY);
            }
        }

        public void WindowClosing(bool isChildWindow, ref bool cancel)
        {
            if (WindowClosingDelegate != null)
            {
                WindowClosingDelegate(isChildWindow, ref cancel);
            }
        }

        public void WindowSetHeight(int height)
        {
            if (WindowSetHeightDelegate != null)
            {
                WindowSetHeightDelegate(height);
            }
        }

        public void WindowSetWidth(int width)
        {
            if (WindowSetWidthDelegate != null)
            {
                WindowSetWidthDelegate(width);
            }
        }

        public void WindowSetTop(int top)
        {
            if (WindowSetTopDelegate != null)
            {
                WindowSetTopDelegate(top);
            }
        }

        public void WindowSetLeft(int left)
        {
            if (WindowSetLeftDelegate != null)
            {
                WindowSetLeftDelegate(left);
            }
        }

        public void WindowSetResizable(bool resizable)
        {
            if (WindowSetResizableDelegate != null)
            {
                WindowSetResizableDelegate(resizable);
            }
        }

        public void OnTheaterMode(bool theaterMode)
        {
            if (OnTheaterModeDelegate != null)
            {
                OnTheaterModeDelegate(theaterMode);
            }
        }

        public void OnFullScreen(bool fullScreen)
        {
            if (OnFullScreenDelegate != null)
            {
                OnFullScreenDelegate(fullScreen);
            }
        }

        public void OnStatusBar(bool statusBar)
        {
            if (OnStatusBarDelegate != null)
            {
                OnStatusBarDelegate(statusBar);
            }
        }

        public void OnMenuBar(bool menuBar)
        {
            if (OnMenuBarDelegate != null)
            {
                OnMenuBarDelegate(menuBar);
            }
        }

        public void OnToolBar(bool toolBar)
        {
            if (OnToolBarDelegate != null)
            {
                OnToolBarDelegate(toolBar);
            }
        }

        public void OnVisible(bool visible)
        {
            if (OnVisibleDelegate != null)
            {
                OnVisibleDelegate(visible);
            }
        }

        public void OnQuit()
        {
            if (OnQuitDelegate != null)
            {
                OnQuitDelegate();
            }
        }

        public void DocumentComplete(object pDisp, ref object uRL)
        {
            if (DocumentCompleteDelegate != null)
            {
                DocumentCompleteDelegate(pDisp, ref uRL);
            }
        }

        public void NavigateComplete2(object pDisp, ref object uRL)
        {
            if (NavigateComplete2Delegate != null)
            {
                NavigateComplete2Delegate(pDisp, ref uRL);
            }
        }

        public void NewWindow2(ref object ppDisp, ref bool cancel)
        {
            if (NewWindow2Delegate != null)
            {
                NewWindow2Delegate(ref ppDisp, ref cancel);
            }
        }

        public void BeforeNavigate2(object pDisp, ref object uRL, ref object flags, ref object targetFrameName, ref object postData, ref object headers, ref bool cancel)
        {
            if (BeforeNavigate2Delegate != null)
            {
                BeforeNavigate2Delegate(pDisp, ref uRL, ref flags, ref targetFrameName, ref postData, ref headers, ref cancel);
            }
        }

        public void PropertyChange(string szProperty)
        {
            if (PropertyChangeDelegate != null)
            {
                PropertyChangeDelegate(szProperty);
            }
        }

        public void TitleChange(string text)
        {
            if (TitleChangeDelegate != null)
            {
                TitleChangeDelegate(text);
            }
        }

        public void DownloadComplete()
        {
            if (DownloadCompleteDelegate != null)
            {
                DownloadCompleteDelegate();
            }
        }

        public void DownloadBegin()
        {
            if (DownloadBeginDelegate != null)
            {
                DownloadBeginDelegate();
            }
        }

        public void CommandStateChange(int command, bool enable)
        {
            if (CommandStateChangeDelegate != null)
            {
                CommandStateChangeDelegate(command, enable);
            }
        }

        public void ProgressChange(int progress, int progressMax)
        {
            if (ProgressChangeDelegate != null)
            {
                ProgressChangeDelegate(progress, progressMax);
            }
        }

        public void StatusTextChange(string text)
        {
            if (StatusTextChangeDelegate != null)
            {
                StatusTextChangeDelegate(text);
            }
        }
    }
}
