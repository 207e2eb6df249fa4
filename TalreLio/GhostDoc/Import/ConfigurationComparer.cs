using TalreLio.LorvoLor;
using System.Collections;

namespace TalreLio.GhostDoc.Import {
	/// <summary>
	/// Compares two rule configurations to determine the differences between them.
	/// </summary>
	public class ConfigurationComparer {
		/// <summary>
		/// Each list pair holds entries present on one side only; all are replaced by Compare or
		/// CompareWithoutRules.
		/// </summary>
		private ArrayList m_lstNoTheWordsOnlyInSource = new ArrayList();		
		private ArrayList m_lstNoTheWordsOnlyInTarget = new ArrayList();
		private ArrayList m_lstNonBreakingWordsOnlyInSource = new ArrayList();
		private ArrayList m_lstNonBreakingWordsOnlyInTarget = new ArrayList();
		private ArrayList m_lstOfTheAdjectivesOnlyInSource = new ArrayList();
		private ArrayList m_lstOfTheAdjectivesOnlyInTarget = new ArrayList();
		private ArrayList m_lstOfTheTriggersOnlyInSource = new ArrayList();
		private ArrayList m_lstOfTheTriggersOnlyInTarget = new ArrayList();
		private ArrayList m_lstAcronymsOnlyInSource = new ArrayList();
		private ArrayList m_lstAcronymsOnlyInTarget = new ArrayList();
		private ArrayList m_lstAbbreviationsOnlyInSource = new ArrayList();
		private ArrayList m_lstAbbreviationsOnlyInTarget = new ArrayList();
		private ArrayList m_lstSummaryOverridesOnlyInSource = new ArrayList();
		private ArrayList m_lstSummaryOverridesOnlyInTarget = new ArrayList();
		private ArrayList m_lstRulesOnlyInSource = new ArrayList();
		private ArrayList m_lstRulesOnlyInTarget = new ArrayList();
		private ArrayList m_lstNewerSourceRules = new ArrayList();
		private ArrayList m_lstOldButModifiedSourceRules = new ArrayList();
		/// <summary>
		/// Stays false until a compare runs, so a fresh comparer reports a different rule order and
		/// differences found.
		/// </summary>
		private bool m_bIsOrderEqual;
		private bool m_bTrueAsTextDifferentInSource;
		private bool m_bFalseAsTextDifferentInSource;
		private bool m_bNullAsTextDifferentInSource;
		private bool m_bInitialCommentCustomTextDifferentInSource;

		/// <summary>
		///		Adds all rules in a rule collection to an arraylist
		/// </summary>
		/// <param name="list">
		///		The arraylist to add the rules to
		///	</param>
		/// <param name="rules">
		///		The rules to add to the list
		/// </param>
		private void AddRules(ArrayList list, RuleCollection rules) {
			foreach(Rule rule in rules) {
				list.Add(rule);
			}
		}

		/// <summary>
		///		Adds all rules in a configuration to an arraylist
		/// </summary>
		/// <param name="list">
		///		The arraylist to add the rules to
		/// </param>
		/// <param name="configuration">
		///		The configuration containing the rules to be added
		/// </param>
		private void AddRules(ArrayList list, RuleConfiguration configuration) {
			// Rules from all categories go into one flat list in this fixed category order; the
			// order check on the rule lists depends on both sides being built the same way.
			AddRules(list, configuration.NamespaceRules);
			AddRules(list, configuration.ClassRules);
			AddRules(list, configuration.InterfaceRules);
			AddRules(list, configuration.StructRules);
			AddRules(list, configuration.EnumRules);
			AddRules(list, configuration.DelegateRules);
			AddRules(list, configuration.ConstructorRules);
			AddRules(list, configuration.FieldRules);
			AddRules(list, configuration.EventRules);
			AddRules(list, configuration.IndexerRules);
			AddRules(list, configuration.MethodRules);
			AddRules(list, configuration.ParameterRules);
			AddRules(list, configuration.PropertyRules);
			AddRules(list, configuration.JavaScriptVarialbeRules);
			AddRules(list, configuration.JavaScriptFunctionRules);

			#region TypeScript

			AddRules(list, configuration.TypeScriptClassRules);
			AddRules(list, configuration.TypeScriptInterfaceRules);
			AddRules(list, configuration.TypeScriptEnumRules);
			AddRules(list, configuration.TypeScriptConstructorRules);
			AddRules(list, configuration.TypeScriptPropertyRules);
			AddRules(list, configuration.TypeScriptIndexerRules);
			AddRules(list, configuration.TypeScriptMethodRules);
			AddRules(list, configuration.TypeScriptMemberVariableRules);
			AddRules(list, configuration.TypeScriptVariableRules);

			#endregion
		}

