using TalreLio.LorvoLor;
using System;

namespace TalreLio.GhostDoc.Import {
	/// <summary>
	///		Encapsulates operations for rule configuration import
	/// </summary>
	public class ConfigurationImporter {
		/// <summary>
		/// Defaults to false, so unless set, Import reorders target rules by source priorities.
		/// </summary>
		private bool m_bPreserveExistingRuleOrder;
		/// <summary>
		/// Both priority collections are rebuilt at the start of every Import and used by the add
		/// and update helpers.
		/// </summary>
		private PrioritiesByCategoryCollection m_colSourcePriorities;
		private PrioritiesByCategoryCollection m_colTargetPriorities;

		/// <summary>
		///		Determines rule priorities for all categories in the specified configuration
		/// </summary>
		/// <param name="ruleConfiguration">
		///		The configuration for which the priorities are to be determined
		/// </param>
		/// <returns>
		///		A collection with the priorities
		/// </returns>
		private PrioritiesByCategoryCollection DeterminePriorities(RuleConfiguration ruleConfiguration) {
			PrioritiesByCategoryCollection priorities = new PrioritiesByCategoryCollection();
			
			// One priority list is built per category value, including categories without rules,
			// so lookups by any category succeed.
			foreach(RuleCategory category in Enum.GetValues(typeof(RuleCategory))) {
				priorities.Add(category, new PriorityInfoCollection(ruleConfiguration.GetRules(category)));
			}
			
			return priorities;
		}

		/// <summary>
		///		Adds a rule instance to the target configuration
		/// </summary>
		/// <param name="target">
		///		The target configuration to add the rule to
		/// </param>
		/// <param name="rule">
		///		The rule to be add
		/// </param>
		private void AddRuleToTarget(RuleConfiguration target, Rule rule) {
			// Get the rules of the target configuration
			RuleCollection targetRules = target.GetRules(rule.Category);
			
			// Determine the priorities of both rule instances
			PriorityInfo targetPriority = m_colTargetPriorities.GetPriorityInfo(rule);
			// Either lookup can return null when the rule has no priority entry on that side; the
			// loop below handles a null first or second priority.
			PriorityInfo sourcePriority = m_colSourcePriorities.GetPriorityInfo(rule);

			// Fix priorities in case of conflicts
			PriorityInfo firstPriority, secondPriority;
			// The preferred side decides placement first; the other side only breaks ties when the
			// first reports Equal.
			if(m_bPreserveExistingRuleOrder) {
				firstPriority = targetPriority;
				secondPriority = sourcePriority;
			} else {
				firstPriority = sourcePriority;
				secondPriority = targetPriority;
			}

			// Now walk through the list of rules in the target configuration to determine
			// the index where the new rule is to be inserted.
			int index = 0;
			RulePriority priorityComparisonResult;
			foreach(Rule targetRule in targetRules) {
				
				// Use first priority if we got one
				if(firstPriority != null) {
					priorityComparisonResult = firstPriority.CompareTo(targetRule);
				} else {
					// Without a first priority no break happens, so the loop runs to the end of
					// the list.
					priorityComparisonResult = RulePriority.Unknown;
				}

				// If we've got a high priority inside the target configuration, we are here
				if(priorityComparisonResult == RulePriority.HigherPriority) {
					break;
				}

				// If priorities are equal, and we have a secondary priority...
				if(priorityComparisonResult == RulePriority.Unknown && secondPriority != null) {
					// ... is the secondary priority higher?
					if(secondPriority.CompareTo(targetRule) == RulePriority.HigherPriority) {
						break;
					}
				}

				// The rule goes before the first target rule that the priorities rank lower, so
				// the index counts rules that stay ahead of it.
				index++;
			}

			// When no stopping point was found, including an empty list, index is the count and
			// the rule goes to the end.
			targetRules.Insert(index, rule);
		}

		/// <summary>
		///		Removes an existing item in the target configuration
		/// </summary>
		/// <param name="target">
		///		The target configuration to remove the rule from
		/// </param>
		/// <param name="rule">
		///		The rule to be removed
		/// </param>
		private void RemoveRuleFromTarget(RuleConfiguration target, Rule rule) {
			RuleCollection rules = target.GetRules(rule.Category);
			rules.Remove(rule);
		}

		/// <summary>
		///		Updates a rule that was modified in the source configuration
		/// </summary>
		/// <param name="target">
		///		The target configuration to update the rule in
		///	</param>
		/// <param name="rule">
		///		The rule that was modified and should be updated
		/// </param>
		/// <remarks>
		///		If ConfigurationImporter.PreserveExistingRuleOrder == false, the updated rule is inserted almost as if
		///		it was a completely new import item.
		/// </remarks>
		private void UpdateRuleInTarget(RuleConfiguration target, Rule rule) {
			// Rule order has to be preserved - retrieve the old rule and update it
			// with the settings of the new rule
			
			RuleCollection rules = target.GetRules(rule.Category);
			if(m_bPreserveExistingRuleOrder) {
				// The existing rule object keeps its place and only takes the new settings; the
				// rule must already exist in the target under this ID.
				rules[rule.ID].CopySettingsFrom(rule);
			} else {
				// Removed and reinserted so the priorities place it anew.
				rules.Remove(rule);
				AddRuleToTarget(target, rule);
			}
		}

