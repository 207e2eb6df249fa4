using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Languages = TalreLio.CodeObjectModel.Reflection.Languages;
using CategoryAttribute = TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute;

namespace TalreLio.CodeItRight.Rules.Xaml
{
    /// <summary>
    /// Xaml object should contain specified member.
    /// </summary>
    [Serializable]
    [ModificationDateAttribute("11/10/2011")]
    [FxCopMapping("Microsoft.Xaml.Workflow", new[]
                                                 {
                                                     "XWF1001:AssignActivityTo",
                                                     "XWF1002:AssignActivityValue"
                                                 })]
    [Category("TalreLio.Xaml")]
    public class XamlObjectShouldContainSpecifiedMember : TalreLioXamlRuleBase
    {
        #region Constants

        // This rule reports an object of the configured name that has no occurrence of the
        // configured member at all; emptiness is checked by the other rule.
        private const string TITLE = "Xaml object should contain specified member";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        private const RuleScopes SCOPES = RuleScopes.File;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.ProjectFiles;

        #endregion // Constants

        #region Fields

        private string _xamlObjectNamespaces;
        private string _xamlObjectName;
        private string _xamlMemberName;

        private IXamlTagInfo _tagInfo;

        #endregion // Fields

        #region Configurable properties

        /// <summary>
        /// Gets or sets the xaml object namespaces.
        /// </summary>
        [ConfigurableProperty]
        [Description("Xaml object namespaces.")]
        public string XamlObjectNamespaces
        {
            get { return _xamlObjectNamespaces; }
            set { _xamlObjectNamespaces = value; }
        }

        /// <summary>
        /// Gets or sets the name of the xaml object.
        /// </summary>
        [ConfigurableProperty]
        [Description("Xaml object name.")]
        public string XamlObjectName
        {
            get { return _xamlObjectName; }
            set { _xamlObjectName = value; }
        }

        /// <summary>
        /// Gets or sets the name of the xaml member.
        /// </summary>
        [ConfigurableProperty]
        [Description("Xaml member name.")]
        public string XamlMemberName
        {
            get { return _xamlMemberName; }
            set { _xamlMemberName = value; }
        }

        #endregion // Configurable properties

        #region Properties
        
        /// <summary>
        /// Gets the auto correction options.
        /// </summary>
        /// <value>The auto correction options.</value>
        public override string[] AutoCorrectionOptions
        {
            get 
            {
                var fileInfo = Element as IProjectFileInfo;
                if (fileInfo != null)
                {
                    // A single manual option is offered only for a project file; other elements
                    // get an empty array.
                    return new[]
                               {
                                   string.Format(CultureInfo.CurrentCulture,
                                                 "Specifiy " + "'{1}'" + " member of " + "'{0}'" + " object manually.",
                                                 _xamlObjectName, _xamlMemberName),
                               };
                }
                return new string[0]; 
            }
        }

