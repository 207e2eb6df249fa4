/*
 * A configurable naming rule that, depending on PrefixUsage, either requires names to start with
 * PrefixToCheck or flags names that do start with it. An optional capitalization style applies to
 * the character right after the prefix. Check skips constructors, destructors, operators,
 * indexers, event handlers and parameters of methods carrying WebMethodAttribute, then tests the
 * prefix and the next character. GetCorrect0Name builds the proposed name: it first strips leading
 * underscores, then adds or removes the prefix and adjusts capitalization. Its result feeds both
 * AutoCorrectionOptions and CorrectDescription. Check reads the same three settings that are
 * passed to GetCorrect0Name, so the report and the proposed fix follow one configuration.
 */
using System;
using System.Reflection;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using System.Globalization;
using System.ComponentModel;
using System.Text;
using CategoryAttribute = TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute;

namespace TalreLio.CodeItRight.Rules.Naming
{
	/// <summary>
	/// Summary description for UseOrAvoidCertainPrefixes.
	/// </summary>
    [ModificationDate("09/30/2009")]
    [FxCopMapping("Microsoft.Naming", new string[] { "CA1715:IdentifiersShouldHaveCorrectPrefix", "CA1722:IdentifiersShouldNotHaveIncorrectPrefix", "CA1713:EventsShouldNotHaveBeforeOrAfterPrefix" })]
	[Category("TalreLio.Naming")]
	[Serializable]
	public class UseOrAvoidCertainPrefixes : TalreLioNamingRuleBase
    {
        #region Constant

        /// <summary>
		/// Rule title
		/// </summary>
		private const string TITLE = "Use or avoid certain prefixes";

        /// <summary>
        /// Default severity
        /// </summary>
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;

        /// <summary>
        /// Scope in wich the rule can be applied
        /// </summary>
        private const RuleScopes SCOPES = RuleScopes.ProjectItem | RuleScopes.ProjectFolder | RuleScopes.Solution
                                         | RuleScopes.WebProject | RuleScopes.WebFile | RuleScopes.WebFolder;

        /// <summary>
        /// Targets wich are avaialble for this rule
        /// </summary>
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Constant | RuleTargets.Property | RuleTargets.Method | RuleTargets.Field | RuleTargets.Event | RuleTargets.Class | RuleTargets.Struct | RuleTargets.Enum
             | RuleTargets.CompoundStatement | RuleTargets.Module | RuleTargets.Indexer | RuleTargets.Operator
             | RuleTargets.Delegate | RuleTargets.Interface;

        #endregion

        #region Members
        // While null or empty, Check never reports and GetCorrect0Name proposes nothing beyond
        // what FixForUniqueName returns for an empty string.
        private string _prefixToCheck = null;
        // Only Use and Avoid are handled; any other value matches no case in Check and produces an
        // empty ViolationDescription.
        private UsageOption _prefixUsage;
        // With None, Use checks only that the prefix is present. With Avoid, a present prefix is
        // then never reported, because Avoid reports only through the capitalization test.
        private NextCharCapitalizationStyle _nextCharStyle = NextCharCapitalizationStyle.None;
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets/Sets whether prefix should be used or avoided
        /// </summary>
        [Description("Should prefix be used or avoided.")]
        [ConfigurableProperty]
        public UsageOption PrefixUsage
        {
            get
            {
                return _prefixUsage;
            }
            set
            {
                _prefixUsage = value;
            }
        }

        /// <summary>
        /// Gets/Sets certain prefix
        /// </summary>
        [Description("Certain prefix to be checked")]
        [ConfigurableProperty]
        public string PrefixToCheck
        {
            get
            {
                return _prefixToCheck;
            }
            set
            {
                _prefixToCheck = value;
            }
        }

        /// <summary>
        /// Capitalization style for char after prefix
        /// </summary>
        [Description("Capitalization style of the next after prefix char")]
        [ConfigurableProperty]
        public NextCharCapitalizationStyle NextCharCapitalizationStyle
        {
            get
            {
                return _nextCharStyle;
            }
            set
            {
                _nextCharStyle = value;
            }
        }

