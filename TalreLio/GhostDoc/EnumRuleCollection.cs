/*
 * Ordered, typed list of enum rules that uses the root tag name "Enums".
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    public class EnumRuleCollection : RuleCollection<EnumRule, EnumRuleArgs>
    {
        public EnumRuleCollection(RuleConfiguration configuration)
            : base(configuration, "Enums")
        {
        }
    }
}
