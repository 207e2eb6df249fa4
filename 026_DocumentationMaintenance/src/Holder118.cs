using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for rules.FindMatchingRule(args).
    /// </summary>
    internal static class Holder118
    {
        public static DelegateRule GetRule(DelegateRuleCollection rules, DelegateRuleArgs args)
        {
            return rules.FindMatchingRule(args);
        }
    }
}
