using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for configuration.JavaScriptFunctionRules.
    /// </summary>
    internal static class FunctionRuleSetReader
    {
        public static JavaScriptFunctionRuleCollection GetFunctionRules(RuleConfiguration configuration)
        {
            return configuration.JavaScriptFunctionRules;
        }
    }
}
