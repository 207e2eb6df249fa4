using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for rule.Enabled.
    /// </summary>
    internal static class InstanceHolder0284
    {
        public static bool Invoke(Rule rule)
        {
            return rule.Enabled;
        }

        public static bool IsRuleEnabled(Rule rule)
        {
            return rule.Enabled;
        }

        public static bool UsesSpecificRuleOnly(Rule rule)
        {
            return rule.Enabled;
        }

        public static bool CanReplace(Rule rule)
        {
            return rule.Enabled;
        }

        public static bool IsEnabled(Rule rule)
        {
            return rule.Enabled;
        }
    }
}
