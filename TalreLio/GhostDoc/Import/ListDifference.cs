using TalreLio.LorvoLor;
using System;
using System.Collections;

namespace TalreLio.GhostDoc.Import
{
  /// <summary>
  /// Base for comparing a source list against a target list by key; subclasses decide the key, and
  /// each comparison rebuilds its lookup tables on every call.
  /// </summary>
  public abstract class ListDifference
  {
    /// <summary>
    /// Keys must be non-null and unique within each list, because Hashtable.Add throws on a null or
    /// duplicate key.
    /// </summary>
    protected abstract object DoGetKey(object item);

    private ArrayList m_lstSourceItems = new ArrayList();
    private ArrayList m_lstTargetItems = new ArrayList();

    public ArrayList SourceItems
    {
      get
      {
        return m_lstSourceItems;
      }
    }

    public ArrayList TargetItems
    {
      get
      {
        return m_lstTargetItems;
      }
    }

    /// <summary>Returns the items that are only present in the <see cref="SourceItems"/>.</summary>
    /// <returns>Returns the items that are only present in the <see cref="SourceItems"/>.</returns>
    public ArrayList GetItemsOnlyInSource()
    {
      ArrayList lstItems = new ArrayList();
      Hashtable hstTargetIds = new Hashtable();
      foreach (Object objTargetItem in m_lstTargetItems)
      {
        // A duplicate key in the target list makes Add throw here, so the whole comparison fails
        // rather than skipping the item.
        hstTargetIds.Add(DoGetKey(objTargetItem), objTargetItem);
      }
      // Results keep source-list order, so callers can rely on a stable ordering.
      foreach (Object objSourceItem in m_lstSourceItems)
      {
        object objKey = DoGetKey(objSourceItem);
        if (!hstTargetIds.Contains(objKey))
        {
          lstItems.Add(objSourceItem);
        }
      }
      return lstItems;
    }

    /// <summary>Returns the items that are only present in the <see cref="TargetItems"/>.</summary>
    /// <returns>Returns the items that are only present in the <see cref="TargetItems"/>.</returns>
    public ArrayList GetItemsOnlyInTarget()
    {
      ArrayList lstItems = new ArrayList();
      Hashtable hstSourceIds = new Hashtable();
      foreach (Object objSourceItem in m_lstSourceItems)
      {
        hstSourceIds.Add(DoGetKey(objSourceItem), objSourceItem);
      }
      foreach (Object objTargetItem in m_lstTargetItems)
      {
        object objKey = DoGetKey(objTargetItem);
        if (!hstSourceIds.Contains(objKey))
        {
          lstItems.Add(objTargetItem);
        }
      }
      return lstItems;
    }

    /// <summary>Returns the items present in both the <see cref="SourceItems"/> and <see cref="TargetItems"/>.</summary>
    /// <returns>Returns the items present in both the <see cref="SourceItems"/> and <see cref="TargetItems"/>.</returns>
    public ArrayList GetCommonItems()
    {
      ArrayList lstItems = new ArrayList();
      Hashtable hstTargetIds = new Hashtable();
      foreach (Object objTargetItem in m_lstTargetItems)
      {
        hstTargetIds.Add(DoGetKey(objTargetItem), objTargetItem);
      }
      foreach (Object objSourceItem in m_lstSourceItems)
      {
        object objKey = DoGetKey(objSourceItem);
        if (hstTargetIds.Contains(objKey))
        {
          lstItems.Add(objSourceItem);
        }
      }
      return lstItems;
    }

    /// <summary>Returns those items from <see cref="SourceItems"/>, which are different from the items with
    /// the same key in the <see cref="TargetItems"/> list.</summary>
    /// <returns>Returns those items from <see cref="SourceItems"/>, which are different from the items with
    /// the same key in the <see cref="TargetItems"/> list.</returns>
    public ArrayList GetChangedTargetItems()
    {
      ArrayList lstItems = new ArrayList();
      Hashtable hstTargetIds = new Hashtable();
      foreach (Object objTargetItem in m_lstTargetItems)
      {
        hstTargetIds.Add(DoGetKey(objTargetItem), objTargetItem);
      }
      foreach (Object objSourceItem in m_lstSourceItems)
      {
        // Hashtable returns null for a missing key, so source items absent from the target are
        // skipped by the null check below.
        Object objTargetItem = (hstTargetIds[DoGetKey(objSourceItem)]);
        // Equals compares whole items, not keys, so the result depends on how the item type
        // overrides Equals.
        if ((null != objTargetItem) && (false == objTargetItem.Equals(objSourceItem)))
        {
          lstItems.Add(objSourceItem);
        }
      }
      return lstItems;
    }

    /// <summary>Returns whether the order of the common items is the same in both <see cref="SourceItems"/> and
    /// <see cref="TargetItems"/>.</summary>
    /// <returns><c>true</c> if the order of the common items is the same in both <see cref="SourceItems"/> and
    /// <see cref="TargetItems"/>. Otherwise, <c>false</c>.</returns>
    public bool IsOrderEqual()
    {
      int iSources = m_lstSourceItems.Count;
      int iTargets = m_lstTargetItems.Count;

      // create a hashtable with the items of the source list to check whether an item is present in it
      Hashtable hstSources = new Hashtable();
      foreach (Object obj in m_lstSourceItems)
      {
        hstSources.Add(DoGetKey(obj), obj);
      }
      // create a hashtable with the items of the target list to check whether an item is present in it
      Hashtable hstTargets = new Hashtable();
      foreach (Object obj in m_lstTargetItems)
      {
        hstTargets.Add(DoGetKey(obj), obj);
      }

      int iSource = 0;
      int iTarget = 0;
      // Walks both lists at once, skipping items that exist on one side only; a mismatch of two
      // shared keys means a different order. Example: source A,X,B and target A,B,Y give true;
      // source A,B and target B,A give false.
      while ((iSource < iSources) && (iTarget < iTargets))
      {
        // Equals is used rather than ==, so boxed keys such as Guid IDs compare by value.
        if (DoGetKey(m_lstSourceItems[iSource]).Equals(DoGetKey(m_lstTargetItems[iTarget])))
        {
          iSource++;
          iTarget++;
        }
        else if (!hstTargets.Contains(DoGetKey(m_lstSourceItems[iSource])))
        {
          iSource++;
        }
        else if (!hstSources.Contains(DoGetKey(m_lstTargetItems[iTarget])))
        {
          iTarget++;
        }
        else
        {
          return false;
        }
      }
      // Reaching the end of either list means no conflicting pair was found; two empty lists also
      // give true.
      return true;
    }
  }
}
