/*
 * Receives every DWebBrowserEvents2 callback as the event sink for the browser and forwards each
 * one to the owning AxWebBrowser as a typed event. Each callback wraps its arguments in a matching
 * event-argument object and calls the parent's On... method with the parent as sender. Callbacks
 * that carry no data pass the shared EventArgs.Empty instead. For callbacks with ref parameters,
 * the handlers see the incoming values in the wrapper. After the handlers return, whatever they
 * left in its fields is copied back into the ref parameters, so a handler can change values such
 * as cancel or the new window object.
 */
using System;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public sealed class AxWebBrowserEventMulticaster : SHDocVw.DWebBrowserEvents2
	{
		// To relay events to the AxWebBrowser control as typesafe events.
		private AxWebBrowser parent;
		
		/// <summary>
		/// Every callback dereferences parent without a check, so a null parent makes the first
		/// forwarded event throw.
		/// </summary>
		public AxWebBrowserEventMulticaster(AxWebBrowser parent) 
		{
			this.parent = parent;
		}
		
		/// <summary>
		/// Only ppDisp and cancel round-trip. dwFlags and both URL strings are passed by value, so
		/// a handler's changes to them are not returned.
		/// </summary>
		public void NewWindow3(ref object ppDisp,ref bool cancel,uint dwFlags,string bstrUrlContext,string bstrUrl)
		{
			DWebBrowserEvents2_NewWindow3Event e = new DWebBrowserEvents2_NewWindow3Event(ppDisp,cancel,dwFlags,bstrUrlContext,bstrUrl);

			parent.OnNewWindow3(parent, e);

			// These copy-backs run after the handlers, so setting e.cancel to true in a handler
			// reaches the caller through the ref parameter; without them, handler changes would be
			// lost.
			ppDisp = e.ppDisp;
			cancel = e.cancel;
		}
		
		public void PrivacyImpactedStateChange(bool bImpacted)
		{
			DWebBrowserEvents2_PrivacyImpactedStateChangeEvent e = new DWebBrowserEvents2_PrivacyImpactedStateChangeEvent(bImpacted);

			parent.OnPrivacyImpactedStateChange(parent, e);
		}
		
		/// <summary>
		/// nPage and fDone round-trip through the wrapper; pDisp is input only.
		/// </summary>
		public void UpdatePageStatus(object pDisp,ref object nPage,ref object fDone)
		{
			DWebBrowserEvents2_UpdatePageStatusEvent e = new DWebBrowserEvents2_UpdatePageStatusEvent(pDisp,nPage,fDone);

			parent.OnUpdatePageStatus(parent, e);

			nPage = e.nPage;
			fDone = e.fDone;
		}
		
		public void PrintTemplateTeardown(object pDisp)
		{
			DWebBrowserEvents2_PrintTemplateTeardownEvent e = new DWebBrowserEvents2_PrintTemplateTeardownEvent(pDisp);

			parent.OnPrintTemplateTeardown(parent, e);
		}
		
		public void PrintTemplateInstantiation(object pDisp)
		{
			DWebBrowserEvents2_PrintTemplateInstantiationEvent e = new DWebBrowserEvents2_PrintTemplateInstantiationEvent(pDisp);

			parent.OnPrintTemplateInstantiation(parent, e);
		}
		
		/// <summary>
		/// All four ref values are copied back after the handler, so a handler can rewrite the URL,
		/// frame or status code as well as cancel; pDisp is not returned.
		/// </summary>
		public void NavigateError(object pDisp,ref object uRL,ref object frame,ref object statusCode,ref bool cancel)
		{
			DWebBrowserEvents2_NavigateErrorEvent e = new DWebBrowserEvents2_NavigateErrorEvent(pDisp,uRL,frame,statusCode,cancel);

			parent.OnNavigateError(parent, e);

			uRL = e.uRL;
			frame = e.frame;
			statusCode = e.statusCode;
			cancel = e.cancel;
		}
		
		public void FileDownload(ref bool cancel)
		{
			DWebBrowserEvents2_FileDownloadEvent e = new DWebBrowserEvents2_FileDownloadEvent(cancel);

			parent.OnFileDownload(parent, e);

			cancel = e.cancel;
		}
		
		public void SetSecureLockIcon(int secureLockIcon)
		{
			DWebBrowserEvents2_SetSecureLockIconEvent e = new DWebBrowserEvents2_SetSecureLockIconEvent(secureLockIcon);

			parent.OnSetSecureLockIcon(parent, e);
		}
		
		/// <summary>
		/// Handlers may adjust the size: for example, if cX arrives as 800 and a handler sets e.cX
		/// to 1024, the caller sees 1024.
		/// </summary>
		public void ClientToHostWindow(ref int cX,ref int cY)
		{
			DWebBrowserEvents2_ClientToHostWindowEvent e = new DWebBrowserEvents2_ClientToHostWindowEvent(cX,cY);

			parent.OnClientToHostWindow(parent, e);

			cX = e.cX;
			cY = e.cY;
		}
		
		/// <summary>
		/// isChildWindow is input only; only cancel is returned.
		/// </summary>
		public void WindowClosing(bool isChildWindow,ref bool cancel)
		{
			DWebBrowserEvents2_WindowClosingEvent e = new DWebBrowserEvents2_WindowClosingEvent(isChildWindow,cancel);

			parent.OnWindowClosing(parent, e);

			cancel = e.cancel;
		}
		
		public void WindowSetHeight(int height)
		{
			DWebBrowserEvents2_WindowSetHeightEvent e = new DWebBrowserEvents2_WindowSetHeightEvent(height);

			parent.OnWindowSetHeight(parent, e);
		}
		
		public void WindowSetWidth(int width)
		{
			DWebBrowserEvents2_WindowSetWidthEvent e = new DWebBrowserEvents2_WindowSetWidthEvent(width);

			parent.OnWindowSetWidth(parent, e);
		}
		
		public void WindowSetTop(int top)
		{
			DWebBrowserEvents2_WindowSetTopEvent e = new DWebBrowserEvents2_WindowSetTopEvent(top);

			parent.OnWindowSetTop(parent, e);
		}
		
		public void WindowSetLeft(int left)
		{
			DWebBrowserEvents2_WindowSetLeftEvent e = new DWebBrowserEvents2_WindowSetLeftEvent(left);

			parent.OnWindowSetLeft(parent, e);
		}
		
		public void WindowSetResizable(bool resizable)
		{
			DWebBrowserEvents2_WindowSetResizableEvent e = new DWebBrowserEvents2_WindowSetResizableEvent(resizable);

			parent.OnWindowSetResizable(parent, e);
		}
		
		public void OnTheaterMode(bool theaterMode)
		{
			DWebBrowserEvents2_OnTheaterModeEvent e = new DWebBrowserEvents2_OnTheaterModeEvent(theaterMode);

			parent.OnOnTheaterMode(parent, e);
		}
		
		public void OnFullScreen(bool fullScreen)
		{
			DWebBrowserEvents2_OnFullScreenEvent e = new DWebBrowserEvents2_OnFullScreenEvent(fullScreen);

			parent.OnOnFullScreen(parent, e);
		}
		
		public void OnStatusBar(bool statusBar)
		{
			DWebBrowserEvents2_OnStatusBarEvent e = new DWebBrowserEvents2_OnStatusBarEvent(statusBar);

			parent.OnOnStatusBar(parent, e);
		}
		
		public void OnMenuBar(bool menuBar)
		{
			DWebBrowserEvents2_OnMenuBarEvent e = new DWebBrowserEvents2_OnMenuBarEvent(menuBar);

			parent.OnOnMenuBar(parent, e);
		}
		
		public void OnToolBar(bool toolBar)
		{
			DWebBrowserEvents2_OnToolBarEvent e = new DWebBrowserEvents2_OnToolBarEvent(toolBar);

			parent.OnOnToolBar(parent, e);
		}
		
		public void OnVisible(bool visible)
		{
			DWebBrowserEvents2_OnVisibleEvent e = new DWebBrowserEvents2_OnVisibleEvent(visible);

			parent.OnOnVisible(parent, e);
		}
		
		/// <summary>
		/// Like DownloadBegin and DownloadComplete, this passes the shared EventArgs.Empty instance
		/// rather than allocating arguments.
		/// </summary>
		public void OnQuit()
		{
			System.EventArgs e = System.EventArgs.Empty;

			parent.OnOnQuit(parent, e);
		}
		
		/// <summary>
		/// uRL is copied back after the handler; pDisp is input only.
		/// </summary>
		public void DocumentComplete(object pDisp,ref object uRL)
		{
			DWebBrowserEvents2_DocumentCompleteEvent e = new DWebBrowserEvents2_DocumentCompleteEvent(pDisp,uRL);

			parent.OnDocumentComplete(parent, e);

			uRL = e.uRL;
		}
		
		public void NavigateComplete2(object pDisp,ref object uRL)
		{
			DWebBrowserEvents2_NavigateComplete2Event e = new DWebBrowserEvents2_NavigateComplete2Event(pDisp,uRL);

			parent.OnNavigateComplete2(parent, e);

			uRL = e.uRL;
		}
		
		public void NewWindow2(ref object ppDisp,ref bool cancel)
		{
			DWebBrowserEvents2_NewWindow2Event e = new DWebBrowserEvents2_NewWindow2Event(ppDisp,cancel);

			parent.OnNewWindow2(parent, e);

			ppDisp = e.ppDisp;
			cancel = e.cancel;
		}
		
		/// <summary>
		/// Six of the seven arguments are ref and are copied back in declaration order after the
		/// handler, so any of them, including postData and headers, can be replaced before
		/// navigation proceeds; pDisp is not returned.
		/// </summary>
		public void BeforeNavigate2(object pDisp,ref object uRL,ref object flags,ref object targetFrameName,ref object postData,ref object headers,ref bool cancel)
		{
			DWebBrowserEvents2_BeforeNavigate2Event e = new DWebBrowserEvents2_BeforeNavigate2Event(pDisp,uRL,flags,targetFrameName,postData,headers,cancel);

			parent.OnBeforeNavigate2(parent, e);

			uRL = e.uRL;
			flags = e.flags;
			targetFrameName = e.targetFrameName;
			postData = e.postData;
			headers = e.headers;
			cancel = e.cancel;
		}
		
		public void PropertyChange(string szProperty)
		{
			DWebBrowserEvents2_PropertyChangeEvent e = new DWebBrowserEvents2_PropertyChangeEvent(szProperty);

			parent.OnPropertyChange(parent, e);
		}
		
		public void TitleChange(string text)
		{
			DWebBrowserEvents2_TitleChangeEvent e = new DWebBrowserEvents2_TitleChangeEvent(text);

			parent.OnTitleChange(parent, e);
		}
		
		public void DownloadComplete()
		{
			System.EventArgs e = System.EventArgs.Empty;

			parent.OnDownloadComplete(parent, e);
		}
		
		public void DownloadBegin()
		{
			System.EventArgs e = System.EventArgs.Empty;

			parent.OnDownloadBegin(parent, e);
		}
		
		public void CommandStateChange(int command,bool enable)
		{
			DWebBrowserEvents2_CommandStateChangeEvent e = new DWebBrowserEvents2_CommandStateChangeEvent(command,enable);

			parent.OnCommandStateChange(parent, e);
		}
		
		/// <summary>
		/// Both values are passed by value, so handler changes to the wrapper's fields are not
		/// returned.
		/// </summary>
		public void ProgressChange(int progress,int progressMax)
		{
			DWebBrowserEvents2_ProgressChangeEvent e = new DWebBrowserEvents2_ProgressChangeEvent(progress,progressMax);

			parent.OnProgressChange(parent, e);
		}
		
		public void StatusTextChange(string text)
		{
			DWebBrowserEvents2_StatusTextChangeEvent e = new DWebBrowserEvents2_StatusTextChangeEvent(text);

			parent.OnStatusTextChange(parent, e);
		}

   }
}
