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
    /// Xaml member should not be empty.
    /// </summary>
    [Serializable]
    [FxCopMapping("Microsoft.Xaml.Workflow", new[]
                                                 {
                                                     "XWF1000:SequenceActivityShouldHaveChildren",
                                                     "XWF1003:DelayDuration",
                                                     "XWF1004:ParallelShouldHaveBranches"
                                                 })]
    [Category("TalreLio.Xaml")]
    [ModificationDateAttribute("11/10/2011")]
    public class XamlMemberShouldNotBeEmpty : TalreLioXamlRuleBase
    {
        #region Constants

        private const string TITLE = "Xaml member should not be empty";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        private const RuleScopes SCOPES = RuleScopes.File;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.ProjectFiles;

        #endregion // Constants

        #region Fields

        // The three configurable fields below are filled from rule configuration; every check and
        // message reads them, so they must be set before Check runs.
        private string _xamlObjectNamespaces;
        private string _xamlObjectName;
        private string _xamlMemberName;

        // Set only when Check finds a violation; the attribute info stays null when the empty
        // member is written as a property element rather than an attribute.
        private IXamlTagAttributeInfo _tagAttributeInfo;
        private IXamlTagInfo _memberTagInfo;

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
                // Both options are offered only when the rule is bound to a project file; any
                // other element gets an empty array, not null.
                var fileInfo = Element as IProjectFileInfo;
                if (fileInfo != null)
                {
                    return new[]
                               {
                                   string.Format(CultureInfo.CurrentCulture,
                                       "Specify value for '{1}' member of '{0}' object manually.", 
                                       _xamlObjectName, _xamlMemberName),
                                   string.Format(CultureInfo.CurrentCulture,
                                       "Remove empty '{1}' member of '{0}' object manually.", 
                                       _xamlObjectName, _xamlMemberName)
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
            // Always false, so the host never applies a correction; the setter still forwards to
            // the base so configuration stays accepted.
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
                // Returning true keeps this rule out of a run that checks all rules at once; it
                // runs only when invoked on its own.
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
                // Files that are not XAML are rejected before the parser service is asked for a
                // compilation unit.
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
                            // Tags are scanned in document order and the first matching object
                            // with an empty member ends the scan, so at most one violation is
                            // reported per file.
                            for (int i = 0; i < tagsCount; i++)
                            {
                                var xamlTag = tags[i] as IXamlTag;
                                if (xamlTag != null)
                                {
                                    if (IsEqualToObjectTag(xamlTag, _xamlObjectName, _xamlObjectNamespaces))
                                    {
                                        IXamlTagInfo tagInfo;
                                        IXamlTagAttributeInfo tagAttributeInfo;
                                        if (HasEmptyMemberOrAttribute(_xamlMemberName, tags, i, xamlTag.Attributes, 
                                            cunit.ProjectFile, out tagInfo, out tagAttributeInfo))
                                        {
                                            // Stored for display; the attribute is preferred when
                                            // present because it points at the exact empty value.
                                            _memberTagInfo = tagInfo;
                                            _tagAttributeInfo = tagAttributeInfo;
                                            SetDisplayedElement((IElementInfo)_tagAttributeInfo ?? _memberTagInfo);                              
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
        /// Initializes a new instance of the <see cref="XamlMemberShouldNotBeEmpty"/> class.
        /// </summary>
        public XamlMemberShouldNotBeEmpty()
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
            get { return "XA00002"; }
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

        // Returns true for the first empty member of the object at tags[index]: an attribute with
        // a null or whitespace value, an empty property element, or an empty attached-style
        // attribute on a direct child. Both out values are null when it returns false.
        private bool HasEmptyMemberOrAttribute(string memberName, TagCollection tags, int index, 
            TagAttributeCollection tagAttributes, IProjectFile projectFile,
            out IXamlTagInfo memberTagInfo,
            out IXamlTagAttributeInfo tagAttributeInfo)
        {
            memberTagInfo = null;
            tagAttributeInfo = null;

            IXamlTagAttribute attributeFound;
            if (HasAttribute(tagAttributes, memberName, out attributeFound))
            {
                string attributeFoundValue = attributeFound.Value;
                // Whitespace-only values count as empty, so Name=" " is reported as well as
                // Name="".
                if (attributeFoundValue == null || attributeFoundValue.Trim().Length == 0)
                {
                    memberTagInfo = CodeElementInfoFactory.GetXamlTagInfo(tags[index] as IXamlTag, projectFile);
                    tagAttributeInfo = CodeElementInfoFactory.GetXamlTagAttributeInfo(attributeFound, projectFile);
                    return true;
                }
            }            

            int tagsCount = tags.Count;
            var tag = tags[index] as IXamlTag;
            // A self-closing object has no children, so only its attributes can hold the member.
            if (tag.Type == TagType.EmptyTag)
            {
                return false;
            }

            int tagDepth = tag.Depth;
            var next = (++index) < tagsCount ? tags[index] as IXamlTag : null;
            // Only direct children (depth + 1) are examined; deeper descendants are passed over,
            // and the first tag back at the object's depth or shallower ends the walk. For an
            // object at depth 2, tags at depth 3 are read, those at depth 4 are skipped, and the
            // first tag at depth 2 stops the loop.
            while (next != null && next.Depth > tagDepth)
            {
                if (next.Depth == tagDepth + 1 && next.Type == TagType.OpenTag && 
                    (IsEqualToMemberTag(next, _xamlObjectName, _xamlMemberName, _xamlObjectNamespaces)))
                {
                    // An open member tag followed immediately by its own close tag, as in
                    // <Delay.Duration></Delay.Duration>, has no content and is empty.
                    var nextNext = (index + 1) < tagsCount ? tags[index + 1] as IXamlTag : null;
                    if (nextNext != null && nextNext.Type == TagType.CloseTag &&
                        IsEqualToMemberTag(nextNext,  _xamlObjectName, _xamlMemberName, _xamlObjectNamespaces))                      
                    {
                        memberTagInfo = CodeElementInfoFactory.GetXamlTagInfo(next, projectFile);
                        return true;
                    }

                    // A member whose only content is a whitespace text node is also empty; text is
                    // taken from the tag Name here.
                    if (nextNext != null && 
                        nextNext.Depth == next.Depth + 1 && 
                        nextNext.Type == TagType.GeneralText)
                    {
                        string nextNextName = nextNext.Name;
                        if (nextNextName == null || nextNextName.Trim().Length == 0)
                        {
                            memberTagInfo = CodeElementInfoFactory.GetXamlTagInfo(next, projectFile);
                            return true;
                        }
                    }
                }

                // Also reports a child carrying "Object.Member" as an attribute with an empty
                // value, matching the dotted form used for property elements.
                if (next.Depth == tagDepth + 1 && HasAttribute(next.Attributes, _xamlObjectName + "." + memberName, out attributeFound))
                {
                    string attributeFoundValue = attributeFound.Value;
                    if (attributeFoundValue == null || attributeFoundValue.Trim().Length == 0)
                    {
                        memberTagInfo = CodeElementInfoFactory.GetXamlTagInfo(tags[index] as IXamlTag, projectFile);
                        tagAttributeInfo = CodeElementInfoFactory.GetXamlTagAttributeInfo(attributeFound, projectFile);
                        return true;
                    }
                }

                // Advancing index here keeps it pointing at next, which line 339 relies on when it
                // reads tags[index].
                next = (++index) < tagsCount ? tags[index] as IXamlTag : null;
            }

            return false;
        }

        #endregion // Methods
    }
}
