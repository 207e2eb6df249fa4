/*
 * Warns about async methods whose bodies contain no await expression. Option 0 removes the async
 * modifier; option 1 only tells the user to add an await by hand. The
 * _defaultCorrectionOptionIndex field drives two properties: when it is 1, CanCorrect is false and
 * SkipOnCheckAll is true. Correct calls base.Correct first and then sends index 0 to Correct_0;
 * every other index returns false.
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
	/// Summary description for AsyncMethodShouldHaveAwaitStatement
	/// </summary>
	[Serializable()]
	[Category("TalreLio.Async")]
	[ModificationDate("02/24/2013")]
	public class AsyncMethodShouldHaveAwaitStatement : TalreLioAsyncRuleBase
	{
		private const string TITLE = "Async method should have await statement";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = RuleScopes.All;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;

		/// <returns>The auto correction options</returns>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				// Options exist only while the current element is a method; otherwise an empty
				// array is returned.
				if (Element != null)
				{
					IMethodInfo methodInfo = Element as IMethodInfo;
					if (methodInfo != null)
					{
						// The order is significant, because Correct maps index 0 to Correct_0 and
						// has no handler for index 1.
						return new string[] {
							string.Format(System.Globalization.CultureInfo.InvariantCulture, "Remove async modifier from async method"),
							string.Format(System.Globalization.CultureInfo.InvariantCulture, "Add await statement to async method manually")
						};
						
					}
				}
				return new string[] { };
			}
		}

		public override bool SkipOnCheckAll
		{
			get
			{
				// A default of the manual option means the rule can't fix anything by itself, so
				// it is left out of check-all runs.
				if(_defaultCorrectionOptionIndex == 1)
					return true;
				return false;
			}
		}

		public override bool CanCorrect
		{
			get
			{
				// The result comes only from the default option index, not from the _canCorrect
				// value that the setter stores.
				if(_defaultCorrectionOptionIndex == 1)
					return false;
				return true;
			}
			set
			{
				_canCorrect = value;
			}
		}

		/// <inheritdoc/>
		public override bool Check(IElementInfo element)
		{
			// The rule is off for any version string other than the four listed.
			if (TalreLio.Core.Constants.Version != "11.0" && TalreLio.Core.Constants.Version != "12.0" && TalreLio.Core.Constants.Version != "14.0" && TalreLio.Core.Constants.Version !="15.0")
			{
				return false;
			}
			IMethodInfo methodInfo = element as IMethodInfo;
			if (methodInfo != null
				&& methodInfo.IsAsync
				&& !MethodBodyContainsAwait(methodInfo))
			{
				return true;
			}
			return false;
		}

		private bool Correct_0(IElementInfo elementInfo)
		{
			// A null element is treated as an internal error and thrown, not reported as a false
			// result.
			if (elementInfo == null)
				throw new CirCorrectException("Internal error - The element is not specified.");

			IMethodInfo methodInfo = elementInfo as IMethodInfo;
			if (methodInfo != null)
			{
				// The async modifier equals 0x8000000 (28-th bit is 1, all others are 0)
				// XOR with it toggles that bit, which removes the modifier from an async method
				var modifiers = methodInfo.Modifiers ^ MemberInfoModifiers.Async;
				// XOR with the single Async flag leaves every other modifier bit as it was, and
				// the whole set is written back.
				methodInfo.SetModifier(modifiers);
				return true;
			}
			return false;
		}
		
		/// <inheritdoc />
		public AsyncMethodShouldHaveAwaitStatement() : base()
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
				return "AS00009";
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
						return GetAsyncRulesViolationDescription(methodInfo.DisplayName);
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
					IMethodInfo methodInfo = Element as IMethodInfo;
					if(methodInfo != null)
					{
						return GetAsyncRulesFixDescription(methodInfo.DisplayName);
					}
				}
				return string.Empty;
			}
		}

		/// <inheritdoc/>
		public override bool Correct(int correctionOptionIndex)
		{
			// The base step runs first for every index, including ones this class doesn't handle.
			base.Correct(correctionOptionIndex);

			// Index 1 (add await manually) and any unknown index fall through to false.
			switch (correctionOptionIndex)
			{
				case 0:
					{
						return Correct_0(Element);
					}
			}
			return false;
		}
	}
}
