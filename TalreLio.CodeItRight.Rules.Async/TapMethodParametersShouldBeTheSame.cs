/*
 * Flags an async method whose name ends in the async suffix when its class has a method named like
 * its synchronous counterpart and the two parameter lists differ. Check narrows the element step
 * by step: it strips the suffix from the name, finds the first class method with that name, and
 * compares the parameter lists while ignoring the counterpart's out and ref parameters. If any
 * step finds nothing, there is no violation. Correction is never performed, so the one correction
 * option is only text for the user.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.Async
{
	[CategoryAttribute("TalreLio.Async")]
	[ModificationDateAttribute("12/10/2015")]
	[Serializable]
    public class TapMethodParametersShouldBeTheSame : TalreLioAsyncRuleBase
	{	
		private const string TITLE = "TAP method parameters should be the same";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = (RuleScopes.Commands | RuleScopes.IDE2012_2013_2015 | RuleScopes.IDE2010 |
			  RuleScopes.Premium | RuleScopes.Professional | RuleScopes.Enterprise | RuleScopes.EnterprisePlus);
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;
		
		public override string[] AutoCorrectionOptions
		{
			get
			{
				// Returns one manual instruction naming the method when the element is a method,
				// and an empty array otherwise; Correct always returns false, so this text is all
				// the user gets.
				return this.Element is IMethodInfo ? new string[] { string.Format(CultureInfo.InvariantCulture, "Specify the same parameters for {0} method as for its synchronous counterpart manually", ((IMethodInfo)this.Element).DisplayName) } : new string[0];
			}
		}
		
		public override bool SkipOnCheckAll
		{
			get
			{
				return true;
			}
		}

		public override bool CanCorrect
		{
			get
			{
				// The getter ignores _canCorrect and always reports false, while the setter still
				// stores into the base field.
				return false;
			}
			set
			{
				_canCorrect = value;
			}
		}

		public override bool Check(IElementInfo element)
		{
			#region Version check
			// The rule runs only when the environment version string is one of the four listed;
			// any other value reports no violation.
			if(Core.Constants.Version != "11.0"
				&& Core.Constants.Version != "12.0"
				&& Core.Constants.Version != "14.0"
				&& Core.Constants.Version != "15.0")
				return false;
			#endregion

			var method = element as IMethodInfo;

			// Async methods can't declare out or ref parameters in C#, so such methods are
			// excluded before any lookup.
			if (method != null 
				&& method.IsAsync 
				&& this.IsAsyncSuffixMethod(method)
				&& !this.HasOutRefParameter(method))
			{
				string syncCounterpartMethodName = this.GetSyncCounterpartMethodName(method.Name);

				if (!string.IsNullOrEmpty(syncCounterpartMethodName))
				{
					var cls = method.Parent as IClassInfo;

					if (cls != null)
					{
						var members = cls.GetMethods();

						if (members != null)
						{
							// The name match follows the async method's case sensitivity; with
							// overloads, only the first matching method in GetMethods order is
							// compared.
							var counterpartMethod = this.GetMethodByName(syncCounterpartMethodName, members, method.CaseSensitive);

							if (counterpartMethod != null)
							{
								var result = this.CompareParametersExceptOutRef(counterpartMethod, method);

								this._canCorrect = false;
								// The comparison returns true when the lists match, so it is
								// negated: differing parameters are the violation.
								return !result;
							}
						}
					}
				}
			}

			return false;
		}

		public TapMethodParametersShouldBeTheSame() : base()
		{
			this.Title = TapMethodParametersShouldBeTheSame.TITLE;
			this.Severity = TapMethodParametersShouldBeTheSame.SEVERITY;
			this.Targets = this.AvailableTargets;
			this.Scopes = TapMethodParametersShouldBeTheSame.SCOPES;
		}

		public override string ID {
			get { return "AS00005"; }
		}

		public override RuleTargets AvailableTargets {
			get { return TapMethodParametersShouldBeTheSame.AVAILABLE_TARGETS; }
		}

		public override string ViolationDescription
		{
			get
			{
				return this.Element is IMethodInfo ? this.GetAsyncRulesViolationDescription(((IMethodInfo) this.Element).Name) : string.Empty;
			}
		}

		public override string CorrectDescription
		{
			get
			{
				return this.Element is IMethodInfo ? this.GetAsyncRulesFixDescription(((IMethodInfo) this.Element).DisplayName) : string.Empty;
			}
		}

		public override bool Correct(int correctionOptionIndex)
        {
            return false;
        }

		private string GetSyncCounterpartMethodName(string asyncMethodName)
		{
			// Strips as many trailing characters as the suffix has without checking them again,
			// because Check calls this only after the suffix test; with a five-character suffix,
			// "LoadDataAsync" becomes "LoadData".
			if (asyncMethodName.Length <= TapMethodParametersShouldBeTheSame.AsyncSuffix.Length)
				return string.Empty;
			
			return asyncMethodName.Substring(0, asyncMethodName.Length - TapMethodParametersShouldBeTheSame.AsyncSuffix.Length);
		}
		
		private IMethodInfo GetMethodByName(string syncCounterpartMethodName, IMemberInfo[] methods, bool caseSensetive)
		{
			for (int i = methods.Length, j = 0; j < i; j++)
			{
				var method = methods[j];
				
				// The length test rejects most names cheaply before the culture-aware Compare,
				// whose ignoreCase flag is the inverse of caseSensetive.
				if (syncCounterpartMethodName.Length == method.Name.Length && string.Compare(syncCounterpartMethodName, method.Name, !caseSensetive) == 0)
				{
					var currentMethod = method as IMethodInfo;
					
					if (currentMethod != null)
						return currentMethod;
				}
			}
			
			return null;
		}

		private bool CompareParametersExceptOutRef(IMethodInfo masterCopy, IMethodInfo right)
		{
			var comparer = new ParametersComparer(masterCopy.CaseSensitive);
			var leftParams = masterCopy.GetParameters();
			var rightParams = right.GetParameters();
			
			if (masterCopy != right)
			{
				// Two null lists count as equal; a null list facing a non-empty one is a mismatch.
				if (leftParams == null && rightParams == null)
					return true;
				
				if (leftParams == null && rightParams != null && rightParams.Length > 0)
					return false;
				
				if (rightParams == null && leftParams != null && leftParams.Length > 0)
					return false;
				
				// A counterpart with fewer parameters than the async method is a mismatch.
				if (leftParams.Length < rightParams.Length)
					return false;
				
				for (int i = leftParams.Length, j = 0; j < i; j++)
				{
					var firstParam = leftParams[j];
					
					// Pairs parameters by index and skips the counterpart's out and ref ones
					// without shifting the pairing; sync (int a, int b, out int c) against async
					// (int a, int b) compares indices 0 and 1, skips 2, and matches.
					if ((!firstParam.IsRef && !firstParam.IsOut) && j < rightParams.Length &&  !comparer.Equals(firstParam, rightParams[j]))
						return false;
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Treats two parameters as equal when they are the same object, when their type objects
		/// are identical, or when both the names and the fully qualified type names match,
		/// following the counterpart method's case sensitivity.
		/// </summary>
		private class ParametersComparer : IEqualityComparer<IParameterInfo>
        {
			private bool _caseSensetive = false;
        	
            public ParametersComparer(bool caseSensetetive)
            {
                _caseSensetive = caseSensetetive;
            }

            public bool Equals(IParameterInfo x, IParameterInfo y)
            {
                if (x == y)
                    return true;

                // If the ReturnType of both parameters is the same object, including both null,
                // the parameters are equal and their names are not checked.
                if (x.ReturnType == y.ReturnType)
                    return true;

                if (x.ReturnType == null || y.ReturnType == null)
                    return false;

				if (x.Name.Length == y.Name.Length 
				    && x.ReturnType.FullyQualifiedName.Length == y.ReturnType.FullyQualifiedName.Length
				    && string.Compare(x.Name, y.Name, !_caseSensetive) == 0
				    && string.Compare(x.ReturnType.FullyQualifiedName, y.ReturnType.FullyQualifiedName, !_caseSensetive) == 0)
                    return true;

                return false;
            }

            public int GetHashCode(IParameterInfo obj)
            {
                // Uses the object's own hash; the rule only calls Equals.
                return obj.GetHashCode();
            }
        }
	}
}
