/*
 * Checks enum names for plural form according to the Flags attribute. In one mode, Flags enums
 * must look plural; in the other, enums without Flags must not. CheckFlagEnum selects the mode,
 * and Check returns true for a violation; enums outside the selected group are not reported.
 * GetCorrect0Name derives a plural or singular form with simple English suffix rules.
 * CorrectDescription and AutoCorrectionOptions both offer that form after a uniqueness adjustment,
 * and the adjustment can clear _canCorrect.
 */
using System;
using System.Collections.Generic;
using System.Text;

using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;


using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace TalreLio.CodeItRight.Rules.Naming
{
	/// <summary>
	/// Enum types with "Flags Attribute" should have plural names
	/// </summary>
	[Serializable]
	[ModificationDate("12/30/2008")]
	[FxCopMapping("Microsoft.Naming", new string[] {"CA1714:FlagsEnumsShouldHavePluralNames",
	"CA1717:OnlyFlagsEnumsShouldHavePluralNames"})]
	[Category("TalreLio.Naming")]
	public class UsePluralNameForEnumWithAttribute : TalreLioNamingRuleBase
	{
		private const string TITLE = "Enums should have plural names depending on Flag attribute";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = RuleScopes.All;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Enum;

		private const string FlagsAttributeName = "System.FlagsAttribute";
		// These are the vowels that, before a final 'y', make the plural a plain 's' ("Day" →
		// "Days"). Only lowercase vowels match.
		private const string VowelChars = "aeiouy";

		// False by default, which selects the non-Flags check.
		private bool _checkFlagEnum;

		/// <summary>
		/// Whether check Flag or Non-Flag enumeration
		/// </summary>
		[ConfigurableProperty]
		[Description("Whether check Flag or Non-Flag enumeration")]
		public bool CheckFlagEnum
		{
			get { return _checkFlagEnum; }
			set{ _checkFlagEnum = value;}
		}

		public override string[] AutoCorrectionOptions
		{
			get
			{
				string correct0 = GetCorrect0Name();

				// An empty computed name, such as one for a missing element, leaves the user
				// correction list unchanged; otherwise it fills slot 0.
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
                IEnumInfo ei = element.ToEnumInfo();
                if (ei != null)
				{
					string itemName = ei.Name;

					// Is it an excluded word
					if(itemName != null && IsExcludedWord(element, itemName))
						return false;

					// Does the enum have the FlagsAttribute attribute?
					bool caseSensitive = ei.CaseSensitive;
					// The enum's own CaseSensitive value is passed along when the attribute name
					// is matched.
					bool hasAttribute = RuleUtilities.HasAttribute(ei, FlagsAttributeName, caseSensitive);

					if(CheckFlagEnum)
					{
						if(hasAttribute)
						{
							// A Flags enum counts as plural when its name ends in 's', 'i' or
							// "ae". So "Option" is reported, while "Options" and "Formulae" are
							// not. In this mode, enums without Flags and empty names are not
							// reported.
							if(itemName.Length > 0)
								if(itemName[itemName.Length-1] != 's' && itemName[itemName.Length-1] != 'i' &&
									!itemName.EndsWith("ae", StringComparison.Ordinal))
									return true;
						}
					}
					else
					{
						if(!hasAttribute)
						{
							// A non-Flags enum is reported when its name ends in 's', 'i' or "ae"
							// but not in "ss", "is", "us" or "as". So "Colors" is reported, while
							// "Status", "Address" and "Axis" are not. In this mode, Flags enums
							// are ignored.
							if(!itemName.EndsWith("ss", StringComparison.Ordinal) &&
								!itemName.EndsWith("is", StringComparison.Ordinal) &&
								!itemName.EndsWith("us", StringComparison.Ordinal) &&
								!itemName.EndsWith("as", StringComparison.Ordinal) &&
								 ((itemName.EndsWith("s", StringComparison.Ordinal) || 
									itemName.EndsWith("i", StringComparison.Ordinal) || 
									itemName.EndsWith("ae", StringComparison.Ordinal))))
							{
								return true;
							}
						}
					}
				}
            }

            return false;
        }

		/// <summary>
		/// Constructor
		/// </summary>
		public UsePluralNameForEnumWithAttribute()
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
			get { return "NA00018"; }
		}

		/// <summary>
		/// The available targets of UsePluralNameForEnumWithAttribute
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
					IEnumInfo ei = Element.ToEnumInfo();

					if(ei != null)
					{
						// Template 0 describes the Flags-mode violation and template 1 the
						// non-Flags one; both receive the fully qualified enum name.
						if(_checkFlagEnum)
							return GetNamingRulesViolationDescription(0,
								ItemFullyQualifiedName);
						else
							return GetNamingRulesViolationDescription(1,
								ItemFullyQualifiedName);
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
					IEnumInfo ei = Element.ToEnumInfo();

					if(ei != null)
					{
						return GetNamingRulesFixDescription(ItemFullyQualifiedName, 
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
			if(Element != null)
			{
				ICodeElementInfo ci = Element.ToCodeElementInfo();

				if(ci != null)
				{					
					string name = ci.Name;
					
					if(name != null && name.Length > 0)
					{
						StringBuilder sb = new StringBuilder(name);
						int len = sb.Length;
						
						if(CheckFlagEnum)
						{
							// Flags mode pluralizes. A consonant plus 'y' becomes "ies"
							// ("Category" → "Categories"), a vowel plus 'y' takes an 's' ("Key" →
							// "Keys"), and any other ending takes an 's'. A lone "y" becomes
							// "ies".
							if(sb[len - 1] == 'y')
                            {
                                if (len > 1 && VowelChars.IndexOf(sb[len - 2]) >= 0)
                                {
                                    sb.Append('s');
                                }
                                else
                                {
                                    sb.Replace("y", "ies", len - 1, 1);
                                }
                            }
							else
								sb.Append('s');
						}
						else
						{
							// Non-Flags mode singularizes. "Categories" becomes "Category" when
							// the name is longer than "ies"; otherwise a trailing 's' is dropped
							// if at least one character remains ("Colors" → "Color"). The bare
							// name "ies" therefore becomes "ie", and names ending in 'i' or "ae"
							// stay unchanged.
							if(len > 3 && name.EndsWith("ies"))
								sb.Replace("ies", "y", len - 3, 3);
							else if(len > 1 && sb[len - 1] == 's')
								sb.Remove(len - 1, 1);
						}

                        string correct0Name = sb.ToString();

                        // If the uniqueness adjustment alters the candidate and
                        // _canCorrectWasChanged is false, _canCorrect is cleared.
                        string retName = NamingRuleUtilities.FixForUniqueName(correct0Name, Element);

                        if (!_canCorrectWasChanged && retName != correct0Name)
                        {
                            _canCorrect = false;
                        }

                        return retName;
					}
				}
			}

			// A missing element, or a null or empty name, yields an empty string, which
			// AutoCorrectionOptions skips.
			return string.Empty;
		}        
    }
}
