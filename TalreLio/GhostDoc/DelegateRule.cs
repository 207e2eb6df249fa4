/*
 * Base class for delegate rules. It adds returns and parameter text to the summary, typeparam,
 * author and remarks handling it inherits from TypeRule. Each Get method keeps non-empty existing
 * text and only otherwise calls its On hook. Parameter text comes from the first matching rule in
 * the configuration's parameter rules, and an exception is thrown when none matches.
 */
using TalreLio.LorvoLor;
using System;

namespace TalreLio.GhostDoc
{
    [RuleCategory(RuleCategory.Delegate)]
    [Icon("Delegate.gif")]
    public abstract class DelegateRule : TypeRule<DelegateRuleArgs>
    {
        protected virtual string OnGetReturnsTagText(DelegateRuleArgs args)
        {
            // Returns empty by default, so a delegate gets no generated returns text unless a
            // subclass overrides this.
            return string.Empty;
        }

        protected virtual string OnGetParamTagText(DelegateRuleArgs args,
            int index)
        {
            ParameterRuleArgs argsx = args.Parameters[index];
            ParameterRule rule = Configuration.ParameterRules.FindMatchingRule(argsx);
            if (rule == null)
            {
                throw new CorruptedConfigurationException("No default rule for parameters found.");
            }
            return rule.GetParamTagText(argsx);
        }

        public string GetReturnsTagText(DelegateRuleArgs args)
        {
            if (args.ExistingReturnsTagText.Length > 0)
                return args.ExistingReturnsTagText;

            return OnGetReturnsTagText(args);
        }

        public string GetParamTagText(DelegateRuleArgs args, int index)
        {
            // Existing param text that is null is treated the same as empty text, and both fall
            // through to generation.
            string existingTagText = args.GetExistingParamTagText(index);
            if (existingTagText != null && existingTagText.Length > 0)
                return existingTagText;

            return OnGetParamTagText(args, index);
        }

        protected DelegateRule()
        {
            GeneratedTags.Add("summary");
            GeneratedTags.Add("param");
            GeneratedTags.Add("typeparam");
            GeneratedTags.Add("returns");
            GeneratedTags.Add("author");
            GeneratedTags.Add("remarks");
        }
    }
}
