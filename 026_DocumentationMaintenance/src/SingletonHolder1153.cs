using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for rules.FindMatchingRule(args).
    /// </summary>
    internal static class SingletonHolder1153
    {
        public static NamespaceRule FindRule(NamespaceRuleCollection rules, NamespaceRuleArgs args)
        {
            return rules.FindMatchingRule(args);
        }
    }
}