		/// <summary>
		///		Indicates whether the TrueAsText property differs
		/// </summary>
		/// <remarks>
		///		The source configuration has a different value for this property than the
		///		target configuration.
		/// </remarks>
		public bool TrueAsTextDifferentInSource {
			get {
				return m_bTrueAsTextDifferentInSource;
			}
		}
		
		/// <summary>
		///		Indicates whether the FalseAsText property differs
		/// </summary>
		/// <remarks>
		///		The source configuration has a different value for this property than the
		///		target configuration.
		/// </remarks>
		public bool FalseAsTextDifferentInSource {
			get {
				return m_bFalseAsTextDifferentInSource;
			}
		}
		
		/// <summary>
		///		Indicates whether the NullAsText property differs
		/// </summary>
		/// <remarks>
		///		The source configuration has a different value for this property than the
		///		target configuration.
		/// </remarks>
		public bool NullAsTextDifferentInSource {
			get {
				return m_bNullAsTextDifferentInSource;
			}
		}

		/// <summary>
		///		Indicates whether the InitialCommentCustomText property differs
		/// </summary>
		/// <remarks>
		///		The source configuration has a different value for this property than the
		///		target configuration.
		/// </remarks>
		public bool InitialCommentCustomTextDifferentInSource {
			get {
				return m_bInitialCommentCustomTextDifferentInSource;
			}
		}

		/// <summary>
		///		Indicates whether any of the configuration options differ.
		/// </summary>
		/// <remarks>
		///		The source configuration has a different value for this property than the
		///		target configuration?
		/// </remarks>
		public bool OptionsDifferentInSource {
			get {
				// Only the four option texts count; word and rule lists are checked by the other
				// properties.
				return TrueAsTextDifferentInSource || FalseAsTextDifferentInSource
						|| NullAsTextDifferentInSource || InitialCommentCustomTextDifferentInSource;
			}
		}

		/// <summary>
		///		No the words only found in the source configuration
		/// </summary>
		public ArrayList NoTheWordsOnlyInSource {
			get {
				return m_lstNoTheWordsOnlyInSource;
			}
		}

		/// <summary>
		///		No the words only found in the target configuration
		/// </summary>
		public ArrayList NoTheWordsOnlyInTarget {
			get {
				return m_lstNoTheWordsOnlyInTarget;
			}
		}

		/// <summary>
		///		Non breaking words only found in the source configuration
		/// </summary>
		public ArrayList NonBreakingWordsOnlyInSource {
			get {
				return m_lstNonBreakingWordsOnlyInSource;
			}
		}

		/// <summary>
		///		Non breakings words only found in the target configuration
		/// </summary>
		public ArrayList NonBreakingWordsOnlyInTarget {
			get {
				return m_lstNonBreakingWordsOnlyInTarget;
			}
		}

		/// <summary>
		///		Words of the adjectives found in the source configuration only
		/// </summary>
		public ArrayList OfTheAdjectivesOnlyInSource {
			get {
				return m_lstOfTheAdjectivesOnlyInSource;
			}
		}

