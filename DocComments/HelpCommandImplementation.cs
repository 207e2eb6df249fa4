/*
 * Opens the compiled help file in its registered viewer when the help command runs. Execute works
 * out the file's full path, starts it through the shell, and logs any exception instead of letting
 * it escape.
 */
using System;
using System.Diagnostics;

using EnvDTE;

using TalreLio.GhostDoc;
using System.IO;
using System.Reflection;
using TalreLio.Core.ExceptionHandling;


namespace DocComments {
	///<summary>
	///  A command used by GhostDoc to show the GhostDoc help
	///</summary>
	internal class
		HelpCommand
		:
			CommandHandler {
		#region Constructors
		/// <summary>
		/// Sets the inherited command identifier for this handler.
		/// </summary>
		public HelpCommand () => commandId = 0x2004;

		#endregion
		[System.Runtime.CompilerServices.SpecialName]
		public override Microsoft.VisualStudio.OLE.Interop.OLECMDF CommandFlags() =>
			Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED |
			Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED;

		/// <summary>
		/// Shell execution lets the .chm extension choose its registered viewer rather than running
		/// the file as a program.
		/// </summary>
		public override void Execute (System.IntPtr inArgs, System.IntPtr outArgs) {
			try {
				System.Diagnostics.ProcessStartInfo info = new ProcessStartInfo();
				info.UseShellExecute = true;
				string filePath = "";
				string fileName = "GhostDoc.chm";
				// Path.GetDirectoryName of a bare file name returns an empty string, so with this
				// name the else branch builds the path.
				string compiledPath = Path.GetDirectoryName(fileName);
				if (compiledPath.Length != 0 &&
				!compiledPath.Contains(".")) {
					filePath = Path.GetFullPath(fileName);
				} else {
					System.Uri
						assemblyUri =
							new Uri(Assembly.GetExecutingAssembly().CodeBase);
					// Puts the help file beside the executing assembly: CodeBase is a file URI,
					// and LocalPath turns it into a file-system path before its directory is
					// taken.
					filePath = Path.Combine(Path.GetDirectoryName(assemblyUri.LocalPath), Path.GetFileName(fileName));
				}
				info.FileName = filePath;
				info.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
				System.Diagnostics.Process process = System.Diagnostics.Process.Start(info);
			} catch (System.Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler("HelpCommandImplementation -> Execute exception", ex);
			}
		}
	}
}
