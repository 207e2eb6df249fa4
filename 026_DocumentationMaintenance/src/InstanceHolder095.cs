using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for rules.FindMatchingRule(args).
    /// </summary>
    internal static class InstanceHolder095
    {
        public static TypeScriptEnumRule Invoke(TypeScriptEnumRuleCollection rules, EnumRuleArgs args)
        {
            return rules.FindMatchingRule(args);
        }
    }
}
