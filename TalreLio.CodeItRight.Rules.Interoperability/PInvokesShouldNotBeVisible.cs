/*
 * Flags a public or protected method, declared in a public type, that is visible to other code as
 * a P/Invoke, and offers two fixes that narrow its accessibility. Check decides whether a method
 * violates the rule. For a VBasic project, or a type with no project, it needs a
 * DllImportAttribute on the method; for any other language it needs the method to be extern. The
 * description properties and AutoCorrectionOptions read the current Element and write the modifier
 * keywords in the project file's language. Correct sends option index 0 to Correct_0, which makes
 * the method protected, and index 1 to Correct_1, which makes it internal.
 */
#region

using System;
using System.Globalization;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

#endregion

namespace TalreLio.CodeItRight.Rules.Interoperability
{
    /// <summary>Defines a rule that implements "PInvokesShouldNotBeVisible".</summary>
    [Serializable]
    [ModificationDate("10/22/2010")]
    [FxCopMapping("Microsoft.Interoperability", new string[] {"CA1401:PInvokesShouldNotBeVisible"})]
    [Category("TalreLio.Interoperability")]
    public class PInvokesShouldNotBeVisible : TalreLioInteroperabilityRuleBase
    {
        private const string TITLE = "PInvokes should not be visible";
        private const SeverityLevel SEVERITY = SeverityLevel.Information;
        // The rule runs once per method and can only target methods; the constructor copies these
        // values into the base rule's properties.
        private const RuleScopes SCOPES = RuleScopes.Method;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;

        /// <summary>
        /// Gets the possible corrections.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (Element != null)
                {
                    IMethodInfo methodInfo = Element as IMethodInfo;

                    if (methodInfo != null)
                    {
                        IProjectFileInfo projectFile = methodInfo.ProjectFile;

                        if (projectFile != null)
                        {
                            // Both strings use the same project file, so the keywords match its
                            // language; their order must match the indices in Correct, where 0 is
                            // protected and 1 is internal.
                            return new string[]
                                       {
                                           string.Format(CultureInfo.InvariantCulture, "Change method \"{0}\" modifier to \"{1}\"",
                                           methodInfo.DisplayName, AmbienceProxy.ConvertModifiers(projectFile,
                                           MemberInfoModifiers.Protected)),
                                           string.Format(CultureInfo.InvariantCulture, "Change method \"{0}\" modifier to \"{1}\"",
                                           methodInfo.DisplayName, 
                                           AmbienceProxy.ConvertModifiers(projectFile, MemberInfoModifiers.Internal))
                                       };
                        }
                    }
                }

