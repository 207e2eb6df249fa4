/*
 * A code analysis rule that flags a type whose assembly carries
 * System.Security.AllowPartiallyTrustedCallersAttribute while the assembly of its first base type
 * does not. Check stores the offending base type and that base type's assembly in instance fields.
 * AutoCorrectionOptions, ViolationDescription, CorrectDescription and Correct then read those
 * fields together with base.Element, so they only give useful results after Check has returned
 * true for the current element. The attribute is always looked up on the assembly of the type's
 * project, never on the type declaration itself.
 */
using System;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace TalreLio.CodeItRight.Rules.Security
{
    [Serializable]
    [ModificationDate("10/13/2008")]
    [CategoryAttribute("TalreLio.Security")]
    [FxCopMapping("Microsoft.Security", "CA2117:AptcaTypesShouldOnlyExtendAptcaBaseTypes")]
    public class AptcaTypesShouldExtendAptcaBaseTypes : TalreLioSecurityRuleBase
    {
        private const string TITLE = "Aptca types should only extend aptca base types";
        private const SeverityLevel SEVERITY = SeverityLevel.Error;
        private const RuleScopes SCOPES = RuleScopes.Assembly;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.AllTypes;

        /// <summary>
        /// Base type found by the last Check that returned true. Check never clears it on a false
        /// result, so it can still hold the base type of an earlier element.
        /// </summary>
        private ITypeInfo _baseTypeInfo;
        /// <summary>
        /// Assembly of the stored base type. Correct_0 adds the attribute to this assembly, and the
        /// descriptions use its name.
        /// </summary>
        private IAssemblyInfo _baseTypeAssemblyInfo;

        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (base.Element != null)
                {
                    ITypeInfo typeInfo = base.Element as ITypeInfo;

                    if (typeInfo != null && typeInfo.Project != null &&
                        typeInfo.Project.AssemblyInfo != null &&
                        _baseTypeInfo != null && _baseTypeAssemblyInfo != null)
                    {
                        // Two options are offered only when the stored base type has a project.
                        // Option 0 (add to the base assembly) and option 1 (remove from the type's
                        // own assembly) match the indexes that Correct sends to Correct_0 and
                        // Correct_1. Without a base project, only the removal text is returned.
                        if (_baseTypeInfo.Project != null)
                        {
                            return new string[] {
                                "Add \"System.Security.AllowPartiallyTrustedCallersAttribute\" attribute to the \"" + _baseTypeAssemblyInfo.Name + "\" assembly",
                                "Remove \"System.Security.AllowPartiallyTrustedCallersAttribute\" from the \"" + typeInfo.Project.AssemblyInfo.Name + "\" assembly"
                            };
                        }
                        else
                        {
                            return new string[] {
                                "Remove \"System.Security.AllowPartiallyTrustedCallersAttribute\" from the \"" + typeInfo.Project.AssemblyInfo.Name + "\" assembly"
                            };
                        }
                    }
                }

                // The result is an empty array when there is no element, the element is not a
                // type, or no base type has been stored.
                return new string[0];
            }
        }

        /// <summary>
        /// Returns true only in this case: the type's assembly has the attribute, the type has a
        /// first base type, that base type has a project, and the base's assembly lacks the
        /// attribute. For example, with class B : A, where B's assembly has the attribute and A's
        /// does not, the result is true and A and A's assembly are stored.
        /// </summary>
        public override bool Check(IElementInfo element)
        {
            ITypeInfo currentTypeInfo = element as ITypeInfo;
            if (currentTypeInfo != null)
            {
                IAttributeInfo aptcaAttribute = GetAptcaAttribute(currentTypeInfo);
                if (aptcaAttribute != null)
                {
                    ITypeInfo baseType = GetBaseType(currentTypeInfo);
                    // A base type whose Project is null is never reported, because its assembly
                    // could not be inspected or edited.
                    if (baseType != null && baseType.Project != null)
                    {
                        IAttributeInfo aptcaBaseAttribute = GetAptcaAttribute(baseType);
                        if (aptcaBaseAttribute == null)
                        {
                            // These fields are set only on a violation, for the description and
                            // correction members to read later.
                            _baseTypeInfo = baseType;
                            _baseTypeAssemblyInfo = baseType.Project.AssemblyInfo;

                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Adds the attribute with no arguments to the stored base assembly. It then displays the
        /// section holding that attribute, as found again through the base type. It returns false
        /// only when no base assembly was stored.
        /// </summary>
        private bool Correct_0(IElementInfo elementInfo)
        {
            if (_baseTypeAssemblyInfo != null)
            {
                const string APTCA_ATTR_FULL_NAME = "System.Security.AllowPartiallyTrustedCallersAttribute";

                _baseTypeAssemblyInfo.AddAttribute(APTCA_ATTR_FULL_NAME, null);

                if (_baseTypeInfo != null)
                {
                    IAttributeInfo aptcaAttribute = GetAptcaAttribute(_baseTypeInfo);
                    if (aptcaAttribute != null)
                    {
                        base.SetDisplayedElement(aptcaAttribute.ParentAttributeSectionInfo);
                    }
                }

                return true;
            }

            return false;
        }
        /// <summary>
        /// Finds the attribute on the flagged type's own assembly and comments it out instead of
        /// deleting it. The parent of its attribute section is shown first. It returns false when
        /// the element is not a type with a project or the attribute is not found.
        /// </summary>
        private bool Correct_1(IElementInfo elementInfo)
        {
            if (elementInfo != null)
            {
                ITypeInfo typeInfo = elementInfo as ITypeInfo;
                if (typeInfo != null && typeInfo.Project != null)
                {
                    IAttributeInfo attributeInfo = GetAptcaAttribute(typeInfo);
                    if (attributeInfo != null)
                    {
                        IAttributeSectionInfo section =
                            attributeInfo.ParentAttributeSectionInfo;


                        base.SetDisplayedElement(section.Parent);
                        attributeInfo.Comment();

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Targets is set from the AvailableTargets override, so the rule applies to all types
        /// while its scope is the assembly.
        /// </summary>
        public AptcaTypesShouldExtendAptcaBaseTypes()
        {
            this.Title = TITLE;
            this.Severity = SEVERITY;
            this.Targets = AvailableTargets;
            this.Scopes = SCOPES;
        }

        public override string ID
        {
            get { return "SE00002"; }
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
                    ITypeInfo typeInfo = base.Element.ToTypeInfo();
                    if(typeInfo!=null && typeInfo.Project!=null)
                    {
                        if (_baseTypeInfo !=null && _baseTypeAssemblyInfo!= null)
                        {
                            // The params overload is chosen because no int is passed. The type
                            // name, the type's assembly, the base type name and the base assembly
                            // fill the rule's violation template as {0} to {3}.
                            return GetSecurityRulesViolationDescription(
                                typeInfo.DisplayName, // args[0]
                                typeInfo.Project.AssemblyInfo.Name, // args[1]
                                _baseTypeInfo.DisplayName, // args[2]
                                _baseTypeAssemblyInfo.Name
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
                    ITypeInfo typeInfo = base.Element.ToTypeInfo();
                    // The int overload is chosen here. Index 0 loads the Fix template with suffix
                    // _0, with the base assembly and the type's assembly as arguments. Index 1
                    // loads the _1 template, with only the type's assembly.
                    if (typeInfo != null && typeInfo.Project != null && _baseTypeAssemblyInfo!=null)
                    {
                        if(_baseTypeInfo !=null && _baseTypeInfo.Project!=null)
                        {
                            return GetSecurityRulesFixDescription(
                                0,
                                _baseTypeAssemblyInfo.Name,
                                typeInfo.Project.AssemblyInfo.Name );
                        }
                        else
                        {
                            return GetSecurityRulesFixDescription(
                                1,
                                typeInfo.Project.AssemblyInfo.Name);
                        }
                    }
                }

                return String.Empty;
            }
        }

        public override bool Correct(int correctionOptionIndex)
        {
            // The base implementation runs before dispatch. Any index other than 0 or 1 returns
            // false.
            base.Correct(correctionOptionIndex);

            switch (correctionOptionIndex)
            {
                case 0:
                    return Correct_0(base.Element);
                case 1:
                    return Correct_1(base.Element);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only the first entry of GetBaseTypes is checked. A null type, a null array or an empty
        /// array gives null, and Check then reports nothing.
        /// </summary>
        private static ITypeInfo GetBaseType(ITypeInfo typeInfo)
        {
            if (typeInfo != null)
            {
                ITypeInfo[] baseTypes = typeInfo.GetBaseTypes();
                if (baseTypes != null && baseTypes.Length > 0)
                {
                    return baseTypes[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Searches the assembly attributes of the type's project, using that project's case
        /// sensitivity. The result is null when the type, its project or the project's assembly
        /// info is missing.
        /// </summary>
        private static IAttributeInfo GetAptcaAttribute(ITypeInfo typeInfo)
        {
            if (typeInfo != null)
            {
                IProjectInfo project = typeInfo.Project;
                if (project != null)
                {
                    IAssemblyInfo assemblyInfo = project.AssemblyInfo;
                    if (assemblyInfo != null)
                    {
                        return RuleUtilities.GetAttribute(
                            assemblyInfo,
                            "System.Security.AllowPartiallyTrustedCallersAttribute",
                            project.CaseSensitive);
                    }
                }
            }

            return null;
        }
    }
}
