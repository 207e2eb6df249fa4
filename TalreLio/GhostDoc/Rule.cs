/*
 * Generic layer over the non-generic Rule that fixes the argument type. RuleArgsType reports
 * TRuleArgs, and Match forwards to the subclass's DoMatch, which decides whether the rule applies.
 */
using TalreLio.LorvoLor;
using System;

namespace TalreLio.GhostDoc
{
    public abstract class Rule<TRuleArgs> : Rule
        where TRuleArgs : RuleArgs
    {
        public override Type RuleArgsType
        {
            get { return typeof(TRuleArgs); }
        }

        public bool Match(TRuleArgs args)
        {
            return DoMatch(args);
        }

        protected abstract bool DoMatch(TRuleArgs args);

        protected Rule()
        {
        }
    }
}
