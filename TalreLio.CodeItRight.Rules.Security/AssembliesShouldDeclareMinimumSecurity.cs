/*
 * A project-level rule that reports an assembly which declares no security attributes. Check
 * returns false at once when Constants.Version equals any of the listed strings. Otherwise it
 * skips ASP projects and assemblies that IsAssemblyEmpty judges empty. It also skips strong-named
 * assemblies that lack AllowPartiallyTrustedCallersAttribute. The single correction adds a
 * SecurityPermissionAttribute whose arguments come from GetParametersValue. CorrectDescription
 * renders the same arguments, so the described fix and the applied edit stay the same. Every
 * description and correction member reads base.Element and acts only when it is an IProjectInfo
 * with assembly info.
 */
using System;
using System.Resources;
using System.Globalization;
using TalreLio.Core;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Security
{
    /// ---------------------------------------------------------------------------
    /// <summary>
    ///   The <b>AssembliesShouldDeclareMinimumSecurity</b> <strong>code analysis</strong>
    ///   rule indicates that assembly contained in the project to be code
    ///   analyzed does not have attributes that specify the
    ///   <strong>permissions</strong> that it <strong>must have</strong> (minimum) or that 
    ///   it <strong>might want to have</strong> (optional).  By definition, the common language 
    ///   runtime does not grant any permissions to assemblies that do not specify their 
    ///   permission requirements. 
    /// </summary>
    /// <seealso cref="TalreLio.CodeItRight.Rules.Security.TalreLioSecurityRuleBase"/>
    /// ---------------------------------------------------------------------------
    [Serializable]
    [ModificationDate("07/30/2010")]
    [CategoryAttribute("TalreLio.Security")]
    [FxCopMapping("Microsoft.Usage", "CA2209:AssembliesShouldDeclareMinimumSecurity")]
    public class AssembliesShouldDeclareMinimumSecurity : TalreLioSecurityRuleBase
    {
        private const string TITLE = "Assemblies should declare minimum security";
        private const SeverityLevel SEVERITY = SeverityLevel.Error;
        private const RuleScopes SCOPES = RuleScopes.All;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Project;


        #region Change SecurityPermissionAttribute values

        /// <summary>
        /// There is exactly one option, naming the assembly. It matches index 0, the only index
        /// Correct handles. The result is an empty array when the element is not a project or has
        /// no assembly info.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                IProjectInfo projectInfo = base.Element as IProjectInfo;
                if (projectInfo != null)
                {
                    IAssemblyInfo assemblyInfo = projectInfo.AssemblyInfo;
                    if (assemblyInfo != null)
                    {
                        return new string[] { 
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "An assembly \"{0}\" does not have attributes specifying its minimum, optional, or refused security permissions", 
                                assemblyInfo.Name)
                        };
                    }
                }

                return new string[0];
            }
        }

        public override bool Check(IElementInfo element)
        {
            // The comparison is an exact string match. When Constants.Version equals any listed
            // value, no project is ever reported. Any other string falls through to the checks
            // below.
            if (Constants.Version == "9.0" || 
                Constants.Version == "10.0" ||
                Constants.Version == "11.0" ||
                Constants.Version == "12.0" ||
                Constants.Version == "14.0" ||
                Constants.Version == "15.0")
            {
                return false;
            }
            else
            {
                IProjectInfo projectInfo = element as IProjectInfo;
                if (projectInfo != null)
                {
                    // ASP projects are never reported by this rule.
                    if (RuleUtilities.IsAspProject(projectInfo))
                    {
                        return false;
                    }

                    IAssemblyInfo assemblyInfo = projectInfo.AssemblyInfo;
                    if (assemblyInfo != null)
                    {
                        // An assembly judged empty is not reported, even when it has no security
                        // attributes.
                        if (IsAssemblyEmpty(assemblyInfo))
                        {
                            return false;
                        }

                        IAttributeInfo[] securityAttributes =
                            SecurityRuleUtilities.GetSecurityAttributes(assemblyInfo);

                        // Any security attribute already on the assembly means nothing is
                        // reported, and control falls to the final false.
                        if (securityAttributes == null || securityAttributes.Length == 0)
                        {
                            // A strong-named assembly is reported only when it also carries
                            // AllowPartiallyTrustedCallersAttribute. An assembly without a strong
                            // name is reported whenever it reaches this point.
                            if (projectInfo.HasStrongName)
                            {
                                if (!RuleUtilities.HasAttribute(
                                    assemblyInfo,
                                    "System.Security.AllowPartiallyTrustedCallersAttribute",
                                    projectInfo.CaseSensitive))
                                {
                                    return false;
                                }
                            }
                            return true;
                        }
                    }
                }
            }

            // This is reached for non-project elements, a missing assembly, or an assembly that
            // already has security attributes.
            return false;
        }

        /// <summary>
        /// Adds SecurityPermissionAttribute with the arguments from GetParametersValue. It returns
        /// true whether or not the project and assembly were present.
        /// </summary>
        private bool Correct_0(IElementInfo elementInfo)
        {
            IProjectInfo projectInfo = elementInfo as IProjectInfo;
            if (projectInfo != null)
            {
                IAssemblyInfo assemblyInfo = projectInfo.AssemblyInfo;
                if (assemblyInfo != null)
                {
                    const string SECURITY_PERMISSION_ATTRIBUTE_FULL_NAME = "System.Security.Permissions.SecurityPermissionAttribute";

                    assemblyInfo.AddAttribute(
                        SECURITY_PERMISSION_ATTRIBUTE_FULL_NAME, GetParametersValue());

                    // The attribute is looked up again by its full name so its section can be
                    // displayed. If the lookup finds nothing, the displayed element is left
                    // unchanged.
                    IAttributeInfo securityPermissionAttr = RuleUtilities.GetAttribute(
                        assemblyInfo, SECURITY_PERMISSION_ATTRIBUTE_FULL_NAME,
                        projectInfo.CaseSensitive);
                    if (securityPermissionAttr != null)
                    {
                        base.SetDisplayedElement(securityPermissionAttr.ParentAttributeSectionInfo);
                    }

                    return true;
                }
            }

            return true;
        }

        public AssembliesShouldDeclareMinimumSecurity()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        public override string ID
        {
            get { return "SE00006"; }
        }

        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        public override string ViolationDescription
        {
            get
            {
                if (base.Element!=null)
                {
                    IProjectInfo projectInfo = base.Element as IProjectInfo;
                    if (projectInfo != null)
                    {
                        IAssemblyInfo assemblyInfo = projectInfo.AssemblyInfo;
                        if(assemblyInfo!=null)
                        {
                            // The assembly name is the only format argument, {0}, in the rule's
                            // violation template.
                            return GetSecurityRulesViolationDescription(
                                    assemblyInfo.Name
                                );
                        }
                    }
                }

                return String.Empty;
            }
        }

        public override string CorrectDescription
        {
            get
            {
                if (base.Element != null)
                {
                    IProjectInfo projectInfo = base.Element as IProjectInfo;
                    if (projectInfo != null)
                    {
                        IAssemblyInfo assemblyInfo = projectInfo.AssemblyInfo;
                        if (assemblyInfo != null)
                        {
                            // The attribute target keyword follows the language's casing,
                            // "Assembly" for Basic and "assembly" otherwise. This lets the fix
                            // text read like real source.
                            string languageName = "assembly";
                            if (projectInfo.Language == ProjectInfoLanguage.Basic)
                            {
                                languageName = "Assembly";
                            }

                            string parametersString = String.Empty;
                            string[] parameters =
                                GetParametersValue();
                            if (parameters != null)
                            {
                                // For a C# project this gives "SecurityAction.RequestMinimum,
                                // UnmanagedCode = false", so the fix text becomes "assembly:
                                // SecurityPermission(SecurityAction.RequestMinimum, UnmanagedCode
                                // = false)".
                                parametersString = String.Join(", ", parameters);
                            }

                            // The params overload fills the fix template with the assembly name as
                            // {0} and the attribute text as {1}.
                            return GetSecurityRulesFixDescription(
                                    assemblyInfo.Name,
                                    languageName + ": SecurityPermission("+parametersString+")"
                                );
                        }
                    }
                }

                return String.Empty;
            }
        }

        public override bool Correct(int correctionOptionIndex)
        {
            // The base implementation runs first. Only index 0 is handled, and any other index
            // returns false.
            base.Correct(correctionOptionIndex);

            switch (correctionOptionIndex)
            {
                case 0:
                    return Correct_0(base.Element);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Always returns a two-entry array. Both entries stay null when the element is not a
        /// project. The second entry is set only for C# and Basic, in each language's
        /// named-argument syntax. Correct_0 and CorrectDescription both use it, so the added
        /// attribute and the described one match.
        /// </summary>
        private string[] GetParametersValue()
        {
            string[] parameters = new string[2];

            IProjectInfo projectInfo = base.Element as IProjectInfo;
            if (projectInfo != null)
            {
                parameters[0] = "SecurityAction.RequestMinimum";

                if (projectInfo.Language == ProjectInfoLanguage.CSharp)
                {
                    parameters[1] = "UnmanagedCode = false";
                }
                else if (projectInfo.Language == ProjectInfoLanguage.Basic)
                {
                    parameters[1] = "UnmanagedCode := False";
                }
            }

            return parameters;
        }

        /// <summary>
        /// More than one type means the assembly is not empty. Exactly one type counts as not empty
        /// only when it is an ITypeMembersInfo exposing at least one IMethodInfo member. No types
        /// or a null array counts as empty. For example, an assembly whose only class holds nothing
        /// but fields returns true.
        /// </summary>
        private bool IsAssemblyEmpty(IAssemblyInfo assemblyInfo)
        {
            ITypeInfo[] typeInfos = assemblyInfo.GetTypes();
            if (typeInfos != null && typeInfos.Length > 1)
            {
                return false;
            }
            else if (typeInfos != null && typeInfos.Length == 1)
            {
                ITypeMembersInfo typeMembers = typeInfos[0] as ITypeMembersInfo;
                if (typeMembers != null)
                {
                    IMemberInfo[] memberInfos = typeMembers.GetMembers();
                    if (memberInfos != null)
                    {
                        for (int index = 0, count = memberInfos.Length; index < count; index++)
                        {
                            if (memberInfos[index] is IMethodInfo)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        #endregion
    }
}
