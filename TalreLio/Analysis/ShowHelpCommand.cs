/*
 * Command that is always enabled and opens the compiled help file from the Help folder under the
 * installed application path through the shell. Launch failures, such as a missing file or no
 * registered viewer, are only logged, while out-of-memory exceptions still propagate.
 */
using System;
using System.Diagnostics;
using System.IO;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using OLE = Microsoft.VisualStudio.OLE.Interop;

namespace Analysis {
	internal sealed class ShowHelpCommand : GridRuleHandlerBase {
		public ShowHelpCommand() {
			windowHandleValue = 8739u;
		}
		public override OLE.OLECMDF CommandStatus() {
			return OLE.OLECMDF.OLECMDF_ENABLED|OLE.OLECMDF.OLECMDF_SUPPORTED;
		}
		public override void ProcessMessage(IntPtr vaIn, IntPtr vaOut) {
			try {
				ProcessStartInfo processStartInfo = new ProcessStartInfo();
				processStartInfo.UseShellExecute = true;
				// Path.Combine joins the install directory with the relative help path, so the
				// file is found wherever the application is installed.
				processStartInfo.FileName = Path.Combine(FileUtilityService.InstalledAppPath, @"Help\CodeIt.Right.chm");
				processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
				Process.Start(processStartInfo);
			} catch (System.InsufficientMemoryException) {
				throw;
			} catch (System.OutOfMemoryException) {
				throw;
			} catch (Exception ex) {
				IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				exceptionService.LogExceptionHandler(ex);
			}
		}
	}
}
