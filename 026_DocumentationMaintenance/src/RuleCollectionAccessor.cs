using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for configuration.NamespaceRules.
    /// </summary>
    internal static class RuleCollectionAccessor
    {
        public static NamespaceRuleCollection GetNamespaceRules(RuleConfiguration configuration)
        {
            return configuration.NamespaceRules;
        }
    }
}