		/// <summary>
		///		Words of the adjectives found in the target configuration only
		/// </summary>
		public ArrayList OfTheAdjectivesOnlyInTarget {
			get {
				return m_lstOfTheAdjectivesOnlyInTarget;
			}
		}

		/// <summary>
		///		Words of the triggers found in the source configuration only
		/// </summary>
		public ArrayList OfTheTriggersOnlyInSource {
			get {
				return m_lstOfTheTriggersOnlyInSource;
			}
		}

		/// <summary>
		///		Words of the triggers found in the target configuration only
		/// </summary>
		public ArrayList OfTheTriggersOnlyInTarget {
			get {
				return m_lstOfTheTriggersOnlyInTarget;
			}
		}

		/// <summary>
		///		Acronms found in the source configuration only
		/// </summary>
		public ArrayList AcronymsOnlyInSource {
			get {
				return m_lstAcronymsOnlyInSource;
			}
		}

		/// <summary>
		///		Acronyms found in the target configuration only
		/// </summary>
		public ArrayList AcronymsOnlyInTarget {
			get {
				return m_lstAcronymsOnlyInTarget;
			}
		}

		/// <summary>
		///		Abbreviations found in the source configuration only
		/// </summary>
		public ArrayList AbbreviationsOnlyInSource {
			get {
				return m_lstAbbreviationsOnlyInSource;
			}
		}

		/// <summary>
		///		Abbreviations found in the target configuration only
		/// </summary>
		public ArrayList AbbreviationsOnlyInTarget {
			get {
				return m_lstAbbreviationsOnlyInTarget;
			}
		}

		/// <summary>
		///		Summary overrides found in the source configuration only
		/// </summary>
		public ArrayList SummaryOverridesOnlyInSource {
			get {
				return m_lstSummaryOverridesOnlyInSource;
			}
		}

		/// <summary>
		///		Summary overrides found in the target configuration only
		/// </summary>
		public ArrayList SummaryOverridesOnlyInTarget {
			get {
				return m_lstSummaryOverridesOnlyInTarget;
			}
		}

		/// <summary>
		///		Rules that only exist in the source configuration
		/// </summary>
		public ArrayList RulesOnlyInSource {
			get {
				return m_lstRulesOnlyInSource;
			}
		}

		/// <summary>
		///		Rules that only exist in the target configuration
		/// </summary>
		public ArrayList RulesOnlyInTarget {
			get {
				return m_lstRulesOnlyInTarget;
			}
		}

		/// <summary>
		///		Newer rules found in the source configuration (and not modified)
		/// </summary>
		public ArrayList NewerSourceRules {
			get {
				return m_lstNewerSourceRules;
			}
		}

		/// <summary>
		///		Older rules found in the source configuration (but modified by the user)
		/// </summary>
		/// <remarks>
		///		It is likely that the user wants to keep his version in this case - but
		///		it's also likely that errors have been fixed in these rules.
		/// </remarks>
		public ArrayList OldButModifiedSourceRules {
			get {
				return m_lstOldButModifiedSourceRules;
			}
		}

		/// <summary>
		///		Checks whether there are any new or modified item or options in the source
		///		configuration
		/// </summary>
		public bool NewOrModifiedFoundInSource {
			get {
				// Sum of all source-only counts; any single item, a changed order or a changed
				// option makes this true.
				return m_lstNoTheWordsOnlyInSource.Count+m_lstNonBreakingWordsOnlyInSource.Count
					+m_lstOfTheAdjectivesOnlyInSource.Count+m_lstOfTheTriggersOnlyInSource.Count
					+m_lstAcronymsOnlyInSource.Count+m_lstAbbreviationsOnlyInSource.Count
					+m_lstSummaryOverridesOnlyInSource.Count+m_lstRulesOnlyInSource.Count
					+m_lstOldButModifiedSourceRules.Count+m_lstNewerSourceRules.Count>0
					|| !m_bIsOrderEqual || OptionsDifferentInSource;
			}
		}

