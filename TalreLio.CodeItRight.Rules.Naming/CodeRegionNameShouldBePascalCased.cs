using System;

using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Naming
{
	/// <summary>
	/// Defines a rule to check if a code region name is pascal cased.
	/// </summary>
	[Serializable]
	[CategoryAttribute("TalreLio.Naming")]
	[ModificationDateAttribute("01/28/2009")]
	public class CodeRegionNameShouldBePascalCased : TalreLioNamingRuleBase
	{
		#region Constants

		private const string TITLE = "Code region name should be pascal cased";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		/// <summary>
		/// The scope value is a flag mask passed straight to the base rule; its meaning is defined
		/// by the rule SDK, not here. The rule checks code regions.
		/// </summary>
		private const RuleScopes SCOPES = (RuleScopes)0x15A0FF;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.CodeRegions;

		#endregion

		#region Properties

		public override string[] AutoCorrectionOptions
		{
			get
			{
				// Returns an empty array rather than null when there is no element or it is not a
				// code region, so callers can always enumerate the options.
				if (Element != null)
				{
					ICodeRegionInfo codeRegionInfo = Element as ICodeRegionInfo;
					if (codeRegionInfo != null)
						return new string[] { "Rename code region name to \"" +
							NamingRuleUtilities.GetPascalCased(Element, codeRegionInfo.Name) + "\"" };
				}
				return new string[0];
			}
		}

		public override bool CanCorrect
		{
			get { return _canCorrect; }
			set { _canCorrect = value; }
		}

		public override bool SkipOnCheckAll
		{
			get { return false; }
		}

		#endregion

		#region Methods

		public override bool Check(IElementInfo element)
		{
			// Check the code region:
			ICodeRegionInfo call = element as ICodeRegionInfo;
			// Anything that is not a code region is never a violation of this rule.
			if (call != null)
			{
				// See if the code region name is one of our
				// excluded words.  If it is, then we can skip this
				// check.
				if (call.Name != null && IsExcludedWord(element, call.Name) == true)
					return false;

				// If the code region name is not pascal cased then
				// this is a violation.
				if (NamingRuleUtilities.IsPascalCased(call.Name) == false)
					return true;
			}

			// This item did not cause a violation to occur:
			return false;
		}

		/// <summary>
		/// Backs correction option 0; the new name is computed the same way as the text offered in
		/// AutoCorrectionOptions, so the preview matches the result.
		/// </summary>
		private bool Correct_0(IElementInfo element)
		{
			// Rename the code region:
			ICodeRegionInfo call = element as ICodeRegionInfo;
			if (call != null)
			{
				call.Name = NamingRuleUtilities.GetPascalCased(call, call.Name);
				return true;
			}

			// Correction not performed:
			return false;
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Defines a rule to check if a code region name is pascal cased.
		/// </summary>
		public CodeRegionNameShouldBePascalCased()
		{
			// Configure base parameters:
			this.Title = TITLE;
			this.Severity = SEVERITY;
			// Uses the overridable AvailableTargets rather than the constant so a subclass's
			// target set is what gets applied.
			this.Targets = AvailableTargets;
			this.Scopes = SCOPES;
		}

		#endregion

		public override string ID { get { return "NA00025"; } }
		public override RuleTargets AvailableTargets { get { return AVAILABLE_TARGETS; } }
		public override string ViolationDescription
		{
			get
			{
				if (Element != null)
				{
					ICodeRegionInfo codeRegionInfo = Element as ICodeRegionInfo;
					if (codeRegionInfo != null)
						return "Code region name <span class=\"code-fragment\">" +
							codeRegionInfo.Name + "</span> should be pascal cased.";
				}
				return string.Empty;
			}
		}
		public override string CorrectDescription
		{
			get
			{
				ICodeRegionInfo codeRegionInfo = Element as ICodeRegionInfo;
				if (codeRegionInfo != null)
					return "Rename code region name to <span class=\"code-fragment\">" +
						NamingRuleUtilities.GetPascalCased(Element, codeRegionInfo.Name) + "</span>";
				return string.Empty;
			}
		}
		public override bool Correct(int correctionOptionIndex)
		{
			// The base call runs first for every index; only option 0 performs a rename.
			base.Correct(correctionOptionIndex);
			switch (correctionOptionIndex)
			{
				case 0: return Correct_0(Element);
				default: return false;
			}
		}
	}
}
