using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for configuration.EnumRules.
    /// </summary>
    internal static class Marker047
    {
        public static EnumRuleCollection GetEnumRules(RuleConfiguration configuration)
        {
            return configuration.EnumRules;
        }
    }
}
