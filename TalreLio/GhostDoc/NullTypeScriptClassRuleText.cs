/*
 * Declares the abstract base for TypeScript class documentation rules, which adds nothing to
 * TypeRule, and a typed collection of those rules built from a configuration and a fixed
 * collection name.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc {

	[RuleCategory(RuleCategory.TypeScriptClass)]
	[Icon("Class.gif")]
	public abstract class TypeScriptClassRule : TypeRule<ClassRuleArgs> {
		protected TypeScriptClassRule() { }
	}// class TypeScriptClassRule

	public class TypeScriptClassRuleCollection : RuleCollection<TypeScriptClassRule, ClassRuleArgs> {
		public TypeScriptClassRuleCollection(RuleConfiguration configuration)
			: base(configuration, "TypScriptClasses") { }
	}// class TypeScriptClassRuleCollection
}// namespace
