// Interop source for the web browser's DWebBrowserEvents2 (SHDocVw type library), written from the events AxWebBrowserEventMulticaster handles.
using System.Runtime.InteropServices;

namespace SHDocVw
{
    /// <summary>
    /// The browser's event interface: it calls these methods through IDispatch by DispId.
    /// </summary>
    [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(0x1010)]
    public interface DWebBrowserEvents2
    {
        [DispId(273)]
        void NewWindow3(ref object ppDisp, ref bool cancel, uint dwFlags, string bstrUrlContext, string bstrUrl);
        [DispId(272)]
        void PrivacyImpactedStateChange(bool bImpacted);
        [DispId(227)]
        void UpdatePageStatus(object pDisp, ref object nPage, ref object fDone);
        [DispId(226)]
        void PrintTemplateTeardown(object pDisp);
        [DispId(225)]
        void PrintTemplateInstantiation(object pDisp);
        [DispId(271)]
        void NavigateError(object pDisp, ref object uRL, ref object frame, ref object statusCode, ref bool cancel);
        [DispId(270)]
        void FileDownload(ref bool cancel);
        [DispId(269)]
        void SetSecureLockIcon(int secureLockIcon);
        [DispId(268)]
        void ClientToHostWindow(ref int cX, ref int cY);
        [DispId(263)]
        void WindowClosing(bool isChildWindow, ref bool cancel);
        [DispId(267)]
        void WindowSetHeight(int height);
        [DispId(266)]
        void WindowSetWidth(int width);
        [DispId(265)]
        void WindowSetTop(int top);
        [DispId(264)]
        void WindowSetLeft(int left);
        [DispId(262)]
        void WindowSetResizable(bool resizable);
        [DispId(260)]
        void OnTheaterMode(bool theaterMode);
        [DispId(258)]
        void OnFullScreen(bool fullScreen);
        [DispId(257)]
        void OnStatusBar(bool statusBar);
        [DispId(256)]
        void OnMenuBar(bool menuBar);
        [DispId(255)]
        void OnToolBar(bool toolBar);
        [DispId(254)]
        void OnVisible(bool visible);
        [DispId(253)]
        void OnQuit();
        [DispId(259)]
        void DocumentComplete(object pDisp, ref object uRL);
        [DispId(252)]
        void NavigateComplete2(object pDisp, ref object uRL);
        [DispId(251)]
        void NewWindow2(ref object ppDisp, ref bool cancel);
        [DispId(250)]
        void BeforeNavigate2(object pDisp, ref object uRL, ref object flags, ref object targetFrameName, ref object postData, ref object headers, ref bool cancel);
        [DispId(112)]
        void PropertyChange(string szProperty);
        [DispId(113)]
        void TitleChange(string text);
        [DispId(104)]
        void DownloadComplete();
        [DispId(106)]
        void DownloadBegin();
        [DispId(105)]
        void CommandStateChange(int command, bool enable);
        [DispId(108)]
        void ProgressChange(int progress, int progressMax);
        [DispId(102)]
        void StatusTextChange(string text);
    }
}
