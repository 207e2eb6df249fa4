/*
 * Ordered, typed list of field rules that passes the root tag name "Fields" to its base.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    public class FieldRuleCollection : RuleCollection<FieldRule, FieldRuleArgs>
    {
        public FieldRuleCollection(RuleConfiguration configuration)
            : base(configuration, "Fields")
        {
        }
    }
}
