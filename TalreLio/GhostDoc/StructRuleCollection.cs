/*
 * Ordered, typed list of struct rules that passes the root tag name "Structs" to its base.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    public class StructRuleCollection : RuleCollection<StructRule, StructRuleArgs>
    {
        public StructRuleCollection(RuleConfiguration configuration)
            : base(configuration, "Structs")
        {
        }
    }
}
