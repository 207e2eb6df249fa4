/*
 * Provides the abstract base for TypeScript member variable documentation rules, which produce
 * summary, author and remarks tags, and a typed collection of them. The summary is chosen in
 * order: existing text stripped of a leading "When implemented" phrase, then a configured summary
 * override for the field name, then generated text.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc {
	[RuleCategory(RuleCategory.TypeScriptMemberVariable)]
	[Icon("Field.gif")]
	public abstract class TypeScriptMemberVariableRule : MemberRule<FieldRuleArgs> {
		protected TypeScriptMemberVariableRule()
			: base() {
			this.GeneratedTags.Add("summary");
			this.GeneratedTags.Add("author");
			this.GeneratedTags.Add("remarks");

		}// ctr
		protected abstract string DoGetSummaryTagText(FieldRuleArgs args);

		#region ITypeScriptMemberVariableRule Members
		public string GetSummaryTagText(FieldRuleArgs args) {
			if (args.ExistingSummaryTagText.Length > 0) {
				return TextHelper.RemoveWhenImplementedText(args.ExistingSummaryTagText);
			}
			// The override lookup is keyed by the field's ActualName and is skipped when the name
			// or configuration is null.
			if (args.FieldName != null && args.Configuration != null
				&& args.Configuration.SummaryOverrides.IsSummaryOverride(args.FieldName.ActualName)) {
				return args.Configuration.SummaryOverrides[args.FieldName.ActualName];
			}
			return DoGetSummaryTagText(args);
		}
		#endregion
	}// class TypeScriptMemberVariableRule

	public class TypeScriptMemberVariableRuleCollection : RuleCollection<TypeScriptMemberVariableRule, FieldRuleArgs> {
		public TypeScriptMemberVariableRuleCollection(RuleConfiguration configuration)
			: base(configuration, "TypeScriptMemberVariables") { }
	}// class TypeScriptMemberVariableRuleCollection
}// namespace
