/*
 * Wraps a rule collection for XML export as a count attribute and one Violation element per rule,
 * each built by ExcludedViolationWrapper in collection order.
 */
using System.Xml.Serialization;

namespace TalreLio.CodeItRight.Sdk.Core.Collections.Export
{
    public sealed class ExcludedViolationsWrapper
    {
        [XmlAttribute("count")]
        public int Count;

        [XmlElement("Violation")]
        public ExcludedViolationWrapper[] Violation;

        public ExcludedViolationsWrapper()
        {
        }

        public ExcludedViolationsWrapper(RulesCollection rules)
        {
            // With a null collection Count stays 0 and Violation stays null, so no Violation
            // elements are written.
            if (rules != null)
            {
                Count = rules.Count;

                Violation = new ExcludedViolationWrapper[Count];

                for (int i = 0; i < Count; ++i)
                {
                    this.Violation[i] = new ExcludedViolationWrapper(rules[i]);
                }
            }
        }
    }
}
