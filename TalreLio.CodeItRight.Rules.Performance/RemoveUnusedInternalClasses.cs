namespace TalreLio.CodeItRight.Rules.Performance
{
    using System;
    using TalreLio.CodeItRight.Sdk.Core.Rules;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;
    using TalreLio.CodeObjectModel.Reflection;
    using System.Globalization;
    using System.Collections;
    using TalreLio.CodeItRight.Sdk.Core.Exceptions;
    using TalreLio.CodeItRight.Sdk.Utils;

    /// <summary>
    /// Checks that internal classes are instantiated.
    /// </summary>
    [Serializable]
    [ModificationDate("08/12/2009")]
    [FxCopMapping("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    [Category("TalreLio.Performance")]
    public class RemoveUnusedInternalClasses : TalreLioPerformanceRuleBase
    {
        // CA1812:Internal class that is apparently never instantiated. If so, remove the code from the assembly.
        // If this class is intended to contain only static methods, consider adding a private constructor to prevent
        // the compiler from generating the default constructor.

        #region Constructor

        private const string TITLE = "Remove unused internal classes";
        private const SeverityLevel SEVERITY = SeverityLevel.Error;
        private const RuleScopes SCOPES = RuleScopes.Class | RuleScopes.File;
        private const string CATEGORY = "Performance";
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class | RuleTargets.InternalClass;

        #endregion

        public override string[] AutoCorrectionOptions
        {
            get
            {
                // Unlike the other rule, no project file is needed here, so an option is offered
                // for any type element.
                ITypeInfo type = this.Element as ITypeInfo;
                if (type != null)
                {
                    return new string[] {
                        "Comment out the \"" + type.DisplayName + "\" type"
                    };
                }
                return new string[] { };
            }
        }

        public override bool Check(IElementInfo element)
        {
            // Only elements exposing their members are examined, since entry-point detection needs
            // to search for a Main member.
            ITypeMembersInfo typeInfo = element as ITypeMembersInfo;

            // Types holding a static Main or named as the project startup object are never
            // flagged, because they are used by the runtime rather than by code references.
            if (typeInfo != null && 
                !this.ContainsStaticMain(typeInfo) && 
                !this.IsStartupObject(typeInfo))
            {
                Hashtable searchCache;
                // The search cache is required by the call signature but not used afterwards; any
                // found usage region clears the violation.
                ProjectFileSortedRegionsDictionary regionDictionary = 
                    RuleUtilities.FindTypeUsage(typeInfo, true, out searchCache);

                if (regionDictionary != null && regionDictionary.Count > 0)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        #region Actions

        private bool Correct_0(IElementInfo elementInfo)
        {
            ITypeInfo typeInfo = elementInfo as ITypeInfo;
            if (typeInfo != null)
            {
                // The type is commented out rather than deleted, so the correction can be undone
                // by hand.
                typeInfo.Comment();
                return true;
            }
            return false;
        }

        #endregion

        public RemoveUnusedInternalClasses()
            : base()
        {
            this.Title = TITLE;
            this.Severity = SEVERITY;
            this.Targets = AvailableTargets;
            this.Scopes = SCOPES;
        }

        #region RuleBase Members

        /// <summary>
        /// The Id of this rule. No naming restrictions, though the name should be unique.
        /// </summary>
        public override string ID
        {
            get { return "PE00008"; }
        }

        /// <summary>
        /// Gets or sets the targets of the rule.
        /// </summary>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        /// <summary>
        /// Returns a violation description template that defines the violation. If the nature of the violation depends on captures,
        /// use {} brackets with provided index of a capture; e.g. A method {0}() violates...
        /// </summary>
        public override string ViolationDescription
        {
            get
            {
                if (this.Element != null)
                {
                    ITypeInfo type = this.Element as ITypeInfo;
                    if (type != null)
                    {
                        return GetPerformanceRulesViolationDescription(type.DisplayName);
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns a Correction template that defines the Correction strategy for a violation. You can use Captures in the same
        /// manner that you use them in the ViolationDescription property.
        /// </summary>
        public override string CorrectDescription
        {
            get
            {
                if (this.Element != null)
                {
                    ITypeInfo type = this.Element as ITypeInfo;
                    if (type != null)
                    {
                        return GetPerformanceRulesFixDescription(type.DisplayName);
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Corrects the specified violation. 
        /// </summary>
        /// <param name="correctionOptionIndex">The index of auto correction option provided by the rule.</param>
        /// <returns>True if correction is successful otherwise false.</returns>
        public override bool Correct(int correctionOptionIndex)
        {
            base.Correct(correctionOptionIndex);

            switch (correctionOptionIndex)
            {
                case 0:
                    return this.Correct_0(this.Element);
                default:
                    return false;
            }
        }

        #endregion

        #region Check Utils

        /// <summary>
        /// Object contains the static Main method.
        /// </summary>
        /// <param name="typeInfo">The type to check.</param>
        /// <returns>True or False.</returns>
        private bool ContainsStaticMain(ITypeMembersInfo typeInfo)
        {
            // Any static method named Main counts, whatever its signature or return type.
            IMemberInfo[] memberInfos = typeInfo.SearchMember("Main");
            if (memberInfos != null)
            {
                for (int i = 0, loopTo = memberInfos.Length; i < loopTo; i++)
                {
                    IMemberInfo memberInfo = memberInfos[i];
                    if (memberInfo is IMethodInfo && memberInfo.IsStatic)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Gets a value indicate whether the StartupObject of the project is the type.
        /// </summary>
        /// <param name="typeInfo">The type to check.</param>
        /// <returns>True if the type is the startup object of its project.</returns>
        private bool IsStartupObject(ITypeMembersInfo typeInfo)
        {
            string fullName = typeInfo.FullyQualifiedName;
            string displayName = typeInfo.DisplayName;
            IProjectInfo projectInfo = typeInfo.Project;
            if (projectInfo != null)
            {
                string startupObject = projectInfo.StartupObject;
                if (startupObject != null && startupObject.Length > 0)
                {
                    // The length check first lets mismatched names skip the comparison; case
                    // sensitivity follows the type's language.
                    if (fullName != null && startupObject.Length == fullName.Length &&
                        string.Compare(startupObject, fullName, !typeInfo.CaseSensitive, CultureInfo.InvariantCulture) == 0)
                    {
                        return true;
                    }
                    else if (displayName != null)
                    {
                        if (startupObject.Length == displayName.Length &&
                            string.Compare(startupObject, displayName, !typeInfo.CaseSensitive, CultureInfo.InvariantCulture) == 0)
                        {
                            return true;
                        }
                        else if (startupObject.Length > displayName.Length)
                        {
                            // Both sides are lowered with the invariant culture so the suffix test
                            // does not vary by locale.
                            if (!typeInfo.CaseSensitive && startupObject.ToLower(
                                CultureInfo.InvariantCulture).EndsWith(
                                displayName.ToLower(CultureInfo.InvariantCulture)))
                            {
                                return true;
                            }
                            else if (typeInfo.CaseSensitive && startupObject.EndsWith(displayName))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        #endregion
    }
}
