/*
 * Provides the solution-wide analyze command on top of the same base as the file command. Its
 * status logic uses the same solution-property, project-count and running checks, but it needs no
 * active window or supported file. When invoked, it writes three options through PageCacheLoader,
 * asks the analyze files panel to reload its options, then passes control to the inherited
 * ProcessMessage.
 */
using System;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Analysis
{
    #region Classes

    internal sealed class AnalyzeSolutionCommand2 : AnalyzeFileCommand2
    {
        #region Constructors and Destructors

        public AnalyzeSolutionCommand2()
        {
            // The constructor gives the inherited windowHandleValue field this command's own
            // value.
            windowHandleValue = 8804;
        }

        #endregion

        #region Properties and Indexers

        /// <summary>
        /// Status is decided in this order. With no package service, nothing is set. If the
        /// solution bool property is false, or the int property is not above zero, the command is
        /// invisible but supported. With no projects, nothing is set. While the 8707 command runs,
        /// it is supported only. Otherwise it is enabled whenever the ambience service has an
        /// ApplicationObject.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public override OLECMDF CommandStatus()
        {
            var service = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            if (null != service)
            {
                IVsSolution solution = (IVsSolution)service.GetService(typeof(IVsSolution));
                // When either solution property check fails, control falls through to the
                // INVISIBLE | SUPPORTED return.
                if (SolutionPropertyReader.GetSolutionBoolProperty(solution))
                {
                    if (SolutionPropertyReader.GetSolutionIntProperty(solution) > 0)
                    {
                        var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                        // Disable if there aren't any project in the open solution.
                        if (!projectService.HasProjects)
                        {
                            return default(OLECMDF);
                        }

                        var ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

                        if (null != ambienceService)
                        {
                            if (null != ambienceService.ApplicationObject)
                            {
                                var registry = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
                                uint cmdId = 8707;
                                var analyzeCommand = registry.FindCommand(cmdId) as AnalyzeSolutionCommand;
                                if (null != analyzeCommand)
                                {
                                    // Keeps this command greyed out while a solution analysis is
                                    // already running.
                                    if (analyzeCommand.IsRunning)
                                    {
                                        return OLECMDF.OLECMDF_SUPPORTED;
                                    }
                                }
                                return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                            }
                        }
                        // Reached only when the ambience service or its ApplicationObject is
                        // missing.
                        return default(OLECMDF);
                    }
                }
                return OLECMDF.OLECMDF_INVISIBLE | OLECMDF.OLECMDF_SUPPORTED;
            }
            return default(OLECMDF);
        }

        #endregion

        #region Methods

        /// <summary>
        /// The three option values are written first and the panel reload follows. The inherited
        /// ProcessMessage runs last, even if the reload fails, because that exception is only
        /// logged.
        /// </summary>
        public override void ProcessMessage(IntPtr a, IntPtr c)
        {
            var g = (PageCacheLoader)ServiceManager.Services.GetService(typeof(PageCacheLoader));
            g.SetProperty("CheckedOutFiles", true);

            g.SetProperty("OpenedFiles", false);

            g.SetProperty("EnableAnalyzeFilesAfter", false);

            var vsGridService = (ViolationViewGridService)ServiceManager.Services.GetService(
                typeof(ViolationViewGridService));
            if (null != vsGridService)
            {
                if (null != vsGridService.SolutionView())
                {
                    try
                    {
                        // The panel is expected three parents above the solution view. Any other
                        // hierarchy makes the as-cast null, and the reload is skipped. A null
                        // Parent throws and lands in the catch below.
                        var filesPanel = vsGridService.SolutionView().Parent.Parent.Parent as AnalyzeFilesPanel;
                        if (null != filesPanel)
                        {
                            filesPanel.LoadAnalyzeOptions();
                        }
                    }
                    catch (Exception e8)
                    {
                        var exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        // The exception is dropped silently when no exception service is
                        // registered.
                        if (null != exceptionService)
                        {
                            exceptionService.LogExceptionHandler(e8);
                        }
                    }
                }
            }
            base.ProcessMessage(a, c);
        }
        #endregion
    }

    #endregion
}
