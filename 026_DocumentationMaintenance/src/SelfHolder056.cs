using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for configuration.JavaScriptVarialbeRules.
    /// </summary>
    internal static class SelfHolder056
    {
        public static JavaScriptVariableRuleCollection GetVariableRules(RuleConfiguration configuration)
        {
            return configuration.JavaScriptVarialbeRules;
        }
    }
}
