using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    /// <summary>
    /// Base for interface rules; its tag logic comes from TypeRule.
    /// </summary>
    [RuleCategory(RuleCategory.Interface)]
    [Icon("Interface.gif")]
    public abstract class InterfaceRule : TypeRule<InterfaceRuleArgs>
    {
    }
}
