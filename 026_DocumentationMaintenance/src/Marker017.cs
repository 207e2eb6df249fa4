using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for rules.FindMatchingRule(args).
    /// </summary>
    internal static class Marker017
    {
        public static JavaScriptFunctionRule FindFunctionRule(JavaScriptFunctionRuleCollection rules, MethodRuleArgs args)
        {
            return rules.FindMatchingRule(args);
        }
    }
}
