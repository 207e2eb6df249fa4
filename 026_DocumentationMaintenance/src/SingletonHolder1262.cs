using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for configuration.DelegateRules.
    /// </summary>
    internal static class SingletonHolder1262
    {
        public static DelegateRuleCollection GetDelegateRules(RuleConfiguration configuration)
        {
            return configuration.DelegateRules;
        }
    }
}
