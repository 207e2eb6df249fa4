using System;
using System.Linq;
using System.Globalization;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Usage
{
	/// <description>
	/// Using 'new' to hide base class methods is confusing to those using the derived class.
	/// </description>
	/// <example>
	/// In the following example, B inherits from A, and both 
	/// implementations of M hide one another:
	/// class A
	/// {
	/// 	public void M()
	/// 	{
	/// 	}
	/// }
	/// 
	/// class B: A
	/// {
	/// 	public new void M()
	/// 	{
	/// 	}
	/// 	
	/// 	public new void M(int i)
	/// 	{
	/// 	}
	/// }
	/// </example>
	/// <fix>
	/// Manually remove the 'new' keyword from the modifiers list of the method.
	/// </fix>
	[Serializable]
	[ModificationDate("03/25/2013")]
	[Category("TalreLio.Usage")]
	public class AvoidUseNewKeywordForHidingMethods : TalreLioUsageRuleBase
	{
		#region Rule Fields

		private const string TITLE = "Avoid use of 'new' keyword for hiding methods";
		private const SeverityLevel SEVERITY = SeverityLevel.High;
		private const RuleScopes SCOPES = RuleScopes.Method
										 | RuleScopes.Accessor
										 | RuleScopes.Lambda
										 | RuleScopes.AnonymousMethod
										 | RuleScopes.AnonymousDelegateMethod
										 | RuleScopes.AnonymousBlockMethod;

		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.MethodDeclaration;

		#endregion

		#region IRule Members

		public override string[] AutoCorrectionOptions
		{
			get
			{
				if (Element != null)
				{
					IMethodInfo method = Element as IMethodInfo;
					if (method != null)
					{
						// The only option describes a manual step, since the automatic fix is
						// disabled.
						return new string[] { String.Format(CultureInfo.InvariantCulture, "Remove the \"new\" keyword from \"{0}\" method manually", method.DisplayName) };
					}
				}

				return new string[0];
			}
		}

		/// <summary>
		/// Skipped when all rules run, because the fix has to be done by hand.
		/// </summary>
		public override bool SkipOnCheckAll
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Always reports false whatever value is assigned, so this rule never offers an automatic
		/// fix; the setter only stores the value.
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

		/// <summary>
		/// Check for violation to rule
		/// </summary>
		/// <param name="element">Element to check for rule violation</param>
		/// <returns>true if the rule is violated; otherwise false</returns>
		public override bool Check(IElementInfo element)
		{
			IMethodInfo methodInfo = element as IMethodInfo;

			// Flags any method declared with the 'new' modifier, whether or not a base member with
			// the same signature actually exists.
			if (methodInfo != null && (methodInfo.Modifiers & MemberInfoModifiers.New) == MemberInfoModifiers.New)
			{
				return true;
			}

			return false;
		}

		#endregion

		#region Rule Members

		/// <summary>
		/// Creates a new rule instance
		/// </summary>
		public AvoidUseNewKeywordForHidingMethods()
		{
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}

		/// <summary>
		/// Unique rule identifier. Recommend GUID.
		/// </summary>
		public override string ID
		{
			get { return "US00028"; }
		}

		public override RuleTargets AvailableTargets
		{
			get { return AVAILABLE_TARGETS; }
		}

		/// <summary>
		/// Gets the violation description.
		/// </summary>
		/// <value>The violation description.</value>
		public override string ViolationDescription
		{
			get
			{
				if (Element != null)
				{
					IMethodInfo method = Element as IMethodInfo;
					if (method != null)
					{
						return GetUsageRulesViolationDescription(method.DisplayName);
					}
				}

				return String.Empty;
			}
		}

		/// <summary>
		/// Gets the correct description.
		/// </summary>
		/// <value>The correct description.</value>
		public override string CorrectDescription
		{
			get
			{
				if (Element != null)
				{
					IMethodInfo method = Element as IMethodInfo;
					if (method != null)
					{
						return GetUsageRulesFixDescription(method.DisplayName);
					}
				}

				return String.Empty;
			}
		}

		#endregion
	}
}
