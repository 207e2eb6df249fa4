using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for file.Configuration = configuration.
    /// </summary>
    internal static class SelfInstanceHolder009
    {
        public static void Apply(RuleConfigurationFile file, RuleConfiguration configuration)
        {
            file.Configuration = configuration;
        }
    }
}
