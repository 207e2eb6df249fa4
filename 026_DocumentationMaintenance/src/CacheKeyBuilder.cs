using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for rules.FindMatchingRule(args).
    /// </summary>
    internal static class CacheKeyBuilder
    {
        public static TypeScriptClassRule Invoke(TypeScriptClassRuleCollection rules, ClassRuleArgs args)
        {
            return rules.FindMatchingRule(args);
        }
    }
}
