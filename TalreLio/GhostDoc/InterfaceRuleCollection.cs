using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    public class InterfaceRuleCollection : RuleCollection<InterfaceRule, InterfaceRuleArgs>
    {
        /// <summary>
        /// "Interfaces" is the root tag name passed to the base collection.
        /// </summary>
        public InterfaceRuleCollection(RuleConfiguration configuration)
            : base(configuration, "Interfaces")
        {
        }
    }
}
