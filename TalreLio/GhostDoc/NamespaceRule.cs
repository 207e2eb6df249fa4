/*
 * Base class for namespace rules, derived directly from Rule, not from TypeRule. It produces
 * summary, author and remarks text. Each Get method returns non-empty existing text unchanged and
 * otherwise calls its hook. Only the summary hook is abstract; the author and remarks hooks return
 * empty unless overridden.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    [RuleCategory(RuleCategory.Namespace)]
    [Icon("Namespace.gif")]
    public abstract class NamespaceRule : Rule<NamespaceRuleArgs>
    {
        protected abstract string DoGetSummaryTagText(NamespaceRuleArgs args);

        protected virtual string DoGetAuthorTagText(NamespaceRuleArgs args)
        {
            // Empty means no author text is generated for a namespace by default.
            return string.Empty;
        }

        protected virtual string DoGetRemarksTagText(NamespaceRuleArgs args)
        {
            return string.Empty;
        }

        public string GetSummaryTagText(NamespaceRuleArgs args)
        {
            // Existing text is returned without RemoveWhenImplementedText or any override lookup.
            if (args.ExistingSummaryTagText.Length > 0)
                return args.ExistingSummaryTagText;

            return DoGetSummaryTagText(args);
        }

        public string GetAuthorTagText(NamespaceRuleArgs args)
        {
            if (args.ExistingAuthorTagText.Length > 0)
                return args.ExistingAuthorTagText;

            return DoGetAuthorTagText(args);
        }

        public string GetRemarksTagText(NamespaceRuleArgs args)
        {
            if (args.ExistingRemarksTagText.Length > 0)
                return args.ExistingRemarksTagText;

            return DoGetRemarksTagText(args);
        }

        protected NamespaceRule()
        {
            GeneratedTags.Add("summary");
            GeneratedTags.Add("author");
            GeneratedTags.Add("remarks");
        }
    }
}