		/// <summary>
		///		Gets or sets a value that indicates whether the rule order in the target configuration has to
		///		preserved after the import
		/// </summary>
		/// <remarks>
		///		If this property is set to false, rule priorty determination allows to implictly alter
		///		the rule order in the target configuration. If it is true, all target rules will keep
		///		their order in the new configuration.
		/// </remarks>
		public bool PreserveExistingRuleOrder {
			get {
				return m_bPreserveExistingRuleOrder;
			}
			set {
				m_bPreserveExistingRuleOrder = value;
			}
		}

		/// <summary>
		///		Modifies the target configuration according to the source configuration
		///		and the specified items to import
		/// </summary>
		/// <param name="source">
		///		The source configuration of the import
		/// </param>
		/// <param name="target">
		///		The target configuration of the import
		/// </param>
		/// <param name="importItems">
		///		A list of items to import
		/// </param>
		/// <exception cref="RuleConfigurationException">
		///		An error occured during the processing of the target rule configuration
		/// </exception>
		public void Import(RuleConfiguration source, RuleConfiguration target, ImportItemList importItems) {
			// Determine priorities for our categories
			m_colSourcePriorities = DeterminePriorities(source);
			// Both priority sets are taken before any change, so they reflect the configurations
			// as they were when the import began.
			m_colTargetPriorities = DeterminePriorities(target);

			// If we are not required to preserve the rule order, we sort all rules in the
			// target configuration according to the priorities of the source. This makes the
			// downstream process a bit easier.
			
			if(!m_bPreserveExistingRuleOrder) {
				foreach(RuleCategory category in Enum.GetValues(typeof(RuleCategory))) {
					PriorityInfoCollection priorityList = m_colSourcePriorities[category];
					// Sorting first means later insertions see a target already ordered like the
					// source.
					target.GetRules(category).Sort(priorityList);
				}
			}
			
			// Items are applied in list order; an add and a remove of the same text in one list
			// both take effect, in that order.
			foreach(ImportItem curItem in importItems) {
				switch(curItem.Type) {
				case ImportItemType.OptionFalseAsText:
					target.Options.FalseAsText = curItem.Text;
					break;
				case ImportItemType.OptionTrueAsText:
					target.Options.TrueAsText = curItem.Text;
					break;
				case ImportItemType.OptionNullAsText:
					target.Options.NullAsText = curItem.Text;
					break;
				case ImportItemType.OptionInitialCommentCustomText:
					target.Options.InitialCommentCustomText = curItem.Text;
					break;
				case ImportItemType.Acronym:
					switch(curItem.Action) {
					case ImportItemAction.Add:
						// Acronyms use Include and Remove, unlike the other word lists which are
						// plain lists.
						target.Acronyms.Include(curItem.Text);
						break;
					case ImportItemAction.Remove:
						target.Acronyms.Remove(curItem.Text);
						break;
					}
					// Other actions for word items do nothing; item types not listed here, such as
					// abbreviations, are ignored.
					break;
				case ImportItemType.NoTheWord:
					switch(curItem.Action) {
					case ImportItemAction.Add:
						// Plain list add, so importing a word already present adds it a second
						// time.
						target.NoTheWords.Add(curItem.Text);
						break;
					case ImportItemAction.Remove:
						target.NoTheWords.Remove(curItem.Text);
						break;
					}
					break;
				case ImportItemType.OfTheAdjective:
					switch(curItem.Action) {
					case ImportItemAction.Add:
						target.OfTheWordAdjectives.Add(curItem.Text);
						break;
					case ImportItemAction.Remove:
						target.OfTheWordAdjectives.Remove(curItem.Text);
						break;
					}
					break;
				case ImportItemType.OfTheTrigger:
					switch(curItem.Action) {
					case ImportItemAction.Add:
						target.OfTheWords.Add(curItem.Text);
						break;
					case ImportItemAction.Remove:
						target.OfTheWords.Remove(curItem.Text);
						break;
					}
					break;
				case ImportItemType.RuleOnlyInSource:
					AddRuleToTarget(target, curItem.Rule);
					break;
				case ImportItemType.ModifiedSourceRule:
					UpdateRuleInTarget(target, curItem.Rule);
					break;
				case ImportItemType.RuleOnlyInTarget:
					RemoveRuleFromTarget(target, curItem.Rule);
					break;
				}
			}
		}
	}
}
