/*
 * Provides the abstract base for TypeScript method documentation rules and a non-generic rule
 * collection wrapped with typed members. Each public Get method returns existing text from the
 * args when it is non-empty and otherwise generates text. The summary can also come from a
 * configured override keyed by the method name. Returns text defaults to empty, parameters go to
 * the configuration's matching parameter rule, and type parameters are described from their names.
 */
using TalreLio.LorvoLor;
using System;
using System.Collections;

namespace TalreLio.GhostDoc {

	[RuleCategory(RuleCategory.TypeScriptMethod)]
	[Icon("Method.gif")]
	public abstract class TypeScriptMethodRule : MemberRule<MethodRuleArgs> {
		protected TypeScriptMethodRule()
			: base() {
			this.GeneratedTags.Add("summary");
			this.GeneratedTags.Add("param");
			this.GeneratedTags.Add("typeparam");
			this.GeneratedTags.Add("exception");
			this.GeneratedTags.Add("returns");
			this.GeneratedTags.Add("author");
			this.GeneratedTags.Add("remarks");
		}// ctr

		protected abstract string DoGetSummaryTagText(MethodRuleArgs args);

		protected virtual string OnGetReturnsTagText(MethodRuleArgs args) {
			return string.Empty;
		}// string OnGetReturnsTagText(MethodRuleArgs)

		/// <summary>
		/// The index selects from args.Parameters. A missing match throws
		/// CorruptedConfigurationException rather than yielding empty text.
		/// </summary>
		protected virtual string OnGetParamTagText(MethodRuleArgs args, int index) {
			ParameterRuleArgs parameter = args.Parameters[index];
			ParameterRule rule = this.Configuration.ParameterRules.FindMatchingRule(parameter);
			if (rule == null) {
				throw new CorruptedConfigurationException("No default rule for parameters found.");
			}
			return rule.GetParamTagText(parameter);
		}// OnGetParamTagText(MethodRuleArgs, int)

		/// <summary>
		/// Builds type parameter text from the name without its first character. For example,
		/// "TKey" passes "Key" to Words and yields "The type of " plus its TheAndAll form and a
		/// period.
		/// </summary>
		protected virtual string OnGetTypeParamTagText(MethodRuleArgs args, int index) {
			string typeName = args.TypeParameterNames[index];
			// A one-character name such as "T" leaves nothing after the first character to
			// describe, so empty text is returned.
			if (typeName.Length == 1) {
				return string.Empty;
			} else {
				Words words = new Words(this.Configuration, typeName.Substring(1));
				return "The type of " + words.TheAndAll + ".";
			}
		}// string OnGetTypeParamTagText(MethodRuleArgs, int)

		#region ITypeScriptMethodRule members
		/// <summary>
		/// Order matters: existing text wins, stripped of a leading "When implemented" phrase; then
		/// a summary override for the method's ActualName; then generated text.
		/// </summary>
		public string GetSummaryTagText(MethodRuleArgs args) {
			if (args.ExistingSummaryTagText.Length > 0) {
				return TextHelper.RemoveWhenImplementedText(args.ExistingSummaryTagText);
			}
			if (args.MethodName != null && args.Configuration != null
				&& args.Configuration.SummaryOverrides.IsSummaryOverride(args.MethodName.ActualName)) {
				return args.Configuration.SummaryOverrides[args.MethodName.ActualName];
			}
			return DoGetSummaryTagText(args);
		}// string GetSummaryTagText(MethodRuleArgs)

		public string GetReturnsTagText(MethodRuleArgs args) {
			if (args.ExistingReturnsTagText.Length > 0) {
				return args.ExistingReturnsTagText;
			}
			return OnGetReturnsTagText(args);
		}// GetReturnsTagText(MethodRuleArgs)

		public string GetParamTagText(MethodRuleArgs args, int index) {
			string existingParamTagText = args.GetExistingParamTagText(index);
			if (existingParamTagText != null && existingParamTagText.Length > 0) {
				return existingParamTagText;
			}
			return OnGetParamTagText(args, index);
		}// GetParamTagText(MethodRuleArgs, int)

		/// <summary>
		/// IsNullOrEmpty treats null and empty existing type parameter text alike, falling back to
		/// OnGetTypeParamTagText.
		/// </summary>
		public string GetTypeParamTagText(MethodRuleArgs args, int index) {
			string existingTypeParamTagText = args.GetExistingTypeParamTagText(index);
			if (!string.IsNullOrEmpty(existingTypeParamTagText)) {
				return existingTypeParamTagText;
			}
			return OnGetTypeParamTagText(args, index);
		}// string GetTypeParamTagText(MethodRuleArgs, int)
		#endregion
	}// class TypeScriptMethodRule

	/// <summary>
	/// Derives from the non-generic RuleCollection; the typed members wrap the base and cast stored
	/// items back to TypeScriptMethodRule.
	/// </summary>
	public class TypeScriptMethodRuleCollection : RuleCollection {
		public TypeScriptMethodRuleCollection(RuleConfiguration configuration)
			: base(configuration, "TypeScriptMethods") { }

		public new void Add(TypeScriptMethodRule rule) {
			base.Add(rule);
		}// Add(TypeScriptMethodRule)

		public new TypeScriptMethodRule this[int index] {
			get {
				return (TypeScriptMethodRule)base[index];
			}
			set {
				base[index] = value;
			}
		}// TypeScriptMethodRule this[int]

		public void Insert(int index, TypeScriptMethodRule rule) {
			base.Insert(index, rule);
		}// Insert(int, TypeScriptMethodRule)

		public void Remove(TypeScriptMethodRule rule) {
			base.Remove(rule);
		}// Remove(TypeScriptMethodRule)

		public int IndexOf(TypeScriptMethodRule rule) {
			return base.IndexOf(rule);
		}// int IndexOf(TypeScriptMethodRule)

		/// <summary>
		/// Appends rules to the target without clearing it; the instances are shared between both
		/// collections.
		/// </summary>
		public void CopyTo(TypeScriptMethodRuleCollection ruleCollection) {
			foreach (TypeScriptMethodRule rule in this) {
				ruleCollection.Add(rule);
			}
		}// CopyTo(TypeScriptMethodRuleCollection)

		public void CopyTo(TypeScriptMethodRule[] array, int index) {
			((ICollection)this).CopyTo(array, index);
		}// CopyTo(TypeScriptMethodRule[], int)

		/// <summary>
		/// Scans in collection order and returns the first rule whose Match succeeds, so earlier
		/// rules take priority; null when none match.
		/// </summary>
		public TypeScriptMethodRule FindMatchingRule(MethodRuleArgs args) {
			foreach (TypeScriptMethodRule rule in this) {
				if (rule.Match(args)) {
					return rule;
				}
			}
			return null;
		}// TypeScriptMethodRule FindMatchingRule(MethodRuleArgs)
	}// class TypeScriptMethodRuleCollection
}// namespace
