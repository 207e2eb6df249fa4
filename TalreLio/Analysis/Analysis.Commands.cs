/*
 * Provides command handlers for an IDE command table; each reports its visibility and enabled
 * state through CommandStatus and runs its action through ProcessMessage. Each handler stores its
 * command ID in the inherited windowHandleValue field. SolutionStatusCommand also keeps an output
 * pointer and uses its ID as an offset into a list whose entry 0 is the solution and whose entry n
 * is the n-th project. Status checks fetch their collaborators from ServiceManager.Services on
 * every call and consult other registered commands, so a running solution analysis or correction
 * leaves the analysis entries disabled. Batch handlers are hidden unless the
 * AllowBatchCorrectionAction property is set, and their actions pass non-memory exceptions to the
 * handled-exception service.
 */
namespace Analysis
{
    using System;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using TalreLio.Core.Services;
    using TalreLio.CodeObjectModel.Reflection;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio.OLE.Interop;
    using TalreLio.CodeItRight.Sdk.Core.Collections;

    /// <summary>
    /// Serves one entry of a list of solution and project items; the entry is chosen by how far its
    /// command ID lies above 0x5220.
    /// </summary>
    internal sealed class SolutionStatusCommand : GridRuleHandlerBase
    {
        /// <summary>
        /// cmdID becomes the entry's ID, and pvaOut is the pointer through which CommandStatus
        /// writes the entry's text; the stored pointer is used again by every later CommandStatus
        /// call.
        /// </summary>
        public SolutionStatusCommand(uint cmdID, IntPtr pvaOut)
        {
            // windowHandleValue holds the command ID here, as it does in every handler in this
            // namespace.
            this.windowHandleValue = cmdID;
            this.objectHandleValue = pvaOut;
        }

