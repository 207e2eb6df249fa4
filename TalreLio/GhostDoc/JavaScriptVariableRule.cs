/*
 * Base class for JavaScript variable rules. They reuse field arguments and the field icon and
 * produce summary text only. Existing text wins, after RemoveWhenImplementedText is applied. Next
 * comes a summary override keyed by the variable's actual name, and last the subclass's
 * DoGetSummaryTagText.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    [RuleCategory(RuleCategory.JavaScriptVariable)]
    [Icon("Field.gif")]
    public abstract class JavaScriptVariableRule : MemberRule<FieldRuleArgs>
    {
        protected abstract string DoGetSummaryTagText(FieldRuleArgs args);

        public string GetSummaryTagText(FieldRuleArgs args)
        {
            if (args.ExistingSummaryTagText.Length > 0)
            {
                return TextHelper.RemoveWhenImplementedText(args.ExistingSummaryTagText);
            }

            // A missing field name or configuration skips the override lookup entirely.
            if (args.FieldName != null &&
                args.Configuration != null &&
                args.Configuration.SummaryOverrides.IsSummaryOverride(args.FieldName.ActualName))
            {
                return args.Configuration.SummaryOverrides[args.FieldName.ActualName];
            }

            return DoGetSummaryTagText(args);
        }

        protected JavaScriptVariableRule()
        {
            GeneratedTags.Add("summary");
            GeneratedTags.Add("author");
            GeneratedTags.Add("remarks");
        }
    }
}
