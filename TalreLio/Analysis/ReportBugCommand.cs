/*
 * Opens a new bug-report e-mail through the shell, with the application short name and the
 * assembly version in the subject. If the mail handler fails to start, the error is logged and
 * shown in an error box. Memory exceptions propagate, and any other error is only logged.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeItRight.Gui;
using Constants = TalreLio.Core.Constants;

namespace Analysis
{
	internal sealed class ReportBugCommand : GridRuleHandlerBase
	{
		public ReportBugCommand()
		{
			windowHandleValue = 8743;
		}

		public override OLECMDF CommandStatus()
		{
			{ return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED; }
		}

		public override void ProcessMessage(System.IntPtr pvaIn, System.IntPtr pvaOut)
		{
			try
			{
				ProcessStartInfo startInfo = new ProcessStartInfo();
				startInfo.UseShellExecute = true;
				// The mailto URI is started through the shell, so the registered mail program
				// opens it. GetAssemblyVersionString supplies the version text in the subject.
				startInfo.FileName = "mailto:support@vendor.example?subject=* (Bug) "
					+ Constants.ApplicationShortName + " v" + GetAssemblyVersionString();
				startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
				System.Diagnostics.Process process0 = new System.Diagnostics.Process();
				process0.StartInfo = startInfo;
				process0.Start();
            }
			catch (System.ComponentModel.Win32Exception ex)
			{
				// Process.Start raises Win32Exception when the mailto handler cannot be launched.
				// Only this case is reported to the user, using the resource exception message and
				// the official product name as the caption.
				var handledExceptionService = ServiceManager.Services.GetService<IHandledExceptionService>();
				handledExceptionService.LogExceptionHandler(ex);
				DialogResult result = MessageBox.Show(ApplicationWrapper(), Resources.GetResources().GetExceptionMessage(), TalreLio.CodeItRight.Gui.Utils.RefactorDialogUtility.GetOfficialName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (System.InsufficientMemoryException)
			{
				throw;
			}
			catch (System.OutOfMemoryException)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				// Other failures are logged only, so the command fails silently.
				var handledExceptionService = ServiceManager.Services.GetService<IHandledExceptionService>();
				handledExceptionService.LogExceptionHandler(ex);
			}
		}
	}
}
