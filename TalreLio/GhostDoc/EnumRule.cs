/*
 * Base class for enum rules. It inherits all of its tag-text logic from TypeRule.
 */
using TalreLio.LorvoLor;
using System;

namespace TalreLio.GhostDoc
{
    [RuleCategory(RuleCategory.Enum)]
    [Icon("Enum.gif")]
    public abstract class EnumRule : TypeRule<EnumRuleArgs>
    {
    }
}
