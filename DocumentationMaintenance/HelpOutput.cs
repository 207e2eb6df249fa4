using TalreLio.Core.Services;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The help build's notes to the user in the Output window.
    /// </summary>
    internal static class HelpOutput
    {
        public static void PromptOutputString(string message)
        {
            OutputViewService output = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
            output.AddRow(message + "\n");
            output.Activate();
        }
    }
}
