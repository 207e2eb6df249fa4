using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for configuration.EventRules.
    /// </summary>
    internal static class SingletonHolder0324
    {
        public static EventRuleCollection Invoke(RuleConfiguration configuration)
        {
            return configuration.EventRules;
        }
    }
}
