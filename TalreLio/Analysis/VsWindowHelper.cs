/*
 * Static helpers that find Visual Studio document window frames and their text views, and test
 * whether a file may be edited. No state is kept between calls: services are fetched from
 * ServiceManager, the package service or the DTE each time. FindTextViewForFile chains the others.
 * It looks up the document's cookie in the running document table, passes it to OpenDocumentFrame
 * to get the frame, and then GetTextViewFromFrame reads the code window through GetCodeWindow.
 * FindTextViewByPath reaches a text view by a separate route, through the DTE and
 * VsShellUtilities.
 */
using System;
using System.IO;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Analysis
{
	/// <summary>
	/// A private constructor and only static members, so callers use the class without creating an
	/// instance.
	/// </summary>
	internal sealed class VsWindowHelper
	{
		/// <summary>
		/// Frame property id read in CanCloseFrame; the value it returns is treated as a boolean.
		/// </summary>
		private const int FrameStatePropertyId = -5027;

		private VsWindowHelper()
		{ }

		/// <summary>
		/// Gives true only when three things hold: the file exists, it is not marked read-only, and
		/// the text manager reports a successful source-control checkout. A read-only file returns
		/// false before any service is fetched.
		/// </summary>
		public static bool IsEditableFile(string path)
		{
			if (!File.Exists(path))
				return false;

			if ((File.GetAttributes(path) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
				return false;

			// An IPackageService must be registered, since the text manager lookup below is called
			// on it directly.
			IPackageService package = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
			IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			IVsTextManager txtManager = package.GetService(typeof(SVsTextManager)) as IVsTextManager;

			// Only an S_OK result with a nonzero first out value counts as editable; a missing
			// text manager or any other outcome gives false.
			if (txtManager != null)
			{
				int checkoutSucceeded;
				int statusFlags;
				int res = txtManager.AttemptToCheckOutBufferFromScc2(path, out checkoutSucceeded, out statusFlags);
				if (res == VSConstants.S_OK && checkoutSucceeded != 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Maps a running document table cookie to the window frame showing that document. Returns
		/// null when the document is not open or the open check throws.
		/// </summary>
		public static IVsWindowFrame OpenDocumentFrame(uint cookie)
		{
			IVsWindowFrame frame = null;

			IPackageService package = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
			IVsRunningDocumentTable runningDocTable = (IVsRunningDocumentTable)package.GetService(typeof(SVsRunningDocumentTable));

			uint docFlags, docReadLock, docEditLock, itemid;
			string doc;
			IVsHierarchy ppHierOpen;
			IntPtr ppunkDocDataOpen = IntPtr.Zero;

			// Supplies the document moniker and item id for the cookie, which feed the
			// IsDocumentOpen call below.
			int hr = runningDocTable.GetDocumentInfo(
				cookie,
				out docFlags,
				out docReadLock,
				out docEditLock,
				out doc,
				out ppHierOpen,
				out itemid,
				out ppunkDocDataOpen);

			int flags = 0;

			// Passed as the view GUID, but IDO_IgnoreLogicalView makes the match depend on the
			// document and not on which view shows it.
			const string logicalView = "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}";
			IVsUIHierarchy ppHier = null;
			Guid physicallView = new Guid(logicalView);
			uint[] itemIdOpen = null;
			IVsUIShellOpenDocument openDoc = (IVsUIShellOpenDocument)package.GetService(typeof(SVsUIShellOpenDocument));

			try
			{
				int hr2 = openDoc.IsDocumentOpen(
					ppHier,
					itemid,
					doc,
					ref physicallView,
					(uint)__VSIDOFLAGS.IDO_IgnoreLogicalView,
					out ppHier,
					itemIdOpen,
					out frame,
					out flags);
			}
			catch (Exception ex)
			{
				// A failure is logged and not rethrown, so the caller gets whatever frame was set
				// before, null by default.
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.LogExceptionHandler(ex);
			}
			return frame;
		}

		/// <summary>
		/// Goes through the DTE's OLE service provider. Guid.Empty matches the document in any
		/// view, and null is returned when it is not open.
		/// </summary>
		internal static IVsTextView FindTextViewByPath(string fileName)
		{
			DTE2 dte2 = (DTE2)Package.GetGlobalService(typeof(SDTE));
			Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider = (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)dte2;

			ServiceProvider oleServiceProvider = new ServiceProvider(serviceProvider);

			IVsUIHierarchy hierarchy;
			uint itemID;
			IVsWindowFrame windowFrame;
			if (VsShellUtilities.IsDocumentOpen(oleServiceProvider, fileName, Guid.Empty, out hierarchy, out itemID, out windowFrame))
				return VsShellUtilities.GetTextView(windowFrame);

			return null;
		}

		public static bool CanCloseFrame(IVsWindowFrame frame)
		{
			// Only these three version strings read the frame property. Any other version, or a
			// value whose text does not parse as a bool, falls through to true.
			if (TalreLio.Core.Constants.Version == "12.0" || TalreLio.Core.Constants.Version == "14.0" || TalreLio.Core.Constants.Version == "15.0")
			{
				object value;
				int getProperyRes = frame.GetProperty(FrameStatePropertyId, out value);
				bool canClose;
				if (bool.TryParse(Convert.ToString(value), out canClose))
					return canClose;
			}
			
			return true;
		}

		/// <summary>
		/// Null when the frame's document view is not a code window, for example a designer.
		/// </summary>
		public static IVsCodeWindow GetCodeWindow(IVsWindowFrame frame)
		{
			object value;
			int getProperyRes = frame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out value);
			return value as IVsCodeWindow;
		}

		public static IVsTextView FindTextViewForFile(string documentPath)
		{
			IPackageService package = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
			IVsRunningDocumentTable runningDocTable = (IVsRunningDocumentTable)package.GetService(typeof(SVsRunningDocumentTable));

			IVsHierarchy ppHier;
			uint itemID;
			IntPtr ppDocData = IntPtr.Zero;
			uint docCookie;

			// RDT_NoLock finds the document without taking a lock, so no unlock call has to
			// follow.
			int res = runningDocTable.FindAndLockDocument(
				(uint)_VSRDTFLAGS.RDT_NoLock,
				documentPath,
				out ppHier,
				out itemID,
				out ppDocData,
				out docCookie);

			// A zero item id means no document was found for the path, so no frame lookup is
			// tried.
			if (itemID > 0)
			{
				IVsWindowFrame frame = OpenDocumentFrame(docCookie);
				if (frame != null)
					return GetTextViewFromFrame(frame);
			}
			return null;
		}

		/// <summary>
		/// Prefers the last active view and falls back to the primary view. Returns null if the
		/// frame holds no code window.
		/// </summary>
		public static IVsTextView GetTextViewFromFrame(IVsWindowFrame frame)
		{
			IVsTextView textView = null;
			IVsCodeWindow codeWindow = GetCodeWindow(frame);
            if (codeWindow != null)
            {
                int lastViewRes = codeWindow.GetLastActiveView(out textView);
                if(textView == null)
                {
                    int primaryViewRes = codeWindow.GetPrimaryView(out textView);
                }
            }

			return textView;
		}


        /// <summary>
        /// Only asks whether the path is already open in some view; nothing here opens a document.
        /// Returns true when IsDocumentOpen sets a nonzero result.
        /// </summary>
        public static bool TryOpenDocument(string path)
			{
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                Guid searchWindowGuid = Guid.Empty;
                IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                var serviceProvider = packageService.ServiceProvider;
                
                IVsUIHierarchy uiHierarchy = null;
                uint itemid = 0;
                IVsWindowFrame windowFrame = null;

                IVsUIShellOpenDocument shellOpenDocument = (IVsUIShellOpenDocument)packageService.GetService(typeof(SVsUIShellOpenDocument));
                // A missing service is only logged. The call below then throws, the exception is
                // caught, and result stays 0, giving false.
                if(shellOpenDocument == null)
                    handledExceptionService.LogHandler("ShowAnalysisWindowCommand->Run-> uiShellOpenDocument == null");

			    int result = 0;
                try
                {
                    uint[] itemIdOpen = null;
                    int hr = shellOpenDocument.IsDocumentOpen(
                        uiHierarchy,
                        itemid,
                        path,
                        ref searchWindowGuid,
                        (uint)__VSIDOFLAGS.IDO_IgnoreLogicalView,
                        out uiHierarchy,
                        itemIdOpen,
                        out windowFrame,
                        out result);
                }
                catch(Exception ex)
                {
                    handledExceptionService.LogExceptionHandler(ex);
                }
            return result != 0;
			}
	}
}
