/*
 * Base class for constructor rules. Each public Get method returns the existing comment text when
 * it is non-empty, and otherwise asks the rule to produce new text. The summary is produced by the
 * abstract DoGetSummaryTagText. Parameter text is handed to the first parameter rule in the
 * configuration that matches the parameter.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    [RuleCategory(RuleCategory.Constructor)]
    [Icon("Constructor.gif")]
    public abstract class ConstructorRule : MemberRule<ConstructorRuleArgs>
    {
        protected abstract string DoGetSummaryTagText(ConstructorRuleArgs args);

        public virtual string OnGetParamTagText(ConstructorRuleArgs args,
            int index)
        {
            // The index must be valid for args.Parameters, because it is used without a range
            // check.
            ParameterRuleArgs argsx = args.Parameters[index];
            ParameterRule rule = Configuration.ParameterRules.FindMatchingRule(argsx);
            if (rule == null)
            {
                // If no parameter rule matches, the configuration is treated as corrupted instead
                // of yielding empty text.
                throw new CorruptedConfigurationException("No default rule for parameters found.");
            }
            return rule.GetParamTagText(argsx);
        }

        public string GetSummaryTagText(ConstructorRuleArgs args)
        {
            // Existing summary text is returned as is, with no override lookup and no text
            // removal.
            if (args.ExistingSummaryTagText.Length > 0)
                return args.ExistingSummaryTagText;

            return DoGetSummaryTagText(args);
        }

        public string GetParamTagText(ConstructorRuleArgs args, int index)
        {
            string existingTagText = args.GetExistingParamTagText(index);
            if (existingTagText != null && existingTagText.Length > 0)
                return existingTagText;

            return OnGetParamTagText(args, index);
        }

        protected ConstructorRule()
        {
            GeneratedTags.Add("summary");
            GeneratedTags.Add("param");
            GeneratedTags.Add("exception");
            GeneratedTags.Add("author");
            GeneratedTags.Add("remarks");
        }
    }
}
