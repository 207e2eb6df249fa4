/*
 * Command whose status depends on a correct-all run, on solution properties and on whether
 * analysis is running, and whose run only sets ReportLoaded on the analysis service. The status
 * checks go in a fixed order: an active correct-all run wins, then the solution's boolean and
 * integer properties, then the analysis service.
 */
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using System;

namespace Analysis {
    internal sealed class ProjectAnalysisCommand : GridRuleHandlerBase {
        public ProjectAnalysisCommand() {
            windowHandleValue = 8727;
        }

        public override OLECMDF CommandStatus() {
            {
                var commandRegistry = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
                // Registry key for the correct-all command; the as-cast gives null when the entry
                // is missing or of another type.
                uint commandId = 8738;
                var correctAll = commandRegistry.FindCommand(commandId) as CorrectAllCommand;
                if (correctAll != null) {
                    if (correctAll.IsCorrecting()) {
                        return OLECMDF.OLECMDF_SUPPORTED;
                    }
                }
                var packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                if (packageService != null) {
                    IVsSolution solution = (IVsSolution)packageService.GetService(typeof(IVsSolution));
                    if (SolutionPropertyReader.GetSolutionBoolProperty(solution)) {
                        if (SolutionPropertyReader.GetSolutionIntProperty(solution) > 0) {
                            var analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
                            if (analyzeService != null) {
                                // Enabled only while analysis runs; when idle the command stays
                                // visible but disabled.
                                if (analyzeService.IsAnalyzing) {
                                    return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                                }
                                return OLECMDF.OLECMDF_SUPPORTED;
                            }
                        }
                    }
                }
                // Reached when a service is missing, the boolean property is false, or the integer
                // property is zero or less.
                return default(OLECMDF);
            }
        }

        public override void ProcessMessage(IntPtr input, IntPtr output) {
            var analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
            if (analyzeService != null) {
                analyzeService.ReportLoaded = true;
            }
        }
    }
}
