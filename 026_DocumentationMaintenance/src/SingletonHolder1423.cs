using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for rules.FindMatchingRule(args).
    /// </summary>
    internal static class SingletonHolder1423
    {
        public static EventRule Invoke(EventRuleCollection rules, EventRuleArgs args)
        {
            return rules.FindMatchingRule(args);
        }
    }
}
