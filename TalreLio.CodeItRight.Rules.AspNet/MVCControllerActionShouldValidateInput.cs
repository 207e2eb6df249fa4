using System;
using System.ComponentModel;

using TalreLio.Core.Services;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Reflection;
using TalreLio.CodeItRight.Sdk.Utils;
using CategoryAttribute = TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// ControllerActionShouldValidateInput defines a rule that will check if the ValidateRequestAttribute
    /// attribute is applied to MVC controller action and will enable it automatically.
    /// </summary>
	[Serializable]
    [Category("TalreLio.AspNet;TalreLio.Security")]
    [ModificationDate("11/10/2011")]
    [FxCopMapping("ASP.NET.MVC.Security" ,new string[]{ "CA5333:ControllerActionShouldValidateInput" })]
    public class MVCControllerActionShouldValidateInput : TalreLioAspNetRuleBase
    {
        #region Private Fields

        private const string TITLE	= "Enable request validation in MVC controller action";
        private const SeverityLevel SEVERITY	= SeverityLevel.Warning;
		private const RuleScopes  SCOPES		= RuleScopes.File;
        // Limits the rule to controller actions, which Check relies on when it casts the element
        // to a method.
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;	

        #endregion

        #region CodeItRight Rule Implementation

        /// <summary>
        /// Gets the auto correction options that can be applied
        /// to fix the rule violation.
        /// </summary>
        /// <value></value>
        /// <returns>String array containing auto correction options.</returns>
        public override string[] AutoCorrectionOptions 
        { 
            get
            {
                if (this.Element != null)
                {
                    return new string [] {"Set \"ValidateRequestAttribute\" value to true"};
                }
                return new string[]{};
            }
        }

        /// <summary>
        /// Analyzes the given element to determine whether the current rule is violated.
        /// </summary>
        /// <param name="element">The element.</param>
        public override bool Check(IElementInfo element)
        {
            IMethodInfo methodInfo = element as IMethodInfo;
            // Only methods recognised as MVC controller actions are examined; every other element
            // is never a violation.
            if (methodInfo != null && RuleUtilities.IsMVCControllerAction(methodInfo))
            {
                // Looks up the attribute by its full type name; the final argument is passed as
                // true in both the check and the fix, so they always search the same way.
                IAttributeInfo validateInputAttribute = RuleUtilities.GetAttribute(methodInfo, "System.Web.Mvc.ValidateInputAttribute", true);
                if (validateInputAttribute != null)
                {
                    // Only the first argument is inspected. An action without the attribute, or
                    // with any first argument other than a literal "false" (such as a constant or
                    // expression), is not reported.
                    string validateRequestArgumentText = validateInputAttribute.GetArgumentText(0);
                    // Ignores case so that the Visual Basic spelling "False" is matched as well as
                    // C# "false".
                    if (validateRequestArgumentText != null && 
                        String.Compare(validateRequestArgumentText, "false", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;	
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Changes codes in the current document to fix the rule violation.
        /// </summary>
        private bool Correct_0(IElementInfo elementInfo)
        {
            IMethodInfo methodInfo = elementInfo as IMethodInfo;
            if (methodInfo != null)
            {
                // Repeats the check against the current method, so a method that no longer carries
                // a false first argument is left unchanged and false is returned.
                IAttributeInfo validateInputAttribute = RuleUtilities.GetAttribute(methodInfo, "System.Web.Mvc.ValidateInputAttribute", true);
                if (validateInputAttribute != null)
                {
                    string validateRequestArgumentText = validateInputAttribute.GetArgumentText(0);
                    if (validateRequestArgumentText != null &&
                        String.Compare(validateRequestArgumentText, "false", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Chooses the literal by language: "true" for case-sensitive sources such
                        // as C#, "True" otherwise, e.g. Visual Basic.
                        string validateRequestArgumentTextNew = methodInfo.CaseSensitive ? "true" : "True";
                        // A second argument, when present, is carried over after the new first
                        // one, e.g. arguments (false, X) become "true, X"; an empty second
                        // argument is dropped.
                        string enableAttributeArgumentText = validateInputAttribute.GetArgumentText(1);
                        if (enableAttributeArgumentText != null && enableAttributeArgumentText.Length > 0)
                        {
                            validateRequestArgumentTextNew = validateRequestArgumentTextNew + ", " + enableAttributeArgumentText;
                        }
                        // Replaces the whole argument list, so any argument after the second is
                        // not kept.
                        validateInputAttribute.SetArgumentsText(validateRequestArgumentTextNew);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MVCControllerActionShouldValidateInput"/> class.
        /// </summary>
        public MVCControllerActionShouldValidateInput()
        {
            this.Title	= TITLE;
            this.Severity	= SEVERITY;
            // Targets must be taken from AvailableTargets so that the rule only ever receives
            // controller actions.
            this.Targets = this.AvailableTargets;
            this.Scopes	= SCOPES;
        }

        /// <summary>
        /// Gets the rule id, e.g. "MN0080".
        /// </summary>
        /// <value></value>
        /// <returns>String value representing the rule id.</returns>
        /// <remarks>
        /// Auto generated rule ids should be used. This ensures that
        /// no two rules ids are the same. Keep in mind that a rule needs 
        /// to have an id of 3 or more characters and the last 4 
        /// characters must be an integer. The 4 numeric characters are padded with
        /// zeroes, e.g. CR0018.
        /// </remarks>
        public override string ID 
        {
			get {return "AN00012";}
        }

		/// <summary>
        /// Gets the available targets for a specific rule. This value is for available targets
        /// filter purpose and the rule target dependence should be reflected in the Check, Correct
        /// and VerifySource methods. Default implementation returns Rule.Targets.
        /// </summary>
        /// <value></value>
        /// <returns>RuleTargets value representing the available targets.</returns>
        public override RuleTargets AvailableTargets 
        {
			get {return AVAILABLE_TARGETS;}
        }

        /// <summary>
        /// Gets the description about the current rule violation.
        /// </summary>
        /// <value></value>
        /// <returns>String value representing the rule violation description.</returns>
        public override string ViolationDescription 
        { 
            get
            {
                if (this.Element != null)
                {
                    return base.GetAspNetRulesViolationDescription();
                }
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Gets the auto-correction performed when this rule has been violated.
        /// </summary>
        /// <value></value>
        /// <returns>String value representing auto-correction description.</returns>
        public override string CorrectDescription 
        { 
            get
            {
                if (this.Element != null)
                {
                    return base.GetAspNetRulesFixDescription();
                }
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Changes codes in the current document to fix the rule violation.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            // The base call runs before the fix is chosen; only option 0 exists, and any other
            // index returns false without changing anything.
            base.Correct(correctionOptionIndex);

			switch(correctionOptionIndex)
			{
				case 0:
					return this.Correct_0(this.Element);
			}
			return false;
        }

        #endregion

    }
}
