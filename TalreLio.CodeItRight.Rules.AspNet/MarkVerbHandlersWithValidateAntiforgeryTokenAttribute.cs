/*
 * Flags MVC controller actions whose HTTP verb attributes and anti-forgery token attribute don't
 * fit together, and offers attribute edits to correct them. Check reads the method's attributes
 * through RetreiveInfoFromMethodAttribute, sorts the action into one of five CorrectOptions cases
 * and stores that case in _options. AutoCorrectionOptions, ViolationDescription,
 * CorrectDescription and Correct all switch on the stored case, so Check must run on an element
 * before they are read for it. Correct maps the chosen option index to Correct_0 or Correct_1,
 * whose cases line up with the order of the labels in AutoCorrectionOptions.
 */
using System;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    [CategoryAttribute("TalreLio.AspNet;TalreLio.Security")]
    [FxCopMapping("ASP.NET.MVC.Security", "CA5332:MarkVerbHandlersWithValidateAntiforgeryToken")]
    [ModificationDate("11/10/2011")]
    [Serializable]
    public class MarkVerbHandlersWithValidateAntiforgeryTokenAttribute : TalreLioAspNetRuleBase
    {
        private const string TITLE = "Use ValidateAntiforgeryTokenAttribute to protect against potential CSRF attacks in MVC controller action";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        /// <summary>
        /// Scopes reach the assembly, class and both kinds of method, while the targets are methods
        /// only; Check itself acts only on IMethodInfo elements.
        /// </summary>
        private const RuleScopes SCOPES =
            RuleScopes.Assembly
            | RuleScopes.Class
            | RuleScopes.InstanceMethod
            | RuleScopes.StaticMethod;

        private const RuleTargets AVAILABLE_TARGETS =
            RuleTargets.Method;

        /// <summary>
        /// Case found by the last Check call and read by every other member; until Check sets it,
        /// it holds the enum's first value, MissingValidateAntiForgeryTokenAttribute.
        /// </summary>
        private CorrectOptions _options;

        #region Properties
        public override string[] AutoCorrectionOptions
        {
            get
            {
                // With no element no corrections are offered; otherwise the labels depend on the
                // case Check stored, and each label's position is the index Correct expects for
                // it.
                if (Element != null)
                {
                    switch (_options)
                    {
                        case CorrectOptions.MissingValidateAntiForgeryTokenAttribute:
                            return new[]
                                       {
                                           "Add \"System.Web.Mvc.HttpGetAttribute\" attribute",
                                           "Add \"System.Web.Mvc.ValidateAntiForgeryTokenAttribute\" and \"System.Web.Mvc.HttpPostAttribute\" attributes"
                                       };
                        case CorrectOptions.ValidateAntiForgeryTokenAttributeDefinedWithoutPost:
                            return new[]
                                       {
                                           "Add \"System.Web.Mvc.HttpPostAttribute\" attribute"
                                       };
                        case CorrectOptions.ValidateAntiForgeryTokenAttributeDefinedWithPostGetAttribute:
                            return new[]
                                       {
                                           "Comment out \"System.Web.Mvc.HttpGetAttribute\" attribute",
                                           "Comment out \"System.Web.Mvc.ValidateAntiForgeryTokenAttribute\" attribute"
                                       };
                        case CorrectOptions.ValidateAntiForgeryTokenAttributeDefinedWithGetAttribute:
                            return new[]
                                       {
                                           "Comment out \"System.Web.Mvc.ValidateAntiForgeryTokenAttribute\" attribute"
                                       };
                        case CorrectOptions.MissingValidateAntiForgeryTokenAttributeWithPost:
                            return new[]
                                       {
                                           "Add \"System.Web.Mvc.ValidateAntiForgeryTokenAttribute\" attribute"
                                       };
                    }
                }
                return new string[0];
            }
        }
        #endregion

        #region Check
        public override bool Check(IElementInfo element)
        {
            var methodInfo = element as IMethodInfo;
            // Only methods that RuleUtilities recognises as MVC controller actions are examined;
            // anything else is reported as no violation.
            if (methodInfo != null && RuleUtilities.IsMVCControllerAction(methodInfo))
            {
                EnabledHttpVerbs verbs;
                bool antiForgeryTokenDefined;
                // foundHttpVerb is true when HttpGet, HttpPost, HttpPut or AcceptVerbs is on the
                // method itself; the token counts whether it sits on the method or on its class.
                var foundHttpVerb = RetreiveInfoFromMethodAttribute(methodInfo, out verbs, out antiForgeryTokenDefined);
                // Without any verb attribute the action answers both GET and POST, so the first
                // two cases are decided before the verb flags are looked at.
                if (!antiForgeryTokenDefined && !foundHttpVerb)
                {
                    _options = CorrectOptions.MissingValidateAntiForgeryTokenAttribute;
                    return true;
                }
                if (antiForgeryTokenDefined && !foundHttpVerb)
                {
                    _options = CorrectOptions.ValidateAntiForgeryTokenAttributeDefinedWithoutPost;
                    return true;
                }
                // Example: [HttpGet][HttpPost][ValidateAntiForgeryToken] sets Get and Post with
                // the token present, so this case wins before the Get-only test below.
                if (verbs.Get && verbs.Post)
                {
                    if (antiForgeryTokenDefined)
                    {
                        _options = CorrectOptions.ValidateAntiForgeryTokenAttributeDefinedWithPostGetAttribute;
                        return true;
                    }
                }
                // Any action reaching here with Get set and the token present has Post off, since
                // the combined case has already returned.
                if (verbs.Get)
                {
                    if (antiForgeryTokenDefined)
                    {
                        _options = CorrectOptions.ValidateAntiForgeryTokenAttributeDefinedWithGetAttribute;
                        return true;
                    }
                }
                // Covers [HttpPost] or [HttpPut] without the token, and also [HttpGet][HttpPost]
                // without it, which falls through both Get tests. Post with the token, Get alone
                // without it, or AcceptVerbs alone all return false.
                if (verbs.Post && !antiForgeryTokenDefined)
                {
                    _options = CorrectOptions.MissingValidateAntiForgeryTokenAttributeWithPost;
                    return true;
                }
            }
            return false;
        }
        #endregion

        public MarkVerbHandlersWithValidateAntiforgeryTokenAttribute()
        {
            Title = TITLE;
            Severity = SEVERITY;
            // Targets is read from AvailableTargets, so both report the same method-only target.
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #region Correct_0
        /// <summary>
        /// Applies the first label of AutoCorrectionOptions for the stored case; each case returns
        /// true only when it added or commented out an attribute.
        /// </summary>
        private bool Correct_0(IElementInfo elementInfo)
        {
            var methodInfo = elementInfo as IMethodInfo;
            if (methodInfo != null)
            {
                switch (_options)
                {
                    case CorrectOptions.MissingValidateAntiForgeryTokenAttribute:
                        // An action with neither verb nor token becomes GET-only, which Check then
                        // treats as compliant since no token is expected there.
                        methodInfo.AddAttribute("System.Web.Mvc.HttpGetAttribute");
                        return true;
                    case CorrectOptions.ValidateAntiForgeryTokenAttributeDefinedWithoutPost:
                        // With the token already present, adding HttpPost leaves a protected
                        // POST-only action that Check no longer flags.
                        methodInfo.AddAttribute("System.Web.Mvc.HttpPostAttribute");
                        return true;
                    case CorrectOptions.ValidateAntiForgeryTokenAttributeDefinedWithPostGetAttribute:
                        // if both post and get then subtract the get 
                        var getAttribute = methodInfo.GetAttribute("System.Web.Mvc.HttpGetAttribute", methodInfo.CaseSensitive);
                        // If the HttpGet attribute can't be found on the method, the break leads
                        // to a false result.
                        if (getAttribute != null)
                        {
                            getAttribute.Comment();
                            return true;
                        }
                        break;
                    case CorrectOptions.ValidateAntiForgeryTokenAttributeDefinedWithGetAttribute:
                        // this should be wrong, so we will comment out the antiforgery
                        var attributeInfo = methodInfo.GetAttribute("System.Web.Mvc.ValidateAntiForgeryTokenAttribute", methodInfo.CaseSensitive);
                        // The token is looked up on the method only, so when it came from the
                        // class attribute nothing is found and false is returned.
                        if (attributeInfo != null)
                        {
                            attributeInfo.Comment();
                            return true;
                        }
                        break;
                    case CorrectOptions.MissingValidateAntiForgeryTokenAttributeWithPost:
                        methodInfo.AddAttribute("System.Web.Mvc.ValidateAntiForgeryTokenAttribute");
                        return true;
                }
            }
            return false;
        }
        #endregion

        #region Correct_1
        /// <summary>
        /// Applies the second label; only the two cases that list a second label are handled, and
        /// every other case returns false.
        /// </summary>
        private bool Correct_1(IElementInfo elementInfo)
        {
            var methodInfo = elementInfo as IMethodInfo;
            if (methodInfo != null)
            {
                switch (_options)
                {
                    case CorrectOptions.MissingValidateAntiForgeryTokenAttribute:
                        // Adding both makes a verb-less action POST-only and protected, which
                        // Check then treats as compliant.
                        methodInfo.AddAttribute("System.Web.Mvc.ValidateAntiForgeryTokenAttribute");
                        methodInfo.AddAttribute("System.Web.Mvc.HttpPostAttribute");
                        return true;
                    case CorrectOptions.ValidateAntiForgeryTokenAttributeDefinedWithPostGetAttribute:
                        // Removes the token instead of the GET verb, leaving an action that
                        // answers GET and POST without the token.
                        var attributeInfo = methodInfo.GetAttribute("System.Web.Mvc.ValidateAntiForgeryTokenAttribute", methodInfo.CaseSensitive);
                        if (attributeInfo != null)
                        {
                            attributeInfo.Comment();
                            return true;
                        }
                        break;
                }
            }
            return false;
        }
        #endregion

        #region Descriptions
        public override string ID
        {
            // The concatenation yields the string "AN0036".
            get { return "AN00" + 36; }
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
                    var methodInfo = Element as IMethodInfo;
                    if (methodInfo != null)
                    {
                        switch (_options)
                        {
                            case CorrectOptions.MissingValidateAntiForgeryTokenAttribute:
                                // Passes the case's position, 0 to 4 in enum order, with the
                                // method's display name to the base class helper; an unset element
                                // or a non-method element yields an empty string.
                                return base.GetAspNetRulesViolationDescription(0, methodInfo.DisplayName);
                            case CorrectOptions.ValidateAntiForgeryTokenAttributeDefinedWithoutPost:
                                return base.GetAspNetRulesViolationDescription(1, methodInfo.DisplayName);
                            case CorrectOptions.ValidateAntiForgeryTokenAttributeDefinedWithPostGetAttribute:
                                return base.GetAspNetRulesViolationDescription(2, methodInfo.DisplayName);
                            case CorrectOptions.ValidateAntiForgeryTokenAttributeDefinedWithGetAttribute:
                                return base.GetAspNetRulesViolationDescription(3, methodInfo.DisplayName);
                            case CorrectOptions.MissingValidateAntiForgeryTokenAttributeWithPost:
                                return base.GetAspNetRulesViolationDescription(4, methodInfo.DisplayName);
                        }
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Same indexing and fallbacks as ViolationDescription, but using the base class's fix
        /// text.
        /// </summary>
        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                {
                    var methodInfo = Element as IMethodInfo;
                    if (methodInfo != null)
                    {
                        switch (_options)
                        {
                            case CorrectOptions.MissingValidateAntiForgeryTokenAttribute:
                                return base.GetAspNetRulesFixDescription(0, methodInfo.DisplayName);
                            case CorrectOptions.ValidateAntiForgeryTokenAttributeDefinedWithoutPost:
                                return base.GetAspNetRulesFixDescription(1, methodInfo.DisplayName);
                            case CorrectOptions.ValidateAntiForgeryTokenAttributeDefinedWithPostGetAttribute:
                                return base.GetAspNetRulesFixDescription(2, methodInfo.DisplayName);
                            case CorrectOptions.ValidateAntiForgeryTokenAttributeDefinedWithGetAttribute:
                                return base.GetAspNetRulesFixDescription(3, methodInfo.DisplayName);
                            case CorrectOptions.MissingValidateAntiForgeryTokenAttributeWithPost:
                                return base.GetAspNetRulesFixDescription(4, methodInfo.DisplayName);
                        }
                    }
                }
                return string.Empty;
            }
        }
        #endregion

        public override bool Correct(int correctionOptionIndex)
        {
            // The base Correct runs first, then the index picks the correction; any index other
            // than 0 or 1 returns false.
            base.Correct(correctionOptionIndex);

            switch (correctionOptionIndex)
            {
                case 0:
                    return Correct_0(Element);
                case 1:
                    return Correct_1(Element);
                default:
                    return false;
            }
        }

        // Helpers
        private struct EnabledHttpVerbs
        {
            public bool Delete;
            public bool Get;
            public bool Head;
            public bool Post;
            public bool Put;
        }
        /// <summary>
        /// Five outcomes of Check; their declaration order matches the 0 to 4 indexes passed to the
        /// description helpers.
        /// </summary>
        private enum CorrectOptions
        {
            MissingValidateAntiForgeryTokenAttribute,
            ValidateAntiForgeryTokenAttributeDefinedWithoutPost,
            ValidateAntiForgeryTokenAttributeDefinedWithPostGetAttribute,
            ValidateAntiForgeryTokenAttributeDefinedWithGetAttribute,
            MissingValidateAntiForgeryTokenAttributeWithPost
        }
        /// <summary>
        /// Reads a method's verb and token attributes, matching names with the method's own case
        /// sensitivity. HttpPut is recorded as Post, and AcceptVerbs only marks a verb as found
        /// without setting any flag.
        /// </summary>
        private static bool RetreiveInfoFromMethodAttribute(IMethodInfo methodInfo, out EnabledHttpVerbs verbs, out bool antiForgeryTokenDefined)
        {
            verbs = new EnabledHttpVerbs();
            antiForgeryTokenDefined = false;
            bool foundHttpVerb = false;
            // A token on the class counts, so every action of a class marked with it is treated as
            // protected.
            if (methodInfo.HasAttribute("System.Web.Mvc.ValidateAntiForgeryTokenAttribute", methodInfo.CaseSensitive) ||
                methodInfo.Parent.HasAttribute("System.Web.Mvc.ValidateAntiForgeryTokenAttribute", methodInfo.CaseSensitive))
            {
                antiForgeryTokenDefined = true;
            }

            
            if (methodInfo.HasAttribute("System.Web.Mvc.HttpGetAttribute", methodInfo.CaseSensitive))
            {
                verbs.Get = true;
                foundHttpVerb = true;
            }
            if (methodInfo.HasAttribute("System.Web.Mvc.HttpPostAttribute", methodInfo.CaseSensitive) ||
                methodInfo.HasAttribute("System.Web.Mvc.HttpPutAttribute", methodInfo.CaseSensitive))
            {
                verbs.Post = true;
                foundHttpVerb = true;
            }
            var acceptVerbsAttribute = methodInfo.GetAttribute("System.Web.Mvc.AcceptVerbsAttribute", methodInfo.CaseSensitive);
            if (acceptVerbsAttribute != null)
            {
                foundHttpVerb = true;
            }
            // if no direct http actions then should consider mvc default to get and post mapping. 
            if (!foundHttpVerb)
            {
                verbs.Get = true;
                verbs.Post = true;
            }

            // Tells Check whether any verb attribute was written on the method, apart from the
            // defaulted flags.
            return foundHttpVerb;
        }
    }
}
