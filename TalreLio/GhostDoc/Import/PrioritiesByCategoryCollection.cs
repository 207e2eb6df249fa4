/*
 * Maps each rule category to the priority collection for its rules, held in a Hashtable keyed by
 * category. GetPriorityInfo resolves a rule in two steps: first its category's collection, then
 * that collection's entry for the rule. Enumeration and CopyTo yield only the collections, never
 * the categories.
 */
using TalreLio.LorvoLor;
using System.Collections;

namespace TalreLio.GhostDoc.Import
{
  public class PrioritiesByCategoryCollection : ICollection
  {
    private Hashtable m_hstPriorityInfoCollections = new Hashtable();

    public void Add(RuleCategory ruleCategory, PriorityInfoCollection priorityInfos)
    {
      // Hashtable.Add throws if the category already has a collection; use the indexer setter to
      // replace one.
      m_hstPriorityInfoCollections.Add(ruleCategory, priorityInfos);
    }

    public PriorityInfoCollection this[RuleCategory ruleCategory]
    {
      get
      {
        // A category with no collection yields null, as Hashtable returns null for missing keys.
        return (PriorityInfoCollection)m_hstPriorityInfoCollections[ruleCategory];
      }
      set
      {
        m_hstPriorityInfoCollections[ruleCategory] = value;
      }
    }

    public PriorityInfo GetPriorityInfo(Rule rule)
    {
      return this[rule.Category][rule];
    }

    #region Members of ICollection

    public bool IsSynchronized
    {
      get
      {
        return m_hstPriorityInfoCollections.IsSynchronized;
      }
    }

    public int Count
    {
      get
      {
        return m_hstPriorityInfoCollections.Count;
      }
    }

    public void CopyTo(System.Array array, int index)
    {
      int iLastIndex = index;
      foreach (PriorityInfoCollection priorityInfos in m_hstPriorityInfoCollections.Values)
      {
        // Order follows the Hashtable's values, which need not match insertion order.
        array.SetValue(priorityInfos, iLastIndex++);
      }
    }

    public object SyncRoot
    {
      get
      {
        return m_hstPriorityInfoCollections.SyncRoot;
      }
    }

    #endregion

    #region Members of IEnumerable

    public IEnumerator GetEnumerator()
    {
      return m_hstPriorityInfoCollections.Values.GetEnumerator();
    }

    #endregion
  }
}
