/*
 * Wraps a rule collection for XML export as a count attribute and one Rule element per rule, each
 * built by ExcludedRuleWrapper.
 */
using System.Xml.Serialization;

namespace TalreLio.CodeItRight.Sdk.Core.Collections.Export
{
    public sealed class ExcludedRulesWrapper
    {
        [XmlAttribute("count")]
        public int Count;

        [XmlElement("Rule")]
        public ExcludedRuleWrapper[] Rule;

        public ExcludedRulesWrapper()
        {
        }

        public ExcludedRulesWrapper(RulesCollection rules)
        {
            // A null collection leaves Count at 0 and Rule null, so only count="0" is written.
            if (rules != null)
            {
                Count = rules.Count;

                this.Rule = new ExcludedRuleWrapper[this.Count];

                for (var i = 0; i < this.Count; i++)
                {
                    this.Rule[i] = new ExcludedRuleWrapper(rules[i]);
                }
            }
        }
    }
}
