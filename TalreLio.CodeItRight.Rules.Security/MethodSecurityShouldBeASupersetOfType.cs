using System;
using System.Security.Permissions;

using TalreLio.CodeObjectModel.Reflection;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Rules.Security
{
	/// <summary>
	/// Method security should be a superset of type
	/// </summary>
	[Serializable]
	[FxCopMapping("Microsoft.Security", new string[] { "CA2114:MethodSecurityShouldBeASupersetOfType" })]
	[Category("TalreLio.Security")]
	[ModificationDate("10/09/2008")]
	public class MethodSecurityShouldBeASupersetOfType : TalreLioSecurityRuleBase
	{
		#region Constants
		private const string TITLE						= "Method security should be a superset of type";
		private const SeverityLevel SEVERITY		    = SeverityLevel.Information;
		private const RuleScopes SCOPES				    = RuleScopes.EntireProject;
		private const RuleTargets AVAILABLE_TARGETS     = RuleTargets.Method;
		#endregion

		#region Fields
		IAttributeInfo[] _typeAttributes;
		IAttributeInfo[] _methodAttributes;
		#endregion
		#region Public constructors
		
		public MethodSecurityShouldBeASupersetOfType()
		{
			Title		= TITLE;
			Severity	= SEVERITY;
			Targets		= AvailableTargets;
			Scopes		= SCOPES;
		}

		#endregion
		#region Public properties

		/// <summary>
		/// Gets the rule ID.
		/// </summary>
		public override string ID
		{
			get { return "SE00018"; }
		}

		/// <summary>
		/// Gets the available targets for this rule.
		/// </summary>
		public override RuleTargets AvailableTargets
		{
			get { return AVAILABLE_TARGETS; }
		}

		/// <summary>
		/// Gets the collection of avaialble auto-corrections options for this rule.
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				if( Element != null )
				{						
					IMethodInfo methodInfo = Element as IMethodInfo;

					// All three options read the stored attributes, so they describe the last
					// failing Check, and need a parent type for the type-level option.
					if( methodInfo != null && methodInfo.Parent != null )
						return new string[] {
							string.Format(
							System.Globalization.CultureInfo.InvariantCulture,
				            "Add {1} attribute(s) to the '{0}' method",
							methodInfo.DisplayName,
							SecurityRuleUtilities.GetAttributesText(_typeAttributes)
							),


							String.Format(
							System.Globalization.CultureInfo.InvariantCulture,
				            "Remove {1} attribute(s) from the '{0}' type",
							methodInfo.Parent.DisplayName,
							SecurityRuleUtilities.GetAttributesText(_typeAttributes)
							),

							String.Format(
							System.Globalization.CultureInfo.InvariantCulture,
				            "Remove {1} attribute(s) from the '{0}' method",
							methodInfo.DisplayName,
							SecurityRuleUtilities.GetAttributesText(_methodAttributes)
							)
						};
				}

				return new string[0];
			}
		}
		
		/// <summary>
		/// Gets the violation description.
		/// </summary>
		/// <value>
		/// The violation description, built from the method name and the type name.
		/// </value>
		public override string ViolationDescription
		{
			get
			{
				if( Element != null ) 
				{
					IMethodInfo methodInfo = Element as IMethodInfo;
					
					if( methodInfo != null && methodInfo.Parent != null )
						return GetSecurityRulesViolationDescription( methodInfo.DisplayName, methodInfo.Parent.DisplayName);
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the correct description.
		/// </summary>
		/// <value>
		/// The correct description, built from the type name, the type attributes,
		/// the method name and the method attributes.
		/// </value>
		public override string CorrectDescription
		{
			get
			{
				if( Element != null ) 
				{
					IMethodInfo methodInfo = Element as IMethodInfo;
					
					if( methodInfo != null && methodInfo.Parent != null )
						return GetSecurityRulesFixDescription(
							methodInfo.Parent.DisplayName,
							SecurityRuleUtilities.GetAttributesText(_typeAttributes),
							methodInfo.DisplayName,
							SecurityRuleUtilities.GetAttributesText(_methodAttributes)
							);
				}

				return string.Empty;
			}
		}
		#endregion
		#region Public methods

		/// <summary>
		/// Check the element with this rule
		/// </summary>
		/// <param name="element">The element to check</param>
		public override bool Check( IElementInfo element )
		{
			IMethodInfo methodInfo = element as IMethodInfo;

			// Deny, Assert and Demand are each checked on their own; the first failing action
			// stops the chain, so the stored attributes belong to that action only.
			if( methodInfo != null && methodInfo.Parent != null )
				if( !CheckPermissionAction( methodInfo, SecurityAction.Deny )
					|| !CheckPermissionAction( methodInfo, SecurityAction.Assert )
					|| !CheckPermissionAction( methodInfo, SecurityAction.Demand )
				)
					return true;

			return false;
		}

		private bool Correct_0( IElementInfo elementInfo )
		{
			IMethodInfo methodInfo = elementInfo as IMethodInfo;

			if (methodInfo != null && _typeAttributes != null && _typeAttributes.Length > 0)
			{
				int length = _typeAttributes.Length;

				// Argument texts are all read before any attribute is added, so adding to the
				// method cannot change what is read from the type's attributes.
				string[] texts = new string[length];

				for (int i = 0; i < length; i++)
				{
					IAttributeInfo attributeInfo = _typeAttributes[i];

					texts[i] = attributeInfo.GetArgumentsText();
				}

				for (int i = 0; i < length; i++)
				{
					IAttributeInfo attributeInfo = _typeAttributes[i];

					// Attributes without a name are skipped, since there is nothing to add to the
					// method.
					if (attributeInfo.Name != null && attributeInfo.Name.Length > 0)
						methodInfo.AddAttribute(attributeInfo.Name, texts[i]);
				}

				return true;
			}

			return false;
		}

		private bool Correct_1( IElementInfo elementInfo )
		{
			IMethodInfo methodInfo = elementInfo as IMethodInfo;

			// Removal comments the attributes out rather than deleting them; an empty array still
			// reports success.
			if (methodInfo != null && _typeAttributes != null)
			{
				int length = _typeAttributes.Length;

				for (int i = 0; i < length; i++)
				{
					IAttributeInfo attributeInfo = _typeAttributes[i];

					attributeInfo.Comment();
				}

				return true;
			}

			return false;
		}

		private bool Correct_2( IElementInfo elementInfo )
		{
			IMethodInfo methodInfo = elementInfo as IMethodInfo;

			if (methodInfo != null && _methodAttributes != null)
			{
				int length = _methodAttributes.Length;

				for (int i = 0; i < length; i++)
				{
					IAttributeInfo attributeInfo = _methodAttributes[i];

					attributeInfo.Comment();
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// This method is called when the user chooses a specific auto-correction option.
		/// The rule itself knows what to fix, the index of the option concers the user specific option.
		/// </summary>
		/// <param name="correctionOptionIndex">Index of the correction option.</param>
		public override bool Correct( int correctionOptionIndex )
		{
			base.Correct( correctionOptionIndex );

			switch(correctionOptionIndex)
			{
				case 0 :
					// 'Add {1} attribute(s) to the '{0}' method'
					return Correct_0(Element);

				case 1 : 
					// 'Remove {1} attribute(s) from the '{0}' type'
					return Correct_1(Element);

				case 2 :
					// 'Remove {1} attribute(s) from the '{0}' method'
					return Correct_2(Element);

				default : return false;
			}
	    }

		private bool CheckPermissionAction( IMethodInfo methodInfo, SecurityAction action)
		{
			IAttributeInfo[] typeAttributes = SecurityRuleUtilities.GetSecurityActionAttributes( methodInfo.Parent, action);
			IAttributeInfo[] methodAttributes = SecurityRuleUtilities.GetSecurityActionAttributes( SecurityRuleUtilities.GetSecurityAttributes( methodInfo ), action, methodInfo.CaseSensitive );
			// Reported only when both type and method carry attributes for this action and the
			// type's set is not a subset of the method's; a method with none of its own is not
			// flagged.
			if( typeAttributes != null && typeAttributes.Length>0 && methodAttributes!= null && methodAttributes.Length>0 && !SecurityRuleUtilities.IsSubsetOf( typeAttributes, methodAttributes))
			{
				// These fields feed the option texts, descriptions and corrections, so they hold
				// whatever the last failing check stored until another failure overwrites them.
				_typeAttributes = typeAttributes;
				_methodAttributes = methodAttributes;
				return false;
			}
			
			return true;
		}

		#endregion
	}
}
