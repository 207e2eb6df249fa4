/*
 * Flattens one rule violation into a serializable report record: rule metadata, location,
 * severity, status, scope and target flags, and a plain-text description. The constructor reads
 * everything from the rule once. The report file name is used only to make the file path relative
 * to the report's folder. ConvertToFormattedString turns flag values into comma-separated member
 * names, and tags are stripped from the description.
 */
using System;
using System.Reflection;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.Core.Collections.Export
{
    public sealed class ViolationWrapper
    {
        /// <summary>
        /// Each field is written as a child element under its attribute name, and a null string is
        /// left out. For that reason the constructor turns most null rule values into empty
        /// strings. _modificationDate, _filePath, _severity and _status can still stay null and be
        /// missing.
        /// </summary>
        [XmlElement("Name")] public string _name;
        [XmlElement("Title")] public string _title;
        [XmlElement("ProjectName")] public string _projectName;
        [XmlElement("FileName")] public string _fileName;
        [XmlElement("FilePath")] public string _filePath;
        [XmlElement("ItemName")] public string _itemName;
        [XmlElement("ItemType")] public string _itemType;
        [XmlElement("ItemFullyQualifiedName")] public string _itemFullyQualifiedName;
        [XmlElement("LineNumber")] public string _lineNumber;
        [XmlElement("Scopes")] public string _scopes;
        [XmlElement("Severity")] public string _severity;
        [XmlElement("Status")] public string _status;
        [XmlElement("Targets")] public string _targets;
        [XmlElement("ViolationDescription")] public string _violationDescription;
        [XmlElement("CanCorrect")] public bool _canCorrect;

        /// <summary>
        /// The id of the rule.
        /// </summary>
        [XmlAttribute("ruleID")] public string _id;
        /// <summary>
        /// The category of the rule.
        /// </summary>
        [XmlElement("RuleCategory")] public string _category;
        /// <summary>
        /// Last modification date of this rule
        /// </summary>
        [XmlElement("RuleModificationDate")] public string _modificationDate;
        /// <summary>
        /// The name of the author of this rule.
        /// </summary>
        [XmlElement("RuleAuthor")] public string _author;
        /// <summary>
        /// The email of the author
        /// </summary>
        [XmlElement("RuleEmail")] public string _email;
        /// <summary>
        /// Rule support page url
        /// </summary>
        [XmlElement("RuleSupportUrl")] public string _supportUrl;

        [XmlElement("RuleHelpUrl")]
        public string _helpUrl;

        /// <summary>
        /// The correct descriptions
        /// </summary>
        [XmlElement("CorrectDescriptions")] public CorrectDescriptionsWrapper _correctDescriptions = new CorrectDescriptionsWrapper();

        public ViolationWrapper()
        {
        }

        public ViolationWrapper(string reportFileName, IRule rule)
        {
            _author = (rule.Author != null) ? rule.Author : string.Empty;
            _category = (rule.Category != null) ? rule.Category : string.Empty;
            _canCorrect = rule.CanCorrect;

            // The correction wrapper is created with the field, so it exists even for rules
            // without options. Index is the selected option as a 1-based string, so
            // SelectedCorrectionIndex 0 gives "1". Index is empty when there are no options.
            _correctDescriptions.CorrectDescriptions = rule.AutoCorrectionOptions != null ? rule.AutoCorrectionOptions : null;
            _correctDescriptions.Index = rule.AutoCorrectionOptions == null ? string.Empty : (rule.SelectedCorrectionIndex + 1).ToString();

            // Only a ModificationDateAttribute declared on the rule's own class is considered,
            // because inherit is false, and only the first one is used. Without one, the
            // modification date stays null.
            object[] customAttributes = rule.GetType().GetCustomAttributes(typeof(ModificationDateAttribute),
                                                                 false);
            if ((customAttributes != null) && (customAttributes.Length > 0))
            {
                ModificationDateAttribute attribute = customAttributes[0] as ModificationDateAttribute;
                if ((attribute != null))
                {
                    _modificationDate = attribute.Date.ToString();
                }
            }

            _email = (rule.Email != null) ? rule.Email : string.Empty;
            _fileName = rule.File != null ? rule.File : string.Empty;

            IProjectFileInfo projectFile = null;
            IRegionInfo region = null;

            try
            {
                // Any failure to resolve the location is swallowed, which leaves projectFile null
                // so the fallback branch below is used.
                rule.ResolveElementLocation(out projectFile, out region);
            }
            catch (Exception)
            {
            }

            if (projectFile != null)
            {
                // The path is made relative to the report file's folder. A bare name such as
                // report.xml has an empty folder, so the current working directory is used
                // instead.
                string relativePath = Path.GetDirectoryName(reportFileName);
                if ((relativePath == null) || (relativePath.Trim().Length == 0))
                {
                    relativePath = Directory.GetCurrentDirectory();
                }

                this._filePath = FileUtilityService.AbsoluteToRelativePath(relativePath, projectFile.FullName);

                if (this._filePath != null)
                {
                    // A result such as .\src\A.cs loses its leading .\ and becomes src\A.cs. The
                    // length check leaves a bare .\ untouched.
                    if (this._filePath.Length > 2)
                    {
                        if (this._filePath.StartsWith(".\\", StringComparison.Ordinal))
                        {
                            this._filePath = this._filePath.Substring(2);
                        }
                    }
                }
            }
            else
            {
                // Without a resolved file, the rule's file name is used, trimmed, or an empty
                // string when the rule has none.
                _filePath = (_projectName + _fileName).Trim();
            }

            _id = rule.ID != null ? rule.ID : string.Empty;
            _itemFullyQualifiedName = rule.ItemFullyQualifiedName != null ? rule.ItemFullyQualifiedName : string.Empty;
            _itemName = rule.ItemName != null ? rule.ItemName : string.Empty;
            _itemType = rule.ItemType != null ? rule.ItemType : string.Empty;
            _lineNumber = rule.LineNumber != null ? rule.LineNumber : string.Empty;
            _name = rule.Name != null ? rule.Name : string.Empty;
            _projectName = rule.Project != null ? rule.Project : string.Empty;
            _scopes = ConvertToFormattedString(rule.Scopes);
            // GetEnumName returns null when the value is not a defined member, so an unknown
            // severity or status leaves its element out.
            _severity = typeof(SeverityLevel).GetEnumName(rule.Severity);
            _status = typeof(ActiveStatus).GetEnumName(rule.Status);
            _targets = ConvertToFormattedString(rule.Targets);
            _title = rule.Title != null ? rule.Title : string.Empty;
            
            // The support link is produced only when the rule has a help Url, but it is built from
            // the rule ID rather than from that Url.
            _supportUrl = rule.Url != null ? "http://vendor.example/support/codeit.right/rules/?ruleid=" + rule.ID : string.Empty;
            _helpUrl = rule.Url != null ? rule.Url : string.Empty;

            _violationDescription = string.Empty;
            if (rule.ViolationDescription != null)
            {
                // The pattern removes everything from < to the next >, so "Use <b>Dispose</b>
                // here" becomes "Use Dispose here". Each Environment.NewLine sequence then becomes
                // a space, and the ends are trimmed.
                _violationDescription = Regex.Replace(rule.ViolationDescription, "<(/?[^\\>]+)>", string.Empty);
                _violationDescription = _violationDescription.Replace(Environment.NewLine, " ").Trim();
            }
        }

        /// <summary>
        /// For a [Flags] enum, this lists the names of all set positive members, joined with ", ".
        /// For example, 5 with A=1, B=2, C=4 gives "A, C". Zero-valued members are never listed, so
        /// a value of 0 gives an empty string. A value several members share (another spelling)
        /// is listed once, under the member declared first. Any other enum gives its ToString().
        /// </summary>
        private static string ConvertToFormattedString(Enum enumtype)
        {
            var list = new ArrayList();
            
            var type = enumtype.GetType();
            
            object[] customAttributes = type.GetCustomAttributes(typeof(FlagsAttribute), false);
            if (customAttributes.Length > 0)
            {
                var listed = new ArrayList();
                var num3 = Convert.ToInt64(enumtype);

                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    var num4 = Convert.ToInt64(field.GetValue(null));
                    // A member is listed when its value is positive and all of its bits are set in
                    // the input. Combined members are tested like single ones, so with A=1 and
                    // AB=3 an input of 3 lists both A and AB.
                    if ((num4 > 0L) && ((num3 & num4) == num4) && !listed.Contains(num4))
                    {
                        list.Add(field.Name);
                        listed.Add(num4);
                    }
                }
            }
            else
            {
                list.Add(enumtype.ToString());
            }

            var destination = new string[list.Count];

            // ToArray
            list.CopyTo(destination, 0);

            return String.Join(", ", destination);
        }
    }
}
