/*
 * Flags a code element whose display name ends with the configured SuffixToCheck and proposes that
 * name with the suffix replaced by SuffixToReplace. Check skips excluded words, constructors,
 * destructors, operators, indexers, parameters of members that carry
 * System.Web.Services.WebMethodAttribute, and anything RuleUtilities.IsEventHandler reports.
 * GetCorrect0Name rebuilds the suggestion from Element on every call, and both
 * AutoCorrectionOptions and CorrectDescription use it. A null or empty SuffixToCheck means nothing
 * is reported.
 */
using System;
using TalreLio.CodeItRight.Sdk.Utils;

using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Rules.Naming
{
	/// <summary>
	/// Flags identifiers that end with a configurable suffix and suggests replacing that suffix
	/// </summary>
	[Category("TalreLio.Naming")]
	[Serializable]
	[ModificationDate("12/30/2008")]
	public class ReplaceIdentifierSuffix : TalreLioNamingRuleBase
	{
		private const string TITLE = "Replace identifier suffix";
		private const TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel SEVERITY = TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel.Warning;
		private const TalreLio.CodeItRight.Sdk.Core.Rules.RuleScopes SCOPES = (TalreLio.CodeItRight.Sdk.Core.Rules.RuleScopes)1417215;
        /// <summary>
        /// Covers all code objects except operators and indexers; Check rejects those two kinds
        /// itself as well.
        /// </summary>
        private const TalreLio.CodeItRight.Sdk.Core.Rules.RuleTargets AVAILABLE_TARGETS = RuleTargets.CodeObjects & ~RuleTargets.Operator & ~RuleTargets.Indexer;
		
		#region Constructor

		public ReplaceIdentifierSuffix()
		{
			this.Title = TITLE;
			this.Severity = SEVERITY;
			this.Targets = this.AvailableTargets;
			this.Scopes = SCOPES;
		}

		#endregion Constructor

		public override string ID
		{
			get { return "NA00020"; }
		}

		#region Rule Parameters
		
		/// <summary>
		/// Null by default, which keeps the rule from reporting anything until a suffix is
		/// configured.
		/// </summary>
		private string _suffixToCheck;
		[System.ComponentModel.Description("Certain sufffix to be checked")]
		[ConfigurableProperty()]
		public string SuffixToCheck
		{
			get { return this._suffixToCheck; }
			set { this._suffixToCheck = value; }
		}
		
		/// <summary>
		/// Empty by default, so the suggestion simply drops the suffix.
		/// </summary>
		private string _suffixToReplace = string.Empty;
		[System.ComponentModel.Description("Certain suffix to be replaced")]
		[ConfigurableProperty()]
		public string SuffixToReplace
		{
			get { return this._suffixToReplace; }
			set { this._suffixToReplace = value; }
		}
		#endregion Rule Parameters
		
		#region AutoCorrectionOptions
		public override string[] AutoCorrectionOptions
		{
			get
			{
				// Update the default name only when the auto correction options are collected...
				string correct0Name = this.GetCorrect0Name();
				// Only a non-empty suggestion is placed in slot 0, replacing any earlier one.
				if (correct0Name.Length > 0)
				{
					if (this._userCorrectOptions.Count > 0)
						this._userCorrectOptions[0] = correct0Name;
					else
						this._userCorrectOptions.Add(correct0Name);
				}
				return base.AutoCorrectionOptions;
			}
		}
		#endregion AutoCorrectionOptions

		#region Check element
		
		public override bool Check(IElementInfo element)     
		{
			if (element != null)
			{
				ICodeElementInfo codeElementInfo = element.ToCodeElementInfo();
				if (codeElementInfo != null)
				{
                    // The display name is the string tested both for exclusion and for the suffix.
                    string fullName = codeElementInfo.DisplayName;
					if (fullName != null && this.IsExcludedWord(element, fullName))
						return false;

                    IMethodInfo methodInfo = codeElementInfo as IMethodInfo;
                    if (methodInfo != null)
                    {
                        if (methodInfo.IsConstructor || methodInfo.IsDestructor)
                            return false;
                    }

                    IOperatorInfo operatorInfo = codeElementInfo as IOperatorInfo;
                    if (operatorInfo != null)
                        return false;

                    IIndexerInfo indexerInfo = codeElementInfo as IIndexerInfo;
                    if (indexerInfo != null)
                        return false;

                    IParameterInfo parameterInfo = codeElementInfo as IParameterInfo;
                    if (parameterInfo != null && parameterInfo.Parent != null)
                    {
                        // Parameters of web service methods are left unchanged.
                        if (RuleUtilities.HasAttribute(parameterInfo.Parent, "System.Web.Services.WebMethodAttribute", true))
                            return false;//parameter...
                    }
                    
                    // Event handlers are not reported, whatever their name.
                    if (RuleUtilities.IsEventHandler(codeElementInfo))
                        return false;

                    if (this.SuffixToCheck != null && this.SuffixToCheck.Length > 0)
					{
						// A name no longer than the suffix is not reported, since removing the
						// suffix would leave no name; with suffix "Ex" and name "Ex" this returns
						// false.
						if (fullName.Length < this.SuffixToCheck.Length + 1)
							return false;

						// Whether the name counts as ending with the suffix is decided by
						// NamingRuleUtilities.HasSuffix.
						if (NamingRuleUtilities.HasSuffix(fullName, this.SuffixToCheck))
							return true;
					}
				}
			}
			return false;
		}
		#endregion Check element
		
		#region Available targets
		public override RuleTargets AvailableTargets
		{
			get { return AVAILABLE_TARGETS; }
		}
		#endregion Available targets

		#region ViolationDescription
		public override string ViolationDescription
		{
			get
			{
				if (this.Element != null)
				{
					ICodeElementInfo elementInfo = this.Element.ToCodeElementInfo();
					if (elementInfo != null)
					{						
						// The message shows the configured suffix next to the element's name.
						return this.GetNamingRulesViolationDescription(this.ItemName, this._suffixToCheck);
					}
				}
				return string.Empty;
			}
		}
		#endregion ViolationDescription

		#region CorrectDescription
		public override string CorrectDescription
		{
			get
			{
				if (this.Element != null)
				{
					ICodeElementInfo elementInfo = this.Element.ToCodeElementInfo();
					if (elementInfo != null)
					{
						// Calling GetCorrect0Name here can also switch off automatic correction,
						// just as reading AutoCorrectionOptions can.
						return this.GetNamingRulesFixDescription(this.ItemName, this.GetCorrect0Name());
					}
				}
				return string.Empty;
			}
		}

		#endregion CorrectDescription  

		#region GetCorrect0Name
		private string GetCorrect0Name()
		{
			string newName = string.Empty;
			if (this.Element != null)
			{
				ICodeElementInfo elementInfo = this.Element.ToCodeElementInfo();
				if (elementInfo != null)
				{
                    string fullName = elementInfo.DisplayName;

					// These are the same conditions as in Check. When any of them fails, newName
					// stays empty.
					if (this.SuffixToCheck != null && this.SuffixToCheck.Length > 0 && this.SuffixToCheck.Length < fullName.Length 
						&& NamingRuleUtilities.HasSuffix(fullName, this.SuffixToCheck))
					{
						// For 'ParseEx' with SuffixToCheck 'Ex' and SuffixToReplace '2', Remove(7
						// - 2, 2) gives 'Parse' and the result is 'Parse2'.
						newName = fullName.Remove(fullName.Length - this.SuffixToCheck.Length, this.SuffixToCheck.Length) + this.SuffixToReplace;
					}
				}
			}

			// If FixForUniqueName changes the proposed name and _canCorrectWasChanged is false,
			// _canCorrect is cleared. This runs on every call.
			string nameToSet = NamingRuleUtilities.FixForUniqueName(newName, this.Element);

			// Set the correction base option...
			if (this._canCorrectWasChanged == false && nameToSet != newName) 
				this._canCorrect = false;
			return nameToSet;
		}
		#endregion GetCorrect0Name
	}
}
