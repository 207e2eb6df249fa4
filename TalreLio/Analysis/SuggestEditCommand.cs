/*
 * Opens the public-edit page of the support site through the shell. The command is always enabled.
 * Memory exceptions propagate, and any other failure to start the browser is logged but not shown.
 */
using System;
using System.Diagnostics;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using Microsoft.VisualStudio.OLE.Interop;

namespace Analysis
{
	internal sealed class SuggestEditCommand : GridRuleHandlerBase
	{
		public SuggestEditCommand()
		{
			windowHandleValue = 8744;
		}

		public override OLECMDF CommandStatus()
		{
			{ return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED; }
		}

		public override void ProcessMessage(IntPtr pvaIn, IntPtr pvaOut)
		{
			try
			{
				ProcessStartInfo startInfo = new ProcessStartInfo();
				startInfo.UseShellExecute = true;
				// UseShellExecute lets the shell pass the address to the registered browser;
				// without it, Process.Start would treat the address as an executable file name.
				startInfo.FileName = "http://support.vendor.example/default.asp?pg=pgPublicEdit";
				startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;

				System.Diagnostics.Process process0 = new System.Diagnostics.Process();
				process0.StartInfo = startInfo;
				process0.Start();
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
				// The user sees nothing when the browser fails to start; the exception is only
				// logged.
				var handledExceptionService = ServiceManager.Services.GetService<IHandledExceptionService>();
				handledExceptionService.LogExceptionHandler(ex);
			}
		}
	}
}
