using System;
using System.Diagnostics;

using EnvDTE;

using TalreLio.GhostDoc;


namespace DocComments {
	///<summary>
	///  A command used by GhostDoc to show the GhostDoc help
	///</summary>
	internal class
		HelpCommand
		:
			CommandHandler {
		#region Constructors
		public HelpCommand () => commandId = 0x2004;

		#endregion
		[System.Runtime.CompilerServices.SpecialName]
		public override Microsoft.VisualStudio.OLE.Interop.OLECMDF CommandFlags() =>
			Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED |
			Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED;

		/// <summary>
		/// Opens GhostDoc.chm by starting a process, and logs any failure.
		/// </summary>
		public override void Execute (System.IntPtr inArgs, System.IntPtr outArgs) {
			try {
				System.Diagnostics.ProcessStartInfo info = InstanceHolder0484.Call ();
				SharedHolder117.CallVirtual (info, true);
				string filePath = "";
				string fileName = "GhostDoc.chm";
				string compiledPath = BasilHolder.Call (fileName);
				// The first path is used only when it is non-empty and passes the "." check.
				// Otherwise the path is built from the URI returned for the assembly.
				if (SingletonHolder033.CallVirtual (compiledPath) != 0 &&
				!InstanceHolder0092.Call (compiledPath, ".")) {
					filePath = LilacPandaHolder.Call (fileName);
				} else {
					System.Uri
						assemblyUri =
							SelfInstanceHolder47.Call (
									SorrelHolder.CallVirtual (
											Thistle.Call ()));
					filePath = InstanceHolder0192.Call (
							BasilHolder.Call (
									SelfHolder10.CallVirtual (
											assemblyUri)), SharedHolder113.Call (fileName));
				}
				QuasarHolder.CallVirtual (info, filePath);
				InstanceHolder110
					.CallVirtual (
							info,
							System.Diagnostics.ProcessWindowStyle.Normal);
				System.Diagnostics.Process process = Holder011.Call (
						info);
			} catch (System.Exception ex) {
				DefaultHolder041
					.Call (
							"HelpCommandImplementation -> Execute exception",
							ex);
			}
		}
	}
}
