/*
 * Flags a parameter whose name equals the name of its declaring member when case is ignored, for
 * example a parameter 'count' on a method 'Count'. Parameters of indexers, parameters of members
 * that RuleUtilities.IsMemberOverride reports as overrides, and excluded words are not reported.
 * Both description getters build their text from the current Element and the parent's name, so
 * they rely on no state left by Check.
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
	/// This rule corresponds exactly to FxCop one having the Identifier CA1719: ParameterNamesShouldNotMatchMemberNames
	/// </summary>
	[FxCopMapping("Microsoft.Naming", "CA1719:ParameterNamesShouldNotMatchMemberNames")]
	[Category("TalreLio.Naming")]
	[Serializable]
    [ModificationDate("08/18/2009")]
	public class ParameterNamesShouldNotMatchMemberNames : TalreLioNamingRuleBase
	{
		private const string TITLE = "Parameter names should not match member names";
		private const TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel SEVERITY = TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel.Warning;
		private const TalreLio.CodeItRight.Sdk.Core.Rules.RuleScopes SCOPES = (TalreLio.CodeItRight.Sdk.Core.Rules.RuleScopes)1417215;
		/// <summary>
		/// Only parameters are handed to this rule.
		/// </summary>
		private const TalreLio.CodeItRight.Sdk.Core.Rules.RuleTargets AVAILABLE_TARGETS = RuleTargets.Parameter;
				
		public ParameterNamesShouldNotMatchMemberNames()
		{
			this.Title = TITLE;
			this.Severity = SEVERITY;
			this.Targets = this.AvailableTargets;
            this.Scopes = SCOPES;
        }

		public override string ID
		{
			get { return "NA00011"; }
		}

		#region Check element
		public override bool Check(IElementInfo element)				
		{
			if (element != null)
			{
				IParameterInfo parameterInfo = element.ToParameterInfo();
				if (parameterInfo != null)
				{
					// Parent is used without a cast, so parameters of every member kind reach the
					// name comparison, not only those of methods.
					IMemberInfo parentInfo = parameterInfo.Parent;
					if (parentInfo != null)
					{
						string parameterName = parameterInfo.Name;
						if (parameterName != null && this.IsExcludedWord(element, parameterName))
							return false;

						// The comparison ignores case, so 'name' on 'Name' matches. Indexer
						// parents are excluded by their type, whatever their name.
						if (NamingRuleUtilities.StringCaseInsensitiveCompare(parameterName, parentInfo.Name) && 
                            (parentInfo is IIndexerInfo) == false)
						{
                            // An override must keep the name of the member it overrides, so a
                            // match on an override is not reported.
                            if (RuleUtilities.IsMemberOverride(parentInfo))
                                return false;

                            return true;	
						}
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
					IParameterInfo parameterInfo = this.Element.ToParameterInfo();
					if (parameterInfo != null)
					{
						// elementType holds the declaring member's name, which is passed as the
						// second message argument.
						string elementType = parameterInfo.Parent.Name;
						return this.GetNamingRulesViolationDescription(this.ItemName, elementType);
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
						// The fix text takes only the current name, because this rule computes no
						// replacement name.
						return this.GetNamingRulesFixDescription(this.ItemName);
					}
				}
				return string.Empty;
			}
		}

		#endregion CorrectDescription  
	}
}
