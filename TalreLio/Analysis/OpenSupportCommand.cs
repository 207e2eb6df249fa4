/*
 * Menu command that is always reported as enabled and, when run, hands a support web address to
 * the shell so its default handler opens it. Out-of-memory exceptions propagate; any other failure
 * goes to the logging exception service and never reaches the host.
 */
using System;
using System.Diagnostics;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using OLE = Microsoft.VisualStudio.OLE.Interop;

namespace Analysis {
	internal sealed class OpenSupportCommand : GridRuleHandlerBase {
		public OpenSupportCommand() {
			windowHandleValue = 8740u;
		}
		public override OLE.OLECMDF CommandStatus() {
			return OLE.OLECMDF.OLECMDF_ENABLED|OLE.OLECMDF.OLECMDF_SUPPORTED;
		}
		public override void ProcessMessage(IntPtr vaIn, IntPtr vaOut) {
			try {
				ProcessStartInfo processStartInfo = new ProcessStartInfo();
				processStartInfo.UseShellExecute = true;
				processStartInfo.FileName = @"http://vendor.example/support";
				processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
				// UseShellExecute must be true so the address is opened by its registered handler
				// rather than started as an executable.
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
