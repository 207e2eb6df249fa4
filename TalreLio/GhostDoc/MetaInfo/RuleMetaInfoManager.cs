using TalreLio.LorvoLor;
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Specialized;

namespace TalreLio.GhostDoc.MetaInfo {
	/// <summary>
	///		The base class for all rule meta info storage and access classes
	/// </summary>
	public class RuleMetaInfoManager : IEnumerable {
		/// <summary>
		/// Maps each RuleCategory to its RuleMetaInfoCollection; entries are created lazily by the
		/// indexer.
		/// </summary>
		private HybridDictionary m_dicRuleTypesByCategory = new HybridDictionary();

		/// <summary>
		///		Adds another RuleMetaInfo object to an existing list
		/// </summary>
		/// <param name="ruleMetaInfo">
		///		The object to be added
		/// </param>
		public void Add(RuleMetaInfo ruleMetaInfo) {
			// The indexer creates the category list on first use, so Add never finds a missing
			// list.
			this[ruleMetaInfo.Category].Add(ruleMetaInfo);
		}

		/// <summary>
		///		Adds rule meta information from a specific assembly
		/// </summary>
		/// <param name="assembly">
		///		The assembly to scan for rules
		/// </param>
		public void Add(Assembly assembly) {
			// A runtime without the WPF assemblies cannot load the editor-margin types of the
			// shared library; the types it can load are still searched for rules.
			Type[] types;
			try {
				types = assembly.GetTypes();
			} catch (ReflectionTypeLoadException ex) {
				types = Array.FindAll(ex.Types, t => t != null);
			}
			foreach(Type curType in types) {
				// Only the type's own Rule attribute counts here (inherit is false), so a subclass
				// that merely inherits the attribute is skipped.
				if(curType.IsSubclassOf(typeof(Rule)) && ((RuleAttribute[])(curType.GetCustomAttributes(typeof(RuleAttribute), false))).Length>0) {
					RuleMetaInfo curRuleMetaInfo = new RuleMetaInfo(curType);
					
					Add(curRuleMetaInfo);
				}
			}
			
			// Every category list is resorted after each assembly, so lists stay ordered by
			// display text across several Add calls.
			foreach(RuleMetaInfoCollection ruleMetaInfoCollection in this) {
				ruleMetaInfoCollection.Sort();
			}
		}

		/// <summary>
		///		Gets all RuleMetaInfo objects for the specified category
		/// </summary>
		public RuleMetaInfoCollection this[RuleCategory category] {
			get {
				// First, make sure the category list already exists
				RuleMetaInfoCollection ruleMetaInfoCollection = (RuleMetaInfoCollection)m_dicRuleTypesByCategory[category];
				
				// It can happen that a collection for this category doesn't exist yet - then we have to create it
				if(ruleMetaInfoCollection == null) {
					// Reading a category always creates and stores an empty list if none exists,
					// so even lookups add entries to the dictionary.
					ruleMetaInfoCollection = new RuleMetaInfoCollection();
					
					m_dicRuleTypesByCategory.Add(category, ruleMetaInfoCollection);
				}
				
				return ruleMetaInfoCollection;
			}
		}

		/// <summary>
		///		Gets the meta info for the given rule
		/// </summary>
		/// <param name="rule">
		///		The rule instance for which the meta info is to be determined
		/// </param>
		/// <returns>
		///		A RuleMetaInfo object that describes the rule.
		/// </returns>
		public RuleMetaInfo GetMetaInfo(Rule rule) {
			Type ruleType = rule.GetType();

			// Only the rule's own category is searched; a rule whose meta info was filed under
			// another category is not found and null is returned.
			foreach(RuleMetaInfo curMetaInfo in this[rule.Category]) {
				// Exact type match, so a subclass of a registered rule type does not match its
				// base's meta info.
				if(curMetaInfo.Type.Equals(ruleType)) {
					return curMetaInfo;
				}
			}

			return null;
		}

		/// <summary>
		///		Gets a categorized enumerator over the categorized meta info that is stored in
		///		this class
		/// </summary>
		/// <returns>
		///		A categorized enumerator over the categorized meta info that is stored in this class
		/// </returns>
		/// <remarks>
		///		This method returns an enumerator that enumerates meta information in a categorized
		///		fashion. Each element in the enumeration is a list of RuleMetaInfo objects with identical
		///		catetories.
		/// </remarks>
		public IEnumerator GetEnumerator() {
			// Each element enumerated is a whole RuleMetaInfoCollection for one category, in
			// dictionary order, not a single meta info.
			return m_dicRuleTypesByCategory.Values.GetEnumerator();
		}
	}
}
