/*
 * Wraps Visual Studio editor and shell services for text editing and document lookup.
 * RegionTextReplacer holds replacement text and a parsed region, then writes them into the file's
 * opened text document when Apply is called. DocumentLocator is a static helper that resolves
 * documents, window frames, text views and window handles from file paths or
 * running-document-table cookies. It also tests editability and asks on the user interface thread
 * whether a document is open. Every service is fetched on demand from ServiceManager.Services, and
 * most failures end in a null, zero or false result.
 */
using System;
using System.Runtime.InteropServices;

using EnvDTE;
using EnvDTE80;

using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Text.Editor;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.Wrappers;

using TalreLio.Refactoring.Utils;


namespace DocumentationMaintenance
{
    /// <summary>
    /// Replaces the text of one line/column region in a document that is already open; a file with
    /// no opened text document is left unchanged. Call Apply before Dispose, because Dispose clears
    /// the file name and region that Apply reads.
    /// </summary>
    internal class RegionTextReplacer : IDisposable
    {
        private string _Text;
        private string _FileName;
        private string _Language;
        
        /// <summary>
        /// Built once in the constructor by the parser service and read only by ReplaceText for its
        /// start and end line and column.
        /// </summary>
        private IRegion _Region;
        
        #region ctr

        public RegionTextReplacer(string fileName, string language, string text, int startLine, int startColumn, int endLine, int endColumn)
        {
            _Text = string.Empty;
            _Language = string.Empty;
            _FileName = fileName;

            _Text = text;
            _Language = language;

            // The region is created eagerly, so the parser service must already be registered when
            // the replacer is constructed.
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            _Region = parserService.CreateRegion(startLine, startColumn, -1, endLine, endColumn, -1);
        }
        #endregion
        
        #region Public

        public void Apply()
        {
            // Passed by reference into the editor call, but its value after the call is discarded,
            // so callers learn nothing about a preview change.
            bool temp = false;
            InvokeSourceTextEditor(ref temp);
        }

        #endregion

        #region Private

        private void                InvokeSourceTextEditor(ref bool isPreviewChange)
        {
            // The ambience service returns the text document only if the file is currently opened;
            // otherwise the null check below skips the replacement.
            TextDocument textDocument = ((IAmbienceAddInService)
                ServiceManager.Services.GetService( typeof( IAmbienceAddInService ))).GetOpenedTextDocument(_FileName);

            if (textDocument != null)
            {
                ReplaceText(textDocument, ref isPreviewChange);
            }
        }

        private void                ReplaceText( TextDocument textDocument, ref bool isPreviewChange )
        {
            // The whole span from the region's start line and column to its end line and column is
            // handed to the helper together with the new text.
            SaveDocumentIDEHelperDecorator.ReplaceTextInRegion(textDocument, _Text, _Region.StartLine, _Region.StartColumn, _Region.EndLine, _Region.EndColumn, ref isPreviewChange);
        }
        #endregion
        
        #region IDispose
        public void Dispose()
        {
            // Only the references are dropped; the text and language strings stay set.
            _FileName = null;
            _Region = null;
        }
        #endregion
    }


    #region Utils
    /// <summary>
    /// Has only static members; the private constructor keeps it from being instantiated.
    /// </summary>
    internal class DocumentLocator
    {
        private DocumentLocator() { }

