// Interop wrapper source (AxSHDocVw) for the web browser ActiveX control. No ActiveX runs here: this control keeps
// the page it was sent to as an HTML document (mshtml stand-in) and raises the navigation events the forms handle,
// DWebBrowserEvents' BeforeNavigate also to the sinks advised at its browser object (GetOcx).
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace AxSHDocVw
{
    public class AxWebBrowser : Control, ISupportInitialize
    {
        private readonly AxWebBrowserEventMulticaster eventMulticaster;
        private readonly SHDocVw.WebBrowserOcx ocx = new SHDocVw.WebBrowserOcx();
        private mshtml.HTMLDocument document;
        private string locationUrl = string.Empty;

        public AxWebBrowser()
        {
            eventMulticaster = new AxWebBrowserEventMulticaster(this);
        }

        /// <summary>The control's saved ActiveX state; kept as given.</summary>
        public AxHost.State OcxState { get; set; }

        /// <summary>The page shown, an mshtml document; null before the first navigation.</summary>
        public object Document
        {
            get { return document; }
        }

        public string LocationURL
        {
            get { return locationUrl; }
        }

        /// <summary>The browser object: its connection points take the DWebBrowserEvents sinks.</summary>
        public object GetOcx()
        {
            return ocx;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// Goes to <paramref name="url"/> unless a BeforeNavigate2 handler cancels: about:blank gives an empty
        /// document, a local file its text. NavigateComplete2 and DocumentComplete follow.
        /// </summary>
        public void Navigate(string url, ref object flags, ref object targetFrameName, ref object postData, ref object headers)
        {
            object target = url;
            bool cancel = false;
            eventMulticaster.BeforeNavigate2(this, ref target, ref flags, ref targetFrameName, ref postData, ref headers, ref cancel);
            foreach (SHDocVw.DWebBrowserEvents sink in ocx.Sinks(typeof(SHDocVw.DWebBrowserEvents).GUID))
            {
                if (!cancel)
                {
                    sink.BeforeNavigate(Convert.ToString(target), Convert.ToInt32(flags), Convert.ToString(targetFrameName), ref postData, Convert.ToString(headers), ref cancel);
                }
            }
            if (cancel)
            {
                return;
            }
            locationUrl = Convert.ToString(target);
            document = new mshtml.HTMLDocument();
            Uri uri;
            if (Uri.TryCreate(locationUrl, UriKind.Absolute, out uri) && uri.IsFile && File.Exists(uri.LocalPath))
            {
                document.write(File.ReadAllText(uri.LocalPath));
            }
            eventMulticaster.NavigateComplete2(this, ref target);
            eventMulticaster.DocumentComplete(this, ref target);
        }

        public event DWebBrowserEvents2_NewWindow3EventHandler NewWindow3;

        internal void OnNewWindow3(object sender, DWebBrowserEvents2_NewWindow3Event e)
        {
            if (NewWindow3 != null)
            {
                NewWindow3(sender, e);
            }
        }

        public event DWebBrowserEvents2_PrivacyImpactedStateChangeEventHandler PrivacyImpactedStateChange;

        internal void OnPrivacyImpactedStateChange(object sender, DWebBrowserEvents2_PrivacyImpactedStateChangeEvent e)
        {
            if (PrivacyImpactedStateChange != null)
            {
                PrivacyImpactedStateChange(sender, e);
            }
        }

        public event DWebBrowserEvents2_UpdatePageStatusEventHandler UpdatePageStatus;

        internal void OnUpdatePageStatus(object sender, DWebBrowserEvents2_UpdatePageStatusEvent e)
        {
            if (UpdatePageStatus != null)
            {
                UpdatePageStatus(sender, e);
            }
        }

        public event DWebBrowserEvents2_PrintTemplateTeardownEventHandler PrintTemplateTeardown;

        internal void OnPrintTemplateTeardown(object sender, DWebBrowserEvents2_PrintTemplateTeardownEvent e)
        {
            if (PrintTemplateTeardown != null)
            {
                PrintTemplateTeardown(sender, e);
            }
        }

        public event DWebBrowserEvents2_PrintTemplateInstantiationEventHandler PrintTemplateInstantiation;

        internal void OnPrintTemplateInstantiation(object sender, DWebBrowserEvents2_PrintTemplateInstantiationEvent e)
        {
            if (PrintTemplateInstantiation != null)
            {
                PrintTemplateInstantiation(sender, e);
            }
        }

        public event DWebBrowserEvents2_NavigateErrorEventHandler NavigateError;

        internal void OnNavigateError(object sender, DWebBrowserEvents2_NavigateErrorEvent e)
        {
            if (NavigateError != null)
            {
                NavigateError(sender, e);
            }
        }

        public event DWebBrowserEvents2_FileDownloadEventHandler FileDownload;

        internal void OnFileDownload(object sender, DWebBrowserEvents2_FileDownloadEvent e)
        {
            if (FileDownload != null)
            {
                FileDownload(sender, e);
            }
        }

        public event DWebBrowserEvents2_SetSecureLockIconEventHandler SetSecureLockIcon;

        internal void OnSetSecureLockIcon(object sender, DWebBrowserEvents2_SetSecureLockIconEvent e)
        {
            if (SetSecureLockIcon != null)
            {
                SetSecureLockIcon(sender, e);
            }
        }

        public event DWebBrowserEvents2_ClientToHostWindowEventHandler ClientToHostWindow;

        internal void OnClientToHostWindow(object sender, DWebBrowserEvents2_ClientToHostWindowEvent e)
        {
            if (ClientToHostWindow != null)
            {
                ClientToHostWindow(sender, e);
            }
        }

        public event DWebBrowserEvents2_WindowClosingEventHandler WindowClosing;

        internal void OnWindowClosing(object sender, DWebBrowserEvents2_WindowClosingEvent e)
        {
            if (WindowClosing != null)
            {
                WindowClosing(sender, e);
            }
        }

        public event DWebBrowserEvents2_WindowSetHeightEventHandler WindowSetHeight;

        internal void OnWindowSetHeight(object sender, DWebBrowserEvents2_WindowSetHeightEvent e)
        {
            if (WindowSetHeight != null)
            {
                WindowSetHeight(sender, e);
            }
        }

        public event DWebBrowserEvents2_WindowSetWidthEventHandler WindowSetWidth;

        internal void OnWindowSetWidth(object sender, DWebBrowserEvents2_WindowSetWidthEvent e)
        {
            if (WindowSetWidth != null)
            {
                WindowSetWidth(sender, e);
            }
        }

        public event DWebBrowserEvents2_WindowSetTopEventHandler WindowSetTop;

        internal void OnWindowSetTop(object sender, DWebBrowserEvents2_WindowSetTopEvent e)
        {
            if (WindowSetTop != null)
            {
                WindowSetTop(sender, e);
            }
        }

        public event DWebBrowserEvents2_WindowSetLeftEventHandler WindowSetLeft;

        internal void OnWindowSetLeft(object sender, DWebBrowserEvents2_WindowSetLeftEvent e)
        {
            if (WindowSetLeft != null)
            {
                WindowSetLeft(sender, e);
            }
        }

        public event DWebBrowserEvents2_WindowSetResizableEventHandler WindowSetResizable;

        internal void OnWindowSetResizable(object sender, DWebBrowserEvents2_WindowSetResizableEvent e)
        {
            if (WindowSetResizable != null)
            {
                WindowSetResizable(sender, e);
            }
        }

        public event DWebBrowserEvents2_OnTheaterModeEventHandler OnTheaterMode;

        internal void OnOnTheaterMode(object sender, DWebBrowserEvents2_OnTheaterModeEvent e)
        {
            if (OnTheaterMode != null)
            {
                OnTheaterMode(sender, e);
            }
        }

        public event DWebBrowserEvents2_OnFullScreenEventHandler OnFullScreen;

        internal void OnOnFullScreen(object sender, DWebBrowserEvents2_OnFullScreenEvent e)
        {
            if (OnFullScreen != null)
            {
                OnFullScreen(sender, e);
            }
        }

        public event DWebBrowserEvents2_OnStatusBarEventHandler OnStatusBar;

        internal void OnOnStatusBar(object sender, DWebBrowserEvents2_OnStatusBarEvent e)
        {
            if (OnStatusBar != null)
            {
                OnStatusBar(sender, e);
            }
        }

        public event DWebBrowserEvents2_OnMenuBarEventHandler OnMenuBar;

        internal void OnOnMenuBar(object sender, DWebBrowserEvents2_OnMenuBarEvent e)
        {
            if (OnMenuBar != null)
            {
                OnMenuBar(sender, e);
            }
        }

        public event DWebBrowserEvents2_OnToolBarEventHandler OnToolBar;

        internal void OnOnToolBar(object sender, DWebBrowserEvents2_OnToolBarEvent e)
        {
            if (OnToolBar != null)
            {
                OnToolBar(sender, e);
            }
        }

        public event DWebBrowserEvents2_OnVisibleEventHandler OnVisible;

        internal void OnOnVisible(object sender, DWebBrowserEvents2_OnVisibleEvent e)
        {
            if (OnVisible != null)
            {
                OnVisible(sender, e);
            }
        }

        public event EventHandler OnQuit;

        internal void OnOnQuit(object sender, EventArgs e)
        {
            if (OnQuit != null)
            {
                OnQuit(sender, e);
            }
        }

        public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

        internal void OnDocumentComplete(object sender, DWebBrowserEvents2_DocumentCompleteEvent e)
        {
            if (DocumentComplete != null)
            {
                DocumentComplete(sender, e);
            }
        }

        public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;

        internal void OnNavigateComplete2(object sender, DWebBrowserEvents2_NavigateComplete2Event e)
        {
            if (NavigateComplete2 != null)
            {
                NavigateComplete2(sender, e);
            }
        }

        public event DWebBrowserEvents2_NewWindow2EventHandler NewWindow2;

        internal void OnNewWindow2(object sender, DWebBrowserEvents2_NewWindow2Event e)
        {
            if (NewWindow2 != null)
            {
                NewWindow2(sender, e);
            }
        }

        public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;

        internal void OnBeforeNavigate2(object sender, DWebBrowserEvents2_BeforeNavigate2Event e)
        {
            if (BeforeNavigate2 != null)
            {
                BeforeNavigate2(sender, e);
            }
        }

        public event DWebBrowserEvents2_PropertyChangeEventHandler PropertyChange;

        internal void OnPropertyChange(object sender, DWebBrowserEvents2_PropertyChangeEvent e)
        {
            if (PropertyChange != null)
            {
                PropertyChange(sender, e);
            }
        }

        public event DWebBrowserEvents2_TitleChangeEventHandler TitleChange;

        internal void OnTitleChange(object sender, DWebBrowserEvents2_TitleChangeEvent e)
        {
            if (TitleChange != null)
            {
                TitleChange(sender, e);
            }
        }

        public event EventHandler DownloadComplete;

        internal void OnDownloadComplete(object sender, EventArgs e)
        {
            if (DownloadComplete != null)
            {
                DownloadComplete(sender, e);
            }
        }

        public event EventHandler DownloadBegin;

        internal void OnDownloadBegin(object sender, EventArgs e)
        {
            if (DownloadBegin != null)
            {
                DownloadBegin(sender, e);
            }
        }

        public event DWebBrowserEvents2_CommandStateChangeEventHandler CommandStateChange;

        internal void OnCommandStateChange(object sender, DWebBrowserEvents2_CommandStateChangeEvent e)
        {
            if (CommandStateChange != null)
            {
                CommandStateChange(sender, e);
            }
        }

        public event DWebBrowserEvents2_ProgressChangeEventHandler ProgressChange;

        internal void OnProgressChange(object sender, DWebBrowserEvents2_ProgressChangeEvent e)
        {
            if (ProgressChange != null)
            {
                ProgressChange(sender, e);
            }
        }

        public event DWebBrowserEvents2_StatusTextChangeEventHandler StatusTextChange;

        internal void OnStatusTextChange(object sender, DWebBrowserEvents2_StatusTextChangeEvent e)
        {
            if (StatusTextChange != null)
            {
                StatusTextChange(sender, e);
            }
        }
    }
}
