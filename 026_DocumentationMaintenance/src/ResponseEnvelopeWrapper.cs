using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for configurationFile.Configuration.
    /// </summary>
    internal static class ResponseEnvelopeWrapper
    {
        public static RuleConfiguration Load(RuleConfigurationFile configurationFile)
        {
            return configurationFile.Configuration;
        }
    }
}
