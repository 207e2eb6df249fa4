/*
 * Provides the abstract base for TypeScript constructor documentation rules and a typed collection
 * of them. Each public Get method returns text already in the args when it is non-empty, and only
 * otherwise generates text. The summary comes from the abstract DoGetSummaryTagText, and each
 * parameter comes from the first matching rule in the configuration's parameter rules.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc {
	[RuleCategory(RuleCategory.TypeScriptConstructor)]
	[Icon("Constructor.gif")]
	public abstract class TypeScriptConstructorRule : MemberRule<ConstructorRuleArgs> {
		/// <summary>
		/// Every subclass starts with this same list of tags that this rule kind produces.
		/// </summary>
		protected TypeScriptConstructorRule()
			: base() {
			this.GeneratedTags.Add("summary");
			this.GeneratedTags.Add("param");
			this.GeneratedTags.Add("exception");
			this.GeneratedTags.Add("author");
			this.GeneratedTags.Add("remarks");
		}// cts


		protected abstract string DoGetSummaryTagText(ConstructorRuleArgs args);

		/// <summary>
		/// The CorruptedConfigurationException signals that no parameter rule, not even a default
		/// one, matched the parameter at this index.
		/// </summary>
		public virtual string OnGetParamTagText(ConstructorRuleArgs args, int index) {
			ParameterRuleArgs parameter = args.Parameters[index];
			ParameterRule rule = this.Configuration.ParameterRules.FindMatchingRule(parameter);
			if (rule == null) {
				throw new CorruptedConfigurationException("No default rule for parameters found.");
			}
			return rule.GetParamTagText(parameter);
		}// string OnGetParamTagText(ConstructorRuleArgs, int)

		#region ITypeScriptConstructorRule Members
		public string GetSummaryTagText(ConstructorRuleArgs args) {
			if (args.ExistingSummaryTagText.Length > 0) {
				return args.ExistingSummaryTagText;
			}
			return this.DoGetSummaryTagText(args);
		}// GetSummaryTagText(ConstructorRuleArgs)

		/// <summary>
		/// Existing parameter text may be null as well as empty, so both cases fall through to
		/// OnGetParamTagText.
		/// </summary>
		public string GetParamTagText(ConstructorRuleArgs args, int index) {
			string existingParamTagText = args.GetExistingParamTagText(index);
			if (existingParamTagText != null && existingParamTagText.Length > 0) {
				return existingParamTagText;
			}
			return this.OnGetParamTagText(args, index);
		}// GetParamTagText(ConstructorRuleArgs, int)
		#endregion
	}// class TypeScriptConstructorRule

	public class TypeScriptConstructorRuleCollection : RuleCollection<TypeScriptConstructorRule, ConstructorRuleArgs> {
		public TypeScriptConstructorRuleCollection(RuleConfiguration configuration)
			: base(configuration, "TypeScriptConstructors") { }
	}// class TypeScriptConstructorRuleCollection
}// namespace
