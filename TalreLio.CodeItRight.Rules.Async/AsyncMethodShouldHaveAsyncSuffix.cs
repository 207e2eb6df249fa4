/*
 * Flags async methods whose names lack the "Async" suffix and proposes a renamed method as the
 * first auto-correction option. Check passes only for known product version strings, then tests
 * IsAsync and the suffix through the base class helper. GetCorrect0Name appends the suffix to the
 * display name and passes the result through NamingRuleUtilities.FixForUniqueName.
 * AutoCorrectionOptions and CorrectDescription both call GetCorrect0Name, so reading either
 * property can clear _canCorrect as a side effect.
 */
using System;

using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;

namespace TalreLio.CodeItRight.Rules.Async
{
	/// <summary>
	/// Summary description for AsyncMethodShouldHaveAsyncSuffix
	/// </summary>
	[Serializable()]
	[Category("TalreLio.Async;TalreLio.Naming")]
	[ModificationDate("02/13/2013")]
	public class AsyncMethodShouldHaveAsyncSuffix: TalreLioAsyncNamingRuleBase
	{
		private const string TITLE = "Async method should have \"Async\" suffix";
		private const SeverityLevel SEVERITY = SeverityLevel.Information;
		private const RuleScopes SCOPES = RuleScopes.All;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;

		/// <returns>The auto correction options</returns>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				// An empty result leaves the options untouched; otherwise slot 0 is overwritten
				// when it exists, so repeated reads don't append duplicate names.
				var _correct0Name = GetCorrect0Name();
				if (_correct0Name.Length > 0)
				{
					if (_userCorrectOptions.Count > 0)
					{
						_userCorrectOptions[0] = _correct0Name;
					}
					else
					{
						_userCorrectOptions.Add(_correct0Name);
					}
				}
				return base.AutoCorrectionOptions;
			}
		}

		/// <inheritdoc/>
		public override bool Check(IElementInfo element)
		{
			// Any version string other than the four listed turns the rule off, so no element is
			// ever reported.
			if (TalreLio.Core.Constants.Version != "11.0" && TalreLio.Core.Constants.Version != "12.0" && TalreLio.Core.Constants.Version != "14.0" && TalreLio.Core.Constants.Version !="15.0")
			{
				return false;
			}
			// Non-method elements and async methods whose names already end in the suffix are not
			// violations.
			IMethodInfo methodInfo = element as IMethodInfo;
			if (methodInfo != null
				&& methodInfo.IsAsync
				&& !this.IsAsyncSuffixMethod(methodInfo))
			{
				return true;
			}
			return false;
		}

		/// <inheritdoc />
		public AsyncMethodShouldHaveAsyncSuffix() : base()
		{
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}

		/// <inheritdoc />
		public override string ID
		{
			get
			{
				return "AS00002";
			}
		}

		/// <inheritdoc/>
		public override RuleTargets AvailableTargets
		{
			get
			{
				return AVAILABLE_TARGETS;
			}
		}

		/// <inheritdoc/>
		public override string ViolationDescription 
		{
			get
			{
				if (Element != null)
				{
					IMethodInfo methodInfo = Element as IMethodInfo;
					if(methodInfo != null)
					{
						// The violation text receives the method name as {0} and the suffix as
						// {1}.
						return GetAsyncRulesViolationDescription(methodInfo.Name, TalreLioAsyncNamingRuleBase.AsyncSuffix);
					}
				}
				return string.Empty;
			}
		}

		/// <inheritdoc/>
		public override string CorrectDescription 
		{
			get 
			{
				if (Element != null)
				{
					ICodeElementInfo codeElementInfo = Element.ToCodeElementInfo();
					if (codeElementInfo != null)
					{
						// The fix text receives the current item name and the proposed name,
						// computed here by the same call the options getter uses.
						return GetAsyncRulesFixDescription(ItemName, GetCorrect0Name());
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// For a method displayed as "Load" the candidate is "LoadAsync". If FixForUniqueName
		/// returns any other string, _canCorrect is set to false, unless _canCorrectWasChanged is
		/// true. The possibly altered name is still returned.
		/// </summary>
		private string GetCorrect0Name()
		{
			var oldName = string.Empty;
			if (this.Element != null)
			{
				ICodeElementInfo csei = this.Element.ToCodeElementInfo();
				if (csei != null)
				{
					// DisplayName, not Name, is the base of the candidate; with no current element
					// the candidate stays empty before the uniqueness step.
					oldName = csei.DisplayName + TalreLioAsyncNamingRuleBase.AsyncSuffix;
				}
			}
			var newName = NamingRuleUtilities.FixForUniqueName(oldName, this.Element);
			if (_canCorrectWasChanged == false)
			{
				if (newName != oldName)
				{
					_canCorrect = false;
				}
			}
			return newName;
		}
	}
}
