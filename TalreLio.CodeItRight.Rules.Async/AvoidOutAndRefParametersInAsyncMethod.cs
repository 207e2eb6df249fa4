/*
 * Flags async methods that declare any ref or out parameter, as an informational rule with ID
 * AS00004 that offers no automatic correction. Check is the detection entry point and delegates
 * the parameter test to HasOutRefParameter once the element is known to be an async method. The
 * correction-option and description properties read the base Element and produce text only when it
 * is an IMethodInfo; otherwise they return empty results.
 */
using System;
using System.Globalization;
using System.Linq;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Rules.Async
{
    [Serializable]
    [ModificationDateAttribute("02/13/2013")]
    [CategoryAttribute("TalreLio.Async")]
    public class AvoidOutAndRefParametersInAsyncMethod : TalreLioAsyncRuleBase
    {
        #region Fields

        private const string TITLE = "Avoid \"out\" and \"ref\" parameters in async method";
        private const SeverityLevel SEVERITY = SeverityLevel.Information;
        private const RuleScopes SCOPES = RuleScopes.WholeSolution | RuleScopes.WholeProject | RuleScopes.Class | RuleScopes.Structure | RuleScopes.Method;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;

        #endregion

        #region Properties

        /// <summary>
        /// Returns one manual-fix hint that names the method by its DisplayName when Element is a
        /// method, and an empty array otherwise, so callers always get an array to enumerate.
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
                            string.Format(CultureInfo.InvariantCulture, "Remove \"ref\" or \"out\" parameters from the method \"{0}\" manually", method.DisplayName)
                        };
                    }
                }

                return new string[0];
            }
        }

        /// <summary>
        /// Always true, so this rule reports that it is skipped on check-all runs.
        /// </summary>
        public override bool SkipOnCheckAll
        {
            get { return true; }
        }

        /// <summary>
        /// The getter always reports false, whatever was assigned; the setter still stores the
        /// value in _canCorrect.
        /// </summary>
        public override bool CanCorrect
        {
            get
            {
                return false;
            }
            set
            {
                _canCorrect = value;
            }
        }

        #endregion

        #region Methods

        public override bool Check(IElementInfo element)
        {
            // The rule applies only when TalreLio.Core.Constants.Version equals one of these four
            // strings; any other value returns false before the element is looked at.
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
                // Both conditions must hold: a synchronous method with ref parameters is not
                // reported, and neither is an async method without them.
                if (methodInfo.IsAsync && HasOutRefParameter(methodInfo))
                {
                    // Clearing _canCorrect marks the violation just found as manual-fix only,
                    // which matches Correct returning false.
                    _canCorrect = false;

                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Targets is taken from the virtual AvailableTargets, which here returns
        /// AVAILABLE_TARGETS, so the rule targets methods only.
        /// </summary>
        public AvoidOutAndRefParametersInAsyncMethod(): base()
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
            get { return "AS00004"; }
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
                        // The violation text uses the method's Name, whereas the correction text
                        // below uses DisplayName.
                        return GetAsyncRulesViolationDescription(method.Name);
                    }
                }

                return String.Empty;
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

                return String.Empty;
            }
        }

        /// <summary>
        /// No automatic fix exists, so every option index returns false.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
           return false;
        }

        #endregion
        

    }
}
