/*
 * Typed list of indexer rules built on the non-generic RuleCollection, with the root tag name
 * "Indexers". The new members hide the base members and only cast or forward to them, so callers
 * work with IndexerRule instead of the base element type. FindMatchingRule returns the first rule,
 * in list order, whose Match accepts the arguments, or null when none does.
 */
using TalreLio.LorvoLor;
using System;
using System.Collections;

namespace TalreLio.GhostDoc
{
    public class IndexerRuleCollection : RuleCollection
    {
        new public void Add(IndexerRule rule)
        {
            base.Add(rule);
        }

        new public IndexerRule this[int index]
        {
            // The cast fails with InvalidCastException if the underlying list holds something
            // other than an IndexerRule.
            get { return (IndexerRule)base[index]; }
            set { base[index] = value; }
        }

        new public bool Contains(IndexerRule rule)
        {
            return base.Contains(rule);
        }

        new public void Insert(int index, IndexerRule rule)
        {
            base.Insert(index, rule);
        }

        new public void Remove(IndexerRule rule)
        {
            base.Remove(rule);
        }

        new public int IndexOf(IndexerRule rule)
        {
            return base.IndexOf(rule);
        }

        public IndexerRule FindMatchingRule(IndexerRuleArgs args)
        {
            // List order decides priority, so a rule inserted earlier wins over later rules that
            // also match.
            foreach (IndexerRule rule in this)
            {
                if (rule.Match(args))
                    return rule;
            }

            return null;
        }

        /// <summary>
        /// Appends each rule to the target without clearing it first, so the target keeps its
        /// current rules and may end up with duplicates.
        /// </summary>
        public void CopyTo(IndexerRuleCollection ruleCollection)
        {
            foreach (IndexerRule rule in this)
            {
                ruleCollection.Add(rule);
            }
        }

        new public void CopyTo(IndexerRule[] array,
            int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        public IndexerRuleCollection(RuleConfiguration configuration)
            : base(configuration, "Indexers")
        {
        }
    }
}
