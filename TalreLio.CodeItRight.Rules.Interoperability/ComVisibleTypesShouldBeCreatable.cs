/*
 * Reports top-level types marked ComVisible(true) in a project marked ComVisible(false) when they
 * declare constructors but none without parameters, and fixes this by inserting a parameterless
 * constructor. Check scans the type's members for constructors. Correct_0 builds the constructor
 * text from a language-specific resource pattern and adds it to the type's first project file. It
 * then scans the members again to find the new constructor and display it. Only C# and Visual
 * Basic projects produce constructor text; other languages get no fix.
 */
namespace TalreLio.CodeItRight.Rules.Interoperability
{
    using System;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;
    using TalreLio.CodeItRight.Sdk.Utils;
    using TalreLio.CodeItRight.Sdk.Core.Rules;
    using System.Globalization;
    using System.Diagnostics.CodeAnalysis;
    using System.Resources;
    using System.Reflection;
    using TalreLio.CodeItRight.Sdk.Core.Utils;

#pragma warning disable 1591

    [
    Serializable,
    Category("TalreLio.Interoperability"),
    FxCopMapping("Microsoft.Interoperability", "CA1409:ComVisibleTypesShouldBeCreatable"),
    ModificationDate("10/22/2010"),
    ]
    public class ComVisibleTypesShouldBeCreatable : TalreLioInteroperabilityRuleBase
    {
        private const string TITLE = "Com visible types should be creatable";
        private const SeverityLevel SEVERITY = SeverityLevel.Error;
        private const RuleScopes SCOPES = RuleScopes.Project;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.AllTypes;

