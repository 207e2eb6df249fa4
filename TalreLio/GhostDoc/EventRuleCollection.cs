/*
 * Ordered, typed list of event rules that passes the root tag name "Events" to its base.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    public class EventRuleCollection : RuleCollection<EventRule, EventRuleArgs>
    {
        public EventRuleCollection(RuleConfiguration configuration)
            : base(configuration, "Events")
        {
        }
    }
}
