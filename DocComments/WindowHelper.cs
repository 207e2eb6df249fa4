/*
 * Wraps Visual Studio shell lookups that lead from a running document table cookie or a file path
 * to an editor's window frame, code window and text view. Each method fetches its services from
 * the shared service manager when it is called. The package service supplies the running document
 * table and the UI shell open-document service. FindTextView locks a document by path to get its
 * cookie, GetWindowFrameByCookie turns that cookie into a frame, and GetTextView goes through
 * GetCodeWindow to reach the view. The methods built on the automation object use this chain for
 * the active document, and IsDocumentOpen runs its shell query through the user-interface invoker
 * service.
 */
namespace DocComments {
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;
	using System;
	
	static internal class WindowHelper {
		/// <summary>Gets the window frame of the open document with the specified cookie.</summary>
		/// <param name="docCookie">Cookie of the document in the running document table.</param>
		/// <returns>Window frame of the document.</returns>
		public static IVsWindowFrame GetWindowFrameByCookie(uint docCookie) {
			// Stays null when the open-document query throws, so callers see null both for a
			// closed document and for a logged failure.
			IVsWindowFrame frame = null;
			TalreLio.CodeObjectModel.Reflection.IPackageService packageService = ((TalreLio.CodeObjectModel.Reflection.IPackageService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPackageService))));
			IVsRunningDocumentTable docTable = ((IVsRunningDocumentTable)(packageService.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsRunningDocumentTable))));
			uint flags;
			uint readLocks;
			uint editLocks;
			string path;
			IVsHierarchy hierarchy;
			uint itemId;
			uint[] itemIds = null;
			IntPtr docData;
			// Of this call's outputs, only path and itemId feed the open-document query below.
			int infoResult = docTable.GetDocumentInfo(docCookie, out flags, out readLocks, out editLocks, out path, out hierarchy, out itemId, out docData);
			int isOpen;
			string logicalViewId = "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}";
			// Passed in as the caller hierarchy and then overwritten through the out parameter by
			// the hierarchy the shell reports.
			IVsUIHierarchy uiHierarchy = null;
			var logicalView = new System.Guid(logicalViewId);
			var openDocument = ((IVsUIShellOpenDocument)(packageService.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsUIShellOpenDocument))));
			try {
				// Only the frame is returned; isOpen and openResult are not read, so a null frame
				// is the caller's only sign that nothing was found.
				int openResult = openDocument.IsDocumentOpen(uiHierarchy, itemId, path, ref logicalView, 2, out uiHierarchy, itemIds, out frame, out isOpen);
			} catch (System.Exception ex) {
				TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handledExceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)));
				handledExceptionService.LogExceptionHandler(ex);
			}
			return frame;
		}
		
		/// <summary>Retrieves the code window for the specified window frame
		/// .</summary>
		/// <param name="frame">Window frame.</param>
		/// <returns>Code window.</returns>
		public static IVsCodeWindow GetCodeWindow(IVsWindowFrame frame) {
			object view;
			// The property result code is not checked; the as-cast below yields null when the
			// returned object is not a code window, so GetTextView must handle null.
			int result = frame.GetProperty(-3001, out view);

			return view as IVsCodeWindow;
		}
		
		/// <summary>Retrieves the text view for the specified window frame.</summary>
		/// <param name="frame">Window frame.</param>
		/// <returns>Text view of the specified window frame.</returns>
		public static IVsTextView GetTextView(IVsWindowFrame frame) {
			IVsTextView textView = null;
			IVsCodeWindow codeWindow = GetCodeWindow(frame);
			if (codeWindow != null) {
				// The primary view is preferred, and the secondary view is asked for only when the
				// primary one comes back null.
				int primaryResult = codeWindow.GetPrimaryView(out textView);
				if (textView == null) {
					int secondaryResult = codeWindow.GetSecondaryView(out textView);
				}
			}
			return textView;
		}
        
        /// <summary>
        /// Returns the project files whose file name matches the document behind the cookie, and
        /// sets path to that document's file name. It returns null with path still null when the
        /// package service or document table is missing, and returns null after setting path when
        /// no project service is registered.
        /// </summary>
        internal static TalreLio.CodeObjectModel.Reflection.ProjectFileCollection GetProjectFilesForCookie(uint docCookie, out string path) {
			path = null;
			TalreLio.CodeObjectModel.Reflection.IPackageService packageService = ((TalreLio.CodeObjectModel.Reflection.IPackageService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPackageService))));
			if ((packageService
						== null)) {
				return null;
			}
			IVsRunningDocumentTable docTable = ((IVsRunningDocumentTable)(packageService.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsRunningDocumentTable))));
			if ((docTable
						== null)) {
				return null;
			}
			uint num;
			uint num2;
			uint num3;
			IVsHierarchy hierarchy;
			uint item;
			IntPtr punkDocData;
			// path is filled here through the out parameter; the other outputs are not used.
			int returnCode = docTable.GetDocumentInfo(docCookie, out num, out num2, out num3, out path, out hierarchy, out item, out punkDocData);
			TalreLio.CodeObjectModel.Reflection.IProjectService service = ((TalreLio.CodeObjectModel.Reflection.IProjectService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService))));
			if ((service
						!= null)) {
				return service.GetProjectFilesByFileName(path);
			}
			return null;
		}
        
        /// <summary>
        /// Resolves a file path to its editor text view, or returns null when the document cannot
        /// be found or has no open frame.
        /// </summary>
        internal static IVsTextView FindTextView(string path) {
			TalreLio.CodeObjectModel.Reflection.IPackageService packageService = ((TalreLio.CodeObjectModel.Reflection.IPackageService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPackageService))));
			IVsRunningDocumentTable docTable = ((IVsRunningDocumentTable)(packageService.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsRunningDocumentTable))));
			if ((docTable
						== null)) {
				return null;
			}
			IVsHierarchy hierarchy;
			uint item;
			IntPtr punkDocData;
			uint num;
			// num receives the document cookie and item its item id; a zero item id is treated as
			// not found.
			int returnCode = docTable.FindAndLockDocument(0, path, out hierarchy, out item, out punkDocData, out num);
			if ((item
						> 0)) {
				IVsWindowFrame windowFrame = GetWindowFrameByCookie(num);
				if ((windowFrame
							!= null)) {
					return GetTextView(windowFrame);
				}
			}
			return null;
		}
        
        /// <summary>
        /// Returns the screen rectangle of the active document's text view, or of the main IDE
        /// window when no view is found.
        /// </summary>
        internal static PopupPlacement.Rect GetActiveViewHandle() {
			EnvDTE80.DTE2 dte = null;
			TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService ambienceAddInService = ((TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService))));
			if ((ambienceAddInService
						!= null)) {
				dte = ambienceAddInService.ApplicationObject;
			}
			IntPtr handle = IntPtr.Zero;
			// Starts from the main window handle so the rectangle falls back to the whole IDE
			// window when the lookup below fails or throws.
			handle = new IntPtr(dte.MainWindow.HWnd.ToInt64());
			try {
				if ((dte.ActiveDocument != null)) {
					IVsTextView textView = FindTextView(dte.ActiveDocument.FullName);
					if ((textView
								!= null)) {
						handle = textView.GetWindowHandle();
					}
				}
			} catch (System.Exception ex) {
				TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
			}
			PopupPlacement.Rect rect;
			// HandleRef keeps the main window object alive for the duration of the native call;
			// the rectangle is returned without checking succeeded.
			bool succeeded = PopupPlacement.GetWindowRect(new System.Runtime.InteropServices.HandleRef(dte.MainWindow, handle), out rect);
			return rect;
		}
        
        /// <summary>
        /// Returns the active document's text view window handle, or IntPtr.Zero when there is no
        /// active document, no view, or an exception is logged.
        /// </summary>
        internal static IntPtr GetActiveViewPointer() {
			EnvDTE80.DTE2 dte = null;
			TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService ambienceAddInService = ((TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService))));
			if ((ambienceAddInService != null)) {
				dte = ambienceAddInService.ApplicationObject;
			}
			IntPtr mainWindowHandle = new IntPtr(dte.MainWindow.HWnd.ToInt64());
			try {
				if ((dte.ActiveDocument != null)) {
					IVsTextView textView = FindTextView(dte.ActiveDocument.FullName);
					if ((textView
								!= null)) {
						return textView.GetWindowHandle();
					}
				}
			} catch (System.Exception ex) {
				TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
			}
			return IntPtr.Zero;
		}
        
        /// <summary>
        /// Reports whether the file is open in any editor by asking the shell open-document
        /// service, and returns false when the query throws.
        /// </summary>
        public static bool IsDocumentOpen(string filePath) {
			TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handledExceptionService = ((TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService))));
			Guid projectGuid = Guid.Empty;
			TalreLio.CodeObjectModel.Reflection.IPackageService packageService = ((TalreLio.CodeObjectModel.Reflection.IPackageService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPackageService))));
			Microsoft.VisualStudio.OLE.Interop.IServiceProvider provider = packageService.ServiceProvider;
			IVsUIHierarchy hierarchy = null;
			uint itemId;
			IVsWindowFrame windowFrame = null;
			int result;
			IVsUIShellOpenDocument service = ((IVsUIShellOpenDocument)(packageService.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsUIShellOpenDocument))));
			if ((service == null)) {
				// Only logs and carries on, so a missing service leads to an exception inside the
				// try that is logged there.
				handledExceptionService.LogHandler("IsDocumentOpen == null");
			}
			itemId = 0;
			result = 0;
			try {
				uint[] itemIDs = null;
				TalreLio.Core.Services.UserInterfaceInvokerService invoker = ((TalreLio.Core.Services.UserInterfaceInvokerService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.Core.Services.UserInterfaceInvokerService))));
				// The shell call runs through the invoker on the user-interface thread; the
				// delegate writes the captured result, which is read after InvokeOnUserInterface
				// returns.
				invoker.InvokeOnUserInterface(delegate  {
					int num = service.IsDocumentOpen(hierarchy, itemId, filePath, ref projectGuid, 2, out hierarchy, itemIDs, out windowFrame, out result);
				});
			} catch (Exception ex) {
				handledExceptionService.LogExceptionHandler(ex);
			}
			// A nonzero result from the shell means the document is open; result stays 0 if the
			// call throws.
			return (result
						!= 0);
		}
	}
}
