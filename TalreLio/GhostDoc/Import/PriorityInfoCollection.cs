/*
 * Holds a PriorityInfo for each rule, keyed by rule ID, and also acts as an IComparer that orders
 * rules by those priorities. Built from a rule collection, each rule's info comes from its
 * position there, so earlier rules rank higher. Compare looks up the first rule's info and asks
 * how the second ranks against it.
 */
using TalreLio.LorvoLor;
using System;
using System.Collections;

namespace TalreLio.GhostDoc.Import
{
  public class PriorityInfoCollection : ICollection, IComparer
  {
    private Hashtable m_hstPriorityInfos = new Hashtable();

    public PriorityInfoCollection()
    {}

    public PriorityInfoCollection(RuleCollection rules)
    {
      foreach (Rule rule in rules)
      {
        // Each rule scans the whole collection, so building takes time quadratic in the rule
        // count.
        Add(rule, new PriorityInfo(rule, rules));
      }
    }

    public void Add(Rule rule, PriorityInfo priorityInfo)
    {
      // A second info for the same rule ID throws, as Hashtable.Add rejects duplicate keys.
      m_hstPriorityInfos.Add(rule.ID, priorityInfo);
    }

    public PriorityInfo this[Rule rule]
    {
      get
      {
        return (PriorityInfo)m_hstPriorityInfos[rule.ID];
      }
      set
      {
        m_hstPriorityInfos[rule.ID] = value;
      }
    }

    #region Members of ICollection

    public bool IsSynchronized
    {
      get
      {
        return m_hstPriorityInfos.IsSynchronized;
      }
    }

    public int Count
    {
      get
      {
        return m_hstPriorityInfos.Count;
      }
    }

    public void CopyTo(System.Array array, int index)
    {
      int iLastIndex = index;
      foreach (PriorityInfo priorityInfo in m_hstPriorityInfos.Values)
      {
        array.SetValue(priorityInfo, iLastIndex++);
      }
    }

    public object SyncRoot
    {
      get
      {
        return m_hstPriorityInfos.SyncRoot;
      }
    }

    #endregion

    #region Members of IEnumerable

    public IEnumerator GetEnumerator()
    {
      return m_hstPriorityInfos.Values.GetEnumerator();
    }

    #endregion

    #region Members of IComparer

    public int Compare(object x, object y)
    {
      Rule ruleX = x as Rule;
      if (null == ruleX)
      {
        throw new ArgumentException("Invalid parameter", "x");
      }

      Rule ruleY = y as Rule;
      if (null == ruleY)
      {
        throw new ArgumentException("Invalid parameter", "y");
      }

      PriorityInfo priorityInfoX = this[ruleX];
      if (null == priorityInfoX)
      {
        // A rule with no stored info compares equal to every other rule.
        return 0;
      }

      switch (priorityInfoX.CompareTo(ruleY))
      {
        // Example: rules A then B; Compare(A, B) finds B among A's lower-priority IDs, gets
        // HigherPriority and returns -1, so A sorts first.
        case RulePriority.HigherPriority:
          return -1;
        case RulePriority.LowerPriority:
          return 1;
        default:
          return 0;
      }
    }

    #endregion
  }

}