                // If the element is not a method or the method has no project file, no fix is
                // offered, and the result is an empty array rather than null.
                return new string[0];
            }
        }

        /// <summary>Execute the rule on the given element of code model.</summary>
        /// <param name="element">The element of code model.</param>
        public override bool Check(IElementInfo element)
        {
            IMethodInfo method = element as IMethodInfo;

            if (method != null)
            {
                // Private and internal methods, or methods whose parent type is not public, fall
                // through to the final false and are never reported.
                if (method.IsPublic || method.IsProtected)
                {
                    ITypeInfo parentType = method.Parent;

                    if ((parentType != null) && parentType.IsPublic)
                    {
                        ProjectInfoLanguage language = ProjectInfoLanguage.VBasic;

                        if (parentType.Project != null)
                        {
                            language = parentType.Project.Language;
                        }

                        // Visual Basic needs the explicit DllImport check before the method
                        // counts as flagged; any other language needs an extern method. A missing
                        // project is treated as Visual Basic, so the attribute test still applies.
                        if (language == ProjectInfoLanguage.VBasic)
                        {
                            // The method's CaseSensitive flag is passed along, so the attribute
                            // name is matched under that setting.
                            if (!RuleUtilities.HasAttribute(method, "System.Runtime.InteropServices.DllImportAttribute",
                                method.CaseSensitive))
                            {
                                return false;
                            }
                        }
                        else if (!method.IsExtern)
                        {
                            return false;
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        private bool Correct_0(IElementInfo elementInfo)
        {
            IMethodInfo method = elementInfo as IMethodInfo;

            if (method != null)
            {
                // If the member is used outside its declaring type, making it protected could cut
                // off those uses. The fix therefore moves the selected correction to index 1
                // (internal) and throws a CirCorrectException naming the method, without changing
                // it.
                if (method.IsMemberUsedOutsideParentType())
                {
                    SelectedCorrectionIndex = 1;

                    throw new CirCorrectException(string.Format(CultureInfo.InvariantCulture,
                        CorrectExceptions.MemberUsedOutsideTypeException, method.DisplayName));
                }

                MemberInfoModifiers modifiers = method.Modifiers;

                // The local copy of the modifiers is passed by ref; the helper sets its
                // accessibility to protected, and SetModifier then writes the result back to the
                // method.
                RuleUtilities.SetAccessibilityModifiers(ref modifiers, MemberInfoModifiers.Protected);

                method.SetModifier(modifiers);

                return true;
            }

            return false;
        }

        private bool Correct_1(IElementInfo elementInfo)
        {
            IMethodInfo method = elementInfo as IMethodInfo;

            if (method != null)
            {
                MemberInfoModifiers modifiers = method.Modifiers;

                // Unlike Correct_0, this option does not check for uses outside the type before it
                // changes the accessibility to internal.
                RuleUtilities.SetAccessibilityModifiers(ref modifiers, MemberInfoModifiers.Internal);

                method.SetModifier(modifiers);

                return true;
            }

            return false;
        }

        #region Constructor

        public PInvokesShouldNotBeVisible()
        {
            Title = TITLE;
            Severity = SEVERITY;
            // Targets is read through the overridable AvailableTargets property rather than the
            // constant, so a derived rule's value is used.
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #endregion

        /// <summary>Gets the rule id. This is a unique key identifying this rule.</summary>
        public override string ID
        {
            get
            {
                // The fixed key that identifies this rule, separate from its title.
                return "IN00005";
            }
        }

        /// <summary>Returns the available targets for this rule.</summary>
        public override RuleTargets AvailableTargets
        {
            get
            {
                return AVAILABLE_TARGETS;
            }
        }

        /// <summary>
        /// Gets the violation description.
        /// </summary>
        public override string ViolationDescription
        {
            get
            {
                if (Element != null)
                {
                    IMethodInfo method = Element as IMethodInfo;

                    if (method != null && method.Parent != null && method.Parent.DisplayName != null)
                    {
                        // As in Check, a missing project falls back to VBasic, so the message
                        // chosen matches the test that found the violation.
                        ProjectInfoLanguage language = ProjectInfoLanguage.VBasic;

                        if (method.Parent.Project != null)
                        {
                            language = method.Parent.Project.Language;
                        }

                        if (language == ProjectInfoLanguage.VBasic)
                        {
                            // Template 0 describes the DllImport form used for VBasic, and
                            // template 1 the extern form used by other languages. Both get the
                            // parent type's name and then the method's name.
                            return GetInteroperabilityRulesViolationDescription(0, 
                                method.Parent.DisplayName, method.DisplayName);
                        }

                        return GetInteroperabilityRulesViolationDescription(1, 
                            method.Parent.DisplayName, method.DisplayName);
                    }
                }

                // Returns an empty string when there is no method, no parent type or no parent
                // display name.
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the correct description.
        /// </summary>
        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                {
                    IMethodInfo method = Element as IMethodInfo;

                    if (method != null)
                    {
                        IProjectFileInfo projectFile = method.ProjectFile;

                        if (projectFile != null)
                        {
                            // Both candidate modifiers are written in the project file's language,
                            // the same way AutoCorrectionOptions writes them.
                            return GetInteroperabilityRulesFixDescription(method.DisplayName,
                                AmbienceProxy.ConvertModifiers(projectFile, MemberInfoModifiers.Protected),
                                AmbienceProxy.ConvertModifiers(projectFile, MemberInfoModifiers.Internal));
                        }
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Fix the current violation.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            // The base class is called for every index, including an invalid one, before the
            // switch.
            base.Correct(correctionOptionIndex);

            switch (correctionOptionIndex)
            {
                case 0:
                    {
                        return Correct_0(Element);
                    }

                case 1:
                    {
                        return Correct_1(Element);
                    }

                // Any index other than 0 or 1 changes nothing and reports failure.
                default:
                    {
                        return false;
                    }
            }
        }
    }
}
