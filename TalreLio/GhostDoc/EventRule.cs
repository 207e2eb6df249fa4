/*
 * Base class for event rules. The summary is resolved in three steps. First comes the existing
 * summary, after TextHelper.RemoveWhenImplementedText is applied to it. Next comes a configured
 * summary override keyed by the event's actual name. Only after both does the subclass's generated
 * text apply. Parameter text uses the same keep-existing-or-generate pattern, with generation
 * handed to the matching parameter rule.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    [RuleCategory(RuleCategory.Event)]
    [Icon("Event.gif")]
    public abstract class EventRule : MemberRule<EventRuleArgs>
    {
        protected abstract string DoGetSummaryTagText(EventRuleArgs args);

        public string GetSummaryTagText(EventRuleArgs args)
        {
            if (args.ExistingSummaryTagText.Length > 0)
            {
                return TextHelper.RemoveWhenImplementedText(
                    args.ExistingSummaryTagText);
            }

            // Every check in this condition must hold. If the event name or the configuration is
            // missing, the override lookup is skipped and generation runs.
            if (args.EventName != null &&
                args.Configuration != null &&
                args.Configuration.SummaryOverrides.IsSummaryOverride(
                args.EventName.ActualName))
            {
                // Indexed by the same ActualName key that IsSummaryOverride has just confirmed is
                // present.
                return args.Configuration.SummaryOverrides[
                    args.EventName.ActualName];
            }

            return DoGetSummaryTagText(args);
        }

        public string GetParamTagText(EventRuleArgs args, int index)
        {
            string existingTagText = args.GetExistingParamTagText(index);
            if (existingTagText != null && existingTagText.Length > 0)
                return existingTagText;

            return OnGetParamTagText(args, index);
        }

        protected virtual string OnGetParamTagText(EventRuleArgs args, int index)
        {
            ParameterRuleArgs argsx = args.Parameters[index];
            ParameterRule rule = Configuration.ParameterRules.FindMatchingRule(
                argsx);
            if (rule == null)
            {
                // A configuration with no parameter rule for this parameter is treated as
                // corrupted, not as empty text.
                throw new CorruptedConfigurationException(
                    "No default rule for parameters found.");
            }
            return rule.GetParamTagText(argsx);
        }

        protected EventRule()
        {
            GeneratedTags.Add("summary");
            GeneratedTags.Add("exception");
            GeneratedTags.Add("author");
            GeneratedTags.Add("remarks");
        }
    }
}
