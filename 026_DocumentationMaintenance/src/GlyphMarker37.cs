using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for rules.FindMatchingRule(args).
    /// </summary>
    internal static class GlyphMarker37
    {
        public static EnumRule GetRule(EnumRuleCollection rules, EnumRuleArgs args)
        {
            return rules.FindMatchingRule(args);
        }
    }
}
