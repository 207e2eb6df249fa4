using System;
using System.Reflection;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Naming
{
    /// <summary>
	/// TypeNamesShouldNotMatchNamespaces
	/// </summary>
	[Category("TalreLio.Naming")]
	[FxCopMapping("Microsoft.Naming", new string[] { "CA1724:TypeNamesShouldNotMatchNamespaces" })]
	[ModificationDate("12/30/2008")]
	[Serializable]
	public class TypeNamesShouldNotMatchNamespaces : TalreLioNamingRuleBase
    {
		#region Constant
		
		/// <summary>
		/// Rule title
		/// </summary>
		private const string TITLE = "Type names should not match namespaces";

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

		/// <summary>
		/// Check 
		/// </summary>
		/// <param name="element">check element</param>
		/// <returns>True if this element violates the rule</returns>
        public override bool Check(IElementInfo element)
		{
			if(element != null)
			{
				ICodeElementInfo el = element.ToCodeElementInfo();
				if(el != null)
				{
					string itemName = el.DisplayName;
					
					// An excluded name never raises a violation; a null name skips the exclusion
					// test and goes on to the namespace checks.
					if( itemName!= null && IsExcludedWord(element, itemName) )
						return false;

                    // Project namespaces are tested before system namespaces, and either match
                    // alone is enough to report the type.
                    if (NamingRuleUtilities.IsTypeConflictsWithNamespace(itemName))
                        return true;

                    if (NamingRuleUtilities.IsTypeConflictsWithSystemNamespace(itemName))
                        return true;

				}
			}
			return false;
		}

        /// <summary>
        /// Creating an instance of the rule
        /// </summary>
        public TypeNamesShouldNotMatchNamespaces()
		{
			//Sets up its rule properties
			Title = TITLE;
			Severity = SEVERITY;
			// Targets come from the overridable AvailableTargets property, so a subclass that
			// narrows it also narrows the default targets.
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}

		#region Public Properties


		/// <summary>
		/// ID
		/// </summary>
		public override string ID
		{
			get
			{
				return "NA00013";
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

		/// <summary>
		/// Violation description
		/// </summary>
		public override string ViolationDescription
		{
			get
			{
				if(Element != null)
				{
					ICodeElementInfo el = Element.ToCodeElementInfo();
					if(el != null)
					{
						// The violation text receives the fully qualified name first and the short
						// name second, so the message format must use them in that order.
						object[] nm = {ItemFullyQualifiedName, ItemName};
						return GetNamingRulesViolationDescription(nm);
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Correct description
		/// </summary>
		public override string CorrectDescription
		{
			get
			{
				if(Element != null)
				{
					ICodeElementInfo el = Element.ToCodeElementInfo();
					if(el != null)
					{
						object[] nm = {ItemFullyQualifiedName};
						// Only the fully qualified name goes to the fix text, because this rule
						// offers no generated replacement name.
						return GetNamingRulesFixDescription(nm);
					}
				}
				return string.Empty;
			}
		}
		#endregion		
	}
}
