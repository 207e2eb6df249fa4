/*
 * A configurable naming rule that flags a type whose display name lacks the configured suffix
 * although its type info reports IsAssignableFrom for at least one entry of the MustImplement
 * list. The proposed fix is the display name with that suffix appended. Check reads only the two
 * configurable properties and the element it is given. GetCorrect0Name works from the rule's
 * current Element and feeds both AutoCorrectionOptions and CorrectDescription, so both show the
 * same proposed name. When Element is null or not a code element, the description properties
 * return an empty string.
 */
using System;
using System.Reflection;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using System.ComponentModel;
using CategoryAttribute = TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute;

namespace TalreLio.CodeItRight.Rules.Naming
{
    /// <summary>
    /// UseCertainSuffixesForDerivedTypes rule.
    /// </summary>
	[FxCopMapping("Microsoft.Naming", new string[] { "CA1710:IdentifiersShouldHaveCorrectSuffix" })]
    [Category("TalreLio.Naming")]
	[ModificationDate("12/30/2008")]
	[Serializable]
	public class UseCertainSuffixesForDerivedTypes : TalreLioNamingRuleBase
    {
        #region Constant
        /// <summary>
        /// Rule title
        /// </summary>
        private const string TITLE = "Derived types should have correct suffix";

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
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class | RuleTargets.Struct | RuleTargets.Enum | RuleTargets.Delegate | RuleTargets.Interface | RuleTargets.Module;
        #endregion


        #region Members

        // Stays null until configured; while null or empty, Check never reports, and
        // GetCorrect0Name passes an empty candidate to FixForUniqueName.
        private string _suffixToCheck = null;
        // Holds one or more fully-qualified type names separated by commas or semicolons; an empty
        // or null value disables the rule just like a missing suffix.
        private string _mustImplement = string.Empty;
        #endregion

        #region Public properties

        /// <summary>
        /// Gets/Sets certain suffix
        /// </summary>
        [Description("Certain Suffix to be checked")]
        [ConfigurableProperty]
        public string SuffixToCheck
        {
            get
            {
                return _suffixToCheck;
            }
            set
            {
                _suffixToCheck = value;
            }
        }

        /// <summary>
        /// Gets/Sets certain type which type to inherit from
        /// </summary>
        [Description("Type should implement at least one of specified types")]
        [ConfigurableProperty]
        public string MustImplement
        {
            get
            {
                return _mustImplement;
            }
            set
            {
                _mustImplement = value;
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
				string strParameter0 = GetCorrect0Name();
				// Slot 0 is overwritten rather than appended, so reading this property repeatedly
				// keeps a single generated option; an empty proposal leaves any existing options
				// untouched.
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
			// A null element, or one that cannot be viewed as a code element, is never a
			// violation.
			if(element != null)
			{
				ICodeElementInfo el = element.ToCodeElementInfo();
				if(el != null)
				{
					string itemName = el.DisplayName;
					
					// A name on the exclusion list ends the check before any type lookup is done.
					if( itemName!= null && IsExcludedWord(element, itemName) )
						return false;

                    // Both settings must be non-null and non-empty before anything is evaluated;
                    // if either is missing, control falls through to the final return false.
                    if (SuffixToCheck != null)
                    {
                        if (SuffixToCheck.Length > 0 && _mustImplement != null)
                        {
                            if (_mustImplement.Length > 0)
                            {
                                // Only type elements can be tested for assignability; any other
                                // code element is not reported.
                                ITypeInfo type = el as ITypeInfo;
                                if (type != null)
                                {
                                    // A name that already carries the suffix passes without any
                                    // type lookups.
                                    if(!NamingRuleUtilities.HasSuffix(itemName, SuffixToCheck))
                                    {
                                        // For example, "System.Collections.ICollection;
                                        // System.Collections.IEnumerable" yields two entries, and
                                        // the second one's leading space is removed by Trim below.
                                        string[] splittedFullyQualifiedNames = _mustImplement.Split(new char[] { ',', ';' });
                                        if (splittedFullyQualifiedNames != null)
                                        {
                                            foreach (string fullyQualifiedName in splittedFullyQualifiedNames)
                                            {
                                                string classFullyQualifiedName = fullyQualifiedName.Trim();
                                                // The first entry for which IsAssignableFrom reports
                                                // true decides the violation; later entries are not
                                                // examined.
                                                if (type.IsAssignableFrom(classFullyQualifiedName))
                                                {
                                                    return true;
                                                }
                                            }
                                        }

                                    }
                                }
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
        /// Constructs a new instance of the 'UseCertainSuffixesForDerivedTypes' rule with default properties.
        /// </summary>
        public UseCertainSuffixesForDerivedTypes()
		{
			//Sets up its rule properties
			Title = TITLE;
			Severity = SEVERITY;
			// Targets starts out as the full AVAILABLE_TARGETS set returned by the overridable
			// AvailableTargets.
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
				return "NA00014";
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
						// The message arguments are, in order, the fully-qualified name, the raw
						// MustImplement string as configured, and the suffix.
						object[] nm = {ItemFullyQualifiedName, _mustImplement, _suffixToCheck};
						return GetNamingRulesViolationDescription(nm);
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
						// The second argument is the same proposal placed in slot 0 of
						// AutoCorrectionOptions.
						object[] nm = {ItemFullyQualifiedName, GetCorrect0Name()};
						return GetNamingRulesFixDescription(nm);
					}
				}
				return string.Empty;
			}
		}
		#endregion		

		// Builds the fix by appending the suffix to the display name, for example "Order" with
		// suffix "Exception" gives "OrderException". The candidate is passed through
		// FixForUniqueName with the current Element. If that changes it and _canCorrectWasChanged
		// is false, _canCorrect is cleared, so a name that had to be altered for uniqueness is not
		// offered as an automatic correction.
		private string GetCorrect0Name()
		{
			string strCorrectedName = string.Empty;
			if (Element != null)
			{
				ICodeElementInfo el = Element.ToCodeElementInfo();
				if(el != null)
				{
					string tName = el.DisplayName;
					if(SuffixToCheck != null)
					{
						if (SuffixToCheck.Length > 0)
						{
							strCorrectedName = tName + SuffixToCheck;
						}
					}
				}
			}
			string strResult = NamingRuleUtilities.FixForUniqueName(strCorrectedName, Element);
			if (!_canCorrectWasChanged && strCorrectedName!=strResult)
				_canCorrect = false;
			return strResult;
		}
    }
}
