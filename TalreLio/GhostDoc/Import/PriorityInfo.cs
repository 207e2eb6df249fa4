using TalreLio.LorvoLor;
using System;
using System.Collections.Specialized;

namespace TalreLio.GhostDoc.Import
{
  /// <summary>
  /// Records which rules in the same category come before and after one rule, keyed by rule ID.
  /// </summary>
  public class PriorityInfo
  {
    private HybridDictionary m_dicIDsWithHigherPriority = new HybridDictionary();
    private HybridDictionary m_dicIDsWithLowerPriority = new HybridDictionary();
    private readonly Guid m_gidID;

    /// <summary>Creates a <see cref="PriorityInfo"/> without knowing the other rules.</summary>
    /// <param name="rule">The rule for which the information is created.</param>
    /// <remarks>Use the other constructor <see cref="PriorityInfo(Rule,RuleCollection)"/> if you know the other
    /// rules.</remarks>
    public PriorityInfo(Rule rule)
    {
      m_gidID = rule.ID;
    }

    /// <summary>Creates a <see cref="PriorityInfo"/> by filling the lists of <see cref="Rule"/>s with higher and
    /// lower priority.</summary>
    /// <param name="rule">The rule for which the priority information is created.</param>
    /// <param name="ruleCollection">The collection of all rules in the same category as <paramref name="rule"/>.</param>
    public PriorityInfo(Rule rule, RuleCollection ruleCollection)
    {
      m_gidID = rule.ID;
      // Rules listed before this rule in the collection count as higher priority, and those after
      // it as lower. Example: for B in A,B,C, A is higher and C is lower.
      bool hasHigherPriority = true;
      foreach (Rule otherRule in ruleCollection)
      {
        // Reference equality is used, so a different instance with the same ID is filed as higher
        // or lower instead of being skipped.
        if (otherRule == rule)
        {
          hasHigherPriority = false;
        }
        else if (hasHigherPriority)
        {
          AddRuleWithHigherPriority(otherRule);
        }
        else
        {
          AddRuleWithLowerPriority(otherRule);
        }
      }
    }

    public void AddRuleWithHigherPriority(Rule rule)
    {
      // Adding the same rule ID twice throws.
      m_dicIDsWithHigherPriority.Add(rule.ID, rule);
    }

    public void AddRuleWithLowerPriority(Rule rule)
    {
      m_dicIDsWithLowerPriority.Add(rule.ID, rule);
    }

    public RulePriority CompareTo(Rule rule)
    {
      // If the other rule outranks this one, this rule has the lower priority.
      if (m_dicIDsWithHigherPriority.Contains(rule.ID))
      {
        return RulePriority.LowerPriority;
      }
      if (m_dicIDsWithLowerPriority.Contains(rule.ID))
      {
        return RulePriority.HigherPriority;
      }
      return RulePriority.Unknown;
    }
  }
}
