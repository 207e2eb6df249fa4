/*
 * Flags public static methods on top-level public types that are marked ComVisible(true) inside a
 * project marked ComVisible(false), and offers one fix that sets ComVisible to false on the
 * method. Check runs first and records in _options whether the method already has a
 * ComVisibleAttribute. The option text, the fix description and Correct all read that field, so
 * they describe and apply the fix for the element most recently reported. Correct_0 either
 * rewrites the existing attribute's argument or adds a new attribute.
 */
namespace TalreLio.CodeItRight.Rules.Interoperability
{
    using System;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;
    using TalreLio.CodeItRight.Sdk.Core.Rules;
    using TalreLio.CodeItRight.Sdk.Utils;
    using System.Globalization;
    using System.Diagnostics.CodeAnalysis;
    using TalreLio.CodeItRight.Sdk.Core.Exceptions;

#pragma warning disable 1591

    [
    Serializable,
    Category("TalreLio.Interoperability"),
    FxCopMapping("Microsoft.Interoperability", "CA1407:AvoidStaticMembersInComVisibleTypes"),
    ModificationDate("09/21/2009"),
    ]
    public class AvoidStaticMembersInComVisibleTypes : TalreLioInteroperabilityRuleBase
    {
        /// <summary>
        /// The two fix variants. Their integer values, 0 and 1, are passed to the base class to
        /// choose the fix description text, and 0 is also the only index Correct handles.
        /// </summary>
        enum CorrectOptions
        {
            ChangeMethodComVisibleToFalse,
            AddComVisibleWithFalse
        }

        private const string TITLE = "Avoid static members in ComVisible types";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        private const RuleScopes SCOPES = RuleScopes.Project;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;

        /// <summary>
        /// Set by each Check that reports a method, and read afterwards by AutoCorrectionOptions,
        /// CorrectDescription and Correct_0. It holds its default, ChangeMethodComVisibleToFalse,
        /// until Check first reports something.
        /// </summary>
        private CorrectOptions _options;

