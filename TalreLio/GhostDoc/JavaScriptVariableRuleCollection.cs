/*
 * Ordered, typed list of JavaScript variable rules that uses field arguments and the root tag name
 * "JavaScriptVariables".
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    public class JavaScriptVariableRuleCollection : RuleCollection<JavaScriptVariableRule, FieldRuleArgs>
    {
        public JavaScriptVariableRuleCollection(RuleConfiguration configuration)
            : base(configuration, "JavaScriptVariables")
        {
        }
    }
}
