using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for configuration.TypeScriptInterfaceRules.
    /// </summary>
    internal static class StaticHolder40
    {
        public static TypeScriptInterfaceRuleCollection Invoke(RuleConfiguration configuration)
        {
            return configuration.TypeScriptInterfaceRules;
        }
    }
}