		/// <summary>
		///		Checks whether there are any differences between both configurations at all
		/// </summary>
		public bool DifferencesFound {
			get {
				// Also true for items that exist only in the target, which
				// NewOrModifiedFoundInSource ignores.
				return m_lstNoTheWordsOnlyInTarget.Count+m_lstNonBreakingWordsOnlyInTarget.Count
					+m_lstOfTheAdjectivesOnlyInTarget.Count+m_lstOfTheTriggersOnlyInTarget.Count
					+m_lstAcronymsOnlyInTarget.Count+m_lstAbbreviationsOnlyInTarget.Count
					+m_lstSummaryOverridesOnlyInTarget.Count+m_lstRulesOnlyInTarget.Count>0
					|| NewOrModifiedFoundInSource || !m_bIsOrderEqual || OptionsDifferentInSource;
			}
		}

		/// <summary>
		///		Indicates whether the order of rules differs in both configurations
		/// </summary>
		public bool DifferentOrderFound {
			get {
				return !m_bIsOrderEqual;
			}
		}

		/// <summary>
		///		Compares two configurations and determines all differences
		/// </summary>
		/// <param name="source">
		///		The source configuration for comparison
		/// </param>
		/// <param name="target">
		///		The target configuration for comparison
		/// </param>
		public void Compare(RuleConfiguration source, RuleConfiguration target) {
			// Compare options - simple and fast
			m_bFalseAsTextDifferentInSource = source.Options.FalseAsText!=target.Options.FalseAsText;
			// Option texts are compared with string !=, so by value and case-sensitive; null
			// equals only null.
			m_bTrueAsTextDifferentInSource = source.Options.TrueAsText!=target.Options.TrueAsText;
			m_bNullAsTextDifferentInSource = source.Options.NullAsText!=target.Options.NullAsText;
			m_bInitialCommentCustomTextDifferentInSource = source.Options.InitialCommentCustomText!=target.Options.InitialCommentCustomText;
				
			// One difference object is reused for every list; source and target items must both be
			// cleared before each new pair, or earlier words would leak into the next result.
			StringListDifference simleStringListDifference = new StringListDifference();

			// Compare acronyms
			simleStringListDifference.SourceItems.AddRange(source.Acronyms.GetIncluded());
			// Acronyms, abbreviations and summary overrides are compared by their included entries
			// only; the other word lists are compared whole.
			simleStringListDifference.TargetItems.AddRange(target.Acronyms.GetIncluded());
			m_lstAcronymsOnlyInSource = simleStringListDifference.GetItemsOnlyInSource();
			m_lstAcronymsOnlyInTarget = simleStringListDifference.GetItemsOnlyInTarget();					
					
			// Compare abbreviations
			simleStringListDifference.SourceItems.Clear();
			simleStringListDifference.SourceItems.AddRange(source.Abbreviations.GetIncluded());
			simleStringListDifference.TargetItems.Clear();
			simleStringListDifference.TargetItems.AddRange(target.Abbreviations.GetIncluded());
			m_lstAbbreviationsOnlyInSource = simleStringListDifference.GetItemsOnlyInSource();
			m_lstAbbreviationsOnlyInTarget = simleStringListDifference.GetItemsOnlyInTarget();
					
			// Compare summary overrides
			simleStringListDifference.SourceItems.Clear();
			simleStringListDifference.SourceItems.AddRange(source.SummaryOverrides.GetIncluded());
			simleStringListDifference.TargetItems.Clear();
			simleStringListDifference.TargetItems.AddRange(target.SummaryOverrides.GetIncluded());
			m_lstSummaryOverridesOnlyInSource = simleStringListDifference.GetItemsOnlyInSource();
			m_lstSummaryOverridesOnlyInTarget = simleStringListDifference.GetItemsOnlyInTarget();
					
			// Compare triggers of 'of the' verb
			simleStringListDifference.SourceItems.Clear();
			simleStringListDifference.SourceItems.AddRange(source.OfTheWords);
			simleStringListDifference.TargetItems.Clear();
			simleStringListDifference.TargetItems.AddRange(target.OfTheWords);
			m_lstOfTheTriggersOnlyInSource = simleStringListDifference.GetItemsOnlyInSource();
			m_lstOfTheTriggersOnlyInTarget = simleStringListDifference.GetItemsOnlyInTarget();

			// Compare adjectives of 'of the' verb
			simleStringListDifference.SourceItems.Clear();
			simleStringListDifference.SourceItems.AddRange(source.OfTheWordAdjectives);
			simleStringListDifference.TargetItems.Clear();
			simleStringListDifference.TargetItems.AddRange(target.OfTheWordAdjectives);
			m_lstOfTheAdjectivesOnlyInSource = simleStringListDifference.GetItemsOnlyInSource();
			m_lstOfTheAdjectivesOnlyInTarget = simleStringListDifference.GetItemsOnlyInTarget();

			// Compare 'no the' words
			simleStringListDifference.SourceItems.Clear();
			simleStringListDifference.SourceItems.AddRange(source.NoTheWords);
			simleStringListDifference.TargetItems.Clear();
			simleStringListDifference.TargetItems.AddRange(target.NoTheWords);
			m_lstNoTheWordsOnlyInSource = simleStringListDifference.GetItemsOnlyInSource();
			m_lstNoTheWordsOnlyInTarget = simleStringListDifference.GetItemsOnlyInTarget();

			// Compare 'non breaking' words
			simleStringListDifference.SourceItems.Clear();
			simleStringListDifference.SourceItems.AddRange(source.NonBreakingWords);
			simleStringListDifference.TargetItems.Clear();
			simleStringListDifference.TargetItems.AddRange(target.NonBreakingWords);
			m_lstNonBreakingWordsOnlyInSource = simleStringListDifference.GetItemsOnlyInSource();
			m_lstNonBreakingWordsOnlyInTarget = simleStringListDifference.GetItemsOnlyInTarget();

			// Compare all rules
			RuleListDifference	ruleComparer = new RuleListDifference();
			// Both rule lists must be filled before any result is read, since newer, modified and
			// order results all compare the two lists.
			AddRules(ruleComparer.SourceItems, source);
			AddRules(ruleComparer.TargetItems, target);
			m_lstRulesOnlyInSource = ruleComparer.GetItemsOnlyInSource();
			m_lstRulesOnlyInTarget = ruleComparer.GetItemsOnlyInTarget();
			m_lstNewerSourceRules = ruleComparer.GetNewerSourceItems();
			m_lstOldButModifiedSourceRules = ruleComparer.GetOldButModifiedSourceItems();
			// Computed on the flat list built by AddRules, so moving a rule between categories
			// also counts as an order change.
			m_bIsOrderEqual = ruleComparer.IsOrderEqual();
		}

