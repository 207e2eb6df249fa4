/*
 * Static helpers that turn a running-document cookie into a Visual Studio window frame, and a
 * frame into its code window and text view. GetWindowFrameFromDocCookie looks the document up in
 * the running document table, then asks the shell whether the document is open with the given
 * editor type. The other two methods read the frame's document view.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.Refactoring.Utils
{
	public sealed class DocumentWindowHelper
	{
		/// <summary>
		/// The private constructor leaves static methods as the only way to use the class.
		/// </summary>
		private DocumentWindowHelper()
		{
		}

		/// <summary>
		/// Returns null when the document is not open in a matching frame, or when any step throws,
		/// because exceptions are caught and discarded.
		/// </summary>
		public static IVsWindowFrame GetWindowFrameFromDocCookie(uint docCookie)
		{
			IVsWindowFrame pFrame = null;

			try
			{
				IPackageService service = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
				// get the running document table
				IVsRunningDocumentTable rdt = (IVsRunningDocumentTable)service.GetService(typeof(SVsRunningDocumentTable));
				// now figure out the file path/moniker and document id and window frame for the doc
				uint pdwReadLocks=0, pdwEditLocks=0, pcheckoutLocks=0;
				string documentName;
				IVsHierarchy hier;
				uint id;
				uint[] hrItem = null;
				IntPtr docData = new IntPtr();
				int isOpen;
				int retVal = rdt.GetDocumentInfo(
					docCookie,
					out pdwReadLocks, out pdwEditLocks, out pcheckoutLocks,
					out documentName, out hier, out id, out docData
					);

				// Editor type passed to IsDocumentOpen together with the IDO_IgnoreLogicalView
				// flag.
				string editorType = "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}";
				IVsUIHierarchy uiHierarchy = null;
				Guid realEditorType = new Guid(editorType);
				IVsUIShellOpenDocument uiShellOpenDoc = (IVsUIShellOpenDocument)service.GetService( typeof(SVsUIShellOpenDocument));
				
				int retVal2 = uiShellOpenDoc.IsDocumentOpen(
					uiHierarchy,
					id,
					documentName, 
					ref realEditorType, 
					(uint)__VSIDOFLAGS.IDO_IgnoreLogicalView,
					out uiHierarchy, 
					hrItem, 
					out pFrame,
					out isOpen);
			}
			catch(Exception)
			{
			}
			return pFrame;
		}

		public static IVsCodeWindow GetCodeWindowFromWindowFrame( IVsWindowFrame pFrame)
		{
			object docView;
			pFrame.GetProperty( (int)__VSFPROPID.VSFPROPID_DocView, out docView );
			// Yields null when the frame's document view is not an IVsCodeWindow.
			return (docView as IVsCodeWindow);
		}

		public static IVsTextView GetTextViewFromWindowFrame(IVsWindowFrame pFrame)
		{
			IVsTextView viewReturned = null;
			IVsCodeWindow codeWindow = GetCodeWindowFromWindowFrame(pFrame);
			if(codeWindow != null)
			{
				// Prefers the last active view and falls back to the primary view when none is
				// set. The result is null for frames without a code window.
				int retTextView = codeWindow.GetLastActiveView( out viewReturned);
				if(viewReturned == null)
				{
					int retPrimaryView = codeWindow.GetPrimaryView( out viewReturned);
				}
			}
			return viewReturned;
		}
	}
}
