/*
 * Declares the abstract base for TypeScript enum documentation rules, which adds nothing to
 * TypeRule, and a typed collection of those rules built from a configuration and a fixed
 * collection name.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc {
	[RuleCategory(RuleCategory.TypeScriptEnum)]
	[Icon("Enum.gif")]
	public abstract class TypeScriptEnumRule : TypeRule<EnumRuleArgs> {
		protected TypeScriptEnumRule() { }
	}// class TypeScriptEnumRule

	public class TypeScriptEnumRuleCollection : RuleCollection<TypeScriptEnumRule, EnumRuleArgs> {
		public TypeScriptEnumRuleCollection(RuleConfiguration configuration)
			: base(configuration, "TypScriptEnums") { }
	}// class TypeScriptEnumRuleCollection
}// namespace
