/*
 * Flags a code element whose display name starts with the configured PrefixToCheck and proposes
 * that name with the prefix replaced by PrefixToReplace. Check skips excluded words, constructors,
 * destructors, operators, indexers, parameters of members that carry
 * System.Web.Services.WebMethodAttribute, and anything RuleUtilities.IsEventHandler reports.
 * GetCorrect0Name rebuilds the suggestion from Element on every call and is used by both
 * AutoCorrectionOptions and CorrectDescription, so neither depends on state left by Check. A null
 * or empty PrefixToCheck means nothing is reported.
 */
using System;
using TalreLio.CodeItRight.Sdk.Utils;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Rules.Naming
{
	/// <summary>
	/// Flags identifiers that start with a configurable prefix and suggests replacing that prefix
	/// </summary>
	[Category("TalreLio.Naming")]
	[Serializable]
    [ModificationDate("12/30/2008")]
	public class ReplaceIdentifierPrefix : TalreLioNamingRuleBase
	{
		private const string TITLE = "Replace identifier prefix";
		private const TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel SEVERITY = TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel.Warning;
		private const TalreLio.CodeItRight.Sdk.Core.Rules.RuleScopes SCOPES = (TalreLio.CodeItRight.Sdk.Core.Rules.RuleScopes)1417215;
        /// <summary>
        /// Covers all code objects except operators and indexers; Check rejects those two kinds
        /// itself as well.
        /// </summary>
        private const TalreLio.CodeItRight.Sdk.Core.Rules.RuleTargets AVAILABLE_TARGETS = RuleTargets.CodeObjects & ~RuleTargets.Operator & ~RuleTargets.Indexer;
		
		#region Constructor

		public ReplaceIdentifierPrefix()
		{
			this.Title = TITLE;
			this.Severity = SEVERITY;
			this.Targets = this.AvailableTargets;
			this.Scopes = SCOPES;
		}

		#endregion Constructor

		public override string ID
		{
			get { return "NA00019"; }
		}

		#region Rule Parameters
		
		/// <summary>
		/// Null by default, which keeps the rule from reporting anything until a prefix is
		/// configured.
		/// </summary>
		private string _prefixToCheck;
		[System.ComponentModel.Description("Certain prefix to be checked")]
		[ConfigurableProperty()]
		public string PrefixToCheck
		{
			get { return this._prefixToCheck; }
			set { this._prefixToCheck = value; }
		}

		/// <summary>
		/// Empty by default, so the suggestion simply drops the prefix: 'm_count' with
		/// PrefixToCheck 'm_' becomes 'count'.
		/// </summary>
		private string _prefixToReplace = string.Empty;
		[System.ComponentModel.Description("Certain prefix to be replaced")]
		[ConfigurableProperty()]
		public string PrefixToReplace
		{
			get { return this._prefixToReplace; }
			set { this._prefixToReplace = value; }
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
                    // The display name is the string tested both for exclusion and for the prefix.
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
                    
					if (this.PrefixToCheck != null && this.PrefixToCheck.Length > 0)
					{
						// A name no longer than the prefix is not reported, since no replacement
						// can be built for it; with prefix "m_" and name "m" this returns false.
						if (fullName.Length < this.PrefixToCheck.Length + 1)
							return false;

						// Whether the name counts as starting with the prefix is decided by
						// NamingRuleUtilities.HasPrefix.
						if (NamingRuleUtilities.HasPrefix(fullName, this.PrefixToCheck))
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
						// The message shows the configured prefix next to the element's name.
						return this.GetNamingRulesViolationDescription(this.ItemName, this._prefixToCheck);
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
					if (this.PrefixToCheck != null && this.PrefixToCheck.Length > 0 && this.PrefixToCheck.Length < fullName.Length 
						&& NamingRuleUtilities.HasPrefix(fullName, this.PrefixToCheck))
					{                      
                        // For 'm_count' with PrefixToCheck 'm_' and PrefixToReplace '_', Remove(0,
                        // 2) gives 'count' and the result is '_count'.
                        newName = this.PrefixToReplace + fullName.Remove(0, this.PrefixToCheck.Length);
					}
				}
			}		

            // If FixForUniqueName changes the proposed name and _canCorrect was not set elsewhere,
            // automatic correction is switched off. This runs on every call.
            string nameToSet = NamingRuleUtilities.FixForUniqueName(newName, this.Element);
            // Set the correction base option...
            if (this._canCorrectWasChanged == false && nameToSet != newName)
                this._canCorrect = false;
            return nameToSet;
		}
		#endregion GetCorrect0Name
	}
}
