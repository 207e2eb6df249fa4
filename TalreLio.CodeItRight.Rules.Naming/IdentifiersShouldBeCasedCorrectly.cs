using System;

using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Naming
{
	/// <summary>
	/// Defines a rule to check if the names of code elements
	/// are cased correctly.
	/// </summary>
	[Serializable]
	[CategoryAttribute("TalreLio.Naming")]
	[ModificationDateAttribute("08/18/2009")]
	[FxCopMapping("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly")]
	public class IdentifiersShouldBeCasedCorrectly : TalreLioNamingRuleBase
	{
		#region Constants

		private const string TITLE = "Identifiers should be cased correctly";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = (RuleScopes)0x15A0FF;
		private const RuleTargets AVAILABLE_TARGETS = (RuleTargets)0x3FFFF0;

		#endregion

		#region Fields

		/// <summary>
		/// Protected internal because the field-casing subclass overwrites it per element before
		/// checking, replacing the configured value.
		/// </summary>
		protected internal CaseOption _identifierCase;
		private bool _processEventHandlers = false;

		#endregion

		#region Properties

		/// <summary>
		/// Set and get the name case that will be checked for all
		/// elements.
		/// </summary>
		[ConfigurablePropertyAttribute(),
		System.ComponentModel.DescriptionAttribute("Name case notation to check")]
		public CaseOption IdentifierCase
		{
			get { return _identifierCase; }
			set { _identifierCase = value; }
		}

		/// <summary>
		/// Whether event handlers should be processed
		/// </summary>
		[ConfigurablePropertyAttribute,
		System.ComponentModel.DescriptionAttribute("Process event handlers")]
		public bool ProcessEventHandlers
		{
			get { return _processEventHandlers; }
			set { _processEventHandlers = value; }
		}

		public override string[] AutoCorrectionOptions
		{
			get
			{
				// GetCorrect0Name may also clear _canCorrect as a side effect when the name had to
				// be made unique.
				string correctedName = GetCorrect0Name();
				if (correctedName.Length > 0)
				{
					// Slot 0 of the user options always holds the computed rename; it is replaced,
					// not appended, so repeated reads do not grow the list.
					if (_userCorrectOptions.Count > 0)
						_userCorrectOptions[0] = correctedName;
					else
						_userCorrectOptions.Add(correctedName);
				}

				return base.AutoCorrectionOptions;
			}
		}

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
					// Skip constructors (".ctor"), and destructors (".dtor"):
					IMethodInfo method = member as IMethodInfo;
					if (method != null)
					{
						if (method.IsConstructor == true || method.IsDestructor)
							return false;
					}

					// Skip operators:
					IOperatorInfo op = member as IOperatorInfo;
					if (op != null)
						return false;

					// Skip indexers:
					IIndexerInfo indexer = member as IIndexerInfo;
					if (indexer != null)
						return false;

					// Always use the display name when processing name:
					string name = member.DisplayName;

					// Skip priviate members that start with an underscore:
					if (name != null && name.Length > 0 && name[0] == '_')
						return false;

					// See if a special word like "FxCop" is used, if so,
					// exclude it from the naming check.
					if (name != null && IsExcludedWord(element, name) == true)
						return false;

					// Don't check parameter names for the "set" portion of
					// Properties.  Let the "get" parameter detect the
					// invalid cased version when it comes up - otherwise the
					// developer would be asked to correct twice for what was
					// an incorrectly cased property.  Secondly, treat the
					// "value" parameter as an always, no exceptions certain
					// naming constant:
					IParameterInfo parameter = member as IParameterInfo;
					// The name comparison ignores case, so a parameter named "value" or "Value"
					// under a property is skipped.
					if (parameter != null && parameter.Parent != null &&
						parameter.Parent is IPropertyInfo && string.Equals(parameter.Name, "value", StringComparison.OrdinalIgnoreCase))
						return false;

					// Don't correct naming if it is a WebMethod:
					if (parameter != null && parameter.Parent != null &&
						RuleUtilities.HasAttribute(parameter.Parent, "System.Web.Services.WebMethodAttribute", true) == true)
						return false;

					// Verify the conditions of the rule:
					bool result = false;
					// Any CaseOption other than these three leaves result false, so such a setting
					// reports nothing.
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

					// Check the rule:
					if (result == true)
					{
						// Skip over event handlers if the user specified
						// that they should be ignored:
						if (RuleUtilities.IsEventHandler(member) == true && _processEventHandlers == false)
							return false;

						// Skip over overriden methods:
						if (RuleUtilities.IsMemberOverride(member) == true)
							return false;

						// This item did cause a violation to occur:
						return true;
					}
				}
			}

			// This item did not cause a violation to occur:
			return false;
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Defines a rule to check if the names of code elements
		/// are cased correctly.
		/// </summary>
		public IdentifiersShouldBeCasedCorrectly()
		{
			// Configure base parameters:
			this.Title = TITLE;
			this.Severity = SEVERITY;
			this.Targets = AvailableTargets;
			this.Scopes = SCOPES;
		}

		#endregion

		public override string ID { get { return "NA00006"; } }
		public override RuleTargets AvailableTargets { get { return AVAILABLE_TARGETS; } }
		public override string ViolationDescription
		{
			get
			{
				if (Element != null)
				{
					ICodeElementInfo codeElementInfo = Element.ToCodeElementInfo();
					if (codeElementInfo != null)
					{ 
						string casingStyle = string.Empty;
						switch (_identifierCase)
						{
							case CaseOption.Camel:
								casingStyle = "camel";
								break;
							case CaseOption.Pascal:
								casingStyle = "pascal";
								break;
							case CaseOption.Upper:
								casingStyle = "upper";
								break;
							default:
								break;
						}
						return GetNamingRulesViolationDescription(ItemName, casingStyle);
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
					ICodeElementInfo codeElementInfo = Element.ToCodeElementInfo();
					if (codeElementInfo != null)
						return GetNamingRulesFixDescription(ItemName, GetCorrect0Name());
				}
				return string.Empty;
			}
		}

		protected internal virtual string GetCorrect0Name()
		{
			string identifierName = string.Empty;
			if (Element != null)
			{
				ICodeElementInfo codeElementInfo = Element.ToCodeElementInfo();
				if (codeElementInfo != null)
				{
					// Always use the display name when processing name:
					string originalName = codeElementInfo.DisplayName;

					// Upper casing has no upper-case fixer here, so it is corrected to pascal
					// case; a name fixed this way may still fail an Upper check.
					switch (_identifierCase)
					{
						case CaseOption.Pascal:
						case CaseOption.Upper:
							identifierName = NamingRuleUtilities.GetPascalCased(codeElementInfo, originalName);
							break;
						case CaseOption.Camel:
							identifierName = NamingRuleUtilities.GetCamelCased(codeElementInfo, originalName);
							break;
						default:
							break;
					}
				}
			}

			// With an unhandled case option identifierName stays empty and that empty value is
			// what gets made unique.
			string uniqueName = NamingRuleUtilities.FixForUniqueName(identifierName, Element);

			// When a unique suffix had to be added, automatic correction is turned off unless
			// CanCorrect was set explicitly.
			if (this._canCorrectWasChanged == false && uniqueName != identifierName)
				this._canCorrect = false;

			return uniqueName;
		}
	}
}
