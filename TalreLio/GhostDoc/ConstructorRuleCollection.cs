/*
 * Ordered, typed list of constructor rules that passes the root tag name "Constructors" to its
 * base.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    public class ConstructorRuleCollection : RuleCollection<ConstructorRule, ConstructorRuleArgs>
    {
        public ConstructorRuleCollection(RuleConfiguration configuration)
            : base(configuration, "Constructors")
        {
        }
    }
}
