/*
 * Provides the abstract base for TypeScript indexer documentation rules and a non-generic rule
 * collection wrapped with typed members. Each public Get method prefers text already present in
 * the args and generates text only when that text is empty. Summary and value come from abstract
 * hooks, returns from an overridable hook that yields an empty string, and each parameter from the
 * configuration's matching parameter rule. Existing summaries also lose a leading "When
 * implemented by a class," or "When implemented by a derived class," phrase.
 */
using TalreLio.LorvoLor;
using System;
using System.Collections;

namespace TalreLio.GhostDoc {
	[RuleCategory(RuleCategory.TypeScriptIndexer)]
	[Icon("Indexer.gif")]
	public abstract class TypeScriptIndexerRule : MemberRule<IndexerRuleArgs> {
		protected TypeScriptIndexerRule()
			: base() {
			this.GeneratedTags.Add("summary");
			this.GeneratedTags.Add("param");
			this.GeneratedTags.Add("value");
			this.GeneratedTags.Add("exception");
			this.GeneratedTags.Add("returns");
			this.GeneratedTags.Add("author");
			this.GeneratedTags.Add("remarks");
		}// ctr

		protected abstract string DoGetSummaryTagText(IndexerRuleArgs args);

		protected abstract string DoGetValueTagText(IndexerRuleArgs args);

		#region ITypeScriptIndexerRule Members

		/// <summary>
		/// Existing summary text is kept but passed through RemoveWhenImplementedText, so a leading
		/// "When implemented by a class," is dropped and the next character is uppercased.
		/// </summary>
		public string GetSummaryTagText(IndexerRuleArgs args) {
			if (args.ExistingSummaryTagText.Length > 0) {
				return TextHelper.RemoveWhenImplementedText(args.ExistingSummaryTagText);
			}
			return DoGetSummaryTagText(args);
		}

		public string GetReturnsTagText(IndexerRuleArgs args) {
			if (args.ExistingReturnsTagText.Length > 0) {
				return args.ExistingReturnsTagText;
			}
			return OnGetReturnsTagText(args);
		}

		public string GetValueTagText(IndexerRuleArgs args) {
			if (args.ExistingValueTagText.Length > 0) {
				return args.ExistingValueTagText;
			}
			return DoGetValueTagText(args);
		}

		/// <summary>
		/// By default the returns tag is generated empty; subclasses override this to supply text.
		/// </summary>
		protected virtual string OnGetReturnsTagText(IndexerRuleArgs args) {
			return string.Empty;
		}

		/// <summary>
		/// Existing parameter text is checked for null as well as empty before the matching
		/// parameter rule is asked.
		/// </summary>
		public string GetParamTagText(IndexerRuleArgs args, int index) {
			string existingParamTagText = args.GetExistingParamTagText(index);
			if (existingParamTagText != null && existingParamTagText.Length > 0) {
				return existingParamTagText;
			}
			return OnGetParamTagText(args, index);
		}

		/// <summary>
		/// The index selects from args.Parameters. If no parameter rule matches,
		/// CorruptedConfigurationException is thrown instead of returning empty text.
		/// </summary>
		protected virtual string OnGetParamTagText(IndexerRuleArgs args, int index) {
			ParameterRuleArgs parameter = args.Parameters[index];
			ParameterRule rule = this.Configuration.ParameterRules.FindMatchingRule(parameter);
			if (rule == null) {
				throw new CorruptedConfigurationException("No default rule for parameters found.");
			}
			return rule.GetParamTagText(parameter);
		}
		#endregion
	}// class TypeScriptIndexerRule

	/// <summary>
	/// Derives from the non-generic RuleCollection, so the typed members below hide or wrap the
	/// base ones and cast stored items back to TypeScriptIndexerRule.
	/// </summary>
	public class TypeScriptIndexerRuleCollection : RuleCollection {
		public TypeScriptIndexerRuleCollection(RuleConfiguration configuration)
			: base(configuration, "TypeScriptIndexers") { }

		public new void Add(TypeScriptIndexerRule rule) {
			base.Add(rule);
		}// Add(TypeScriptIndexerRule)

		public new TypeScriptIndexerRule this[int index] {
			get {
				// The cast throws if an item of another type was stored through the base
				// collection.
				return (TypeScriptIndexerRule)base[index];
			}
			set {
				base[index] = value;
			}
		}// TypeScriptIndexerRule this[int]

		public bool Contains(TypeScriptIndexerRule rule) {
			return base.Contains(rule);
		}// bool Contains(TypeScriptIndexerRule)

		public void Insert(int index, TypeScriptIndexerRule rule) {
			base.Insert(index, rule);
		}// Insert(int, TypeScriptIndexerRule)

		public void Remove(TypeScriptIndexerRule rule) {
			base.Remove(rule);
		}// Remove(TypeScriptIndexerRule)

		public int IndexOf(TypeScriptIndexerRule rule) {
			return base.IndexOf(rule);
		}// int IndexOf(TypeScriptIndexerRule)

		/// <summary>
		/// Rules are tried in collection order and the first whose Match succeeds wins, so
		/// insertion order sets priority. Null is returned when none match.
		/// </summary>
		public TypeScriptIndexerRule FindMatchingRule(IndexerRuleArgs args) {
			foreach (TypeScriptIndexerRule rule in this) {
				if (rule.Match(args)) {
					return rule;
				}
			}
			return null;
		}// TypeScriptIndexerRule FindMatchingRule(IndexerRuleArgs)

		/// <summary>
		/// Appends this collection's rules to the target without clearing it first; the same rule
		/// instances are shared, not cloned.
		/// </summary>
		public void CopyTo(TypeScriptIndexerRuleCollection ruleCollection) {
			foreach (TypeScriptIndexerRule rule in this) {
				ruleCollection.Add(rule);
			}
		}// CopyTo(TypeScriptIndexerRuleCollection)

		public void CopyTo(TypeScriptIndexerRule[] array, int index) {
			((ICollection)this).CopyTo(array, index);
		}// CopyTo(TypeScriptIndexerRule[], int)
	}// class TypeScriptIndexerRuleCollection
}// namespace
