using System;

using Microsoft.VisualStudio.OLE.Interop;

using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;

namespace Analysis
{
    /// <summary>
    /// Command that copies the current selection of the violation grid.
    /// </summary>
    internal sealed class RunAnalysisCommand : GridRuleHandlerBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the command.
        /// </summary>
        public RunAnalysisCommand()
        {
            // Command id this handler answers to; it must match the id in the command table.
            this.windowHandleValue = 8718;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// When overridden, gets the status of the command on the user's interface.
        /// 
        /// Describes when your tool command appears on the toolbar or menu, and whether the command is 
        /// enabled, supported, latched, or ninched.
        /// </summary>
        /// <returns>
        /// Combination of zero or more values from the enumeration.
        /// </returns>
        public override OLECMDF CommandStatus()
        {
            {
                // While correct-all is running, copying stays visible but disabled, so the grid is
                // not read while fixes change it.
                CommandRegistryService commandRegistry =
                    (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
                // Same id the export command uses to find the correct-all command; both must
                // change together.
                uint correctAllCommandId = 8738;
                CorrectAllCommand correctAllCommand = commandRegistry.FindCommand(correctAllCommandId) as CorrectAllCommand;
                if (correctAllCommand != null)
                {
                    if (correctAllCommand.IsCorrecting())
                    {
                        return OLECMDF.OLECMDF_SUPPORTED;
                    }
                }

                ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                if (gridService != null)
                {
                    AnalyzeService analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
                    if (analyzeService != null)
                    {
                        // Disabled during analysis because the grid contents are still being
                        // replaced.
                        if (analyzeService.IsAnalyzing)
                        {
                            return OLECMDF.OLECMDF_SUPPORTED;
                        }

                        RulesCollection selectedRules = gridService.SelectedRules();
                        // Enabled only when rows are selected, some rows have changes, and exactly
                        // one rule is selected; every other case leaves the command visible but
                        // disabled.
                        if (gridService.HasSelectedRows)
                        {
                            if (gridService.HasChangedRows() && selectedRules != null)
                            {
                                if (selectedRules.Count == 1)
                                {
                                    return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                                }
                            }
                        }
                        return OLECMDF.OLECMDF_SUPPORTED;
                    }
                    // Without an analyze service the command is hidden (zero flags), not merely
                    // disabled.
                    return 0;
                }

                return 0;
            }
        }

        /// <summary>
        /// When overridden, performs the tasks associated with the command.
        /// </summary>
        /// <param name="inArg">The argument controls whether the command's handler displays help. 
        ///                     See constants in OleCommandExecutionOption object, which is contained within OleCommandExecutionOption file.</param>
        /// <param name="outArg">Pointer to a location for the command's output parameters. Can be null.</param>
        public override void ProcessMessage(IntPtr inArg, IntPtr outArg)
        {
            try
            {
                ViolationViewGridService gridService = 
                    (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                if (gridService != null)
                {
                    // A missing grid service makes the command do nothing, without any error.
                    gridService.CopySelection();
                }
            }
            catch (InsufficientMemoryException)
            {
                // Memory exhaustion is rethrown; all other failures are passed to the
                // handled-exception service, so the IDE keeps running.
                throw;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception exception)
            {
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.HandledExceptionHandler(exception);
            }
        }

        #endregion
    }
}
