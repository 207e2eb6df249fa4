/*
 * Command handler whose run looks up the violation grid service in the shared registry and calls
 * ExpandAll on it, doing nothing when that service is absent. Its status is always the empty flag
 * set.
 */
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using System;

namespace Analysis {
    internal sealed class ClearAnalysisCommand : GridRuleHandlerBase {
        public ClearAnalysisCommand() {
            windowHandleValue = 8717;
        }

        /// <summary>
        /// Returns no flags, so the command counts as neither supported nor enabled.
        /// </summary>
        public override OLECMDF CommandStatus() {
            { return default(OLECMDF); }
        }

        public override void ProcessMessage(IntPtr input, IntPtr output) {
            try {
                var gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                if (gridService != null) {
                    gridService.ExpandAll();
                }
            } catch (InsufficientMemoryException) {
                // Memory exhaustion is rethrown unchanged; every other exception is passed to the
                // handled-exception service.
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
