/*
 * Reports identifiers whose type relates to a configured type or interface but whose name does not
 * begin with PrefixToCheck in an accepted form. Check first drops exempt elements. It then decides
 * from the name alone whether the prefix is missing, and only after that resolves the element's
 * type and tests it against MustImplement; true marks a violation. GetCorrect0Name builds the
 * prefixed name that both CorrectDescription and AutoCorrectionOptions offer, and it can clear
 * _canCorrect as a side effect.
 */
using System;
using System.Reflection;
using System.Text;

using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;


using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace TalreLio.CodeItRight.Rules.Naming
{
	/// <summary>
	/// Use specified prefix to derived type start with specified type or interface 
	/// </summary>
	[Serializable]
	[ModificationDate("12/30/2008")]
	[Category("TalreLio.Naming")]
	public class UsePrefixForDerivedType : TalreLioNamingRuleBase
	{							
		private const string TITLE = "Use prefix for derived type";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = RuleScopes.All;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class | RuleTargets.Delegate  | 
			RuleTargets.Field | RuleTargets.Interface |
			RuleTargets.LocalVariable | RuleTargets.Method | RuleTargets.Parameter | RuleTargets.Property | 
			RuleTargets.Struct;

		private string _prefixToCheck;

		/// <summary>
		/// Certain prefix to be checked
		/// </summary>
		[ConfigurableProperty]
		[Description("Certain prefix to be checked")]
		public string PrefixToCheck
		{
			get { return _prefixToCheck; }
			set{ _prefixToCheck = value;}
		}

		/// <summary>
		/// Empty by default. The value is handed unchanged to IsAssignableFrom and to the violation
		/// message.
		/// </summary>
		private string _mustImplement = string.Empty;

		/// <summary>
		/// Type should implement the specified type or interface
		/// </summary>
		[ConfigurableProperty]
		[Description("Type should implement the specified type or interface")]
		public string MustImplement
		{
			get { return _mustImplement; }
			set{ _mustImplement = value;}
		}

		public override string[] AutoCorrectionOptions
		{
			get
			{
				// Overwrites or creates slot 0 of the user correction list with the freshly
				// computed name so it follows the current Element. An empty result leaves the list
				// as it is.
				string _correct0 = GetCorrect0Name(Element, PrefixToCheck);
				
				if(_correct0.Length > 0)
				{
					if (_userCorrectOptions.Count > 0)
					{
						_userCorrectOptions[0] = _correct0;
					}
					else
					{
						_userCorrectOptions.Add(_correct0);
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
				ICodeElementInfo ci = element.ToCodeElementInfo();
				if (ci != null)
				{
					string itemName = ci.DisplayName;

					// Is it an excluded word
					if(itemName != null && IsExcludedWord(element, itemName))
						return false;

					// Is this constructor or destructor?
					IMethodInfo method = ci as IMethodInfo;
					if(method != null)
					{
						// Is this constructor or destructor?
						if(method.IsConstructor || method.IsDestructor)
							return false;														
					}  					

					// rule not applies for the value parameter
					IVariableInfo vi = ci as IVariableInfo;
					if(vi != null)
					{
						// The implicit value parameter of a property accessor is exempt, since C#
						// fixes that name.
						if(vi.Name != null && vi.Name == "value")
						{
							if(vi.Parent is IPropertyBaseInfo)
								return false;
						}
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

					bool ruleApplies = false;

					// With no configured prefix, ruleApplies stays false and nothing is reported.
					// A name no longer than the prefix always counts as unprefixed, which also
					// keeps the index reads below inside the string.
					if(PrefixToCheck != null && PrefixToCheck.Length > 0)
					{
						if(itemName.Length <= PrefixToCheck.Length)
						{
							ruleApplies = true;
						}
						else
						{
							if(NamingRuleUtilities.HasPrefix(itemName, PrefixToCheck) == false)
							{
								ruleApplies = true;
							}
							else
							{
								StringBuilder sb = new StringBuilder(itemName);
      
								// A present prefix is accepted when its last character is '_' or
								// the next character is '_' or uppercase. With prefix "btn",
								// "btnOk" and "btn_ok" pass and "btnok" goes on to the type test.
								// With prefix "m_", "m_count" passes.
								if(sb[PrefixToCheck.Length-1] == '_' || sb[PrefixToCheck.Length] == '_' || Char.IsUpper(sb[PrefixToCheck.Length]))
								{
									ruleApplies = false;
								}
								else
								{
									ruleApplies = true;
								}
							}
						} 
					}

					if(ruleApplies)
					{
						// The type comes from the ReturnType of the member, the parameter or the
						// local variable. When more than one cast succeeds, the later assignment
						// wins.
						IReturnTypeInfo dt = null;

						// Is it a MemberInfo?
						IMemberInfo mi = ci as IMemberInfo;
						if(mi != null)
						{							
							dt = mi.ReturnType;
							bool caseSensitive = mi.CaseSensitive;
						}

						// is it a parameter?
						parameter = ci as IParameterInfo;
						if(parameter != null && parameter.Parent != null)
						{							
							dt = parameter.ReturnType;
							bool caseSensitive = parameter.Parent.CaseSensitive;
						}

						// is it a local variable?
						ILocalVariableInfo lvi = ci as ILocalVariableInfo;
						if(lvi != null && lvi.Parent != null)
						{
							dt = lvi.ReturnType;
							bool caseSensitive = lvi.Parent.CaseSensitive;
						}

						if(dt != null)
						{
							// The prefix is required only when the resolved type passes
							// IsAssignableFrom against the MustImplement name. Elements whose type
							// cannot be resolved are not reported.
							ITypeInfo ti = dt.GetType();

							if(ti != null && ti.IsAssignableFrom(_mustImplement))
								return true;
						}
					}
				}
			}
			
			return false;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public UsePrefixForDerivedType()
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
			get { return "NA00023"; }
		}

		/// <summary>
		/// The available targets of UsePrefixForDerivedType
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
						// The message receives the name, the required prefix and the MustImplement
						// setting.
						return GetNamingRulesViolationDescription(
							ItemName, _prefixToCheck, _mustImplement);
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
							GetCorrect0Name(Element, PrefixToCheck));
					}
				}
				
				return string.Empty;
			}
		}

		/// <summary>
		/// Get the correct0name
		/// </summary>
		private string GetCorrect0Name(IElementInfo element, string prefixToCheck)
		{
			// Stays empty when the element cannot be resolved or no prefix is configured.
			string correct0Name = string.Empty;

			if(element != null)
			{
				ICodeElementInfo ci = element.ToCodeElementInfo();

				if(ci != null)
				{
					string name = ci.DisplayName;
						 
					if(prefixToCheck != null && prefixToCheck.Length > 0)
					{
						StringBuilder sb = new StringBuilder(name);
						StringBuilder sb2 = new StringBuilder(prefixToCheck);

						// An underscore at the joint keeps the name as it is ("m_" + "count" →
						// "m_count", "x" + "_id" → "x_id"). Otherwise the first letter is
						// uppercased with the invariant culture ("btn" + "ok" → "btnOk").
						if(sb[0] == '_' || sb2[sb2.Length-1] == '_')
							correct0Name = prefixToCheck + name;
						else
						{
							sb[0] = Char.ToUpper(sb[0],System.Globalization.CultureInfo.InvariantCulture);
							correct0Name = prefixToCheck + sb.ToString();
						}
					}
				}
			}

			// Makes the candidate unique for the element. If that changes it and
			// _canCorrectWasChanged is false, _canCorrect is cleared, so every read of
			// CorrectDescription or AutoCorrectionOptions can have this effect.
			string retName = NamingRuleUtilities.FixForUniqueName(correct0Name, element);

			if(!_canCorrectWasChanged && retName != correct0Name)
			{
				_canCorrect = false;
			}

			return retName;
		}
	}
}
