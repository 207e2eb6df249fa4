/*
 * Handles an error-report command by opening the default mail handler with a mailto link. The
 * link's subject carries today's date and the build version, and its body names the exception log
 * file. CommandStatus keeps the command supported and enabled, and ProcessMessage does not read
 * its input or output pointers. Failures are logged through the handled-exception service; a
 * failure to launch the mail handler also shows an error box, while memory exceptions propagate.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeItRight.Gui.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Analysis
{
    internal sealed partial class ReportErrorCommand : GridRuleHandlerBase
    {
        public ReportErrorCommand()
        {
            windowHandleValue = 8742;
        }

        public override OLECMDF CommandStatus()
        {
            {
                return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
            }
        }

        public override void ProcessMessage(IntPtr input, IntPtr output)
        {
            string version = VersionInfo.BuildVersionString();
            string fileName = TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogFileName;
            string subject = "Log - " +
                DateTime.Now.ToString("yyyy-MM-dd") +
                " - CodeIt.Right v" + version;
            // %0A is a percent-encoded line feed, so the mail body shows the log path on its own
            // line, set off by blank lines.
            string body = "Please attach the file below if it was not attached automatically:%0A%0A" +
                fileName + "%0A%0AThank you!%0A";

            try
            {
                ProcessStartInfo info = new ProcessStartInfo();
                info.CreateNoWindow = true;
                info.FileName = "mailto:support@devtools-support.example?subject=" + subject +
                    "&body=" + body;
                info.WindowStyle = ProcessWindowStyle.Normal;

                // Starting a mailto: URI hands it to the registered mail handler; the returned
                // process is not used or waited on.
                Process process = Process.Start(info);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Could not start process

                IHandledExceptionService exceptionHandler = (
                    IHandledExceptionService)ServiceManager.Services.GetService(
                    typeof(IHandledExceptionService));

                exceptionHandler.LogExceptionHandler(ex);

                DialogResult result = MessageBox.Show(
                    ApplicationWrapper(),
                    Resources.GetResources().GetExceptionMessage(),
                    RefactorDialogUtility.GetOfficialName(),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            catch (InsufficientMemoryException)
            {
                // InsufficientMemoryException derives from OutOfMemoryException, so both clauses
                // rethrow, and both have to sit before the general catch, which would otherwise
                // swallow them.
                throw;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Any other failure is only logged, with no message shown to the user.
                IHandledExceptionService exceptionHandler = (
                    IHandledExceptionService)ServiceManager.Services.GetService(
                    typeof(IHandledExceptionService));

                exceptionHandler.LogExceptionHandler(e);
            }
        }
    }
}
