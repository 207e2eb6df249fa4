/*
 * Base class for struct rules. It inherits all of its tag-text logic from TypeRule.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    [RuleCategory(RuleCategory.Struct)]
    [Icon("Struct.gif")]
    public abstract class StructRule : TypeRule<StructRuleArgs>
    {
    }
}
