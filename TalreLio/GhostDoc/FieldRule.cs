/*
 * Base class for field rules, which produce summary text only. The text comes first from the
 * existing comment, after RemoveWhenImplementedText is applied. Next comes a summary override
 * keyed by the field's actual name. Last comes the subclass's DoGetSummaryTagText.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    [RuleCategory(RuleCategory.Field)]
    [Icon("Field.gif")]
    public abstract class FieldRule : MemberRule<FieldRuleArgs>
    {
        protected abstract string DoGetSummaryTagText(FieldRuleArgs args);

        public string GetSummaryTagText(FieldRuleArgs args)
        {
            if (args.ExistingSummaryTagText.Length > 0)
            {
                return TextHelper.RemoveWhenImplementedText(
                    args.ExistingSummaryTagText);
            }

            // A field with no name, or arguments with no configuration, skips the override table
            // and goes straight to DoGetSummaryTagText.
            if (args.FieldName != null &&
                args.Configuration != null &&
                args.Configuration.SummaryOverrides.IsSummaryOverride(
                args.FieldName.ActualName))
            {
                return args.Configuration.SummaryOverrides[
                    args.FieldName.ActualName];
            }

            return DoGetSummaryTagText(args);
        }

        protected FieldRule()
        {
            GeneratedTags.Add("summary");
            GeneratedTags.Add("author");
            GeneratedTags.Add("remarks");
        }
    }
}
