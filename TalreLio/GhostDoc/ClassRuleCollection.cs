/*
 * Ordered, typed list of class rules that passes the root tag name "Classes" to its base.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    public class ClassRuleCollection : RuleCollection<ClassRule, ClassRuleArgs>
    {
        public ClassRuleCollection(RuleConfiguration configuration)
            : base(configuration, "Classes")
        {
        }
    }
}
