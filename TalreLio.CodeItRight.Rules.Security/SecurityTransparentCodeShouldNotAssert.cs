using System;
using System.Security.Permissions;

using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Security
{
	/// <summary>Security rules: check for types and methods that are not security critical and contain Assert calls.</summary>
	[FxCopMapping("Microsoft.Security", new string[] { "CA2128:SecurityTransparentCodeShouldNotAssert" })]
	[SerializableAttribute()]
	[CategoryAttribute("TalreLio.Security")]
	[ModificationDateAttribute("07/22/2008")]
	public class SecurityTransparentCodeShouldNotAssert : TalreLioSecurityRuleBase
	{
		#region Constants

		private const String TITLE = "Security transparent code should not assert";
		private const SeverityLevel SEVERITY = SeverityLevel.CriticalError;
		private const RuleScopes SCOPES = RuleScopes.Ambiences | RuleScopes.Methods | RuleScopes.Delegates | RuleScopes.Constructors |
			RuleScopes.Destructors | RuleScopes.Lambdas | RuleScopes.Accessors | RuleScopes.AnonymousMethods;
		// Includes types as targets because Check and Correct_0 handle ITypeInfo as well as
		// methods.
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method | RuleTargets.AllTypes;

		#endregion

		#region Properties

        /// <summary>Gets the actions for correcting the violations.</summary>
		public override String[] AutoCorrectionOptions
		{
            get
            {
                if (Element != null)
                {
					ITypeInfo typeInfo = Element as ITypeInfo;
					if (typeInfo != null)
					{
						// Only one option is offered; its index 0 maps to Correct_0, which tests
						// the type first and then the method, in the same order.
						return new String[] { "Add \"System.Security.SecurityCriticalAttribute\" to the \"" + typeInfo.DisplayName + "\" type" };
					}

					IMethodInfo methodInfo = Element as IMethodInfo;
					if (methodInfo != null)
					{
						return new String[] { "Add \"System.Security.SecurityCriticalAttribute\" to the \"" + methodInfo.DisplayName + "\" method" };
					}
                }

                return new String[0];
            }
		}

		#endregion
	
		#region Functions

        /// <summary>Performs the code analysis that determines if the element correpsonds to the rule's specifications.</summary>
        /// <param name="element">The element to check.</param>
        /// <returns>Returns a boolean value indicating if the element corresponds to the rule's specifications.</returns>
		public override Boolean Check(IElementInfo element)
		{
			// Types are checked first; a type that is neither critical nor asserting falls
			// through, and the cast to method then fails, so it returns false.
			ITypeInfo typeInfo = element as ITypeInfo;
			if (typeInfo != null)
			{
				// The false argument is passed to IsSecurityCritical for both types and methods;
				// critical code may assert, so it is never reported.
				if (SecurityRuleUtilities.IsSecurityCritical(typeInfo, false))
				{
					return false;
				}
				else if (SecurityRuleUtilities.HasSecurityAction(typeInfo, SecurityAction.Assert))
				{
					return true;
				}
			}

			IMethodInfo methodInfo = element as IMethodInfo;
			if (methodInfo != null)
			{
				// check security critical methods
				if (SecurityRuleUtilities.IsSecurityCritical(methodInfo, false))
				{
					return false;
				}
				else if (SecurityRuleUtilities.HasSecurityAction(methodInfo, SecurityAction.Assert) &&
					!SecurityRuleUtilities.HasSecurityAction(methodInfo.Parent, SecurityAction.Assert))
				{
					return true;
				}
			}

			return false;
		}

		#region Corrections

        /// <summary>Corrects the violations for the specified element.</summary>
        /// <param name="elementInfo">The element for which to correct the violations.</param>
        /// <returns>Returns a boolean indicating if the violations for the element have been corrected.</returns>
		private Boolean Correct_0(IElementInfo elementInfo)
		{
			// Type is tested before method so an element that implements both interfaces is
			// treated as a type, matching Check and the descriptions.
			if (elementInfo != null)
			{
				ITypeInfo typeInfo = elementInfo as ITypeInfo;
				if (typeInfo != null)
				{
					typeInfo.AddAttribute("System.Security.SecurityCriticalAttribute");
					return true;
				}

				IMethodInfo methodInfo = elementInfo as IMethodInfo;
				if (methodInfo != null)
				{
					methodInfo.AddAttribute("System.Security.SecurityCriticalAttribute");
					return true;
				}
			}

			// Unlike the other rules, returns false when the element is neither a type nor a
			// method.
			return false;
		}

		#endregion

		#endregion

		#region Constructors

        /// <summary>Initializes a new instance of the <see cref="SecurityTransparentCodeShouldNotAssert"/> class.</summary>
        public SecurityTransparentCodeShouldNotAssert()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #endregion

        #region Properties

        /// <summary>Gets the rule's ID.</summary>
        /// <remarks><para>The ID is used internally to locate the rule object after its assembly is dynamically loaded.</para></remarks>
        public override String ID
        {
            get { return "SE00010"; }
        }

        /// <summary>Gets the targets that this rule can have.</summary>
        /// <value>A combination of one or multiple values of the <see cref="RuleTargets"/> enumeration.</value>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        /// <summary>Gets a string indicating the type of violation detected by this rule.</summary>
        /// <value>The description of the violation.</value>
		public override String ViolationDescription
		{
			get 
			{
				if (Element != null)
				{
					ITypeInfo typeInfo = Element as ITypeInfo;
					if (typeInfo != null)
					{
						// The second argument fills the element kind into the message text; it
						// must match the kind tested in Check.
						return GetSecurityRulesViolationDescription(typeInfo.DisplayName, "type");
					}

					IMethodInfo methodInfo = Element as IMethodInfo;
					if (methodInfo != null)
					{
						return GetSecurityRulesViolationDescription(methodInfo.DisplayName, "method");
					}
				}

				return String.Empty;
			}
		}

        /// <summary>Gets a string indicating the type of correction proposed by this rule.</summary>
        /// <value>The description of the correction.</value>
        public override String CorrectDescription
        {
            get
            {
                if (Element != null)
                {
					ITypeInfo typeInfo = Element as ITypeInfo;
					if (typeInfo != null)
					{
						return GetSecurityRulesFixDescription(typeInfo.DisplayName, "type");
					}

					IMethodInfo methodInfo = Element as IMethodInfo;
					if (methodInfo != null)
					{
						return GetSecurityRulesFixDescription(methodInfo.DisplayName, "method");
					}
                }

                return String.Empty;
            }
        }

        #endregion

        #region Functions

        /// <summary>Corrects the violations using the specified correction option.</summary>
        /// <param name="correctionOptionIndex">The index of the correction option.</param>
        /// <returns>Returns a boolean indicating if the violations have been corrected.</returns>
		public override Boolean Correct(Int32 correctionOptionIndex)
		{
			// Index 0 is the only option; any other index returns false after the base call.
			base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex)
			{
				case 0: // Add System.Security.SecurityCriticalAttribute to the type/method
					return Correct_0(Element);
			}

			return false;
		}

		#endregion
	}
}
