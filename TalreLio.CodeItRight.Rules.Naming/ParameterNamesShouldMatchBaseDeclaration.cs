/*
 * Flags a method parameter whose name differs, by case-sensitive comparison, from the parameter at
 * the same position in one of the methods that RuleUtilities.GetBaseMethods returns for its
 * method. GetParameterIndexInMethod finds that position by looking the parameter up by name in its
 * own method. When Check finds a mismatch, it stores the expected name in _baseParameterName. The
 * AutoCorrectionOptions, ViolationDescription and CorrectDescription getters read that field, so
 * they describe the last element Check flagged and must be read after Check on the same rule
 * instance. A base parameter whose name equals the base method's name, ignoring case, is never
 * used as an expected name.
 */
using System;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Naming
{
	/// <summary>
	/// This rule corresponds exactly to FxCop one having the Identifier CA1725: ParameterNamesShouldMatchBaseDeclaration
	/// </summary>
	[FxCopMapping("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration")]
	[Serializable]
	[Category("TalreLio.Naming")]
	[ModificationDate("10/22/2010")]
	public class ParameterNamesShouldMatchBaseDeclaration : TalreLioNamingRuleBase
	{
		private const string TITLE = "Parameter names should match base declaration";
		private const TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel SEVERITY = TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel.Warning;
		private const TalreLio.CodeItRight.Sdk.Core.Rules.RuleScopes SCOPES = (TalreLio.CodeItRight.Sdk.Core.Rules.RuleScopes)1417215;
		/// <summary>
		/// Only parameters are handed to this rule; the constructor copies this set into Targets
		/// through AvailableTargets.
		/// </summary>
		private const TalreLio.CodeItRight.Sdk.Core.Rules.RuleTargets AVAILABLE_TARGETS = RuleTargets.Parameter;

		public ParameterNamesShouldMatchBaseDeclaration()
		{
			this.Title = TITLE;
			this.Severity = SEVERITY;
			this.Targets = this.AvailableTargets;
            this.Scopes = SCOPES;
		}

		public override string ID
		{
			get { return "NA00010"; }
		}

		#region Auto correction Options

		/// <summary>
		/// Expected name from the base declaration. It is empty until Check first returns true, is
		/// written only on such a hit, and is read by the correction and description getters.
		/// </summary>
		private string _baseParameterName = string.Empty;

		/// <summary>
		/// Gets the auto correction options
		/// </summary>
		/// <value>The auto correction options.</value>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				// Update the base parameter name only when the auto correction options are collected...
				string baseParameterName = this._baseParameterName;
				// While Check has flagged nothing the field is empty, no option is added, and only
				// the base options come back.
				if (baseParameterName.Length > 0)
				{
					// If FixForUniqueName returns something other than the base name itself,
					// automatic correction is switched off, unless _canCorrectWasChanged shows
					// that _canCorrect was already set elsewhere.
					string baseNameToSet = NamingRuleUtilities.FixForUniqueName(baseParameterName, this.Element);

					// Set the correction base option...
					if (this._canCorrectWasChanged == false && baseNameToSet != baseParameterName)
						this._canCorrect = false;

					// Slot 0 always holds the computed suggestion and is overwritten on each read,
					// so repeated reads do not grow the list.
					if (this._userCorrectOptions.Count > 0)
						this._userCorrectOptions[0] = baseNameToSet;
					else
						this._userCorrectOptions.Add(baseNameToSet);
				}
				return base.AutoCorrectionOptions;
			}
		}

		#endregion Auto correction Options

		#region Check element
		/// <summary>
		/// Returns true at the first base method whose parameter at the same index has a different
		/// case-sensitive name, and stores that name. For example, for Foo(int val) with base
		/// Foo(int value), index 0 compares 'val' with 'value', they differ, so the result is true
		/// and _baseParameterName becomes 'value'. A null element, a non-parameter, a parameter
		/// whose parent is not an IMethodInfo, or an excluded word all give false.
		/// </summary>
		public override bool Check(IElementInfo element)				
		{
			if (element != null)
			{
				IParameterInfo parameterInfo = element.ToParameterInfo();
				if (parameterInfo != null)
				{
					IMethodInfo methodInfo = parameterInfo.Parent as IMethodInfo; //Logical parent
					if (methodInfo != null)
					{
						string parameterName = parameterInfo.Name;
						// The excluded-word test runs before any base lookup, so a listed name is
						// never reported.
						if (parameterName != null && this.IsExcludedWord(element, parameterName))
							return false;

                        // To be able to override a member it should have the same name as the member
                        // that it overrides.
                        IMemberInfo[] baseMethods = RuleUtilities.GetBaseMethods(methodInfo);
                        if (baseMethods != null)
                        {                         
                            for (int bm = 0, bmLen = baseMethods.Length; bm < bmLen; bm++)
                            {
                                IMethodInfo baseMethodInfo = baseMethods[bm] as IMethodInfo;
                                if (baseMethodInfo != null)
                                {
                                    IParameterInfo[] baseParameterInfos = baseMethodInfo.GetParameters();
                                    if (baseParameterInfos != null)
                                    {
                                        // The index is taken in the parameter's own method, by
                                        // name, and then used to pick the base parameter at the
                                        // same position.
                                        int methodParemeterIndex = GetParameterIndexInMethod(methodInfo, parameterInfo);

                                        if (methodParemeterIndex >= 0)
                                        {
                                            // A base method with fewer parameters than this index
                                            // is skipped instead of being indexed out of range.
                                            if (baseParameterInfos.Length > methodParemeterIndex)
                                            {
                                                // Both conditions must hold. For a base method
                                                // Value(int value), the base parameter 'value'
                                                // matches the method name ignoring case, so no
                                                // parameter at that index is flagged against it.
                                                if (NamingRuleUtilities.StringCaseSensitiveCompare(parameterName, baseParameterInfos[methodParemeterIndex].Name) == false
                                                && NamingRuleUtilities.StringCaseInsensitiveCompare(baseParameterInfos[methodParemeterIndex].Name, baseMethodInfo.Name) == false)
                                                {
                                                    // This name is later offered as the correction and
                                                    // shown in both messages.
                                                    this._baseParameterName = baseParameterInfos[methodParemeterIndex].Name;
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
		#endregion Check element

		#region Constructor

		#endregion Constructor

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
					IParameterInfo parameterInfo = this.Element.ToParameterInfo();
					if (parameterInfo != null)
					{
						// Message arguments are the current name, the expected base name stored by
						// Check, and the name of the member declaring the parameter.
						return this.GetNamingRulesViolationDescription(this.ItemName, this._baseParameterName, parameterInfo.Parent.Name);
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
                        // The fix text pairs the current name with the base name that Check
                        // stored.
                        return this.GetNamingRulesFixDescription(this.ItemName, this._baseParameterName);
					}
				}
				return string.Empty;
			}
		}

		#endregion CorrectDescription  

        #region GetParameterIndexInMethod

        /// <summary>
        /// Returns the index of the parameter of the method having the same name as the given parameter, or -1 if none is found
        /// </summary>
        /// <param name="methodInfo"></param> 
        /// <param name="parameterInfo"></param>
        /// <returns></returns>
        int GetParameterIndexInMethod(IMethodInfo methodInfo, IParameterInfo parameterInfo)
        {
            // Matching is by exact, case-sensitive name, with lengths compared first as a quick
            // filter, and the first match wins. It returns -1 when the array or the parameter is
            // null or no name matches, and Check then skips that base method.
            IParameterInfo[] arr = methodInfo.GetParameters();
            if (arr != null && parameterInfo != null)
            {
                for (int i = 0, len = arr.Length; i < len; i++)
                {
                    IParameterInfo temp = arr[i];
                    if (temp.Name.Length == parameterInfo.Name.Length && String.Compare(temp.Name, parameterInfo.Name, false) == 0)
                    {
                        return i;
                    }
                }
            }
			return -1;
		}

        #endregion GetParameterIndexInMethod
    }
}
