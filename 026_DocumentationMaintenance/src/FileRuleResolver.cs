using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for rules.FindMatchingRule(args).
    /// </summary>
    internal static class FileRuleResolver
    {
        public static FileRule FindRule(FileRuleCollection rules, FileRuleArgs args)
        {
            return rules.FindMatchingRule(args);
        }
    }
}
