using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for rules.FindMatchingRule(args).
    /// </summary>
    internal static class Marker066
    {
        public static TypeScriptVariableRule Invoke(TypeScriptVariableRuleCollection rules, FieldRuleArgs args)
        {
            return rules.FindMatchingRule(args);
        }
    }
}
