/*
 * Decides whether the command that analyzes the file in the active window is hidden, greyed out or
 * enabled, and when it runs, turns that file into project files and hands them to the inherited
 * RunAnalysis. Both methods use the active window's caption as the file name and check it with
 * IProjectService.IsSupportedProjectFile. Services are looked up from ServiceManager on every
 * call, so no state is cached between calls. While the command registered under 8707 reports
 * IsRunning, the status method keeps this command disabled.
 */
using System;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using System.IO;

namespace Analysis
{
    #region Classes

    internal sealed class AnalyzeFileCommand : AnalyzeFileCommand2
    {
        #region Constructors and Destructors

        public AnalyzeFileCommand()
        {
            // Like the other commands here, the constructor assigns this command's own value to
            // the inherited windowHandleValue field.
            windowHandleValue = 8802;
        }

        #endregion

        #region Properties and Indexers

        /// <summary>
        /// Status is decided in this order. With no package service, nothing is set. If the
        /// solution bool property is false, or the int property is not above zero, the command is
        /// invisible but supported. With no projects, nothing is set. While solution analysis runs,
        /// the command is supported only, so it shows disabled. It is enabled only when the active
        /// window's caption names a supported file.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public override OLECMDF CommandStatus()
        {
            var service = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            if (null != service)
            {
                IVsSolution solution = (IVsSolution)service.GetService(typeof(IVsSolution));
                // When either solution property check fails, control falls through to the
                // INVISIBLE | SUPPORTED return after this block.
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
                                // The as-cast yields null if the command registered under this id
                                // is not an AnalyzeSolutionCommand, and then the running check is
                                // skipped.
                                var analyzeCommand = registry.FindCommand(cmdId) as AnalyzeSolutionCommand;
                                if (null != analyzeCommand)
                                {
                                    // Returning SUPPORTED without ENABLED keeps the command
                                    // visible but disabled while a solution-wide analysis is in
                                    // progress.
                                    if (analyzeCommand.IsRunning)
                                    {
                                        return OLECMDF.OLECMDF_SUPPORTED;
                                    }
                                }

                                // An exception while reading ActiveWindow returns no flags. An
                                // exception inside the inner try is swallowed and falls through to
                                // the final default return.
                                try
                                {
                                    if (null != ambienceService.ApplicationObject.ActiveWindow)
                                    {
                                        try
                                        {
                                            // The window caption serves as the file name. For a
                                            // caption of "C:\src\Foo.cs", the command text becomes
                                            // "Analyze File 'Foo.cs'", because Path.GetFileName
                                            // drops the directory part.
                                            string fileName = ambienceService.ApplicationObject.ActiveWindow.Caption;
                                            if (!string.IsNullOrEmpty(fileName))
                                            {
                                                if (projectService.IsSupportedProjectFile(fileName))
                                                {
                                                    // The menu text is rewritten on every status query,
                                                    // so it follows whichever window is active.
                                                    NativeMethods.SetCommandText(objectHandleValue, string.Concat("Analyze File '", Path.GetFileName(fileName), "'"));
                                                    return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                                                }
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    return default(OLECMDF);
                                }

                            }
                        }
                        // Reached when the ambience service or its ApplicationObject is missing,
                        // there is no active window, the caption is empty, the file is
                        // unsupported, or the inner try swallowed an exception.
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
        /// Repeats the status checks on the active window's caption before running. Both arguments
        /// are unused, and every exception is swallowed, so a failed run shows nothing to the user.
        /// </summary>
        public override void ProcessMessage(IntPtr a, IntPtr c)
        {
            var ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            if (null != ambienceService)
            {
                try
                {
                    if (null != ambienceService.ApplicationObject.ActiveWindow)
                    {
                        try
                        {
                            var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                            string fileName = ambienceService.ApplicationObject.ActiveWindow.Caption;
                            if (!string.IsNullOrEmpty(fileName))
                            {

                                if (projectService.IsSupportedProjectFile(fileName))
                                {
                                    ProjectFileCollection projectFileCollection = projectService.GetProjectFilesByFileName(fileName);
                                    // The project files matching the caption are turned into an
                                    // array and passed to RunAnalysis with false. A null
                                    // collection or array skips the run.
                                    ProjectFileCollection coll = projectService.GetProjectFilesByFileName(fileName);
                                    if (null != coll)
                                    {
                                        var cols = coll.ToArray();
                                        if (null != cols)
                                        {
                                            RunAnalysis(cols, false);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion
    }

    #endregion
}
