/*
 * Ordered, typed list of delegate rules that passes the root tag name "Delegates" to its base.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    public class DelegateRuleCollection : RuleCollection<DelegateRule, DelegateRuleArgs>
    {
        public DelegateRuleCollection(RuleConfiguration configuration)
            : base(configuration, "Delegates")
        {
        }
    }
}
