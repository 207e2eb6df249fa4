/*
 * Declares the abstract base for TypeScript interface documentation rules, which adds nothing to
 * TypeRule, and a typed collection of those rules built from a configuration and a fixed
 * collection name.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc {
	[RuleCategory(RuleCategory.TypeScriptInterface)]
	[Icon("Interface.gif")]
	public abstract class TypeScriptInterfaceRule : TypeRule<InterfaceRuleArgs> {
		protected TypeScriptInterfaceRule() { }
	}// class TypeScriptInterfaceRule

	public class TypeScriptInterfaceRuleCollection : RuleCollection<TypeScriptInterfaceRule, InterfaceRuleArgs> {
		public TypeScriptInterfaceRuleCollection(RuleConfiguration configuration)
			: base(configuration, "TypScriptInterfaces") { }
	}// class TypeScriptInterfaceRuleCollection
}// namespace
