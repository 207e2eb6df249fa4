/*
 * Ordered, typed list of namespace rules that passes the root tag name "Namespaces" to its base.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    public class NamespaceRuleCollection : RuleCollection<NamespaceRule, NamespaceRuleArgs>
    {
        public NamespaceRuleCollection(RuleConfiguration configuration)
            : base(configuration, "Namespaces")
        {
        }
    }
}
