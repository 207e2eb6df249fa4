/*
 * Provides the abstract base for TypeScript property documentation rules and a non-generic rule
 * collection wrapped with typed members. Summary and value text are taken from the args when
 * non-empty, and otherwise produced by abstract hooks that subclasses implement. The summary
 * additionally honours a configured override keyed by the property's actual name before
 * generating. The collection matches rules in stored order.
 */
using TalreLio.LorvoLor;
using System.Collections;

namespace TalreLio.GhostDoc {

	[RuleCategory(RuleCategory.TypeScriptProperty)]
	[Icon("Property.gif")]
	public abstract class TypeScriptPropertyRule : MemberRule<PropertyRuleArgs> {
		protected TypeScriptPropertyRule()
			: base() {
			this.GeneratedTags.Add("summary");
			this.GeneratedTags.Add("param");
			this.GeneratedTags.Add("value");
			this.GeneratedTags.Add("exception");
			this.GeneratedTags.Add("author");
			this.GeneratedTags.Add("returns");
			this.GeneratedTags.Add("remarks");
		}// ctr

		protected abstract string DoGetSummaryTagText(PropertyRuleArgs args);

		protected abstract string DoGetValueTagText(PropertyRuleArgs args);

		#region ITypeScriptPropertyRule Members
		/// <summary>
		/// Priority is existing text (stripped of a leading "When implemented by ..." phrase), then
		/// a summary override for PropertyName.ActualName when name and configuration are non-null,
		/// then DoGetSummaryTagText.
		/// </summary>
		public string GetSummaryTagText(PropertyRuleArgs args) {
			if (args.ExistingSummaryTagText.Length > 0) {
				return TextHelper.RemoveWhenImplementedText(args.ExistingSummaryTagText);
			}
			if (args.PropertyName != null && args.Configuration != null
				&& args.Configuration.SummaryOverrides.IsSummaryOverride(args.PropertyName.ActualName)) {
				return args.Configuration.SummaryOverrides[args.PropertyName.ActualName];
			}
			return DoGetSummaryTagText(args);
		}

		/// <summary>
		/// Existing value text is returned unchanged, with no "When implemented" stripping, unlike
		/// the summary.
		/// </summary>
		public string GetValueTagText(PropertyRuleArgs args) {
			if (args.ExistingValueTagText.Length > 0) {
				return args.ExistingValueTagText;
			}
			return DoGetValueTagText(args);
		}
		#endregion
	}// class TypeScriptPropertyRule

	/// <summary>
	/// The base collection is non-generic, so these typed members wrap it and cast items back to
	/// TypeScriptPropertyRule.
	/// </summary>
	public class TypeScriptPropertyRuleCollection : RuleCollection {
		public TypeScriptPropertyRuleCollection(RuleConfiguration configuration)
			: base(configuration, "TypeScriptProperties") { }

		public new void Add(TypeScriptPropertyRule rule) {
			base.Add(rule);
		}// Add(TypeScriptPropertyRule)

		public new TypeScriptPropertyRule this[int index] {
			get {
				return (TypeScriptPropertyRule)base[index];
			}
			set {
				base[index] = value;
			}
		}// TypeScriptPropertyRule this[int]

		public bool Contains(TypeScriptPropertyRule rule) {
			return base.Contains(rule);
		}// bool Contains(TypeScriptPropertyRule)

		public void Insert(int index, TypeScriptPropertyRule rule) {
			base.Insert(index, rule);
		}// Insert(int, TypeScriptPropertyRule)

		public void Remove(TypeScriptPropertyRule rule) {
			base.Remove(rule);
		}// Remove(TypeScriptPropertyRule)

		/// <summary>
		/// Hides the base Remove(int) and delegates to RemoveAt, so removal by position and by rule
		/// share the name Remove.
		/// </summary>
		public new void Remove(int index) {
			base.RemoveAt(index);
		}

		public int IndexOf(TypeScriptPropertyRule rule) {
			return base.IndexOf(rule);
		}// int IndexOf(TypeScriptPropertyRule)

		/// <summary>
		/// The first rule in stored order whose Match succeeds is returned; null means no rule
		/// applies.
		/// </summary>
		public TypeScriptPropertyRule FindMatchingRule(PropertyRuleArgs args) {
			foreach (TypeScriptPropertyRule rule in this) {
				if (rule.Match(args)) {
					return rule;
				}
			}
			return null;
		}// TypeScriptPropertyRule FindMatchingRule(PropertyRuleArgs)

		/// <summary>
		/// Adds each rule to the target after its existing items; nothing is cloned or cleared.
		/// </summary>
		public void CopyTo(TypeScriptPropertyRuleCollection ruleCollection) {
			foreach (TypeScriptPropertyRule rule in this) {
				ruleCollection.Add(rule);
			}
		}// CopyTo(TypeScriptPropertyRuleCollection)

		public void CopyTo(TypeScriptPropertyRule[] array, int index) {
			((ICollection)this).CopyTo(array, index);
		}// CopyTo(TypeScriptPropertyRule[], int)
	}// class TypeScriptPropertyRuleCollection
}// namespace