		/// <summary>
		///		Compares two configurations and determines all differences except rules
		/// </summary>
		/// <param name="source">
		///		The source configuration for comparison
		/// </param>
		/// <param name="target">
		///		The target configuration for comparison
		/// </param>
		public void CompareWithoutRules(RuleConfiguration source, RuleConfiguration target) {
			// Compare options - simple and fast
			m_bFalseAsTextDifferentInSource = source.Options.FalseAsText!=target.Options.FalseAsText;
			// Same steps as Compare for options and word lists; rule lists from an earlier Compare
			// are kept as they were.
			m_bTrueAsTextDifferentInSource = source.Options.TrueAsText!=target.Options.TrueAsText;
			m_bNullAsTextDifferentInSource = source.Options.NullAsText!=target.Options.NullAsText;
			m_bInitialCommentCustomTextDifferentInSource = source.Options.InitialCommentCustomText!=target.Options.InitialCommentCustomText;
				
			StringListDifference simleStringListDifference = new StringListDifference();

			// Compare acronyms
			simleStringListDifference.SourceItems.AddRange(source.Acronyms.GetIncluded());
			simleStringListDifference.TargetItems.AddRange(target.Acronyms.GetIncluded());
			m_lstAcronymsOnlyInSource = simleStringListDifference.GetItemsOnlyInSource();
			m_lstAcronymsOnlyInTarget = simleStringListDifference.GetItemsOnlyInTarget();					
					
			// Compare abbreviations
			simleStringListDifference.SourceItems.Clear();
			simleStringListDifference.SourceItems.AddRange(source.Abbreviations.GetIncluded());
			simleStringListDifference.TargetItems.Clear();
			simleStringListDifference.TargetItems.AddRange(target.Abbreviations.GetIncluded());
			m_lstAbbreviationsOnlyInSource = simleStringListDifference.GetItemsOnlyInSource();
			m_lstAbbreviationsOnlyInTarget = simleStringListDifference.GetItemsOnlyInTarget();
					
			// Compare summary overrides
			simleStringListDifference.SourceItems.Clear();
			simleStringListDifference.SourceItems.AddRange(source.SummaryOverrides.GetIncluded());
			simleStringListDifference.TargetItems.Clear();
			simleStringListDifference.TargetItems.AddRange(target.SummaryOverrides.GetIncluded());
			m_lstSummaryOverridesOnlyInSource = simleStringListDifference.GetItemsOnlyInSource();
			m_lstSummaryOverridesOnlyInTarget = simleStringListDifference.GetItemsOnlyInTarget();
					
			// Compare triggers of 'of the' verb
			simleStringListDifference.SourceItems.Clear();
			simleStringListDifference.SourceItems.AddRange(source.OfTheWords);
			simleStringListDifference.TargetItems.Clear();
			simleStringListDifference.TargetItems.AddRange(target.OfTheWords);
			m_lstOfTheTriggersOnlyInSource = simleStringListDifference.GetItemsOnlyInSource();
			m_lstOfTheTriggersOnlyInTarget = simleStringListDifference.GetItemsOnlyInTarget();

			// Compare adjectives of 'of the' verb
			simleStringListDifference.SourceItems.Clear();
			simleStringListDifference.SourceItems.AddRange(source.OfTheWordAdjectives);
			simleStringListDifference.TargetItems.Clear();
			simleStringListDifference.TargetItems.AddRange(target.OfTheWordAdjectives);
			m_lstOfTheAdjectivesOnlyInSource = simleStringListDifference.GetItemsOnlyInSource();
			m_lstOfTheAdjectivesOnlyInTarget = simleStringListDifference.GetItemsOnlyInTarget();

			// Compare 'no the' words
			simleStringListDifference.SourceItems.Clear();
			simleStringListDifference.SourceItems.AddRange(source.NoTheWords);
			simleStringListDifference.TargetItems.Clear();
			simleStringListDifference.TargetItems.AddRange(target.NoTheWords);
			m_lstNoTheWordsOnlyInSource = simleStringListDifference.GetItemsOnlyInSource();
			m_lstNoTheWordsOnlyInTarget = simleStringListDifference.GetItemsOnlyInTarget();

			// Compare 'non breaking' words
			simleStringListDifference.SourceItems.Clear();
			simleStringListDifference.SourceItems.AddRange(source.NonBreakingWords);
			simleStringListDifference.TargetItems.Clear();
			simleStringListDifference.TargetItems.AddRange(target.NonBreakingWords);
			m_lstNonBreakingWordsOnlyInSource = simleStringListDifference.GetItemsOnlyInSource();
			m_lstNonBreakingWordsOnlyInTarget = simleStringListDifference.GetItemsOnlyInTarget();

			// Ignore rules - always return an equal order
			m_bIsOrderEqual = true;
		}
	}
}
