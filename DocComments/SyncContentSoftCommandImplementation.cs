/*
 * Adds a command that asks a new ViewGeneratedXmlCommand to show generated XML, passing false and
 * then true as the flags. The command is enabled only when a DTE exists and the active document's
 * active window is a document window.
 */
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.Core.ExceptionHandling;


namespace DocComments {
	internal class
		SyncContentForceCommand
		:
			CursorCodeResolver {
		#region Constructors
		public SyncContentForceCommand () => commandId = 0x201f;

		#endregion
		[System.Runtime.CompilerServices.SpecialName]
		public override Microsoft.VisualStudio.OLE.Interop.OLECMDF CommandFlags() {
			if (GetDte() == null)
				return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED;
			try {
				if (GetDte().ActiveDocument ==
				null)
					return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED;
				if (GetDte().ActiveDocument.ActiveWindow ==
				null ||
				GetDte().ActiveDocument.ActiveWindow.Type !=
				EnvDTE.vsWindowType.vsWindowTypeDocument)
					return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED;
			} catch (System.Exception) {
				return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED;
			}
			return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED |
				Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED;
		}

		public override void Execute (System.IntPtr inArgs, System.IntPtr outArgs) {
			try {
				ViewGeneratedXmlCommand command = new ViewGeneratedXmlCommand ();
				// The second argument is false and the third is true. Exceptions are logged under
				// the same message text as the plain sync command.
				command.ViewGeneratedXml (
						GetDte(),
						false,
						true);
			} catch (System.Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler("SyncContentCommandImplementation -> Execute exception", ex);
			}
		}
	}
}
