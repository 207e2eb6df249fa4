/*
 * Shared base for class, struct, enum, interface and delegate rules. It produces summary, author,
 * remarks and type-parameter text. Each Get method returns non-empty existing text unchanged and
 * otherwise calls a hook. Only the summary hook is abstract: author and remarks default to empty,
 * and type-parameter text is derived from the parameter's name.
 */
using TalreLio.LorvoLor;
using System;

namespace TalreLio.GhostDoc
{
    public abstract class TypeRule<TRuleArgs> : Rule<TRuleArgs>
        where TRuleArgs : TypeRuleArgs
    {
        protected abstract string DoGetSummaryTagText(TRuleArgs args);

        protected virtual string DoGetAuthorTagText(TRuleArgs args)
        {
            return string.Empty;
        }

        protected virtual string DoGetRemarksTagText(TRuleArgs args)
        {
            return string.Empty;
        }

        protected virtual string OnGetTypeParamTagText(TRuleArgs args,
            int index)
        {
            string name = args.TypeParameterNames[index];
            // A one-character name such as "T" gets no generated text, because nothing is left
            // once the first character is removed.
            if (name.Length == 1)
                return string.Empty;

            // For "TValue", Words receives "Value", and the result is "The type of " followed by
            // its TheAndAll text and a period.
            Words words = new Words(Configuration, name.Substring(1));
            return "The type of " + words.TheAndAll + ".";
        }

        public override Type RuleArgsType
        {
            get { return typeof(TRuleArgs); }
        }

        public string GetSummaryTagText(TRuleArgs args)
        {
            // The summary is taken as is, with no override lookup and no
            // RemoveWhenImplementedText.
            if (args.ExistingSummaryTagText.Length > 0)
                return args.ExistingSummaryTagText;

            return DoGetSummaryTagText(args);
        }

        public string GetAuthorTagText(TRuleArgs args)
        {
            if (args.ExistingAuthorTagText.Length > 0)
                return args.ExistingAuthorTagText;

            return DoGetAuthorTagText(args);
        }

        public string GetRemarksTagText(TRuleArgs args)
        {
            if (args.ExistingRemarksTagText.Length > 0)
                return args.ExistingRemarksTagText;

            return DoGetRemarksTagText(args);
        }

        public string GetTypeParamTagText(TRuleArgs args, int index)
        {
            string existingTagText = args.GetExistingTypeParamTagText(index);
            // Null and empty existing text are both treated as absent, so generation runs for
            // either.
            if (!string.IsNullOrEmpty(existingTagText))
                return existingTagText;
            return OnGetTypeParamTagText(args, index);
        }

        protected TypeRule()
        {
            GeneratedTags.Add("summary");
            GeneratedTags.Add("typeparam");
            GeneratedTags.Add("author");
            GeneratedTags.Add("remarks");
        }
    }
}