        /// <summary>
        /// Offers a single option, index 0, for any element that has members, without re-running
        /// Check.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                IElementInfo element = this.Element;
                if (element != null)
                {
                    ITypeMembersInfo typeInfo = element as ITypeMembersInfo;
                    if (typeInfo != null)
                    {
                        return new string[] { "Add a public default constructor" };
                    }
                }
                return new string[0];
            }
        }

        public override bool Check(IElementInfo element)
        {
            ITypeMembersInfo typeInfo = element as ITypeMembersInfo;
            if (typeInfo != null)
            {
                // Only top-level types are examined, and nested types are skipped.
                if (typeInfo.Parent == null)
                {                    
                    IProjectInfo projectInfo = typeInfo.Project;
                    if (projectInfo != null && projectInfo.IsAspProject) { return false; }
                    // Both settings must be explicit: the project set to ComVisible false and the
                    // type set to true.
                    if (projectInfo.IsComVisibleSetAndEqualToSpecifiedValue(false) && typeInfo.IsComVisibleSetAndEqualToSpecifiedValue(true))
                    {
                        IMemberInfo[] memberInfos = typeInfo.GetMembers();
                        if (memberInfos != null)
                        {
                            // existDefaultConstructor becomes true on a constructor with one or
                            // more parameters. existCorrectConstructor becomes true on one with no
                            // parameters or with a null parameter array.
                            bool existDefaultConstructor = false;
                            bool existCorrectConstructor = false;
                            for (int index = 0; index < memberInfos.Length; index++)
                            {
                                IMethodInfo methodInfo = memberInfos[index] as IMethodInfo;
                                if (methodInfo != null && methodInfo.IsConstructor)
                                {
                                    IParameterInfo[] parameterInfos = methodInfo.GetParameters();
                                    if (parameterInfos != null)
                                    {
                                        int count = parameterInfos.Length;
                                        if (count > 0)
                                        {
                                            existDefaultConstructor = true;
                                        }
                                        else
                                        {
                                            existCorrectConstructor = true;
                                        }
                                    }
                                    else
                                    {
                                        existCorrectConstructor = true;
                                    }
                                    // Once both kinds have been seen, the type has a parameterless
                                    // constructor, so the scan stops early without reporting.
                                    if (existDefaultConstructor)
                                    {
                                        if (existCorrectConstructor)
                                        {
                                            return false;
                                        }
                                    }
                                }
                            }
                            // A type with no constructors at all leaves both flags false and is
                            // not reported. For example, constructors (int) and (string) set only
                            // existDefaultConstructor, so the type is reported.
                            if (existDefaultConstructor && !existCorrectConstructor)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the type's first project file both to choose the language and as the file that
        /// receives the new member. It returns true only if a parameterless constructor can be
        /// found after insertion, and that constructor is then made the displayed element.
        /// </summary>
        private bool Correct_0(IElementInfo elementInfo)
        {
            ITypeMembersInfo typeInfo = elementInfo as ITypeMembersInfo;
            if (typeInfo != null)
            {
                IProjectFileInfo projectFileInfo = null;
                IProjectFileInfo[] projectFileInfoArray = typeInfo.GetProjectFiles();
                if (projectFileInfoArray != null && projectFileInfoArray.Length > 0)
                {
                    projectFileInfo = projectFileInfoArray[0];
                }
                string constructorText = PrepareConstructorText(typeInfo, projectFileInfo);
                // Languages other than C# and Visual Basic produce empty text, so nothing is added
                // and false is returned.
                if (constructorText != null && constructorText.Length > 0)
                {
                    typeInfo.AddMember(projectFileInfo, constructorText);
                    // The inserted member is located by scanning the members again rather than
                    // from AddMember. The first parameterless constructor found is the one
                    // displayed.
                    IMethodInfo methodInfo = FindDefaultConstructor(typeInfo);
                    if (methodInfo != null)
                    {                        
                        SetDisplayedElement(methodInfo);
                        return true;
                    }
                }
            }
            return false;
        }

        public ComVisibleTypesShouldBeCreatable()
            : base()
        {
            this.Title = TITLE;
            this.Severity = SEVERITY;
            this.Targets = AvailableTargets;
            this.Scopes = SCOPES;
        }

        #region Public Properties

        public override string ID { get { return "IN00002"; } }

        public override RuleTargets AvailableTargets { get { return AVAILABLE_TARGETS; } }

        /// <summary>
        /// The violation and fix messages are both formatted with the type's fully qualified name
        /// only.
        /// </summary>
        public override string ViolationDescription
        {
            get
            {
                IElementInfo element = this.Element;
                if (element != null)
                {
                    ITypeInfo typeInfo = element as ITypeInfo;
                    if (typeInfo != null)
                    {
                        return GetInteroperabilityRulesViolationDescription(typeInfo.FullyQualifiedName);
                    }
                }
                return string.Empty;
            }
        }

        public override string CorrectDescription
        {
            get
            {
                IElementInfo element = this.Element;
                if (element != null)
                {
                    ITypeInfo typeInfo = element as ITypeInfo;
                    if (typeInfo != null)
                    {
                        return GetInteroperabilityRulesFixDescription(typeInfo.FullyQualifiedName);
                    }
                }
                return string.Empty;
            }
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Index 0, the only option listed, runs Correct_0. Any other index returns false after the
        /// base call.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            base.Correct(correctionOptionIndex);
            switch (correctionOptionIndex)
            {
                case 0:
                    return Correct_0(this.Element);
            }
            return false;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Reads the patterns from the assembly's Strings resources. For C#, the pattern is
        /// formatted with the type name, since a constructor there is named after the class. The
        /// Visual Basic pattern is returned unformatted, because a VB constructor is always named
        /// New.
        /// </summary>
        private static string PrepareConstructorText(ITypeMembersInfo typeInfo, IProjectFileInfo projectFileInfo)
        {
            ProjectInfoLanguage language = projectFileInfo.Project.Language;
            ResourceManager resourceManager = new ResourceManager("TalreLio.CodeItRight.Rules.Interoperability.Resources.Strings", Assembly.GetExecutingAssembly());
            if (language.Equals(ProjectInfoLanguage.CSharp))
            {
                string typeName = typeInfo.Name;
                int index = typeName.IndexOf('`');
                // A generic name such as Box`1 is cut at the backtick to Box. Requiring index > 0
                // leaves a name without a backtick (-1), or one starting with it, whole.
                if (index > 0)
                {
                    typeName = typeName.Substring(0, index);
                }
                return string.Format(CultureInfo.InvariantCulture, resourceManager.GetString("DefaultConstructorCSharpPattern"), typeName);
            }
            else if (language.Equals(ProjectInfoLanguage.Basic))
            {
                return resourceManager.GetString("DefaultConstructorVBPattern");
            }
            return string.Empty;
        }

        /// <summary>
        /// Picks the modifier for a new constructor: ProtectedInternal when the type is sealed,
        /// Public otherwise. AmbienceProxy converts it into source text for the file's language.
        /// </summary>
        private static string GetModifierString(ITypeMembersInfo typeInfo, IProjectFileInfo projectFileInfo)
        {
            MemberInfoModifiers modifiers = MemberInfoModifiers.None;
            bool sealedValue = typeInfo.IsSealed;
            if (sealedValue)
            {
                modifiers = MemberInfoModifiers.ProtectedInternal;
            }
            else
            {
                modifiers = MemberInfoModifiers.Public;
            }

            return AmbienceProxy.ConvertModifiers(projectFileInfo, modifiers);
        }

        /// <summary>
        /// Returns the first constructor whose parameter array is null or empty. It returns null
        /// when there is none or when GetMembers returns null.
        /// </summary>
        private static IMethodInfo FindDefaultConstructor(ITypeMembersInfo typeInfo)
        {
            IMemberInfo[] memberInfos = typeInfo.GetMembers();
            if (memberInfos != null)
            {
                for (int index = 0; index < memberInfos.Length; index++)
                {
                    IMethodInfo methodInfo = memberInfos[index] as IMethodInfo;
                    if (methodInfo != null && methodInfo.IsConstructor)
                    {
                        IParameterInfo[] parameterInfos = methodInfo.GetParameters();
                        if (parameterInfos == null || parameterInfos.Length == 0)
                        {
                            return methodInfo;
                        }
                    }
                }
            }
            return null;
        }

        #endregion
    }

#pragma warning restore 1591

}
