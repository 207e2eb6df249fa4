/*
 * Adds a command that is enabled only when the IDE's active window is a document window and an
 * active document exists.
 */
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;


namespace DocComments {
	internal class
		SyncWindowCommand
		:
			CursorCodeResolver {
		#region Constructors
		public SyncWindowCommand () => commandId = 0x2026;

		#endregion
		[System.Runtime.CompilerServices.SpecialName]
		public override Microsoft.VisualStudio.OLE.Interop.OLECMDF CommandFlags() {
			if (GetDte() == null)
				return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED;
			if (GetDte().ActiveWindow.Type !=
			EnvDTE.vsWindowType.vsWindowTypeDocument)
				return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED;
			try {
				if (GetDte().ActiveDocument ==
				null)
					return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED;
			} catch (System.Exception) {
				return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED;
			}
			return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED |
				Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED;
		}

		public override void Execute (System.IntPtr inArgs, System.IntPtr outArgs) {
		}
	}
}