        public override OLECMDF CommandStatus()
        {
            if (HasOpenProjects())
            {
                // IDs below 0x5220 have no entry and fall through to the final return of 0.
                if (this.windowHandleValue >= 0x5220)
                {
                    OLECMDTEXT oLECMDTEXT = (OLECMDTEXT)Marshal.PtrToStructure(this.objectHandleValue, typeof(OLECMDTEXT));
                    // Entry offset: 0 is the solution row, and offset n refers to Projects[n - 1];
                    // for example, ID 0x5223 gives offset 3, the third project.
                    uint num = this.windowHandleValue - 0x5220u;
                    CommandRegistryService commandRegistry = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
                    uint num1 = 8707;
                    // A running solution analysis overrides every later check: only entry 0
                    // remains, as a disabled row reading "Analysis in progress...", and all other
                    // entries return no flags.
                    AnalyzeSolutionCommand analyzeCommand = commandRegistry.FindCommand(num1) as AnalyzeSolutionCommand;
                    if (analyzeCommand != null)
                    {
                        if (analyzeCommand.IsRunning)
                        {
                            if (num == 0)
                            {
                                NativeMethods.SetCommandText(this.objectHandleValue, "Analysis in progress...");
                                return OLECMDF.OLECMDF_SUPPORTED;
                            }
                            return 0;
                        }
                    }
                    // The same rule applies while the command registered under 8738 reports that
                    // correction is under way, with the text "Correction in progress...".
                    num1 = 8738;
                    CorrectAllCommand correctCommand = commandRegistry.FindCommand(num1) as CorrectAllCommand;
                    if (correctCommand != null)
                    {
                        if (correctCommand.IsCorrecting())
                        {
                            if (num == 0)
                            {
                                NativeMethods.SetCommandText(this.objectHandleValue, "Correction in progress...");
                                return OLECMDF.OLECMDF_SUPPORTED;
                            }
                            return 0;
                        }
                    }
                    IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                    if (packageService != null)
                    {
                        IVsSolution iVsSolution = (IVsSolution)packageService.GetService(typeof(IVsSolution));
                        // Both solution readers must pass; if either fails, the entry is supported
                        // but invisible through the return after these blocks, whereas a missing
                        // package service skips to the final return of 0.
                        if (SolutionPropertyReader.GetSolutionBoolProperty(iVsSolution))
                        {
                            if (SolutionPropertyReader.GetSolutionIntProperty(iVsSolution) > 0)
                            {
                                IProjectService projectService =
                                    (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                                // An open solution with at least one project is required;
                                // otherwise no flags are returned.
                                if (projectService.CurrentOpenSolution != null &&
                                    projectService.CurrentOpenSolution.Projects != null &&
                                    projectService.CurrentOpenSolution.Projects.Count > 0)
                                {
                                    AnalyzeService analyzeService = (AnalyzeService)ServiceManager.Services.GetService(
                                             typeof(AnalyzeService));
                                    if (analyzeService != null)
                                    {
                                        // A third busy check, on the analysis service itself,
                                        // behaves like the two command checks above.
                                        if (analyzeService.IsAnalyzing)
                                        {
                                            if (num == 0)
                                            {
                                                NativeMethods.SetCommandText(this.objectHandleValue, "Analysis in progress...");
                                                return OLECMDF.OLECMDF_SUPPORTED;
                                            }
                                            return 0;
                                        }
                                        int count = projectService.CurrentOpenSolution.Projects.Count;
                                        // Offsets from 0 up to the project count are valid: with 3
                                        // projects, offsets 0 through 3 are shown, and offset 4 or
                                        // higher falls through to return no flags.
                                        if (num <= count)
                                        {
                                            OLECMDF result = 0;
                                            // Every entry that gets past the busy checks is
                                            // enabled; only its text differs.
                                            result = OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                                            if (num == 0)
                                            {
                                                NativeMethods.SetCommandText(this.objectHandleValue,
                                                    "Solution - " +
                                                    projectService.CurrentOpenSolution.Name);
                                                return result;
                                            }
                                            // Offset n maps to zero-based index n - 1, so offset 1
                                            // is the first project.
                                            IProject project = projectService.CurrentOpenSolution.Projects[(int)(num - 1)];
                                            // Projects in a deferred state keep their entry and
                                            // stay enabled, with "(To Be Loaded)" appended to the
                                            // name.
                                            if (project.IsInDeferredState)
                                            {
                                                NativeMethods.SetCommandText(this.objectHandleValue,
                                                    String.Format(CultureInfo.InvariantCulture,
                                                        "    Project - {0} (To Be Loaded)",
                                                        project.Name));
                                                return result;
                                            }
                                            NativeMethods.SetCommandText(this.objectHandleValue, String.Format(CultureInfo.InvariantCulture, "    Project - {0}",
                                                                                     project.Name));
                                            return result;
                                        }
                                    }
                                    // Reached when the offset exceeds the project count or the
                                    // analysis service is missing.
                                    return 0;
                                }
                                return 0;
                            }
                        }
                        return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Runs the action for the entry, using the same offset derived from the stored ID; none of
        /// the status checks are repeated here.
        /// </summary>
        public override void ProcessMessage(IntPtr pvaIn, IntPtr pvaOut)
        {
            uint num = this.windowHandleValue - 0x5220u;
            CommandRegistryService commandRegistry = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
            // Entry 0 starts solution analysis by calling the registered solution command's
            // handler with zero pointers.
            if (num == 0)
            {
                uint num1 = 8707;
                AnalyzeSolutionCommand analyzeCommand = commandRegistry.FindCommand(num1) as AnalyzeSolutionCommand;
                analyzeCommand.ProcessMessage(IntPtr.Zero, IntPtr.Zero);
                return;
            }
            // Any other entry asks the command registered under 8708 to analyse one project,
            // passing the same zero-based index used for the project's text, so offset 2 analyses
            // Projects[1].
            uint num2 = 8708;
            AnalyzeProjectCommand projectCommand = commandRegistry.FindCommand(num2) as AnalyzeProjectCommand;
            projectCommand.RunProjectAnalysis((int)num - 1);
        }
    }

    /// <summary>
    /// A single command that starts solution analysis; its status follows the same busy and
    /// solution checks as SolutionStatusCommand but has no per-project entries.
    /// </summary>
    internal sealed class ProjectsLoadedCommand : GridRuleHandlerBase
    {
        public ProjectsLoadedCommand()
        {
            this.windowHandleValue = 8761U;
        }

        /// <summary>
        /// Unlike SolutionStatusCommand, this status does not check HasOpenProjects first, and
        /// while analysis or correction runs it stays visible but disabled instead of changing its
        /// text.
        /// </summary>
        public override OLECMDF CommandStatus()
        {
            CommandRegistryService commandRegistry = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
            uint num = 8707;
            AnalyzeSolutionCommand analyzeCommand = commandRegistry.FindCommand(num) as AnalyzeSolutionCommand;
            if (analyzeCommand != null)
            {
                if (analyzeCommand.IsRunning)
                {
                    return OLECMDF.OLECMDF_SUPPORTED;
                }
            }
            num = 8738;
            CorrectAllCommand correctCommand = commandRegistry.FindCommand(num) as CorrectAllCommand;
            if (correctCommand != null)
            {
                if (correctCommand.IsCorrecting())
                {
                    return OLECMDF.OLECMDF_SUPPORTED;
                }
            }
            // If the package service is missing, no flags are returned; if either solution reader
            // fails, the command is supported but invisible.
            IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            if (packageService != null)
            {
                IVsSolution iVsSolution = (IVsSolution)packageService.GetService(typeof(IVsSolution));
                if (SolutionPropertyReader.GetSolutionBoolProperty(iVsSolution))
                {
                    if (SolutionPropertyReader.GetSolutionIntProperty(iVsSolution) > 0)
                    {
                        IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                        // HasProjects takes the place of the explicit solution and project-count
                        // checks used by SolutionStatusCommand.
                        if (projectService != null && projectService.HasProjects)
                        {
                            AnalyzeService analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
                            if (analyzeService != null)
                            {
                                if (analyzeService.IsAnalyzing)
                                {
                                    return OLECMDF.OLECMDF_SUPPORTED;
                                }
                                // Enabled only when no analysis is running; a missing analysis
                                // service yields no flags.
                                return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                            }
                            return 0;
                        }
                        return 0;
                    }
                }
                return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
            }
            return 0;
        }

        /// <summary>
        /// Delegates to the registered solution analysis command in the same way as entry 0 of
        /// SolutionStatusCommand.
        /// </summary>
        public override void ProcessMessage(IntPtr pvaIn, IntPtr pvaOut)
        {
            CommandRegistryService commandRegistry = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
            uint num = 8707;
            AnalyzeSolutionCommand analyzeCommand = commandRegistry.FindCommand(num) as AnalyzeSolutionCommand;
            analyzeCommand.ProcessMessage(IntPtr.Zero, IntPtr.Zero);
        }
    }

    /// <summary>
    /// A batch command that calls BeginSolutionUpdate on the violation grid service; it is
    /// available only when the AllowBatchCorrectionAction property is set.
    /// </summary>
    internal sealed class BatchCorrectionCommand : GridRuleHandlerBase
    {
        public BatchCorrectionCommand()
        {
            this.windowHandleValue = 8737U;
        }

        public override OLECMDF CommandStatus()
        {
            IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            // The property defaults to false when unset, so the command stays hidden unless it is
            // explicitly turned on.
            if (!propertyService.GetProperty("AllowBatchCorrectionAction", false))
            {
                return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
            }
            // With the property on, the command is always at least supported; it becomes enabled
            // only with open projects, a grid service, solution scope and SolutionCanCorrect all
            // true.
            if (HasOpenProjects())
            {
                ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                if (gridService != null)
                {
                    // Outside solution scope the command shows but is disabled, whatever
                    // SolutionCanCorrect says.
                    if (!gridService.IsSolutionScope())
                    {
                        return OLECMDF.OLECMDF_SUPPORTED;
                    }
                    if (gridService.SolutionCanCorrect)
                    {
                        return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                    }
                    return OLECMDF.OLECMDF_SUPPORTED;
                }
            }
            return OLECMDF.OLECMDF_SUPPORTED;
        }

        /// <summary>
        /// Starts the batch operation on the grid service; a missing service makes this a no-op.
        /// </summary>
        public override void ProcessMessage(IntPtr pvaIn, IntPtr pvaOut)
        {
            try
            {
                ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                if (gridService != null)
                {
                    gridService.BeginSolutionUpdate();
                }
            }
            catch (InsufficientMemoryException)
            {
                // Memory exhaustion is rethrown, so it is not passed to the handled-exception
                // service along with other failures.
                throw;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Every other exception goes to the handled-exception service and is not
                // propagated to the caller.
                IHandledExceptionService handledExceptionService =
                    (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.HandledExceptionHandler(ex);
            }
        }
    }

    /// <summary>
    /// A batch command that calls SortSolutionRules on the grid service; it shares the
    /// AllowBatchCorrectionAction gate with BatchCorrectionCommand.
    /// </summary>
    internal sealed class BatchAnalysisCommand : GridRuleHandlerBase
    {
        public BatchAnalysisCommand()
        {
            this.windowHandleValue = 8736U;
        }

        public override OLECMDF CommandStatus()
        {
            IPropertyService propertyService =
                (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            // This is the same gate as in BatchCorrectionCommand: unless the property is set, the
            // command is hidden.
            if (!propertyService.GetProperty("AllowBatchCorrectionAction", false))
            {
                return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
            }
            if (HasOpenProjects())
            {
                ViolationViewGridService gridService =
                    (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                if (gridService != null)
                {
                    if (!gridService.IsSolutionScope())
                    {
                        return OLECMDF.OLECMDF_SUPPORTED;
                    }
                    // Enablement here depends on SolutionCanExclude instead of SolutionCanCorrect;
                    // the other checks match BatchCorrectionCommand.
                    if (gridService.SolutionCanExclude())
                    {
                        return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                    }
                    return OLECMDF.OLECMDF_SUPPORTED;
                }
            }
            return OLECMDF.OLECMDF_SUPPORTED;
        }

        public override void ProcessMessage(IntPtr pvaIn, IntPtr pvaOut)
        {
            try
            {
                ViolationViewGridService gridService =
                    (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                if (gridService != null)
                {
                    // Exceptions from this call follow the same policy as in
                    // BatchCorrectionCommand: memory errors are rethrown, and others are handled
                    // and swallowed.
                    gridService.SortSolutionRules();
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
                IHandledExceptionService handledExceptionService =
                    (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.HandledExceptionHandler(ex);
            }
        }
    }

    /// <summary>
    /// A command that calls ClearFilter on the grid service; it is enabled only when the grid has
    /// exactly one selected rule.
    /// </summary>
    internal sealed class SingleRuleCommand : GridRuleHandlerBase
    {
        public SingleRuleCommand()
        {
            this.windowHandleValue = 8721U;
        }

        public override OLECMDF CommandStatus()
        {
            ViolationViewGridService gridService =
                (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            if (gridService != null)
            {
                RulesCollection rules = gridService.SelectedRules();
                if (rules != null)
                {
                    // Zero selected rules, several selected rules, a null collection or a missing
                    // grid service all leave the command supported but disabled.
                    if (rules.Count == 1)
                    {
                        return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                    }
                }
            }
            return OLECMDF.OLECMDF_SUPPORTED;
        }

        /// <summary>
        /// The selection check is not repeated here; the grid's filter is cleared whenever the
        /// service exists.
        /// </summary>
        public override void ProcessMessage(IntPtr pvaIn, IntPtr pvaOut)
        {
            ViolationViewGridService gridService =
                (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            if (gridService != null)
            {
                gridService.ClearFilter();
            }
        }
    }
}
