/*
 * Resumes a paused code review. GetStatus always reports no flags, and Execute forwards to
 * CodeReviewService when that service is registered. Memory exceptions are rethrown; all other
 * exceptions are logged through the handled-exception service and swallowed.
 */
using System;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using Microsoft.VisualStudio.OLE.Interop;

namespace Singletons
{
    internal sealed class ResumeAnalysisCommand : CommandStatusHandler
    {
        #region Constructors and Destructor
        public ResumeAnalysisCommand()
        {
            CommandId = 0x220A;
        }
        #endregion

        #region Public Methods and Operators

        public override OLECMDF GetStatus()
        {
            // Always returns 0, so this handler sets no status flags of its own.
            return 0;
        }

        public override void Execute(IntPtr vsCommandExecOption, IntPtr vsCommandOutput)
        {
            try
            {
                CodeReviewService codeReviewService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
                if (codeReviewService != null)
                {
                    // Does nothing when no CodeReviewService is registered.
                    codeReviewService.ResumeAnalysis();
                }
            }
            catch (InsufficientMemoryException)
            {
                throw;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Fetched only in the failure path, to record the exception without rethrowing it.
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.HandledExceptionHandler(ex);
            }
        }
        #endregion
    }
}
