/*
 * Typed list of JavaScript function rules built on the non-generic RuleCollection, with the root
 * tag name "JavaScriptFunctions". The new members hide the base versions and only cast or forward,
 * so callers handle JavaScriptFunctionRule directly. FindMatchingRule walks the list in order and
 * returns the first rule whose Match accepts the method arguments, or null when none does.
 */
using TalreLio.LorvoLor;
using System;
using System.Collections;

namespace TalreLio.GhostDoc
{
    public class JavaScriptFunctionRuleCollection : RuleCollection
    {
        new public void Add(JavaScriptFunctionRule rule)
        {
            base.Add(rule);
        }

        new public JavaScriptFunctionRule this[int index]
        {
            // The cast throws if the underlying list holds an element of another rule type.
            get { return (JavaScriptFunctionRule)base[index]; }
            set { base[index] = value; }
        }

        new public void Insert(int index,
            JavaScriptFunctionRule rule)
        {
            base.Insert(index, rule);
        }

        new public void Remove(JavaScriptFunctionRule rule)
        {
            base.Remove(rule);
        }

        new public int IndexOf(JavaScriptFunctionRule rule)
        {
            return base.IndexOf(rule);
        }

        /// <summary>
        /// Appends every rule to the target without clearing it, so rules already in the target
        /// stay and duplicates are possible.
        /// </summary>
        public void CopyTo(JavaScriptFunctionRuleCollection ruleCollection)
        {
            foreach (JavaScriptFunctionRule rule in this)
            {
                ruleCollection.Add(rule);
            }
        }

        new public void CopyTo(JavaScriptFunctionRule[] array,
            int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        public JavaScriptFunctionRule FindMatchingRule(MethodRuleArgs args)
        {
            // Earlier rules take priority, because the search stops at the first match.
            foreach (JavaScriptFunctionRule rule in this)
            {
                if (rule.Match(args))
                    return rule;
            }

            return null;
        }

        public JavaScriptFunctionRuleCollection(
            RuleConfiguration configuration)
            : base(configuration, "JavaScriptFunctions")
        {
        }
    }
}
