/*
 * Forwards command-line analysis, silent update, license checking and include filtering to
 * dispatcher objects, passing this instance first and returning their results unchanged.
 */
using System;
using Analysis;

namespace TalreLio.CodeItRight.AddInCommands
{
    public sealed class AnalyzeFromCommandLineCommand
    {
        public AnalyzeFromCommandLineCommand()
        {
        }

        public Sdk.Core.Collections.RulesCollection Run(string projectFileName, Sdk.Core.Collections.RulesCollection excludeViolations,
            Sdk.Core.Collections.RulesCollection excludeRules, Sdk.Core.Collections.FileCollection excludeFiles,
            Sdk.Core.Collections.ProjectCollection excludeProjects, string[] includes, int severityThresholdValue, DateTime? analyzeAfter, string analyzeAfterRelDate)
        {
            // All nine arguments are forwarded in declaration order, and the dispatcher's
            // RulesCollection is returned as is.
            var result = RunCommandDispatcher.Default.Invoke(this, projectFileName, excludeViolations, excludeRules, excludeFiles, excludeProjects, includes, severityThresholdValue, analyzeAfter, analyzeAfterRelDate);

            return result;
        }

        public void RunSilentUpdate(bool isQuiet)
        {
            // Uses the Empty instance of DispatchSignal, passing only the quiet flag.
            DispatchSignal.Empty.Invoke(this, isQuiet);
        }

        private bool ValidateLicense()
        {
            return LicenseCheckDispatcher.Default.Invoke(this);
        }

        private bool OpenAndAnalyzeOrSolution(string fileName, string[] includes)
        {
            // The file name and the includes array are passed together to
            // IncludeListFilter.Default.
            return IncludeListFilter.Default.Invoke(this, fileName, includes);
        }
    }
}
