using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for configuration.FileRules.
    /// </summary>
    internal static class SingletonHolder0702
    {
        public static FileRuleCollection GetFileRules(RuleConfiguration configuration)
        {
            return configuration.FileRules;
        }
    }
}
