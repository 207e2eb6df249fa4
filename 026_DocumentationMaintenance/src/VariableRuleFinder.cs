using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for rules.FindMatchingRule(args).
    /// </summary>
    internal static class VariableRuleFinder
    {
        public static JavaScriptVariableRule FindVariableRule(JavaScriptVariableRuleCollection rules, FieldRuleArgs args)
        {
            return rules.FindMatchingRule(args);
        }
    }
}