        /// <summary>
        /// Gets a value indicating whether the rule can autocorrect violation or not.
        /// </summary>
        public override bool CanCorrect
        {
            // Always false, so the host never rewrites the file; the setter forwards to the base
            // to keep configuration working.
            get { return false; }
            set { base.CanCorrect = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this rule should be executed to check all rule at once.
        /// </summary>
        /// <value>
        /// 	<c>true</c> to skip on check all; otherwise, <c>false</c>.
        /// </value>
        public override bool SkipOnCheckAll
        {
            get
            {
                // Excluded from a run of all rules; runs only when invoked on its own.
                return true;
            }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Checks if the rule is broken based on the specified element in the ViolatedDefinition and the defined scope.
        /// </summary>   
        public override bool Check(IElementInfo element)
        {
            var projectFile = element as IProjectFileInfo;
            if (projectFile != null && projectFile.Project != null)
            {
                string extension = Path.GetExtension(projectFile.FullName);
                if (!ReservedKeywords.IsXamlExtension(extension))
                {
                    return false;
                }

                var pService = ServiceManager.Services.GetService(typeof(IParserService)) as IParserService;
                if (pService != null)
                {
                    ICompilationUnit cunit = pService.GetCompilationUnitFromProjectFileName(projectFile.Project.Name, projectFile.FullName);
                    if (cunit != null)
                    {
                        TagCollection tags = cunit.ServerTags;
                        if (tags != null)
                        {
                            int tagsCount = tags.Count;
                            // The first object found without the member ends the scan, so one
                            // violation is reported per file even if several objects lack it.
                            for (int i = 0; i < tagsCount; i++)
                            {
                                var xamlTag = tags[i] as IXamlTag;
                                if (xamlTag != null)
                                {
                                    if (IsEqualToObjectTag(xamlTag, _xamlObjectName, _xamlObjectNamespaces))
                                    {
                                        if (!HasMember(_xamlMemberName, tags, i, xamlTag.Attributes))
                                        {
                                            // The object tag itself is shown, since there is no
                                            // member tag to point at.
                                            _tagInfo = CodeElementInfoFactory.GetXamlTagInfo(xamlTag, cunit.ProjectFile);
                                            SetDisplayedElement(_tagInfo);
                                            return true;
                                        }
                                    }
                                }

                            }

                        }

                    }

                }

            }

            return false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XamlObjectShouldContainSpecifiedMember"/> class.
        /// </summary>
        public XamlObjectShouldContainSpecifiedMember()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
            Languages = Languages.Xaml;
        }

        /// <summary>
        /// Gets the rule id.
        /// </summary>
        /// <value>The rule id.</value>
        /// <remarks>It can contain any character, but dot, semicolon or comma. 
        /// It's recommended to keep it short since It will be printed on the log file.
        /// It's also recommended to avoid any special character to keep compatible with file system (Should be defined as Const)</remarks>
        public override string ID
        {
            get { return "XA00001"; }
        }

        /// <summary>
        /// Gets the available targets.
        /// </summary>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        /// <summary>
        /// Gets the rule description.
        /// </summary>
        /// <value>The violation description.</value>
        public override string ViolationDescription
        {
            get
            {
                var projectFileInfo = Element as IProjectFileInfo;
                if (projectFileInfo != null)
                {
                    return GetXamlRulesViolationDescription(
                        projectFileInfo.Name, _xamlObjectName, _xamlMemberName);                 
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the correct description.
        /// </summary>
        /// <value>The correct description.</value>
        public override string CorrectDescription
        {
            get
            {
                var projectFileInfo = Element as IProjectFileInfo;
                if (projectFileInfo != null)
                {
                    return GetXamlRulesFixDescription(_xamlObjectName, _xamlMemberName);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Corrects the violation.
        /// </summary>
        /// <param name="correctionOptionIndex">Index of the correction option.</param>
        /// <returns><c>true</c> If correction succeed, <c>false</c> otherwise.</returns>
        public override bool Correct(int correctionOptionIndex)
        {
            base.Correct(correctionOptionIndex);
            return false;
        }

        // True when the member exists in any form, regardless of its value: as an attribute, as a
        // property element, or as a dotted attribute on a descendant.
        private bool HasMember(string memberName, TagCollection tags, int index, TagAttributeCollection tagAttributes)
        {
            IXamlTagAttribute attributeFound;
            if (HasAttribute(tagAttributes, memberName, out attributeFound))
            {
                return true;
            }

            int tagsCount = tags.Count;
            var tag = tags[index] as IXamlTag;
            // A self-closing tag has no descendants, so a missing attribute means a missing
            // member.
            if (tag.Type == TagType.EmptyTag)
            {
                return false;
            }

            int tagDepth = tag.Depth;
            var next = (++index) < tagsCount ? tags[index] as IXamlTag : null;
            // Unlike the emptiness rule, every descendant deeper than the object is searched, not
            // only direct children; the walk stops at the first tag back at the object's depth or
            // shallower.
            while (next != null && next.Depth > tagDepth)
            {
                // Close tags are skipped because the matching open tag, seen first, already proves
                // the member exists.
                if (next.Type != TagType.CloseTag && 
                    (IsEqualToMemberTag(next, _xamlObjectName, _xamlMemberName, _xamlObjectNamespaces)))
                {                    
                    return true;
                }

                // The member may also be given as "Object.Member" on a nested element; any value,
                // even empty, counts as present here.
                if (HasAttribute(next.Attributes, _xamlObjectName + "." + memberName, out attributeFound))
                {
                    return true;
                }

                next = (++index) < tagsCount ? tags[index] as IXamlTag : null;
            }

            return false;
        }

        #endregion // Methods
    }
}
