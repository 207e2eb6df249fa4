/*
 * Command handler whose run fetches the violation grid service from the shared registry and calls
 * SelectAll on it, skipping the call when the service is absent. The status it reports is always
 * the empty flag set.
 */
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using System;

namespace Analysis {
    internal sealed class RefreshAnalysisCommand : GridRuleHandlerBase {
        public RefreshAnalysisCommand() {
            windowHandleValue = 8714;
        }

        /// <summary>
        /// No flags are returned, so the command is neither supported nor enabled.
        /// </summary>
        public override OLECMDF CommandStatus() {
            { return default(OLECMDF); }
        }

        public override void ProcessMessage(IntPtr input, IntPtr output) {
            try {
                var gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                if (gridService != null) {
                    gridService.SelectAll();
                }
            } catch (InsufficientMemoryException) {
                // Memory-exhaustion exceptions are rethrown as they are; all others are routed to
                // the handled-exception service.
                throw;
            } catch (OutOfMemoryException) {
                throw;
            } catch (Exception ex) {
                var exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exceptionService.HandledExceptionHandler(ex);
            }
        }
    }
}
