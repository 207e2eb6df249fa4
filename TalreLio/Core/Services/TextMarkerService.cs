/*
 * Provides a base text marker service whose public members are virtual and, apart from
 * GetCustomTextMarkerID, do nothing, leaving behaviour to derived classes; unloading calls Clear.
 * Private static helpers resolve a file name to a text view. The running document table gives the
 * document's cookie, and GetDocumentInfo turns that cookie into a moniker and item id.
 * IsDocumentOpen then yields the window frame, whose document view is read as a code window, and
 * its primary view, or else its secondary view, is returned. The table and open-document services
 * come from the package service obtained through ServiceManager.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Core.Services
{
    public class TextMarkerService : AbstractService, ITextMarkerService
    {
        #region IDisposable memebers
        /// <summary>
        /// Calls the virtual Clear, so a derived class's clearing also runs at unload.
        /// </summary>
        public override void UnloadService()
        {
            this.Clear();
        }
        #endregion

        #region Constructor
        public TextMarkerService()
        {
        }
        #endregion

        #region ITextMarkerService members
        public virtual void SubscribeDocuments() { }

        public virtual void UnsubscribeDocument(Microsoft.VisualStudio.TextManager.Interop.IVsTextView vsTextView) { }

        public virtual void AddTextMarker(string fileName, Microsoft.VisualStudio.TextManager.Interop.IVsTextView ppView, Microsoft.VisualStudio.TextManager.Interop.TextSpan span, int markerIndex)  { }

        /// <summary>
        /// Returns 2 for every index in this base class.
        /// </summary>
        public virtual int GetCustomTextMarkerID(int markerIndex)
        {
            return 2;
        }

        public virtual void Clear() { }
        #endregion

        private static Microsoft.VisualStudio.TextManager.Interop.IVsTextView GetFromDocumentCookie(string fileName)
        {
            IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            Microsoft.VisualStudio.Shell.Interop.IVsRunningDocumentTable documentTable = (Microsoft.VisualStudio.Shell.Interop.IVsRunningDocumentTable)packageService.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsRunningDocumentTable));
            Microsoft.VisualStudio.Shell.Interop.IVsHierarchy ihVsHierarchy;
            uint itemIdMap;
            IntPtr ppunkDocData;
            uint resultDocument;

            // The returned HRESULT is not inspected; the outcome is decided by the item id and
            // cookie written to the out parameters.
            int hr = documentTable.FindAndLockDocument(0, fileName, out ihVsHierarchy, out itemIdMap, out ppunkDocData, out resultDocument);

            // A zero item id is treated as no document found, and null is returned.
            if (itemIdMap > 0)
            {
                Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame ivsWindowFrame = GetFrameDocumentCookie(resultDocument);
                if (ivsWindowFrame != null)
                {
                    return GetViewTextAdapter(ivsWindowFrame);
                }
            }

            return null;
        }

        private static Microsoft.VisualStudio.TextManager.Interop.IVsCodeWindow GetCodeWindow(Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame window)
		{
			object oCodeWindow; 
			// The DocView property holds the frame's view object; the cast yields null when that
			// view is not a code window.
			int hr = window.GetProperty((int)Microsoft.VisualStudio.Shell.Interop.__VSFPROPID.VSFPROPID_DocView, out oCodeWindow);
            return oCodeWindow as Microsoft.VisualStudio.TextManager.Interop.IVsCodeWindow;
		}

        private static Microsoft.VisualStudio.TextManager.Interop.IVsTextView GetViewTextAdapter(Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame window)
        {
            Microsoft.VisualStudio.TextManager.Interop.IVsTextView textView = null;
            Microsoft.VisualStudio.TextManager.Interop.IVsCodeWindow codeWindow = GetCodeWindow(window);
            if (codeWindow != null) {
                int hr = codeWindow.GetPrimaryView(out textView);
                // The secondary view is tried only when there is no primary view; if neither
                // exists, null is returned.
                if (textView == null) {
                    hr = codeWindow.GetSecondaryView(out textView);
                }
            }
            return textView;
        }

        private static Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame GetFrameDocumentCookie(uint resultDocument)
        {
            Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame window = null;

            IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            Microsoft.VisualStudio.Shell.Interop.IVsRunningDocumentTable documentTable = (Microsoft.VisualStudio.Shell.Interop.IVsRunningDocumentTable)packageService.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsRunningDocumentTable));

            uint grfRDTFlags;
            uint dwReadLocks;
            uint dwEditLocks;
            string pbstrMkDocument;
            Microsoft.VisualStudio.Shell.Interop.IVsHierarchy ppHierarchy;
            uint pitemid;
            IntPtr ppunkDocData;

            // an HRESULT is returned, but how can we get here without error?
            int a  = documentTable.GetDocumentInfo(resultDocument, out grfRDTFlags, out dwReadLocks, out dwEditLocks,
                          out pbstrMkDocument, out ppHierarchy, out pitemid, out ppunkDocData);

            // The moniker and item id from GetDocumentInfo feed IsDocumentOpen below, which looks
            // the document up under the logical view given by this GUID.
            int pfOpen = 0;
            string EditorFactoryGuid = "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}"; // logical view id for the text view
            // Passed in as null and also used as the out parameter receiving the hierarchy that
            // holds the open document.
            Microsoft.VisualStudio.Shell.Interop.IVsUIHierarchy ppLogicalHier = null;
            uint[] pitemidOpen = null;
            Guid gGUID = new Guid(EditorFactoryGuid);
            Microsoft.VisualStudio.Shell.Interop.IVsUIShellOpenDocument OpenDocService = (Microsoft.VisualStudio.Shell.Interop.IVsUIShellOpenDocument)packageService.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsUIShellOpenDocument));

            // A failure is logged through the handled exception service and window stays null, so
            // callers get null instead of an exception.
            try
            {
                // an HRESULT is returned, but how can we get here without error?
                int b =  OpenDocService.IsDocumentOpen(ppLogicalHier, pitemid, pbstrMkDocument, ref gGUID, 0x00000002, out ppLogicalHier, pitemidOpen, out window, out pfOpen);
            }
            catch (Exception ex)
            {
                IHandledExceptionService handleEx = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handleEx.LogExceptionHandler(ex);
            }

            return window;
        }
    }
}
