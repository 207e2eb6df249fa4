using System;
using System.Globalization;
using System.Security.Permissions;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Security
{
	/// <summary>
	/// Implements the CA2120 - Securing serialization constructors.
	/// </summary>
	/// <remarks>
	/// This rule is mapped to the FxCop rule "Microsoft.Security : CA2120 : SecureSerializationConstructors"
	/// </remarks>
	[Serializable]
	[FxCopMapping("Microsoft.Security", new string[] { "CA2120:SecureSerializationConstructors" })]
	[Category("TalreLio.Security")]
	[ModificationDate("09/29/2008")]
	public class SecureSerializationConstructors : TalreLioSecurityRuleBase
	{
		#region Constants

		private const string TITLE = "Secure serialization constructors";
		private const SeverityLevel SEVERITY = SeverityLevel.Error;
		private const RuleScopes SCOPES = RuleScopes.InternalMember | RuleScopes.PrivateMember | 
			RuleScopes.ProtectedAndInternalMember | RuleScopes.ProtectedMember | RuleScopes.ProtectedOrInternalMember |
			RuleScopes.PublicMember;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class;

		#endregion

		#region Private fields

		// Both fields are filled only when Check reports a violation; they hold the
		// deserialization constructor and the security attributes to copy onto it.
		private IMethodInfo _methodInfo;
		private IAttributeInfo[] _attributes;

		#endregion

		#region Public methods overrides

		/// <summary>
		/// Gets array of strings which are description of auto-corrections options.
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				if (Element != null)
				{
					ITypeInfo typeInfo = Element as ITypeInfo;
					if (typeInfo != null && _methodInfo != null)
					{
						string attributeName = SecurityRuleUtilities.GetAttributesText(_attributes);

						return new string[]
							{
								String.Format(CultureInfo.InvariantCulture, "Add attribute '{0}' to the serialization constructor", attributeName)
							};
					}
				}

				return new string[0];
			} // get AutoCorrectionOptions
		} // AutoCorrectionOptions

		#endregion

		#region Public methods

		// Reports a non-static ISerializable type whose deserialization constructor has no
		// security check while some other instance constructor has one. The first secured
		// constructor found supplies the attributes to copy.
		public override bool Check(IElementInfo element)
		{
			ITypeMembersInfo typeMembersInfo = element as ITypeMembersInfo;
			if (typeMembersInfo != null && !typeMembersInfo.IsStatic && typeMembersInfo.IsAssignableFrom("System.Runtime.Serialization.ISerializable"))
			{
				// Get deserialize constructor
				IMethodInfo deserializeConstructor = UsageRuleUtilities.GetDeserializationConstructor(typeMembersInfo);

				// Check if the serialization constructor exist and is not secured
				if (deserializeConstructor != null && !SecurityRuleUtilities.HasSecurityCheck(deserializeConstructor))
				{
					// Get member info
					IMemberInfo[] memberInfo = typeMembersInfo.SearchMember("#ctor", false);

					if (memberInfo != null)
					{
						for (int j = 0, count = memberInfo.Length; j < count; j ++)
						{
							IMemberInfo memberInfoCandidate = memberInfo[j];

							// Static constructors and the deserialization constructor itself are
							// skipped, so only peer instance constructors are used as a source of
							// attributes.
							if ( memberInfoCandidate != null && !memberInfoCandidate.IsStatic && !UsageRuleUtilities.IsDeserializationConstructor(memberInfoCandidate) )
							{
								// Look for another constructor that is secured
								if (SecurityRuleUtilities.HasSecurityCheck(memberInfoCandidate))
								{
									_methodInfo = deserializeConstructor;
									_attributes = SecurityRuleUtilities.GetSecurityAttributes(memberInfoCandidate);
									
									// The violation is shown on the constructor rather than on the
									// class element that was checked.
									SetDisplayedElement(_methodInfo);

									return true;
								}
							}
						}
					}
				}
			}

			return false;
		}

		#region Auto-Corrections

		// Copies every security attribute of the secured constructor onto the deserialization
		// constructor. It returns false when Check found no violation.
		private bool Correct_0(IElementInfo elementInfo)
		{
			if (_methodInfo != null)
			{
				// All argument texts are read before any attribute is added, so collecting them
				// finishes before the target constructor is modified.
				int length = _attributes.Length;
				string[] attributesText = new string[length];

				for (int index = 0; index < length; index++)
				{
					IAttributeInfo attributeInfo = _attributes[index];
					attributesText[index] = attributeInfo.GetArgumentsText();
				}

				for (int index = 0; index < length; index++)
				{
					IAttributeInfo attributeInfo = _attributes[index];

					string attributeName = attributeInfo.Name;
					// Attributes without a name are skipped and not added.
					if (attributeName != null && attributeName.Length > 0)
						_methodInfo.AddAttribute(attributeInfo.Name, attributesText[index]);
				}

				return true;
			}

			return false;
		}
		#endregion
		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the SecureSerializationConstructors rule.
		/// </summary>
		public SecureSerializationConstructors()
		{
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}
		#endregion

		#region Presentation methods
		
		/// <summary>
		/// Gets the rule unique identifier.
		/// </summary>
		public override string ID
		{
			get { return "SE00014"; }
		}

		/// <summary>
		/// Gets available targets for current rule.
		/// </summary>
		public override RuleTargets AvailableTargets
		{
			get { return AVAILABLE_TARGETS; }
		}

		/// <summary>
		/// Gets the violation description for a specific element.
		/// </summary>
		public override string ViolationDescription
		{
			get
			{
				if (Element != null)
				{
					ITypeInfo typeInfo = Element as ITypeInfo;
					if (typeInfo != null && _methodInfo != null)
						return GetSecurityRulesViolationDescription(typeInfo.DisplayName);
				}

				return String.Empty;
			}
		}

		/// <summary>
		/// Gets the correct description for a specific element.
		/// </summary>
		public override string CorrectDescription
		{
			get
			{
				if (Element != null)
				{
					if (Element != null)
					{
						ITypeInfo typeInfo = Element as ITypeInfo;
						if (typeInfo != null && _methodInfo != null)
						{
							string attributeName = SecurityRuleUtilities.GetAttributesText(_attributes);

							return GetSecurityRulesFixDescription(attributeName);
						}
					}
				}

				return String.Empty;
			}
		}

		/// <summary>
		/// Corrects the violation for a specific element.
		/// </summary>
		public override bool Correct(int correctionOptionIndex)
		{
			base.Correct(correctionOptionIndex);

			// Only one correction exists, so any index other than 0 returns false.
			switch(correctionOptionIndex)
			{
				case 0:

					return Correct_0(Element);
			}

			return false;
		} // Correct
		#endregion
	} // SecureSerializationConstructors
} // TalreLio.CodeItRight.Rules.Security
