/*
 * Base class for class rules. It inherits all of its tag-text logic from TypeRule unchanged.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    [RuleCategory(RuleCategory.Class)]
    [Icon("Class.gif")]
    public abstract class ClassRule : TypeRule<ClassRuleArgs>
    {
    }
}
