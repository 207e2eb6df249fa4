/*
 * Command handler whose run gets the violation grid service from the shared registry and calls
 * CollapseAll on it, or does nothing when the service is missing. Its reported status is always
 * the empty flag set.
 */
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using System;

namespace Analysis {
    internal sealed class ResetAnalysisCommand : GridRuleHandlerBase {
        public ResetAnalysisCommand() {
            windowHandleValue = 8713;
        }

        /// <summary>
        /// Returns the empty flag set: the command is neither supported nor enabled.
        /// </summary>
        public override OLECMDF CommandStatus() {
            { return default(OLECMDF); }
        }

        public override void ProcessMessage(IntPtr input, IntPtr output) {
            try {
                var gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                if (gridService != null) {
                    gridService.CollapseAll();
                }
            } catch (InsufficientMemoryException) {
                // Memory exhaustion propagates unchanged; any other exception is logged through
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
