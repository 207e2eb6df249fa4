using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for rules.FindMatchingRule(args).
    /// </summary>
    internal static class SelfInstanceHolder082
    {
        public static TypeScriptInterfaceRule Invoke(TypeScriptInterfaceRuleCollection rules, InterfaceRuleArgs args)
        {
            return rules.FindMatchingRule(args);
        }
    }
}
