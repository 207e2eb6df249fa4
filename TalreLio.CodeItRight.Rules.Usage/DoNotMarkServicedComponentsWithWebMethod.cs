/*
 * Flags a method that carries System.Web.Services.WebMethodAttribute and is declared in a type
 * assignable to System.EnterpriseServices.ServicedComponent, and offers one auto-correction that
 * comments that attribute out. Check judges only the element passed to it. The correction options,
 * both descriptions and Correct instead read the rule's Element property, so they return text or
 * make edits only once Element holds a method. Correct first calls the base class and then sends
 * option index 0 to Correct_0; any other index returns false.
 */
using System;
using System.CodeDom;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Utils;

using System.Globalization;


namespace TalreLio.CodeItRight.Rules.Usage
{
    [Serializable]
    [Category("TalreLio.Usage")]
    [FxCopMappingAttribute("Microsoft.Usage", new string[] { "CA2212:DoNotMarkServicedComponentsWithWebMethod" })]
    [ModificationDate("03/28/2008")]
    internal class DoNotMarkServicedComponentsWithWebMethod : TalreLioUsageRuleBase
    {
        #region Constants
        //Rule info
        private const string TITLE = "Do not mark serviced components with WebMethod";
        private const SeverityLevel SEVERITY = SeverityLevel.Error;

        // The scope covers methods and properties, but the only target is Method, and Check
        // returns false for any element that is not an IMethodInfo.
        private const RuleScopes SCOPES = RuleScopes.MethodsAndProperties;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;

        #endregion

        #region AutoCorrectionOptions
        /// <summary>
        /// Gets the attribute specific auto correction options.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                // The option list stays empty until Element is set. Its single entry is index 0,
                // the only index that Correct handles.
                if (this.Element != null)
                {
                    return new string[] { @"Comment out the type ""System.Web.Services.WebMethodAttribute"" attribute in the ServicedComponent method" };
                }
                return new string[0];
            }
        }
        #endregion

        #region Check
        /// <summary>
        /// Checks the specified element info.
        /// </summary>
        /// <param name="element">The element info.</param>
        public override bool Check(IElementInfo element)
        {

            // Any element that is not an IMethodInfo fails this cast and reaches the final return
            // false.
            IMethodInfo methodInfo = element as IMethodInfo;
            if (methodInfo != null)
            {
                ITypeInfo typeInfo = methodInfo.Parent;
                // The test is made on the method's declaring type. A method with no Parent is
                // never flagged.
                if ((typeInfo != null) && (typeInfo.IsAssignableFrom("System.EnterpriseServices.ServicedComponent")))
                {
                    // The lookup passes the method's own CaseSensitive flag, so the attribute name
                    // is matched with the casing rules of the method's source language.
                    if (RuleUtilities.HasAttribute(methodInfo, "System.Web.Services.WebMethodAttribute", methodInfo.CaseSensitive))
                    {
                        return true;
                    }
                }
            }

            return false;

        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the rule ID.
        /// </summary>
        public override string ID
        {
            get { return "US00015"; }
        }


        /// <summary>
        /// Gets the available targets.
        /// </summary>
        /// <value>The available targets.</value>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        /// <summary>
        /// Gets the violation description.
        /// </summary>
        public override string ViolationDescription
        {
            get
            {
                if (this.Element != null)
                {
                    IMethodInfo methodInfo = this.Element as IMethodInfo;
                    if (methodInfo != null)
                    {
                        // The result is an HTML fragment, and it uses display names rather than
                        // fully qualified names. It dereferences Parent, which is set for any
                        // method that passed Check.
                        return string.Format(CultureInfo.InvariantCulture, "<P>Method <span class=\"code-fragment\">{0}</span> in type <span class=\"code-fragment\">{1}</span> that inherits from <b>System.EnterpriseServices.ServicedComponent</b> class is marked with <b>System.Web.Services.WebMethodAttribute</b>.</P>", methodInfo.DisplayName, methodInfo.Parent.DisplayName);
                    }
                }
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
                if (this.Element != null)
                {
                    IMethodInfo methodInfo = this.Element as IMethodInfo;
                    if (methodInfo != null)
                    {
                        // Like the violation text, this is HTML that names only the method. A
                        // non-method Element gives an empty string.
                        return string.Format(CultureInfo.InvariantCulture, "<P>The rule provides the following auto-correct options:<UL><LI>Comment out the <b>System.Web.Services.WebMethodAttribute</b> in the method <span class=\"code-fragment\">{0}</span></UL></P>", methodInfo.DisplayName);
                    }
                }
                return string.Empty;
            }
        }
        #endregion

        #region Constructor
        // The rule's constants are copied into the base properties. Targets is read through the
        // AvailableTargets override rather than straight from the constant.
        public DoNotMarkServicedComponentsWithWebMethod()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;

        }

        #endregion

        #region Correct
        /// <summary>
        /// Corrects the code block using the specified correction option index.
        /// </summary>
        /// <param name="correctionOptionIndex">Index of the correction option.</param>
        /// <returns></returns>
        public override bool Correct(int correctionOptionIndex)
        {
            base.Correct(correctionOptionIndex);

            switch (correctionOptionIndex)
            {
                // Correct_0 receives Element and re-checks its type itself, so an Element that is
                // not a method results in false and no edit.
                case 0: return Correct_0(this.Element);
            }
            return false;
        }

        #region Correct_0

        /// <summary>
        /// Comments out the WebMethod attribute of the method.
        /// </summary>
        /// <param name="elementInfo">The element info.</param>
        /// <returns>true if successful</returns>
        private bool Correct_0(IElementInfo elementInfo)
        {

            IMethodInfo methodInfo = elementInfo as IMethodInfo;
            if (methodInfo != null)
            {
                // The attribute is looked up with the same name and case rule that Check used, so
                // it finds the attribute Check saw. If that attribute has been removed since, the
                // lookup gives null and Correct_0 returns false.
                IAttributeInfo attributeInfo = RuleUtilities.GetAttribute(methodInfo, "System.Web.Services.WebMethodAttribute", methodInfo.CaseSensitive);
                if (attributeInfo != null)
                {
                    attributeInfo.Comment();
                    // True is returned as soon as Comment has been called; its outcome is not
                    // inspected.
                    return true;
                }
            }
            return false;

        }

        #endregion

        #endregion
    }
}
