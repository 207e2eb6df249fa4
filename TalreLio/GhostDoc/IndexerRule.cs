/*
 * Base class for indexer rules, covering summary, value, returns and parameter text. Each Get
 * method returns non-empty existing text and otherwise calls a hook. The summary and value hooks
 * are abstract, the returns hook defaults to empty, and parameter text comes from the first
 * matching parameter rule. Only the existing summary passes through RemoveWhenImplementedText.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    [RuleCategory(RuleCategory.Indexer)]
    [Icon("Indexer.gif")]
    public abstract class IndexerRule : MemberRule<IndexerRuleArgs>
    {
        protected abstract string DoGetSummaryTagText(IndexerRuleArgs args);

        protected abstract string DoGetValueTagText(IndexerRuleArgs args);

        public string GetSummaryTagText(IndexerRuleArgs args)
        {
            // Unlike the field, event and method rules, this path does no summary override lookup.
            if (args.ExistingSummaryTagText.Length > 0)
                return TextHelper.RemoveWhenImplementedText(args.ExistingSummaryTagText);

            return DoGetSummaryTagText(args);
        }

        public string GetReturnsTagText(IndexerRuleArgs args)
        {
            if (args.ExistingReturnsTagText.Length > 0)
                return args.ExistingReturnsTagText;

            return OnGetReturnsTagText(args);
        }

        public string GetValueTagText(IndexerRuleArgs args)
        {
            if (args.ExistingValueTagText.Length > 0)
                return args.ExistingValueTagText;

            return DoGetValueTagText(args);
        }

        protected virtual string OnGetReturnsTagText(IndexerRuleArgs args)
        {
            // Empty means no returns text is generated unless a subclass overrides this.
            return string.Empty;
        }

        public string GetParamTagText(IndexerRuleArgs args, int index)
        {
            string existingTagText = args.GetExistingParamTagText(index);
            // Null and empty existing text are both treated as absent.
            if (existingTagText != null && existingTagText.Length > 0)
                return existingTagText;

            return OnGetParamTagText(args, index);
        }

        protected virtual string OnGetParamTagText(IndexerRuleArgs args,
            int index)
        {
            // The index must be valid for args.Parameters, because it is used without a range
            // check.
            ParameterRuleArgs argsx = args.Parameters[index];
            ParameterRule rule = Configuration.ParameterRules.FindMatchingRule(argsx);
            if (rule == null)
            {
                // A missing parameter rule is reported as a corrupted configuration instead of
                // producing empty text.
                throw new CorruptedConfigurationException("No default rule for parameters found.");
            }
            return rule.GetParamTagText(argsx);
        }

        protected IndexerRule()
        {
            GeneratedTags.Add("summary");
            GeneratedTags.Add("param");
            GeneratedTags.Add("value");
            GeneratedTags.Add("exception");
            GeneratedTags.Add("returns");
            GeneratedTags.Add("author");
            GeneratedTags.Add("remarks");
        }
    }
}
