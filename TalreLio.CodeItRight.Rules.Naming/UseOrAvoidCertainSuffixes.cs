/*
 * Reports identifiers whose names break a configured suffix policy and proposes a renamed
 * identifier. Check first drops the element kinds the rule exempts, then compares the name with
 * SuffixToCheck according to SuffixUsage; a true result marks a violation. ViolationDescription,
 * CorrectDescription and AutoCorrectionOptions all work on the current Element. The last two build
 * the proposed name through GetCorrect0Name, which can clear _canCorrect as a side effect. Both
 * SuffixUsage and SuffixToCheck must be set before any violation can be reported.
 */
using System;

using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;


using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace TalreLio.CodeItRight.Rules.Naming
{
	/// <summary>
	/// Specified suffix names should be used or avoided
	/// </summary>
	[Serializable]
	[ModificationDate("12/30/2008")]
	[FxCopMapping("Microsoft.Naming", new string[] {"CA1711:IdentifiersShouldNotHaveIncorrectSuffix"})]
	[Category("TalreLio.Naming")]
	public class UseOrAvoidCertainSuffixes : TalreLioNamingRuleBase
	{
		private const string TITLE = "Use or avoid certain suffixes";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = RuleScopes.All;
		// The constructor copies this set into Targets through AvailableTargets.
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Event | RuleTargets.EventHandler | RuleTargets.Field |
			RuleTargets.LocalVariable | RuleTargets.Method | RuleTargets.Property;
		
		// Defaults to None, under which Check returns false for every element until the setting is
		// configured.
		private UsageOption _suffixUsage = UsageOption.None;
		private string _suffixToCheck;

		[ConfigurableProperty]
		[Description("Should suffix be used or avoided.")]
		public UsageOption SuffixUsage
		{
			get { return _suffixUsage; }
			set{ _suffixUsage = value;}
		}

		[ConfigurableProperty]
		[Description("Certain Suffix to be checked")]
		public string SuffixToCheck
		{
			get { return _suffixToCheck; }
			set{ _suffixToCheck = value;}
		}

		// Writes the freshly computed name into slot 0 of the user correction list, replacing it
		// or adding it, so the first option follows the current Element. An empty computed name
		// leaves the list as it was.
		public override string[] AutoCorrectionOptions
		{
			get
			{
				string correct0 = GetCorrect0Name();

				if(correct0.Length > 0)
				{
					if (_userCorrectOptions.Count > 0)
					{
						_userCorrectOptions[0] = correct0;
					}
					else
					{
			            _userCorrectOptions.Add(correct0);
					}
				}

				return base.AutoCorrectionOptions;
			}
		}

		/// <summary>
		/// Checking method
		/// </summary>
		public override bool Check(IElementInfo element)
        {
            if (element != null)
            {
                // Uses an as-cast, so a null element or one that is not itself an ICodeElementInfo
                // ends at the final return false.
                ICodeElementInfo ci = element as ICodeElementInfo;
                if (ci != null)
				{
					string itemName = ci.DisplayName;

					// Is it an excluded word
					if(itemName != null && IsExcludedWord(element, itemName))
						return false;

					// Is it a method?
					IMethodInfo method = ci as IMethodInfo;
					// Constructors, destructors, operators and indexers are exempt from the suffix
					// policy.
					if(method != null)
					{
						// Is this constructor or destructor?
						if(method.IsConstructor || method.IsDestructor)
							return false;														
					}					

					//For Operator overriding																			
					IOperatorInfo op = ci as IOperatorInfo;
					if(op != null)
					{
						return false;	
					}

					//For Indexer
					IIndexerInfo index = ci as IIndexerInfo;
					if(index != null)
					{
						return false;
					}

					//Check whether element is Web Service Method Paramater
					IParameterInfo parameter = ci as IParameterInfo;
					if(parameter != null)
					{
						// Is this a Web Service method?
						if(parameter.Parent != null && RuleUtilities.HasAttribute(parameter.Parent, "System.Web.Services.WebMethodAttribute", true))
						{
							return false;
						}						
					}

					// Is this an Event Handler?
					if(RuleUtilities.IsEventHandler(ci))
					{
						return false;
					}

					// An unset or empty suffix, or a SuffixUsage of None, falls through to false.
					// Example with suffix "Handler": under Use, "Click" is reported; under Avoid,
					// "ClickHandler" is reported.
					if(SuffixToCheck != null && SuffixToCheck.Length > 0)
					{
						switch(SuffixUsage)
						{
							case UsageOption.Use:
								return !NamingRuleUtilities.HasSuffix(itemName, SuffixToCheck);
							case UsageOption.Avoid:
								return NamingRuleUtilities.HasSuffix(itemName, SuffixToCheck);
						}
					}			
				}
            }

            return false;
        }

		/// <summary>
		/// Constructor
		/// </summary>
		public UseOrAvoidCertainSuffixes()
		{
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes	 = SCOPES;
		}

		/// <summary>
		/// Rule identifier
		/// </summary>
		public override string ID
		{
			get { return "NA00017"; }
		}

		/// <summary>
		/// The available targets of UseOrAvoidCertainSuffixes
		/// </summary>
		public override RuleTargets AvailableTargets
		{
			get
			{
				return AVAILABLE_TARGETS;
			}
		}

		public override string ViolationDescription
		{
			get
			{
				if(Element != null)
				{
					ICodeElementInfo ci = Element.ToCodeElementInfo();

					if(ci != null)
					{
						// Message template 0 serves Avoid and template 1 serves Use; None yields
						// an empty description.
						switch(_suffixUsage)
						{
							case UsageOption.Avoid:	
								return GetNamingRulesViolationDescription(0,
									ItemName, _suffixToCheck);
							case UsageOption.Use:
								return GetNamingRulesViolationDescription(1,
									ItemName, _suffixToCheck);
						}
					}
				}
				
				return string.Empty;
			}
		}

		/// <summary>
		/// get the naming fix description
		/// </summary>
		public override string CorrectDescription
		{
			get
			{
				if(Element != null)
				{
					ICodeElementInfo ci = Element.ToCodeElementInfo();

					if(ci != null)
					{
						return GetNamingRulesFixDescription(ItemName, 
							GetCorrect0Name());
					}
				}
				
				return string.Empty;
			}
		}

		/// <summary>
		/// Get the correct0name
		/// </summary>
		private string GetCorrect0Name()
		{
			string correct0Name = string.Empty;
			
			if(Element != null)
			{
				ICodeElementInfo ci = Element.ToCodeElementInfo();

				if(ci != null)
				{
					string name = ci.DisplayName;

					// For Use the suffix is appended. For Avoid the suffix is stripped only when the
					// name is strictly longer, so "Handler" with suffix "Handler" gives an empty base
					// name; "ClickHandler" gives "Click".
					if(SuffixToCheck != null && SuffixToCheck.Length > 0 && SuffixUsage == UsageOption.Use)
					{
						// Example: "Click" with suffix "Handler" gives "ClickHandler" before the
						// uniqueness adjustment.
						correct0Name = name + SuffixToCheck;
					}
					else if(SuffixToCheck != null && SuffixToCheck.Length > 0 && SuffixToCheck.Length < name.Length
						&& NamingRuleUtilities.HasSuffix(name, SuffixToCheck))
					{
						// This branch runs for any usage other than Use, including None. A name
						// that lacks the suffix keeps the empty result.
						correct0Name = name.Substring(0, name.Length - SuffixToCheck.Length);
					}
				}
			}

			// Makes the candidate unique for the element. If that changes the candidate and
			// _canCorrectWasChanged is false, auto-correction is disabled. This runs on every read
			// of CorrectDescription or AutoCorrectionOptions.
			string retName = NamingRuleUtilities.FixForUniqueName(correct0Name, Element);

			if(!_canCorrectWasChanged && retName != correct0Name)
			{
				_canCorrect = false;
			}

			return retName;
		}
    }
}
