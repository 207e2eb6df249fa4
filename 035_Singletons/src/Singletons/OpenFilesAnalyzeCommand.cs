/*
 * Adapts the solution analysis command so that it analyzes opened files. GetStatus enables the
 * command only when a solution with projects is open, no solution analysis is running, and at
 * least one open document is a file the project service supports. It hides the command when no
 * open solution with projects exists. Execute switches the exclusion settings to opened files,
 * clears the analysis tab, and then runs the inherited solution analysis.
 */
namespace Singletons
{
    using System;
    using System.Windows.Forms;

    using EnvDTE;

    using EnvDTE80;

    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.OLE.Interop;
    using Microsoft.VisualStudio.Shell.Interop;

    using TalreLio.CodeItRight;
    using TalreLio.CodeItRight.RulesEngine.ClassDesigner;
    using TalreLio.CodeItRight.Services;
    using TalreLio.CodeItRight.AddInCommands;
    using TalreLio.Core.Services;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.CodeObjectModel.Generator;
    using TalreLio.C2CodeParser;
    using TalreLio.CodeItRight.RuleDesigner;

    internal sealed class OpenFilesAnalyzeCommand : AnalyzeSolutionCommand
    {
        public OpenFilesAnalyzeCommand()
            : base()
        {
            // Writes the inherited commandId field, so this handler is registered under 8801
            // instead of the base command's id.
            this.commandId = 8801;
        }

        /// <summary>
        /// Gets the currently supported tasks
        /// </summary>
        public override OLECMDF GetStatus()
        {
            {
                // Each missing service along this chain yields default(OLECMDF), the zero value
                // with neither the supported nor the enabled flag.
                IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                if (packageService != null)
                {
                    IVsSolution solution = (IVsSolution)packageService.GetService(typeof(IVsSolution));

                    // With no open solution, or one without projects, control falls to the final
                    // inner return, which marks the command supported but invisible.
                    if (SolutionHelper.GetSolutionIsOpen(solution))
                    {
                        if (SolutionHelper.GetSolutionProjectCount(solution) > 0)
                        {
                            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                            // Returns zero flags when the project service has no projects even
                            // though the IVsSolution reports some.
                            if (!projectService.HasProjects)
                                return default(OLECMDF);

                            IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                            if (ambienceAddInService != null)
                            {
                                if (ambienceAddInService.ApplicationObject != null)
                                {
                                    CommandHostService menuService = (CommandHostService)ServiceManager.Services.GetService(typeof(CommandHostService));
                                    uint commandId = 8707;
                                    object obj = menuService.GetMenuCommand(commandId) as AnalyzeSolutionCommand;
                                    AnalyzeSolutionCommand menuCommand = obj as AnalyzeSolutionCommand;
                                    if (menuCommand != null)
                                    {
                                        // While the solution command (id 8707) has IsAnalyzing
                                        // set, as AnalyzeProjectCommand.RunAnalysis sets it, this
                                        // item is shown but not enabled, so a second analysis
                                        // cannot be started from it.
                                        if (menuCommand.IsAnalyzing)
                                        {
                                            return OLECMDF.OLECMDF_SUPPORTED;
                                        }
                                    }

                                    try
                                    {
                                        if (ambienceAddInService.ApplicationObject.Documents != null)
                                        {
                                            // The command is enabled at the first open document
                                            // whose full path the project service supports, and
                                            // documents whose FullName throws are skipped. If
                                            // every open document is unsupported, the loop ends
                                            // and the method falls through to the zero-flag
                                            // return.
                                            foreach (Document document in ambienceAddInService.ApplicationObject.Documents)
                                            {
                                                try
                                                {
                                                    string fileName = document.FullName;
                                                    if (!String.IsNullOrEmpty(fileName))
                                                    {
                                                        if (projectService.IsSupportedProjectFile(fileName))
                                                        {
                                                            return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                                                        }
                                                    }
                                                }
                                                catch { }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        // If enumerating Documents itself fails, the command stays
                                        // supported but disabled.
                                        return OLECMDF.OLECMDF_SUPPORTED;
                                    }
                                }
                            }

                            // Reached when the add-in service or its application object is
                            // missing, or when no open document qualifies.
                            return default(OLECMDF);
                        }
                    }
                    return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
                }
                return default(OLECMDF);
            }
        }

        public override void Execute(IntPtr pvaIn, IntPtr pvaOut)
        {
            ExcludeLoader settingsHelper = (ExcludeLoader)ServiceManager.Services.GetService(typeof(ExcludeLoader));
            // The three switches are written before base.Execute so that the inherited analysis
            // runs with OpenedFiles on and the other two switches off.
            settingsHelper.SetProperty("OpenedFiles", true);
            settingsHelper.SetProperty("EnableAnalyzeFilesAfter", false);
            settingsHelper.SetProperty("CheckedOutFiles", false);

            CodeReviewService violationViewGridService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
            if (violationViewGridService != null)
            {
                if (violationViewGridService.GetViolationViewGridForm() != null)
                {
                    try
                    {
                        // The analysis tab is sought three controls deep in the violation form. A
                        // different control type makes the cast null and clearing is skipped,
                        // while a missing child throws and is only logged.
                        AnalysisTabView violationGridForm = violationViewGridService.GetViolationViewGridForm().Controls[0].Controls[0].Controls[0] as AnalysisTabView;
                        if (violationGridForm != null)
                        {
                            violationGridForm.AnalyzeClear();
                        }
                    }
                    catch (Exception ex)
                    {
                        IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        if (handledExceptionService != null)
                        {
                            handledExceptionService.LogExceptionHandler(ex);
                        }
                    }
                }
            }

            // Runs the solution command's own Execute once the settings and the view have been
            // prepared.
            base.Execute(pvaIn, pvaOut);
        }
    }
}
