/*
 * Command that marks the solution analysis as validated. It is enabled when the solution analyzer
 * is dirty and is shown disabled while correcting or when the analyzer is clean. This is the
 * reverse of the show-window command, which is enabled only for a clean analyzer. No flags are
 * returned when no solution with projects is open or no analyzer is registered.
 */
using System;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;

namespace Singletons
{
    internal sealed class ProjectAnalysisCommand : CommandStatusHandler
    {
        #region Constructors and Destructor
        public ProjectAnalysisCommand()
        {
            CommandId = 0x2217;
        }
        #endregion

        #region Public Methods and Operators

        public override OLECMDF GetStatus()
        {
            CommandHostService commandHostService = (CommandHostService)ServiceManager.Services.GetService(typeof(CommandHostService));
            uint analyzeCommandId = 0x2222;
            // Looks up the command under this id; the correcting check applies only when it is an
            // AnalyzeCommand.
            AnalyzeCommand analyzeCommand = commandHostService.GetItem(analyzeCommandId) as AnalyzeCommand;
            if (analyzeCommand != null)
            {
                if (analyzeCommand.IsCorrecting)
                {
                    return OLECMDF.OLECMDF_SUPPORTED;
                }
            }

            IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            if (packageService != null)
            {
                IVsSolution vsSolution = (IVsSolution)packageService.GetService(typeof(IVsSolution));
                if (SolutionHelper.IsSolutionOpen(vsSolution))
                {
                    if (SolutionHelper.GetProjectCount(vsSolution) > 0)
                    {
                        SolutionAnalyzer solutionAnalyzer = (SolutionAnalyzer)ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
                        if (solutionAnalyzer != null)
                        {
                            if (solutionAnalyzer.GetIsDirty())
                            {
                                // A dirty analyzer is the only case that enables this command.
                                return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                            }

                            return OLECMDF.OLECMDF_SUPPORTED;
                        }
                    }
                }
            }

            // Reached when no package service, no open solution, no projects or no analyzer is
            // found.
            return 0;
        }

        public override void Execute(IntPtr vsCommandExecOption, IntPtr vsCommandOutput)
        {
            // No try/catch here, so an exception from SetIsValidated reaches the caller unhandled.
            SolutionAnalyzer solutionAnalyzer = (SolutionAnalyzer)ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
            if (solutionAnalyzer != null)
            {
                solutionAnalyzer.SetIsValidated(true);
            }
        }
        #endregion
    }
}