        /// <summary>
        /// Returns true only when the file exists, lacks the ReadOnly attribute, and the text
        /// manager reports it as editable under source control. A missing text manager or a failing
        /// status call also gives false.
        /// </summary>
        public static bool    IsEditableFile(string fileName)
        {
            if (!System.IO.File.Exists(fileName))
                return false;

            //check if the file is ReadOnly
            if (((System.IO.File.GetAttributes(fileName)) & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                return false;

            IPackageService pkgSvc = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            IAmbienceAddInService ambienceSvc = (IAmbienceAddInService)
                ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            
            IVsTextManager textMan = pkgSvc.GetService(typeof(SVsTextManager)) as IVsTextManager;
            int statusFlags, nonEditable;
            if (textMan != null)
            {
                // A zero HRESULT means the status query succeeded; nonEditable must then be zero
                // for the file to count as editable.
                if (textMan.GetBufferSccStatus2(fileName, out nonEditable, out statusFlags) == 0)
                {
                    if (nonEditable == 0)
                        return true;

                }
            }
            return false;
        }


        /// <summary>
        /// Starts from the active DTE document as a fallback. If the focused text view carries the
        /// embedded peek role, the view's buffer is mapped to its file path, and the open DTE
        /// document with that path (case-insensitive) is returned instead. Any exception is
        /// swallowed and whatever document was found so far is returned.
        /// </summary>
        public static Document FindPeekDocument(_DTE dte)
        {
            Document document = null;
            try
            {
                document = DTEWrapper.GetActiveDocument(dte);

                IPackageService pkgSvc = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                if (pkgSvc != null)
                {
                    if (pkgSvc.ServiceProvider != null)
                    {
                        IVsTextManager textMan = pkgSvc.GetService(typeof(SVsTextManager)) as IVsTextManager;

                        IVsTextView txtVw;
                        // The first argument requests a view that has focus; if none does, txtVw
                        // stays null and the active document is returned.
                        textMan.GetActiveView(1, null, out txtVw);
                        if (txtVw != null)
                        {
                            IWpfTextView wpf = null;
                            try
                            {
                                // The WPF view is read by reflection, and a failure here is
                                // ignored so the method still returns the active document.
                                wpf = ReflectionUtility.GetProperty("WpfTextView", txtVw) as IWpfTextView;
                            }
                            catch (Exception)
                            {
                            }
                            if (wpf != null)
                            {

                                // Stays null if the buffer cannot be mapped to a text document.
                                // Then no document with a file name matches, and the active
                                // document is kept.
                                string realPath = null;

                                IComponentModel serv = (IComponentModel)pkgSvc.GetService(typeof(SComponentModel));
                                var roles = wpf.Roles;
                                if (roles != null)
                                {
                                    if (roles.Contains("EMBEDDED_PEEK_TEXT_VIEW"))
                                    {
                                        var buff = wpf.TextBuffer;
                                        if (buff != null)
                                        {
                                            var docServ = serv.GetService<Microsoft.VisualStudio.Text.ITextDocumentFactoryService>();
                                            if (docServ != null)
                                            {
                                                Microsoft.VisualStudio.Text.ITextDocument doc;
                                                if (docServ.TryGetTextDocument(buff, out doc))
                                                    realPath = doc.FilePath;
                                            }
                                        }

                                        if (wpf.TextSnapshot != null)
                                        {
                                            foreach (Document d in DTEWrapper.GetDocuments(dte))
                                            {
                                                if (d != null)
                                                {
                                                    // Compares full paths with the current culture
                                                    // ignoring case, so paths that differ only in letter
                                                    // case still match.
                                                    if (String.Compare(d.FullName, realPath, StringComparison.CurrentCultureIgnoreCase) == 0)
                                                    {
                                                        document = d;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return document;
        }


        /// <summary>
        /// Same lookup as the other overload, but the focused text view and its WPF view are also
        /// returned. The reflection call is not guarded on its own, so on an exception txtVw may be
        /// set while wpf is still null. Both outputs start as null, so callers can always test
        /// them.
        /// </summary>
        public static Document FindPeekDocument(_DTE dte, out IVsTextView txtVw, out IWpfTextView wpf)
        {
            txtVw = null;
            wpf = null;

            Document document = null;
            try
            {
                document = DTEWrapper.GetActiveDocument(dte);

                IPackageService pkgSvc = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                if (pkgSvc != null)
                {
                    if (pkgSvc.ServiceProvider != null)
                    {
                        IVsTextManager textMan = pkgSvc.GetService(typeof(SVsTextManager)) as IVsTextManager;

                        textMan.GetActiveView(1, null, out txtVw);
                        if (txtVw != null)
                        {
                            wpf = ReflectionUtility.GetProperty("WpfTextView", txtVw) as IWpfTextView;

                            if (wpf != null)
                            {

                                string realPath = null;

                                IComponentModel serv = (IComponentModel)pkgSvc.GetService(typeof(SComponentModel));
                                var roles = wpf.Roles;
                                if (roles != null)
                                {
                                    if (roles.Contains("EMBEDDED_PEEK_TEXT_VIEW"))
                                    {
                                        var buff = wpf.TextBuffer;
                                        if (buff != null)
                                        {
                                            var docServ = serv.GetService<Microsoft.VisualStudio.Text.ITextDocumentFactoryService>();
                                            if (docServ != null)
                                            {
                                                Microsoft.VisualStudio.Text.ITextDocument doc;
                                                if (docServ.TryGetTextDocument(buff, out doc))
                                                    realPath = doc.FilePath;
                                            }
                                        }

                                        if (wpf.TextSnapshot != null)
                                        {
                                            foreach (Document d in DTEWrapper.GetDocuments(dte))
                                            {
                                                if (d != null)
                                                {
                                                    if (String.Compare(d.FullName, realPath, StringComparison.CurrentCultureIgnoreCase) == 0)
                                                    {
                                                        document = d;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return document;
        }

        /// <summary>
        /// Maps a running-document-table cookie to its file name and item id, then asks the shell
        /// whether that document is open and returns its window frame. The result is null when it
        /// is not open or when the query throws. The HRESULTs are not checked; only the out frame
        /// is used.
        /// </summary>
        public static IVsWindowFrame  FindWindowFrame(uint docCookie)
        {
            IVsWindowFrame windowFrame = null;
            IPackageService pkgSvc = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            IVsRunningDocumentTable runningDocTable = (IVsRunningDocumentTable)
                pkgSvc.GetService(typeof(SVsRunningDocumentTable));

            uint docCook;
            uint docFalgs;
            uint docLockCount;

            string fileName;

            IVsHierarchy hier;
            uint id;
            uint[] openItemIds = null;

            IntPtr docData;

            // Only fileName and id from this call are used further; the other outputs fill
            // required parameters.
            int hr = runningDocTable.GetDocumentInfo(docCookie, out docFalgs, out docLockCount, out docCook, out fileName, out hier, out id, out docData);

            // Check if document is open
            int isOpen;
            string logicalView = "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}";
            IVsUIHierarchy uiHierarchy = null;

            Guid guid = new Guid(logicalView); 

            IVsUIShellOpenDocument openDocument = (IVsUIShellOpenDocument)pkgSvc.GetService(typeof(SVsUIShellOpenDocument));
            try
            {
                // The flag tells the shell to ignore the logical view, so a frame showing any view
                // of the document can be returned.
                hr = openDocument.IsDocumentOpen(uiHierarchy, id, fileName, ref guid, (uint)__VSIDOFLAGS.IDO_IgnoreLogicalView, out uiHierarchy, openItemIds, out windowFrame, out isOpen);
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
            }
            return windowFrame;
        }

        /// <summary>
        /// Prefers the code window's primary view and falls back to the secondary one. It returns
        /// null when the frame's document view is not a code window.
        /// </summary>
        public static IVsTextView     GetTextViewFromFrame(IVsWindowFrame windowFrame)
        {

            IVsTextView txtView = null;
            IVsCodeWindow codeWindow = GetCodeWindow(windowFrame);

            if (codeWindow != null)
            {

                int hr = codeWindow.GetPrimaryView(out txtView);
                if (txtView == null)
                {
                    hr = codeWindow.GetSecondaryView(out txtView);
                }

                return txtView;
            }

            return null;
        }
        public static IVsCodeWindow   GetCodeWindow(IVsWindowFrame windowFrame)
        {
            object oDocV;

            // The frame's document view object is requested; any view that is not an IVsCodeWindow
            // yields null from the cast.
            int hr = windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out oDocV);

            return oDocV as IVsCodeWindow;
        }
        /// <summary>
        /// Finds the text view of the document with the given path through the running document table.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        internal static IVsTextView     FindTextViewByPath(string fileName)
        {
            IVsRunningDocumentTable rdt = (IVsRunningDocumentTable)
                ((IPackageService)ServiceManager.Services.GetService(typeof(IPackageService)))
                .GetService(typeof(SVsRunningDocumentTable));

            if (rdt != null)
            {
                IVsHierarchy hierarchy;
                uint itemId;

                IntPtr unkData;
                uint docCookie;

                // RDT_NoLock looks the document up without adding an edit or read lock, so no
                // unlock call is needed afterwards.
                int hr = rdt.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, fileName, out hierarchy, out itemId, out unkData, out docCookie);
                if (unkData != IntPtr.Zero)
                {
                    // The returned document data pointer carries a COM reference; it is released
                    // here because only the item id and cookie are needed.
                    Marshal.Release(unkData);
                }

                // An item id of zero is treated as not found and returns null without querying
                // window frames.
                if (itemId > 0)
                {
                    IVsWindowFrame windowFrame = FindWindowFrame(docCookie);
                    if (windowFrame != null)
                    {
                        return GetTextViewFromFrame(windowFrame);
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Resolves the cookie to a file name through the running document table and returns the
        /// project files registered for that name. The file name is also passed out, and it may be
        /// set even when the project service is missing and null is returned.
        /// </summary>
        internal static ProjectFileCollection  GetProjectFilesByCookie(uint docCookie, out string activeViewDocumentFilename)
        {
            activeViewDocumentFilename = null;
            IPackageService pkgSvc = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));

            if (pkgSvc != null)
            {

                IVsRunningDocumentTable runningDocTable = (IVsRunningDocumentTable)
                    pkgSvc.GetService(typeof(SVsRunningDocumentTable));

                if (runningDocTable != null)
                {
                    uint docCook;
                    uint docFalgs;
                    uint docLockCount;


                    IVsHierarchy hier;
                    uint id;

                    IntPtr docData;
                    int hr = runningDocTable.GetDocumentInfo(docCookie, out docFalgs, out docLockCount, out docCook, out activeViewDocumentFilename, out hier, out id, out docData);


                    IProjectService projSvc = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                    if (projSvc != null)
                    {
                        // A file linked into several projects can yield more than one entry, which
                        // is why a collection is returned.
                        var projFiles = projSvc.GetProjectFilesByFileName(activeViewDocumentFilename);
                        return projFiles;
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Starts with the handle of the DTE active window and replaces it with the editor text
        /// view's own handle when the active document has an open text view. It then fills the
        /// native view info from that handle. An exception while looking up the view is logged and
        /// the window handle is kept.
        /// </summary>
        internal static ActiveViewNative.ActiveViewInfo  GetActiveViewInfo()
        {
            DTE2 app = null;
            IAmbienceAddInService ambienceSvc = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

            if (ambienceSvc != null)
                app = ambienceSvc.ApplicationObject;

            // The application object is read through the ambience service and dereferenced here,
            // so that service must be registered.
            IntPtr hwd = WindowWrapper.GetHWnd(app.ActiveWindow);
            ActiveViewNative.ActiveViewInfo viewInfo;

            try
            {
                if (DTEWrapper.GetActiveDocument(app) != null)
                {
                    var txtView = FindTextViewByPath(DTEWrapper.GetActiveDocument(app).FullName);

                    if (txtView != null)
                        hwd = txtView.GetWindowHandle();
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }

            // The boolean result is not returned; callers only receive the struct that
            // GetWindowInfo wrote.
            bool found = ActiveViewNative.GetWindowInfo(new HandleRef(app.ActiveWindow, hwd), out viewInfo);
            return viewInfo;
        }
        /// <summary>
        /// Returns the window handle of the active document's text view, or IntPtr.Zero when there
        /// is no active document, no open text view, or the lookup throws. Unlike
        /// GetActiveViewInfo, it does not fall back to the active window's handle.
        /// </summary>
        internal static IntPtr  GetActiveViewHandle()
        {
            DTE2 app = null;
            IAmbienceAddInService ambienceSvc = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

            // Get the VS application object via our IAmbienceAddInService service of our connection object
            if (ambienceSvc != null)
                app = ambienceSvc.ApplicationObject;

            IntPtr hwd = WindowWrapper.GetHWnd(app.ActiveWindow);

            try
            {
                if (DTEWrapper.GetActiveDocument(app) != null)
                {
                    //get current TextView
                    var txtView = FindTextViewByPath(DTEWrapper.GetActiveDocument(app).FullName);

                    if (txtView != null)
                        return txtView.GetWindowHandle();
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Checks on the user interface thread whether the document is open in an editor.
        /// </summary>
        /// <param name="targetDocumentPath"></param>
        /// <returns></returns>
        public static bool    TryOpenDocument(string targetDocumentPath)
        {
            IHandledExceptionService exceptionSvc = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            // An empty GUID together with IDO_IgnoreLogicalView lets any view of the document
            // count as open.
            Guid guid = Guid.Empty;

            IPackageService pkgSvc = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));

            IVsUIHierarchy hierarchy = null;
            uint itemId = 0;
            IVsWindowFrame windowFrame = null;

            IVsUIShellOpenDocument uiOpenDoc = (IVsUIShellOpenDocument)pkgSvc.GetService(typeof(SVsUIShellOpenDocument));

            if (uiOpenDoc == null)
            {
                // Only logs the missing shell service; execution continues to the invoke below.
                exceptionSvc.LogHandler("IsDocumentOpen == null");
            }
            // Written by the delegate through closure capture, so the value read at the return
            // reflects the call made on the user interface thread.
            int htmlOpen = 0;
            try
            {
                uint[] winFrames = null;

                ((UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService))).InvokeOnUserInterface(delegate()
                {
                    // The hierarchy and item id are zero inputs and are overwritten by the call;
                    // only the open flag decides the result.
                    int hr = uiOpenDoc.IsDocumentOpen(hierarchy, itemId, targetDocumentPath, ref guid, (uint)__VSIDOFLAGS.IDO_IgnoreLogicalView, out hierarchy, winFrames, out windowFrame, out htmlOpen);
                });
            }
            catch (Exception ex)
            {
                exceptionSvc.LogExceptionHandler(ex);
            }
            // Nonzero means the shell reported the document open. It stays zero when the call
            // throws or never runs, so the method returns false.
            return htmlOpen != 0;
        }
    }
    #endregion
}