        /// <summary>
        /// Yields at most one option, so the user's choice is always index 0. Its wording follows
        /// _options, and an element that is not a method gets an empty array.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                IElementInfo element = this.Element;
                if (element != null)
                {
                    IMethodInfo methodInfo = element as IMethodInfo;
                    if (methodInfo != null)
                    {
                        if (_options == CorrectOptions.ChangeMethodComVisibleToFalse)
                        {
                            return new string[] { string.Format(CultureInfo.InvariantCulture, "Change the \"{1}\" value of the method \"{0}\" to False", methodInfo.DisplayName, "System.Runtime.InteropServices.ComVisibleAttribute") };
                        }
                        else
                        {
                            return new string[] { string.Format(CultureInfo.InvariantCulture, "Add the \"{1}\" attribute with value False to the method \"{0}\"", methodInfo.DisplayName, "System.Runtime.InteropServices.ComVisibleAttribute") };
                        }
                    }
                }
                return new string[0];
            }
        }

        public override bool Check(IElementInfo element)
        {
            IMethodInfo methodInfo = element as IMethodInfo;
            // Only static methods count, and constructors and destructors are excluded, so a
            // static constructor never triggers the rule.
            if (methodInfo != null
                && methodInfo.IsStatic
                && !methodInfo.IsConstructor && !methodInfo.IsDestructor)
            {
                bool caseSensitive = methodInfo.CaseSensitive;

                ITypeInfo typeInfo = methodInfo.Parent;
                // A null Parent on the type means it is not nested, so only public top-level types
                // are examined.
                if (typeInfo != null && typeInfo.IsPublic && typeInfo.Parent == null)
                {
                    IProjectInfo projectInfo = typeInfo.Project;
                    // ASP projects and the program entry point are exempt before any attribute is
                    // inspected.
                    if (projectInfo != null && projectInfo.IsAspProject) { return false; }
                    if (methodInfo.IsMainMethod()) { return false; }
                    // The rule applies only when the project explicitly sets ComVisible to false
                    // and the type explicitly sets it to true. An unset value on either side does
                    // not match.
                    if (projectInfo != null && projectInfo.IsComVisibleSetAndEqualToSpecifiedValue(false) && typeInfo.IsComVisibleSetAndEqualToSpecifiedValue(true))
                    {
                        // Methods marked as COM registration or unregistration functions are
                        // exempt. A method already set to ComVisible(false) already complies.
                        if (methodInfo.HasAttribute("System.Runtime.InteropServices.ComRegisterFunctionAttribute", caseSensitive)) { return false; }
                        if (methodInfo.HasAttribute("System.Runtime.InteropServices.ComUnregisterFunctionAttribute", caseSensitive)) { return false; }
                        if (methodInfo.IsComVisibleSetAndEqualToSpecifiedValue(false)) { return false; }

                        // Any ComVisible attribute still present here does not hold false, so the
                        // fix edits it; otherwise the fix adds a new one.
                        if (methodInfo.HasAttribute("System.Runtime.InteropServices.ComVisibleAttribute", caseSensitive))
                        {
                            this._options = CorrectOptions.ChangeMethodComVisibleToFalse;
                        }
                        else
                        {
                            this._options = CorrectOptions.AddComVisibleWithFalse;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Applies the variant stored by the last Check. It writes the literal as false when the
        /// language is case-sensitive and as False otherwise.
        /// </summary>
        private bool Correct_0(IElementInfo elementInfo)
        {
            IMethodInfo methodInfo = elementInfo as IMethodInfo;
            if (methodInfo != null)
            {
                IAttributeInfo attribute = methodInfo.GetAttribute("System.Runtime.InteropServices.ComVisibleAttribute", methodInfo.CaseSensitive);
                if (this._options == CorrectOptions.ChangeMethodComVisibleToFalse)
                {
                    // If the attribute is no longer found, nothing is changed and false is
                    // returned.
                    if (attribute != null)
                    {
                        attribute.SetArgumentsText(methodInfo.CaseSensitive ? "false" : "False");
                        return true;
                    }
                }
                else
                {
                    // A second ComVisible attribute is refused with a CirCorrectException rather
                    // than added as a duplicate.
                    if (attribute != null)
                    {
                        throw new CirCorrectException(string.Format("The method {0} has already marked with ComVisible attribute.", methodInfo.Name));
                    }
                    methodInfo.AddAttribute("System.Runtime.InteropServices.ComVisibleAttribute", methodInfo.CaseSensitive ? "false" : "False");
                    return true;
                }
            }
            return false;
        }

        public AvoidStaticMembersInComVisibleTypes()
            : base()
        {
            this.Title = TITLE;
            this.Severity = SEVERITY;
            this.Targets = AvailableTargets;
            this.Scopes = SCOPES;
        }

        #region Public Properties

        public override string ID { get { return "IN00004"; } }

        public override RuleTargets AvailableTargets { get { return AVAILABLE_TARGETS; } }

        /// <summary>
        /// Passes the type's display name, then the method's display name, as format arguments. It
        /// returns empty when the element is not a method or the type's name is unavailable.
        /// </summary>
        public override string ViolationDescription
        {
            get
            {
                IElementInfo element = this.Element;
                if (element != null)
                {
                    IMethodInfo methodInfo = element as IMethodInfo;
                    if (methodInfo != null)
                    {
                        if (methodInfo.Parent != null && methodInfo.Parent.DisplayName != null)
                        {
                            return GetInteroperabilityRulesViolationDescription(new object[] { methodInfo.Parent.DisplayName, methodInfo.DisplayName });
                        }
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
                    IMethodInfo methodInfo = element as IMethodInfo;
                    if (methodInfo != null)
                    {
                        if (methodInfo.Parent != null && methodInfo.Parent.DisplayName != null)
                        {
                            if (_options == CorrectOptions.ChangeMethodComVisibleToFalse)
                            {
                                return GetInteroperabilityRulesFixDescription((int)CorrectOptions.ChangeMethodComVisibleToFalse, methodInfo.DisplayName);
                            }
                            else
                            {
                                return GetInteroperabilityRulesFixDescription((int)CorrectOptions.AddComVisibleWithFalse, methodInfo.DisplayName);
                            }
                        }
                    }
                }
                return string.Empty;
            }
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Only index 0 is handled. Correct_0 then chooses between editing and adding from
        /// _options, not from the index, so the AddComVisibleWithFalse variant is also reached
        /// through index 0.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            base.Correct(correctionOptionIndex);
            switch (correctionOptionIndex)
            {
                case (int)(CorrectOptions.ChangeMethodComVisibleToFalse):
                    return Correct_0(this.Element);
            }
            return false;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Returns true when the ComVisible attribute that RuleUtilities finds has exactly one
        /// positional argument whose source region is as wide as the text False. For example,
        /// StartColumn 20 and EndColumn 25 give a width of 5, which matches. Only the width is
        /// compared, not the text itself.
        /// </summary>
        private static bool ComVisibilitySpecifiedAndDefaultFalse(IMethodInfo methodInfo, bool isCaseSensitive)
        {
            TalreLio.CodeObjectModel.Reflection.IAttribute comVisibleAttribute = RuleUtilities.GetComVisibleAttribute(methodInfo, isCaseSensitive);
            if (comVisibleAttribute != null)
            {
                if (comVisibleAttribute.PositionalArguments != null && comVisibleAttribute.PositionalArguments.Count == 1)
                {
                    TalreLio.CodeObjectModel.Reflection.IExpression argument = comVisibleAttribute.PositionalArguments[0];
                    if (argument.Region != null && (argument.Region.EndColumn - argument.Region.StartColumn == "False".Length))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion
    }

#pragma warning restore 1591

}
