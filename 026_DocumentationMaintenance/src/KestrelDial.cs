using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for configuration.TypeScriptVariableRules.
    /// </summary>
    internal static class KestrelDial
    {
        public static TypeScriptVariableRuleCollection Invoke(RuleConfiguration configuration)
        {
            return configuration.TypeScriptVariableRules;
        }
    }
}
