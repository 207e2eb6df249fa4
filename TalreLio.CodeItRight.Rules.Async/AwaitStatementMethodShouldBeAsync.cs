/*
 * Reports a method that lacks the async modifier but whose body contains an await, and can correct
 * it by adding that modifier. Check first tests the host version string and the element type, then
 * both conditions, and on a match sets _canCorrect and returns true. The option and description
 * properties, and Correct, all read Element rather than anything kept by Check, so they describe
 * and change whatever element Element holds at that moment. Correct with option 0 passes Element
 * to Correct_0, which updates the method's modifiers.
 */
using System;
using System.Globalization;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;

namespace TalreLio.CodeItRight.Rules.Async
{
    /// <summary>
    /// Flags a method that is not async but whose body contains await. Only this rule in the group
    /// can correct code, by adding the async modifier.
    /// </summary>
    [Serializable]
    [CategoryAttribute("TalreLio.Async")]
    [ModificationDateAttribute("02/24/2013")]
    public class AwaitStatementMethodShouldBeAsync : TalreLioAsyncRuleBase
    {
        #region Fields

        private const string TITLE = "Await statement method should be async";
        private const SeverityLevel SEVERITY = SeverityLevel.Information;
        private const RuleScopes SCOPES = RuleScopes.WholeSolution | RuleScopes.WholeProject | RuleScopes.Class | RuleScopes.Structure | RuleScopes.Method;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;

        #endregion

        #region Properties

        /// <summary>
        /// The single option here lines up with case 0 in Correct. When Element is not a method,
        /// the list is empty and no option index is valid.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (Element != null)
                {
                    var method = Element as IMethodInfo;
                    if (method != null)
                    {
                        return new string[] { 
                            string.Format(CultureInfo.InvariantCulture, "Add async modifier to the method \"{0}\"", method.DisplayName)
                        };
                    }
                }

                return new string[0];
            }
        }

        #endregion

        #region Methods

        public override bool Check(IElementInfo element)
        {
            // Only these four version strings enable the rule; for any other value of
            // Constants.Version, Check reports nothing for any element.
            if (TalreLio.Core.Constants.Version != "11.0" && TalreLio.Core.Constants.Version != "12.0" && TalreLio.Core.Constants.Version != "14.0" && TalreLio.Core.Constants.Version != "15.0")
            {
                return false;
            }

            if (!(element is IMethodInfo))
            {
                return false;
            }

            IMethodInfo methodInfo = element as IMethodInfo;
            if (methodInfo != null)
            {
                // An async method is never reported here, even if it contains no await at all.
                if (!methodInfo.IsAsync && MethodBodyContainsAwait(methodInfo))
                {
                    // This rule has no CanCorrect override, so correcting depends on this flag as
                    // used by the base class.
                    _canCorrect = true;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reached only through Correct with index 0, and always given the current Element.
        /// </summary>
        private bool Correct_0(IElementInfo elementInfo)
        {
            // A null element throws, while a non-null element that is not a method returns false
            // and leaves the code unchanged.
            if (elementInfo == null)
                throw new CirCorrectException("Internal error - The element is not specified.");

            var methodInfo = elementInfo as IMethodInfo;
            if (methodInfo != null)
            {
                // The async flag is ORed into the existing modifiers, so access and other
                // modifiers are kept.
                MemberInfoModifiers mod = methodInfo.Modifiers | MemberInfoModifiers.Async;
                // SetModifier receives the full combined set. For example, public static becomes
                // public static async, and a method that already had Async keeps the same set.
                methodInfo.SetModifier(mod);

                return true;
            }

            return false;
        }
        #endregion

        #region Constructors

        public AwaitStatementMethodShouldBeAsync(): base()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #endregion

        #region TalreLioAsyncRuleBase Members

        public override string ID
        {
            get { return "AS00010"; }
        }

        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        public override string ViolationDescription
        {
            get
            {
                if (Element != null)
                {
                    var method = Element as IMethodInfo;
                    if (method != null)
                    {
                        // Both the violation text and the fix text use DisplayName here.
                        return GetAsyncRulesViolationDescription(method.DisplayName);
                    }
                }

                return string.Empty;
            }
        }

        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                {
                    var method = Element as IMethodInfo;
                    if (method != null)
                    {
                        return GetAsyncRulesFixDescription(method.DisplayName);
                    }
                }

                return string.Empty;
            }
        }

        public override bool Correct(int correctionOptionIndex)
        {
            // The base Correct runs first. Its result is ignored, and only option index 0 does
            // anything; any other index returns false.
            base.Correct(correctionOptionIndex);

            // For example, Correct(1) still runs the base Correct and then returns false without
            // touching the method.
            switch (correctionOptionIndex)
            {
                case 0:
                    return Correct_0(Element);
            }

            return false;
        }

        #endregion
       
    }
}
