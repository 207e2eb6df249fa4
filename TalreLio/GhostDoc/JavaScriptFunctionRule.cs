/*
 * Base class for JavaScript function rules, which take method arguments and use the method icon.
 * The summary comes from non-empty existing text, after RemoveWhenImplementedText is applied.
 * Failing that, it comes from a summary override keyed by the function's actual name, and finally
 * from the abstract DoGetSummaryTagText. Returns, parameter and type-parameter text keep non-empty
 * existing text and otherwise call their On hooks. Parameter text is delegated to the matching
 * parameter rule. Type-parameter text is derived from the parameter's name.
 */
using TalreLio.LorvoLor;

namespace TalreLio.GhostDoc
{
    [RuleCategory(RuleCategory.JavaScriptFunction)]
    [Icon("Method.gif")]
    public abstract class JavaScriptFunctionRule : MemberRule<MethodRuleArgs>
    {
        protected abstract string DoGetSummaryTagText(MethodRuleArgs args);

        protected virtual string OnGetReturnsTagText(MethodRuleArgs args)
        {
            // Empty by default, so no returns text is generated unless a subclass overrides this.
            return string.Empty;
        }

        protected virtual string OnGetParamTagText(MethodRuleArgs args,
            int index)
        {
            ParameterRuleArgs argsx = args.Parameters[index];
            ParameterRule rule = Configuration.ParameterRules.FindMatchingRule(argsx);
            if (rule == null)
            {
                // If no parameter rule matches this parameter, the configuration counts as
                // corrupted.
                throw new CorruptedConfigurationException("No default rule for parameters found.");
            }
            return rule.GetParamTagText(argsx);
        }

        protected virtual string OnGetTypeParamTagText(MethodRuleArgs args,
            int index)
        {
            string name = args.TypeParameterNames[index];
            // A one-character name such as "T" gets no generated text, because nothing would
            // remain after the first character is removed.
            if (name.Length == 1)
                return string.Empty;

            // The first character is dropped before the rest goes to Words. For "TKey", Words
            // receives "Key", and the result is "The type of " followed by its TheAndAll text and
            // a period.
            Words words = new Words(Configuration, name.Substring(1));
            return "The type of " + words.TheAndAll + ".";
        }

        public string GetSummaryTagText(MethodRuleArgs args)
        {
            if (args.ExistingSummaryTagText.Length > 0)
            {
                return TextHelper.RemoveWhenImplementedText(
                    args.ExistingSummaryTagText);
            }

            // The override lookup is skipped when the function has no name or the arguments have
            // no configuration.
            if (args.MethodName != null &&
                args.Configuration != null &&
                args.Configuration.SummaryOverrides.IsSummaryOverride(
                args.MethodName.ActualName))
            {
                return args.Configuration.SummaryOverrides[
                    args.MethodName.ActualName];
            }

            return DoGetSummaryTagText(args);
        }

        public string GetReturnsTagText(MethodRuleArgs args)
        {
            if (args.ExistingReturnsTagText.Length > 0)
                return args.ExistingReturnsTagText;

            return OnGetReturnsTagText(args);
        }

        public string GetParamTagText(MethodRuleArgs args, int index)
        {
            string existingTagText = args.GetExistingParamTagText(index);
            if (existingTagText != null && existingTagText.Length > 0)
                return existingTagText;

            return OnGetParamTagText(args, index);
        }

        public string GetTypeParamTagText(MethodRuleArgs args, int index)
        {
            string existingTagText = args.GetExistingTypeParamTagText(index);
            // Null and empty existing text both count as absent here.
            if (!string.IsNullOrEmpty(existingTagText))
                return existingTagText;
            return OnGetTypeParamTagText(args, index);
        }

        protected JavaScriptFunctionRule()
        {
            GeneratedTags.Add("summary");
            GeneratedTags.Add("param");
            GeneratedTags.Add("returns");
            GeneratedTags.Add("author");
            GeneratedTags.Add("remarks");
        }
    }
}
