using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for configuration.TypeScriptEnumRules.
    /// </summary>
    internal static class EnumRulesLookup
    {
        public static TypeScriptEnumRuleCollection Invoke(RuleConfiguration configuration)
        {
            return configuration.TypeScriptEnumRules;
        }
    }
}
