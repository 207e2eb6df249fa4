/*
 * Reports types and members that have no XML documentation comment and can insert one generated
 * from a T4 text template. Check skips members of types that are neither public nor protected,
 * types whose partial declarations already carry a comment, code in ASP or XAML files, projects
 * without an XML documentation file unless EnforceCheckingAllProjects is set, and elements
 * RuleUtilities.IsMultipleFieldsDeclaration flags. The two auto-correction options map by index to
 * Correct_0 and Correct_1, which pass the element to RuleUtilities.TransformTextTemplate with the
 * IntelliComment or stub template and assign the result as the element's XmlComment. Both
 * templates start from defaults loaded in the constructor and can be replaced through configurable
 * properties.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.T4.Editors;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;
using System.IO;

namespace TalreLio.CodeItRight.Rules.General
{
    /// <summary>
    /// Checks Externally visible types and members should have XML comments.
    /// </summary>
    [Serializable]
    [ModificationDate("08/18/2009")]
    [TalreLio.CodeItRight.Sdk.Core.Rules.Category("TalreLio.General")]
    public class TypesAndMembersShouldHaveXmlComments : TalreLioGeneralRuleBase
    {
        #region Constants
        private const string TITLE = "Externally visible types and members should have XML comments";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        private const RuleScopes SCOPES = RuleScopes.ClassElement |
            RuleScopes.InterfaceElement;
        private const RuleTargets AVAILABLE_TARGETS = (RuleTargets)3663840L;
        #endregion Constants

        #region Private members
        /// <summary>
        /// When true, projects are checked even without a configured XML documentation file; see
        /// CanProjectBeAnalyzed.
        /// </summary>
        private bool _enforceCheckingAllProjects;
        /// <summary>
        /// Template text for correction options 0 and 1 respectively; set to the resource defaults
        /// in the constructor and replaceable through the properties below.
        /// </summary>
        private string _templateIntelliComment;
        private string _templateStub;
        #endregion Private members

        #region Constructors & finalizers
        /// <summary>
        /// Implements default constructor for the <see cref="TypesAndMembersShouldHaveXmlComments"/> class.
        /// </summary>
        public TypesAndMembersShouldHaveXmlComments()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
            // Loads the default templates so both correction options work without any
            // configuration.
            InitTemplates();
        }
        #endregion Constructors & finalizers

        #region Public Properties
        /// <summary>
        /// Enforce the "XML comments" rule on the entire project regardless of the "XML
        /// documentation file" option setting.
        /// </summary>
        [Description("Enforce the XML Comments rule on the entire project regardless of the 'XML documentation file' option setting")]
        [DisplayName("Ignore 'XML Documentation' flag")]
        [ConfigurableProperty]
        public bool EnforceCheckingAllProjects
        {
            get { return _enforceCheckingAllProjects; }
            set { _enforceCheckingAllProjects = value; }
        }

        /// <summary>
        /// RefreshProperties.All makes a property grid refresh every property after this one
        /// changes, and the Editor attribute opens the value in T4TemplateTypeEditor.
        /// </summary>
        [ConfigurableProperty]
        [Description("T4 template for XML Comment with IntelliComment content")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("IntelliComment Template")]
        [Editor(typeof(T4TemplateTypeEditor), typeof(UITypeEditor))]
        public string IntelliCommentTemplate
        {
            get { return _templateIntelliComment; }
            set { _templateIntelliComment = value; }
        }

        [ConfigurableProperty]
        [Description("T4 template for XML Comment stub")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("XML Comment Stub Template")]
        [Editor(typeof(T4TemplateTypeEditor), typeof(UITypeEditor))]
        public string StubTemplate
        {
            get { return _templateStub; }
            set { _templateStub = value; }
        }

        /// <summary>
        /// Returns the same resource the constructor loads for a template property, so a caller can
        /// restore a default; for this class IntelliCommentTemplate maps to
        /// TypesAndMembersShouldHaveXmlComments_1.tt. Unknown property names return an empty
        /// string.
        /// </summary>
        public string GetDefaultTemplate(string propertyName)
        {
            switch (propertyName)
            {
                case "IntelliCommentTemplate":
                    return GetGeneralRulesViolationResource(this.GetType().Name + "_1.tt");
                case "StubTemplate":
                    return GetGeneralRulesViolationResource(this.GetType().Name + "_2.tt");
                default:
                    return String.Empty;
            }
        }
        #endregion Public Properties

        #region IRule Members

        /// <summary>
        /// Gets a collection of auto-correction options of the rule violation.
        /// </summary>
        /// <value>An <see cref="Array"/> containing the auto-correction options
        /// of the rule violation.</value>

        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (Element != null)
                {
                    ICodeElementInfo codeElementInfo = Element as ICodeElementInfo;
                    if (codeElementInfo != null)
                    {
                        // Order matters: positions 0 and 1 are the indices Correct dispatches to
                        // Correct_0 (IntelliComment) and Correct_1 (stub).
                        return new string[]
                        {
                            "Add XML Comment with IntelliComment content",
                            "Add XML Comment stub"
                        };
                    }
                }
                return new string[] { };
            }
        }

        /// <summary>
        /// Gets the rule ID.
        /// </summary>
        public override string ID
        {
            get { return "GE00005"; }
        }

        /// <summary>
        /// Gets a value indicating whether this rule supports the specified target.
        /// </summary>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        /// <summary>
        /// Gets the description of the structural rule violation.
        /// </summary>
        public override string ViolationDescription
        {
            get
            {
                if (Element != null)
                {
                    ICodeElementInfo codeElementInfo = Element as ICodeElementInfo;
                    if (codeElementInfo != null)
                    {
                        // Types are tested first and described by fully qualified name with
                        // message index 0; other members use their display name with index 1. An
                        // element that is neither gets an empty string.
                        ITypeInfo typeInfo = codeElementInfo as ITypeInfo;
                        if (typeInfo != null)
                            return GetGeneralRulesViolationDescription(0, codeElementInfo.FullyQualifiedName);
                        else
                        {
                            IMemberInfo memberInfo = codeElementInfo as IMemberInfo;
                            if (memberInfo != null)
                                return GetGeneralRulesViolationDescription(1, codeElementInfo.DisplayName);
                        }
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the description of how the rule violation is corrected.
        /// </summary>
        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                {
                    ICodeElementInfo codeElementInfo = Element as ICodeElementInfo;
                    if (codeElementInfo != null)
                    {
                        // Uses the same type-first split and message indices as
                        // ViolationDescription.
                        ITypeInfo typeInfo = codeElementInfo as ITypeInfo;
                        if (typeInfo != null)
                            return GetGeneralRulesFixDescription(0, codeElementInfo.FullyQualifiedName);
                        else
                        {
                            IMemberInfo memberInfo = codeElementInfo as IMemberInfo;
                            if (memberInfo != null)
                                return GetGeneralRulesFixDescription(1, codeElementInfo.DisplayName);
                        }
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Checks the compliance of the specified element.
        /// </summary>
        /// <param name="element">The element to check.</param>
        /// <returns>true if the check was successful; otherwise false.</returns>
        public override bool Check(IElementInfo element)
        {
            ICodeElementInfo codeElementInfo = element as ICodeElementInfo;
            if (codeElementInfo != null)
            {
                // projectInfo is set only from a member's parent type or from the type itself; if
                // it stays null, the check returns false.
                IProjectInfo projectInfo = null;
                IMemberInfo memberInfo = element as IMemberInfo;
                if (memberInfo != null)
                {
                    ITypeInfo parent = memberInfo.Parent;
                    if (parent != null)
                    {
                        // Members of a type that is neither public nor protected are never
                        // reported, whatever the member's own accessibility.
                        if ((!parent.IsPublic) && (!parent.IsProtected))
                            return false;
                        projectInfo = memberInfo.Parent.Project;
                    }
                }

                // A type is not reported when it has more than one declaration and any of them
                // carries an XML comment; a single declaration is left to HasXmlComments below.
                ITypeInfo typeInfo = element as ITypeInfo;
                if (typeInfo != null)
                {
                    if (IsContainXmlCommentInPartialClass(typeInfo))
                        return false;
                    projectInfo = typeInfo.Project;
                }

                // Code located in ASP or XAML files is exempt.
                if (IsLocatedInAspFile(codeElementInfo))
                    return false;

                if ((projectInfo != null) && CanProjectBeAnalyzed(projectInfo))
                {
                    // The cast is null for anything that is not a field; when
                    // IsMultipleFieldsDeclaration returns true nothing is reported.
                    if (RuleUtilities.IsMultipleFieldsDeclaration(element as IFieldInfo))
                        return false;

                    // True, meaning a violation, is returned only when every earlier filter passed
                    // and the element has no XML comment.
                    if (!codeElementInfo.HasXmlComments)
                        return true;
                }
            }
            return false;
        }

        private bool IsLocatedInAspFile(ICodeElementInfo codeElementInfo)
        {
            // A member is judged by its own project file, a type by every file it is declared in,
            // so one ASP or XAML file among several partial declarations exempts the whole type.
            // Path.GetExtension returns the extension with its leading dot, such as .aspx for
            // default.aspx.
            IMemberInfo memberInfo = codeElementInfo as IMemberInfo;
            if (memberInfo != null && memberInfo.ProjectFile != null) {
                if (ReservedKeywords.IsAspExtension(Path.GetExtension(memberInfo.ProjectFile.FullName)))
                    return true;
                if (ReservedKeywords.IsXamlExtension(Path.GetExtension(memberInfo.ProjectFile.FullName))) 
                    return true;
            }

            ITypeInfo typeInfo = codeElementInfo as ITypeInfo;
            if (typeInfo != null) {
                IProjectFileInfo[] projectFiles = typeInfo.GetProjectFiles();
                if (projectFiles != null)
                {
                    for (int i = 0; i < projectFiles.Length; i++) {
                        if (ReservedKeywords.IsAspExtension(Path.GetExtension(projectFiles[i].FullName))) 
                            return true;

                        if (ReservedKeywords.IsXamlExtension(Path.GetExtension(projectFiles[i].FullName)))
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Executes the correction action.
        /// </summary>
        /// <param name="element">The element to check.</param>
        /// <returns>true if element was fixed; otherwise false.</returns>
        private bool Correct_0(IElementInfo element)
        {
            ICodeElementInfo memberInfo = element as ICodeElementInfo;
            if (memberInfo != null)
            {
                // Replaces the element's XmlComment with the IntelliComment template output and
                // returns true once assigned, without inspecting that output.
                memberInfo.XmlComment = PrepareXmlComment(memberInfo, _templateIntelliComment);
                return true;
            }
            return false;
        }

        private bool Correct_1(IElementInfo element)
        {
            ICodeElementInfo memberInfo = element as ICodeElementInfo;
            if (memberInfo != null)
            {
                // Same as Correct_0 but uses the stub template.
                memberInfo.XmlComment = PrepareXmlComment(memberInfo, _templateStub);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Correct the rule violation.
        /// </summary>
        /// <param name="correctionOptionIndex">The correction option index.</param>
        public override bool Correct(int correctionOptionIndex)
        {
            // Runs the base correction step before dispatching on the option index.
            base.Correct(correctionOptionIndex);

            switch (correctionOptionIndex)
            {
                case 0:
                    return Correct_0(Element);
                case 1:
                    return Correct_1(Element);
                // Any index outside the two offered options does nothing.
                default:
                    return false;
            }
        }
        #endregion IRule Members

        #region Private Methods

        /// <summary>
        /// True when EnforceCheckingAllProjects is set; otherwise only when the project names a
        /// documentation file, with null and empty both counting as none.
        /// </summary>
        private bool CanProjectBeAnalyzed(IProjectInfo projectInfo)
        {
            // Developer asked CodeItRight to ignore the group option setting and check
            // the entire project.
            if (_enforceCheckingAllProjects)
            {
                return true;
            }

            // Has the "XML documentation file" option been cleared?
            if (String.IsNullOrEmpty(projectInfo.DocumentationFile))
            {
                return false;
            }
            return true;
        }

        private void InitTemplates()
        {
            // Resource names join the runtime type name with _1.tt or _2.tt, the same names
            // GetDefaultTemplate builds.
            _templateIntelliComment = GetGeneralRulesViolationResource(this.GetType().Name + "_1.tt");
            _templateStub = GetGeneralRulesViolationResource(this.GetType().Name + "_2.tt");
        }

        private string PrepareXmlComment(ICodeElementInfo codeElementInfo, string template)
        {
            // The template receives the element under the key CodeElement, so a custom template
            // must read that name.
            Hashtable args = new Hashtable();
            args.Add("CodeElement", codeElementInfo);
            return RuleUtilities.TransformTextTemplate(template, args);
        }

        private bool IsContainXmlCommentInPartialClass(ITypeInfo typeInfo)
        {
            // A null code model type or declaration list means no partial comment is found.
            IType type = CodeElementFactory.GetType(typeInfo);
            if (type != null)
            {
                TypeDeclarationListDictionary typeDeclarations = type.TypeDeclarations;
                if (typeDeclarations != null)
                {
                    int count = typeDeclarations.Count;
                    // Only types split over more than one declaration are scanned; the first
                    // declaration whose unit returns a non-empty comment collection ends the loop
                    // with true.
                    if (count > 1)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            ITypeDeclaration typeDeclaration = typeDeclarations[i];
                            CommentCollection commentCollection = typeDeclaration.Unit.GetXmlComment(typeDeclaration);
                            if (commentCollection != null && commentCollection.Count > 0)
                                return true;
                        }
                    }
                }
            }

            return false;
        }
        #endregion Private Methods
    }
}
