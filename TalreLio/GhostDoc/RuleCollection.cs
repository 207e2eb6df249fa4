/*
 * Typed layer over the non-generic RuleCollection that all the per-kind rule collections derive
 * from. The new members hide the base members and only cast to or forward as TRule. The
 * constructor passes the configuration and the root tag name straight to the base.
 * FindMatchingRule is how the rule classes choose a rule, for example for parameters.
 */
using TalreLio.LorvoLor;
using System;
using System.Collections;

namespace TalreLio.GhostDoc
{
    public class RuleCollection<TRule, TRuleArgs> : RuleCollection
        where TRule : Rule<TRuleArgs>
        where TRuleArgs : RuleArgs
    {
        new public void Add(TRule rule)
        {
            base.Add(rule);
        }

        new public TRule this[int index]
        {
            // The cast throws if the underlying list holds an element that is not a TRule.
            get { return (TRule)base[index]; }
            set { base[index] = value; }
        }

        new public bool Contains(TRule rule)
        {
            return base.Contains(rule);
        }

        new public void Insert(int index, TRule rule)
        {
            base.Insert(index, rule);
        }

        new public void Remove(TRule rule)
        {
            base.Remove(rule);
        }

        new public int IndexOf(TRule rule)
        {
            return base.IndexOf(rule);
        }

        /// <summary>
        /// Appends rules to the target without clearing it, so existing entries stay and duplicates
        /// can occur.
        /// </summary>
        public void CopyTo(RuleCollection<TRule, TRuleArgs> ruleCollection)
        {
            foreach (TRule rule in this)
            {
                ruleCollection.Add(rule);
            }
        }

        new public void CopyTo(TRule[] array,
            int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        public TRule FindMatchingRule(TRuleArgs args)
        {
            // The search stops at the first match, so list order is rule priority. It returns null
            // when nothing matches, which callers check for.
            foreach (TRule rule in this)
            {
                if (rule.Match(args))
                    return rule;
            }

            return null;
        }

        protected RuleCollection(RuleConfiguration configuration, string rootTagName)
            : base(configuration, rootTagName)
        {
        }
    }
}
