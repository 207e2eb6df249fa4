using System;
using System.Xml.Serialization;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace TalreLio.CodeItRight.Sdk.Core.Collections.Export
{
    public sealed class ExcludedRuleWrapper
    {
        /// <summary>
        /// Type name of the rule.
        /// </summary>
        [XmlAttribute("typeName")]
        public string TypeName;

        /// <summary>
        /// Name of the rule's assembly.
        /// </summary>
        [XmlAttribute("assemblyName")]
        public string AssemblyName;

        /// <summary>
        /// ID of this rule.
        /// </summary>
        [XmlAttribute("id")]
        public string Id;

        /// <summary>
        /// Category of this rule.
        /// </summary>
        [XmlAttribute("category")]
        public string Category;

        [XmlAttribute("severity")]
        public string Severity;

        /// <summary>
        /// Simple structure for keeping user name and comments.
        /// </summary>
        [XmlElement("Note")]
        public ExclusionNote Note;

        public ExcludedRuleWrapper()
        {
        }

        /// <summary>
        /// Type and assembly names are recorded so the excluded rule can be matched back to its
        /// implementing class.
        /// </summary>
        public ExcludedRuleWrapper(IRule rule)
        {
            var t = rule.GetType();

            TypeName = t.FullName;
            AssemblyName = t.Assembly.FullName;

            Id = rule.ID;
            Category = rule.Category;
            // Severity is written as the enum member name. GetEnumName returns null for a value
            // with no named member, and the attribute is then omitted.
            Severity = typeof(SeverityLevel).GetEnumName((rule.Severity));
            Note = new ExclusionNote(rule.ExclusionNote);
        }

    }
}
