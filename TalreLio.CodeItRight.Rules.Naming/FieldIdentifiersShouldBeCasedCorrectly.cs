using System;

using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Naming
{
	/// <summary>
	/// Defines a rule to check if field names are cased
	/// correctly for their kind of field.
	/// </summary>
	[Serializable]
	[CategoryAttribute("TalreLio.Naming")]
	[ModificationDateAttribute("05/10/2016")]
	[FxCopMapping("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly")]
	public class FieldIdentifiersShouldBeCasedCorrectly : IdentifiersShouldBeCasedCorrectly
	{
		#region Constants

		private const string TITLE = "Field identifiers should be cased correctly";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = (RuleScopes)0x15A0FF;

		/// <summary>
		/// Gets the available code elements that this rule
		/// can verify.
		/// </summary>
		private const RuleTargets AVAILABLE_TARGETS = (RuleTargets)0x200800;

		#endregion

		#region Methods

		public override bool Check(IElementInfo element)
		{
			if (element != null)
			{
				// Always use CodeElementInfo:
				ICodeElementInfo member = element.ToCodeElementInfo();
				if (member != null)
				{
					// Always use the display name when processing name:
					string name = member.DisplayName;

					// Skip priviate members that start with an underscore:
					if (name != null && name.Length > 0 && name[0] == '_')
						return false;

					// See if a special word like "FxCop" is used, if so,
					// exclude it from the naming check.
					if (name != null && IsExcludedWord(element, name) == true)
						return false;

					// Apply the 'casing case' based on the rules of the
					// particular field type being checked:
					IFieldInfo field = member as IFieldInfo;
					// Public or internal fields, static readonly fields, and non-private readonly
					// fields must be pascal cased; every other field, including anything that is
					// not a field, must be camel cased.
					if (field != null && (((IMemberInfo)field).IsPublic || ((IMemberInfo)field).IsInternal))
					{
						// This overwrites the inherited configurable IdentifierCase, so after any
						// check the property reflects the last field checked rather than the
						// user's setting.
						_identifierCase = CaseOption.Pascal;
					}
					else if (field != null && ((IMemberInfo)field).IsStatic && ((IMemberInfo)field).IsReadonly)
					{
						_identifierCase = CaseOption.Pascal;
					}
					else if (field != null && ((IMemberInfo)field).IsPrivate == false && ((IMemberInfo)field).IsReadonly)
					{
						_identifierCase = CaseOption.Pascal;
					}
					else
					{
						_identifierCase = CaseOption.Camel;
					}

					// Verify the conditions of the rule:
					bool result = false;
					// Unlike the base rule, event handlers and overrides are not exempted here.
					switch (_identifierCase)
					{
						case CaseOption.Camel:
							result = NamingRuleUtilities.IsCamelCased(name) == false;
							break;
						case CaseOption.Pascal:
							result = NamingRuleUtilities.IsPascalCased(name) == false;
							break;
						case CaseOption.Upper:
							result = NamingRuleUtilities.IsUpperCased(name) == false;
							break;
					} // switch

					// Verify the rule:					
					return result;
				}
			}

			// This item did not cause a violation to occur:
			return false;
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Defines a rule to check if field names are cased
		/// correctly for their kind of field.
		/// </summary>
		public FieldIdentifiersShouldBeCasedCorrectly()
		{
			// Configure base parameters:
			this.Title = TITLE;
			this.Severity = SEVERITY;
			this.Targets = AvailableTargets;
			this.Scopes = SCOPES;
		}

		#endregion

		public override string ID { get { return "NA00026"; } }
		public override string ViolationDescription
		{
			get
			{
				return base.ViolationDescription;
			}
		}
		public override string CorrectDescription
		{
			get
			{
				return base.CorrectDescription;
			}
		}

		protected internal override string GetCorrect0Name()
		{
			if (Element != null)
			{
				ICodeElementInfo codeElementInfo = Element.ToCodeElementInfo();
				if (codeElementInfo != null)
				{
					// Always use the display name when processing name:
					string originalName = codeElementInfo.DisplayName;

					// Strip underscore at start in order to get correct
					// identifier name:
					if (originalName != null && originalName.Length > 0 && originalName[0] == '_')
						return originalName.Substring(1);
				}
			}

			return base.GetCorrect0Name();
		}
	}
}
