/*
 * Exposes command-line analysis through four methods. Each one passes this instance and its own
 * arguments to the Invoke method of a shared holder object and returns whatever that call returns,
 * so none of the work happens in this class itself.
 */
namespace TalreLio.CodeItRight.AddInCommands
{
    using System;
    using TalreLio.CodeItRight.Sdk.Core.Collections;
    using Singletons;

    public sealed class AnalyzeFromCommandLineCommand
    {
        public AnalyzeFromCommandLineCommand()
        {
        }

        public RulesCollection Run(string projectFileName, RulesCollection excludeViolations, RulesCollection excludeRules, FileCollection excludeFiles, ProjectCollection excludeProjects, string[] includes, int severityThresholdValue, DateTime? analyzeAfter, string analyzeAfterRelDate)
        {
            // The rules collection returned by the holder is passed back unchanged, and every
            // filter argument is forwarded in its original order.
            return StaticHolder26.SharedInstance.Invoke(this, projectFileName, excludeViolations, excludeRules, excludeFiles, excludeProjects, includes, severityThresholdValue, analyzeAfter, analyzeAfterRelDate);
        }

        public void RunSilentUpdate(bool isQuiet)
        {
            InstanceHolder1394.DefaultInstance.Invoke(this, isQuiet);
        }

        private bool CheckLicense()
        {
            return InstanceHolder382.Shared.Invoke(this);
        }

        private bool IsIncluded(string fileName, string[] includes)
        {
            return SlotHolder045.DefaultInstance.Invoke(this, fileName, includes);
        }
    }
}
