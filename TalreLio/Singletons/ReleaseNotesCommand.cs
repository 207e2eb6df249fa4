/*
 * Command 8807 opens the release-notes page through the shell, and its status is always supported
 * and enabled.
 */
using System;
using System.Diagnostics;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Singletons {
    internal sealed class ReleaseNotesCommand : CommandStatusHandler {
        public ReleaseNotesCommand() {
            CommandId = 8807u;
        }
        public override OLECMDF GetStatus() {
            return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
        }
        public override void Execute(System.IntPtr pvaIn, System.IntPtr pvaOut) {
            try {
                ProcessStartInfo info = new ProcessStartInfo();
                // Shell execution lets the operating system open the URL in its registered handler
                // instead of treating it as a program path.
                info.UseShellExecute = true;
                info.FileName = "http://docs.example/fwlink/product/release-notes";
                info.WindowStyle = ProcessWindowStyle.Normal;
                Process p = Process.Start(info);
            } catch (InsufficientMemoryException) {
                // Both memory exceptions pass through unchanged.
                throw;
            } catch (OutOfMemoryException) {
                throw;
            } catch (Exception ex) {
                // Every other exception goes to the logging service and is not rethrown, so a
                // failed launch does not reach the caller.
                IHandledExceptionService handledExceps = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceps.LogExceptionHandler(ex);
            }
        }
    }
}