		/// <summary>
		/// Gets the auto correction options
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				//Fill Auto option
				string strParameter0 = GetCorrect0Name(Element, PrefixToCheck, PrefixUsage, _nextCharStyle);
				// The generated proposal takes slot 0 only when non-empty, so repeated reads do
				// not add duplicate options.
				if(strParameter0.Length > 0)
				{
					if(_userCorrectOptions.Count > 0)
						_userCorrectOptions[0] = strParameter0;
					else
						_userCorrectOptions.Add(strParameter0);
				}
				return base.AutoCorrectionOptions;
			}
		}
        #endregion

        #region Rule Members
        /// <summary>
        /// Performs checkig of given element.
        /// </summary>
        /// <param name="element">To evaluate</param>
        /// <returns><b>True</b> if mofdification required, otherwise <b>false</b></returns>
		public override bool Check(IElementInfo element)
        {
			if(element != null)
			{
				// A null element, or one that is not a code element, is never a violation.
				ICodeElementInfo el = element.ToCodeElementInfo();
				if(el != null)
				{
					string itemName = el.DisplayName;
					
					if( itemName!= null && IsExcludedWord(element, itemName) )
						return false;

                    // Constructors and destructors are never reported.
                    IMethodInfo method = el as IMethodInfo;
                    if (method != null)
                    {
                        if (method.IsConstructor || method.IsDestructor)
                            return false;
                    }

                    // Operators and indexers are never reported either; both return before any
                    // prefix logic runs.
                    IOperatorInfo op = el as IOperatorInfo;
                    if (op != null)
                    {
                        return false; 
                    }

                    IIndexerInfo indexer = el as IIndexerInfo;
                    if (indexer != null)
                    {
                        return false;
                    }
					// Parameters are skipped when their parent method carries WebMethodAttribute.
					IParameterInfo parameter = el as IParameterInfo;
					if(parameter != null)
					{
						if(parameter.Parent != null)
						{
							if(RuleUtilities.HasAttribute(parameter.Parent, "System.Web.Services.WebMethodAttribute", true))
								return false;
						}
					}

                    // Elements recognized as event handlers are exempt.
                    if (RuleUtilities.IsEventHandler(el))
                    {
                        return false;
                    }


                    if (PrefixToCheck != null)
                    {
                        if (PrefixToCheck.Length > 0)
                        {
                            // A copy of the name used only to read the character at the prefix
                            // length.
                            StringBuilder name = new StringBuilder(itemName);
                            switch (PrefixUsage)
                            {
                                // Traces for prefix "I" with Upper: "List" lacks the prefix and is
                                // reported; "I" alone is too short and is reported; "I_List" is
                                // accepted because of the underscore; "Ilist" is reported because
                                // 'l' is not upper case.
                                case UsageOption.Use:            // add prefix
                                    if (!NamingRuleUtilities.HasPrefix(itemName, PrefixToCheck))
                                        return true;

                                    // avoid case when prefix and name are equal e.g. itemName = "Interface"; PrefixToCheck = "I"
                                    if (itemName.Length < PrefixToCheck.Length + 1)
                                        return true;

                                    // An underscore directly after the prefix exempts the name
                                    // from the capitalization style.
                                    if (itemName[PrefixToCheck.Length] == '_')
                                        return false;

                                    if (_nextCharStyle != NextCharCapitalizationStyle.None)
                                    {
                                        if (_nextCharStyle == NextCharCapitalizationStyle.Upper)
                                        {
                                            if (!Char.IsUpper(name[PrefixToCheck.Length]))
                                                return true;
                                        }
                                        else
                                        {
                                            if (!Char.IsLower(name[PrefixToCheck.Length]))
                                                return true;
                                        }
                                    }
                                    break;
                                // Avoid reports only when the prefix is present and the next
                                // character matches the style. With prefix "C" and Upper,
                                // "CButton" is reported because 'B' is upper case, while "Count"
                                // is not because 'o' is lower case.
                                case UsageOption.Avoid:          // remove prefix
                                    if (NamingRuleUtilities.HasPrefix(itemName, PrefixToCheck))
                                    {
	                                    if(_nextCharStyle != NextCharCapitalizationStyle.None)
		                                {
			                                if (_nextCharStyle == NextCharCapitalizationStyle.Upper)
			                                {
				                                if (Char.IsUpper(name[PrefixToCheck.Length]))
					                                return true;
			                                }
			                                else
			                                {
				                                if (Char.IsLower(name[PrefixToCheck.Length]))
					                                return true;
			                                }
		                                }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
			return false;
		}
		#endregion


        #region Constructors

        /// <summary>
        /// Constructs a new instance of the 'UseOrAvoidCertainPrefixes' rule with default properties.
        /// </summary>
        public UseOrAvoidCertainPrefixes()
		{
			//Sets up its rule properties
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}

        #endregion

        #region Public Properties

		/// <summary>
		/// ID
		/// </summary>
		public override string ID
		{
			get
			{
				return "NA00016";
			}
		}
        /// <summary>
        /// Gets the available targets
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
					ICodeElementInfo el = Element.ToCodeElementInfo();
					if(el != null)
					{
		                // Message template 0 is for Avoid and template 1 for Use; both receive the
		                // name and the prefix.
		                switch(PrefixUsage)
		                {
                            case UsageOption.Avoid:
							    {
			                        object[] nm = {ItemName, _prefixToCheck };
			                        return GetNamingRulesViolationDescription(0, nm);
							    }
		                    case UsageOption.Use:
							    {
			                        object[] nm = {ItemName, _prefixToCheck};
			                        return GetNamingRulesViolationDescription(1, nm);
							    }
		                }
					}
				}
				return string.Empty;
			}
		}

		public override string CorrectDescription
		{
			get
			{
				if(Element != null)
				{
					ICodeElementInfo el = Element.ToCodeElementInfo();
					if(el != null)
					{
						// The fix message receives the current name and the same proposal that
						// AutoCorrectionOptions places in slot 0.
						object[] nm = {ItemName, GetCorrect0Name(Element, PrefixToCheck, PrefixUsage, _nextCharStyle)};
						return GetNamingRulesFixDescription(nm);
					}
				}
				return string.Empty;
			}
		}
		#endregion		

		// Returns the proposed name for the given element and settings, passed through
		// FixForUniqueName. When the style is None, or the prefix is empty or null, the candidate
		// stays empty. If uniqueness alters a non-empty candidate and _canCorrectWasChanged is
		// false, _canCorrect is cleared so the fix is not applied automatically.
		private string GetCorrect0Name(IElementInfo element, string prefixToCheck, UsageOption prefixUsage, NextCharCapitalizationStyle nextCharStyle)
		{
			string strCorrectedName = string.Empty;
			if(element != null)
			{
				ICodeElementInfo el = element.ToCodeElementInfo();
				if (el != null)
				{
					string itemName = el.DisplayName;
                    if (itemName != null)
                    {
                        if (prefixToCheck != null)
                        {
                            if(prefixToCheck.Length > 0 && itemName.Length > 0)
                            {
                                // Leading underscores are dropped before the prefix is considered,
                                // unless the configured prefix is itself "_". For example,
                                // "__count" with prefix "m" and Upper becomes "count" here and
                                // then "mCount" below.
                                if (itemName[0] == '_' && prefixToCheck != "_")
                                {
                                    // prefix is zero or more '_' chars
                                    // this can remove prefix from items
                                    // always use some prefix - check prefix against underscore
                                    int i = 0;
                                    // The loop has an empty body and only counts leading
                                    // underscores into i.
                                    for (StringBuilder sb = new StringBuilder(itemName); i<sb.Length && sb[i] == '_'; i++);
                                    // A name made only of underscores is left as it is, because i
                                    // then equals its length.
                                    if (i > 0 && i < itemName.Length)
                                        itemName = itemName.Substring(i);
                                }
                                StringBuilder name = new StringBuilder(itemName);
                                switch (prefixUsage)
                                {
                                    // If the prefix is already present, only the character after
                                    // it is recased; for example, "Iservice" with Upper becomes
                                    // "IService". With style None the candidate stays empty.
                                    case UsageOption.Use:
                                        if (NamingRuleUtilities.HasPrefix(itemName, prefixToCheck))
                                        {
                                            if (nextCharStyle != NextCharCapitalizationStyle.None)
                                            {
                                                if (nextCharStyle == NextCharCapitalizationStyle.Upper)
                                                {
                                                    name[prefixToCheck.Length] = Char.ToUpper(name[prefixToCheck.Length], CultureInfo.InvariantCulture);
                                                }
                                                else
                                                {
                                                    name[prefixToCheck.Length] = Char.ToLower(name[prefixToCheck.Length], CultureInfo.InvariantCulture);
                                                }
                                                strCorrectedName = name.ToString();
                                            }
                                        }
                                        else
                                        {
                                            // If the prefix is missing, the first character is
                                            // recased and the prefix is prepended. With "I" and
                                            // Upper, "service" becomes "IService". With "m" and
                                            // Lower, "Count" becomes "mcount".
                                            if (nextCharStyle != NextCharCapitalizationStyle.None)
                                            {
                                                if (nextCharStyle == NextCharCapitalizationStyle.Upper)
                                                {
                                                    name[0] = Char.ToUpper(name[0], CultureInfo.InvariantCulture);
                                                }
                                                else
                                                {
                                                    name[0] = Char.ToLower(name[0], CultureInfo.InvariantCulture);
                                                }
                                                strCorrectedName = prefixToCheck + name.ToString();
                                            }
                                        }
                                        break;
                                    case UsageOption.Avoid:
                                        // Because the prefix is shorter than the name, at least
                                        // one character remains after removal, so name[0] is valid
                                        // below.
                                        if (prefixToCheck.Length < itemName.Length)  // do not remove full length items e.g. C.IndexOf(ItemName = "IndexOf", PrefixToCheck="I")
                                        {
                                            if (NamingRuleUtilities.HasPrefix(itemName, prefixToCheck))
                                            {
                                                // Removing the prefix and recasing the new first
                                                // character turns "CButton" with prefix "C" and
                                                // Upper into "Button".
                                                name.Remove(0, prefixToCheck.Length);
                                                if (nextCharStyle != NextCharCapitalizationStyle.None)
                                                {
                                                    if (nextCharStyle == NextCharCapitalizationStyle.Upper)
                                                    {
                                                        name[0] = Char.ToUpper(name[0], CultureInfo.InvariantCulture);
                                                    }
                                                    else
                                                    {
                                                        name[0] = Char.ToLower(name[0], CultureInfo.InvariantCulture);
                                                    }
                                                }
                                                strCorrectedName = name.ToString();
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }
				}
			}
			// The uniqueness adjustment applies to every path, including an empty candidate.
			string strResult = NamingRuleUtilities.FixForUniqueName(strCorrectedName, element);
			if (!_canCorrectWasChanged && strCorrectedName!=strResult)
				_canCorrect = false;
			return strResult;			            
		}


	}
}
