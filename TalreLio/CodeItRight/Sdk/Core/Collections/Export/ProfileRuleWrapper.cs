/*
 * Turns a live rule object into an XML-serializable record for a profile export. The IRule
 * constructor copies the rule's own text properties, turning nulls into empty strings. It reads
 * attributes and public properties of the rule's concrete type by reflection and converts the
 * scope and target enums into comma-separated descriptions. It then opens the installed compiled
 * help file and cuts the page named after the rule class into sections. ExtractContent slices one
 * section between a heading and an end marker, TrimRuleDescription strips trailing line breaks
 * from it, and the result is kept as a CDATA node so the HTML markup survives serialization.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.Core.Services;
using TalreLio.Core.Utils.HelpExtractor;
using System.Globalization;

namespace TalreLio.CodeItRight.Sdk.Core.Collections.Export
{
    /// <summary>
    /// The public fields and their XmlElement/XmlAttribute names define the exported XML shape. The
    /// ruleID is written as an attribute of the rule element, and every other field becomes a child
    /// element.
    /// </summary>
    public sealed class ProfileRuleWrapper
    {
        [XmlElement("Name")]
        public string _name;
        [XmlElement("Title")]
        public string _title;
        [XmlElement("ClassName")]
        public string _className;
        [XmlElement("Scope")]
        public string _scope;
        [XmlElement("Severity")]
        public string _severity;
        [XmlElement("Status")]
        public string _status;
        [XmlElement("Targets")]
        public string _targets;
        [XmlElement("CanCorrect")]
        public bool _canCorrect;
        [XmlAttribute("ruleID")]
        public string _id;
        [XmlElement("RuleCategory")]
        public string _category;
        [XmlElement("RuleModificationDate")]
        public string _modificationDate;
        [XmlElement("RuleFxCopMapping")]
        public string _fxCopMapping;
        [XmlElement("RuleAuthor")]
        public string _author;
        [XmlElement("RuleEmail")]
        public string _email;
        [XmlElement("RuleSupportUrl")]
        public string _supportUrl;
        [XmlElement("RuleHelpUrl")]
        public string _helpUrl;

        /// <summary>
        /// Help sections are typed as XmlCDataSection so their HTML is written inside CDATA rather
        /// than escaped. Each one stays null when the help page lacks that section.
        /// </summary>
        [XmlElement("HelpRuleProblem", typeof(XmlCDataSection))]
        public XmlCDataSection _ruleProblem;
        [XmlElement("HelpRuleDescription", typeof(XmlCDataSection))]
        public XmlCDataSection _ruleDescription;
        [XmlElement("HelpRuleCorrectingViolations", typeof(XmlCDataSection))]
        public XmlCDataSection _ruleCorrectingViolations;
        [XmlElement("HelpRuleConfigurableProperties", typeof(XmlCDataSection))]
        public XmlCDataSection _ruleConfigurableProperties;
        [XmlElement("HelpRuleInstances", typeof(XmlCDataSection))]
        public XmlCDataSection _ruleInstances;
        [XmlElement("HelpRuleExample", typeof(XmlCDataSection))]
        public XmlCDataSection _ruleExample;

        /// <summary>
        /// Created eagerly, so this element exists even for a rule with no configurable properties.
        /// Its array is filled only when at least one qualifying property is found.
        /// </summary>
        [XmlElement("RuleInstanceProperties")]
        public RuleInstancePropertiesWrapper _ruleInstanceProperties = new RuleInstancePropertiesWrapper();

        /// <summary>
        /// XmlSerializer needs a parameterless constructor to create instances when reading.
        /// </summary>
        public ProfileRuleWrapper()
        {
        }

        public ProfileRuleWrapper(IRule rule)
        {
            _author = rule.Author != null ? rule.Author : string.Empty;
            _category = rule.Category != null ? rule.Category : string.Empty;
            _canCorrect = rule.CanCorrect;

            // GetType returns the runtime type, so the attributes and properties read here are
            // those of the concrete rule class. Its Name also selects the help page below.
            Type ruleType = rule.GetType();

            _className = ruleType.Name;

            // Only the first attribute is used. ToShortDateString formats the date in the current
            // culture. Without the attribute the field stays null and no element is written.
            object[] modificationDateObjs = ruleType.GetCustomAttributes(typeof(ModificationDateAttribute), false);

            if ((modificationDateObjs != null) &&
                (modificationDateObjs.Length > 0))
            {
                ModificationDateAttribute modificationDateAttr = modificationDateObjs[0] as ModificationDateAttribute;

                if (modificationDateAttr != null)
                {
                    _modificationDate = modificationDateAttr.Date.ToShortDateString();
                }
            }

            object[] fxCopMappingObjs = ruleType.GetCustomAttributes(typeof(FxCopMappingAttribute), false);

            if ((fxCopMappingObjs != null) &&
                (fxCopMappingObjs.Length > 0))
            {
                FxCopMappingAttribute fxCopMappingAttr = fxCopMappingObjs[0] as FxCopMappingAttribute;

                if (fxCopMappingAttr != null)
                {
                    string[] ruleIds = fxCopMappingAttr.GetRuleIds();

                    if ((ruleIds != null) &&
                        (ruleIds.Length > 0))
                    {
                        // Example: category "Design" with ids "X1" and "X2" gives "Design, X1;X2".
                        // An attribute that returns no ids leaves the field null.
                        _fxCopMapping = fxCopMappingAttr.Category + ", " + string.Join(";", ruleIds);
                    }
                }
            }

            // generate rule instance properties
            ArrayList arrayRuleInstanceProperties = new ArrayList();
            // A property is exported only if it is public, instance, readable and writable, and
            // carries a ConfigurablePropertyAttribute (inherited lookup) that is not marked
            // predefined. Each exported property is stored with its current value read from this
            // rule instance.
            PropertyInfo[] ruleProperties = ruleType.GetProperties(BindingFlags.Public | BindingFlags.Instance);

            if (ruleProperties != null)
            {
                int propertyCount = ruleProperties.Length;

                for (int i = 0; i < propertyCount; i++)
                {
                    PropertyInfo ruleProperty = ruleProperties[i];

                    if (ruleProperty.CanRead && ruleProperty.CanWrite)
                    {
                        object[] objRuleConfigurablePropertyPos = ruleProperty.GetCustomAttributes(typeof(ConfigurablePropertyAttribute), true);

                        if ((objRuleConfigurablePropertyPos != null) &&
                            (objRuleConfigurablePropertyPos.Length > 0))
                        {
                            ConfigurablePropertyAttribute ruleConfigurableProperty = (ConfigurablePropertyAttribute)objRuleConfigurablePropertyPos[0];

                            if (!ruleConfigurableProperty.IsPredefinedProperty)
                            {
                                arrayRuleInstanceProperties.Add(
                                    new RuleInstancePropertyWrapper(ruleProperty.Name,
                                    ruleProperty.GetValue(rule, null)));
                            }
                        }
                    }
                }
            }

            // The matches are copied into a typed array because the serializer writes
            // RuleInstanceProperties as an array. With zero matches the array is left unset.
            if (arrayRuleInstanceProperties != null)
            {
                int instancePropertyCount = arrayRuleInstanceProperties.Count;

                if (instancePropertyCount > 0)
                {
                    _ruleInstanceProperties.RuleInstanceProperties = new RuleInstancePropertyWrapper[instancePropertyCount];
                    arrayRuleInstanceProperties.CopyTo(_ruleInstanceProperties.RuleInstanceProperties);
                }
            }

            _email = rule.Email != null ? rule.Email : string.Empty;
            _id = rule.ID != null ? rule.ID : string.Empty;
            _name = rule.Name != null ? rule.Name : string.Empty;
            // Scopes and Targets may be flag combinations. GetDescriptionString joins the
            // description of each member that is set, separated by ", ".
            _scope = GetDescriptionString(rule.Scopes);
            // Enum.GetName returns null for a value that matches no single named member. In that
            // case no Severity element is written.
            _severity = Enum.GetName(typeof(SeverityLevel), rule.Severity);
            _targets = GetDescriptionString(rule.Targets);
            _title = rule.Title != null ? rule.Title : string.Empty;
            _supportUrl = rule.Url != null ? "http://vendor.example/support/rules/?ruleid=" + rule.ID : string.Empty;
            _helpUrl = rule.Url != null ? rule.Url : string.Empty;

            // The help sections start cleared, so any section not found below stays null and is
            // left out of the output.
            _ruleDescription = null;
            _ruleProblem = null;
            _ruleDescription = null;
            _ruleCorrectingViolations = null;
            _ruleConfigurableProperties = null;
            _ruleInstances = null;
            _ruleExample = null;

            // The help file path is built from the install folder, and the page is looked up by
            // the rule class name plus ".htm". The using block disposes the storage once the page
            // text has been read.
            using (CompoundStorage helpDocument = new CompoundStorage(
                string.Format(CultureInfo.CurrentCulture, @"{0}Help\CodeIt.Right.chm", FileUtilityService.InstalledAppPath)))
            {
                string content = helpDocument.GetPage(
                    string.Format(CultureInfo.CurrentCulture, "{0}.htm", _className));

                if (content != null)
                {
                    if (content.Length > 0)
                    {
                        // Each section runs from its exact h4 heading to the next h4 tag, so these
                        // heading strings must match the help markup character for character.
                        string problemText = @"<h4 class=""dtH4"">Problem</h4>";

                        _ruleProblem = ExtractContent(content, problemText, @"<h4");

                        string descriptionText = @"<h4 class=""dtH4"">Rule Description</h4>";

                        _ruleDescription = ExtractContent(content, descriptionText, @"<h4");

                        string correctingText = @"<h4 class=""dtH4"">Correcting Violations</h4>";

                        _ruleCorrectingViolations = ExtractContent(content, correctingText, @"<h4");

                        string instancesText = @"<h4 class=""dtH4"">Rule Instances</h4>";

                        _ruleConfigurableProperties = ExtractContent(content, @"<h4 class=""dtH4"">Configurable Properties</h4>", @"<h4");

                        _ruleInstances = ExtractContent(content, instancesText, @"<h4");

                        // Rule Instances and Example can be the last section on a page, with no h4
                        // after them. In that case the closing DIV tag is used as the end marker
                        // instead.
                        if (_ruleInstances == null)
                        {
                            _ruleInstances = ExtractContent(content, instancesText, @"</DIV>");
                        }

                        string exampleText = @"<h4 class=""dtH4"">Example</h4>";

                        _ruleExample = ExtractContent(content, exampleText, @"<h4");

                        if (_ruleExample == null)
                        {
                            _ruleExample = ExtractContent(content, exampleText, @"</DIV>");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the heading is not found after position zero, when no end marker
        /// follows it, or when the cut text ends up empty. Otherwise it returns the text between
        /// the heading and the marker, trimmed and wrapped as CDATA.
        /// </summary>
        static XmlCDataSection ExtractContent(string content, string startWith, string endWith)
        {
            int startIndex = content.IndexOf(startWith, 0);

            if (startIndex > 0)
            {
                int endIndex = content.IndexOf(endWith, startIndex + startWith.Length);

                if (endIndex > startIndex)
                {
                    content = content.Substring(startIndex + startWith.Length, endIndex - startIndex - startWith.Length);
                    // Trimming runs twice so that two trailing break tags are both removed: "a<br
                    // /><br />" becomes "a<br />" on the first pass and "a" on the second.
                    content = TrimRuleDescription(content);
                    content = TrimRuleDescription(content);

                    if (content != null)
                    {
                        if (content.Length > 0)
                        {
                            // A new XmlDocument serves only as the factory for the CDATA node and
                            // is used for nothing else.
                            XmlDocument xmlDocument = new XmlDocument();

                            return xmlDocument.CreateCDataSection(content.Trim());
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// For a [Flags] enum, every positive member whose bits are all present in the value adds
        /// its description, so a combined member is listed alongside its parts. Zero members are
        /// skipped, so a value of zero gives an empty string. Example: members One=1, Two=2 and
        /// Both=3 with value 3 give the descriptions of One, Two and Both. An enum without [Flags]
        /// gives just the value's single description.
        /// </summary>
        static string GetDescriptionString(Enum enumObject)
        {
            ArrayList enumStringCollection = new ArrayList();

            // get enumeration type
            Type enumType = enumObject.GetType();
            // see if this is a flags enumeration (DON'T USE EnumDescriptionConverter.Supports(enumType),
            // CHECK flags enumeration count!!!)
            object[] objFlagsAttributes = enumType.GetCustomAttributes(typeof(FlagsAttribute), false);

            if (objFlagsAttributes.Length > 0)
            {
                // Descriptions and values are paired by position through index, so both arrays are
                // expected in the same order.
                string[] enumDescriptions = EnumDescriptionConverter.GetEnumDescriptions(enumType);
                Array scopeValues = EnumDescriptionConverter.GetEnumValues(enumType);
                int index = 0;
                long scopes = Convert.ToInt64(enumObject);

                foreach (object enumValue in scopeValues)
                {
                    long longValue = Convert.ToInt64(enumValue);

                    if (longValue > 0)
                    {
                        if ((scopes & longValue) == longValue)
                        {
                            enumStringCollection.Add(enumDescriptions[index]);
                        }
                    }

                    index++;
                }
            }
            else
            {
                enumStringCollection.Add(EnumDescriptionConverter.GetDescription(enumObject));
            }

            string[] validStringCollection = new string[enumStringCollection.Count];
            enumStringCollection.CopyTo(validStringCollection, 0);

            return string.Join(", ", validStringCollection);
        }

        /// <summary>
        /// Strips, in this order, one trailing LF, one trailing CR, one trailing "&lt;br/&gt;" and
        /// one trailing "&lt;br /&gt;", trimming whitespace after each cut. Example: "text&lt;br
        /// /&gt;" followed by CR LF loses the LF and, through Trim, the CR, then the break tag,
        /// giving "text". Strings of three characters or fewer are returned unchanged.
        /// </summary>
        static string TrimRuleDescription(string ruleDescription)
        {
            if (ruleDescription != null)
            {
                const char CR = '\x0D';
                const char LF = '\x0A';
                int descLen = ruleDescription.Length;
                string lineBreak = "<br />";
                string lineBreakNoSpace = "<br/>";

                if (descLen > 3)
                {
                    if (ruleDescription[ruleDescription.Length - 1] == LF)
                    {
                        ruleDescription = ruleDescription.Substring(0, ruleDescription.Length - 1).Trim();
                    }

                    if (ruleDescription[ruleDescription.Length - 1] == CR)
                    {
                        ruleDescription = ruleDescription.Substring(0, ruleDescription.Length - 1).Trim();
                    }

                    if (ruleDescription.EndsWith(lineBreakNoSpace, StringComparison.Ordinal))
                    {
                        ruleDescription = ruleDescription.Substring(0, ruleDescription.Length - 5).Trim();
                    }

                    if (ruleDescription.EndsWith(lineBreak, StringComparison.Ordinal))
                    {
                        ruleDescription = ruleDescription.Substring(0, ruleDescription.Length - 6).Trim();
                    }
                }
            }

            return ruleDescription;
        }
    }
}
