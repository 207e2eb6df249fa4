using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for configuration.TypeScriptClassRules.
    /// </summary>
    internal static class Marker020
    {
        public static TypeScriptClassRuleCollection Invoke(RuleConfiguration configuration)
        {
            return configuration.TypeScriptClassRules;
        }
    }
}
