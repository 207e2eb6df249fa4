/*
 * Provides the abstract base for TypeScript variable documentation rules, which produce summary,
 * author and remarks tags, and a typed collection of them. The summary is chosen in order:
 * existing text stripped of a leading "When implemented" phrase, then a configured override for
 * the field name, then generated text.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc {
	[RuleCategory(RuleCategory.TypeScriptVariable)]
	[Icon("Field.gif")]
	public abstract class TypeScriptVariableRule : MemberRule<FieldRuleArgs> {
		protected TypeScriptVariableRule()
			: base()
		{
			this.GeneratedTags.Add("summary");
			this.GeneratedTags.Add("author");
			this.GeneratedTags.Add("remarks");

		}// ctr
		protected abstract string DoGetSummaryTagText(FieldRuleArgs args);

		#region ITypeScriptVariableRule Members
		public string GetSummaryTagText(FieldRuleArgs args) {
			if (args.ExistingSummaryTagText.Length > 0) {
				return TextHelper.RemoveWhenImplementedText(args.ExistingSummaryTagText);
			}
			// The override is looked up by FieldName.ActualName and skipped when either the name
			// or the configuration is null.
			if (args.FieldName != null && args.Configuration != null
				&& args.Configuration.SummaryOverrides.IsSummaryOverride(args.FieldName.ActualName)) {
				return args.Configuration.SummaryOverrides[args.FieldName.ActualName];
			}
			return DoGetSummaryTagText(args);
		}
		#endregion
	}// class TypeScriptVariableRule

	public class TypeScriptVariableRuleCollection : RuleCollection<TypeScriptVariableRule, FieldRuleArgs> {
		public TypeScriptVariableRuleCollection(RuleConfiguration configuration)
            : base(configuration, "TypeScriptVariables") { }
	}// class TypeScriptVariableRuleCollection
}// namespace
