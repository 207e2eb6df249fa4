using TalreLio.LorvoLor;
using System;
using System.Collections;

namespace TalreLio.GhostDoc.Import
{
  /// <summary>
  /// Compares rule lists by rule ID and adds timestamp-based checks for import.
  /// </summary>
  public class RuleListDifference : ListDifference
  {
    protected override object DoGetKey(object item)
    {
      return ((Rule)item).ID;
    }

    /// <summary>Returns the rules that are present in the source rules but newer than the rules with the
    /// same ID in the target rule list.</summary>
    /// <returns>The rules that are present in the source rules but newer than the rules with the
    /// same ID in the target rule list.</returns>
    public ArrayList GetNewerSourceItems()
    {
      ArrayList lstItems = new ArrayList();
      
      // collect IDs to improve the search performance
      Hashtable hstSourceIds = new Hashtable();
      foreach (Object obj in SourceItems)
      {
        hstSourceIds.Add(DoGetKey(obj), obj);
      }
      Hashtable hstTargetIds = new Hashtable();
      foreach (Object obj in TargetItems)
      {
        hstTargetIds.Add(DoGetKey(obj), obj);
      }

      foreach (Object sourceObj in SourceItems)
      {
        object objKey = DoGetKey(sourceObj);
        Rule targetRule = (Rule)hstTargetIds[objKey];
        if (null != targetRule)
        {
          // This is the same object as sourceObj, because the key came from it and source keys are
          // unique.
          Rule sourceRule = (Rule)hstSourceIds[objKey];
          // A newer timestamp alone is not enough; the settings must also differ for the rule to
          // count as newer.
          if ((sourceRule.Timestamp > targetRule.Timestamp) &&
            (false == sourceRule.Settings.Equals(targetRule.Settings)))
          {
            lstItems.Add(sourceRule);
          }
        }
      }

      return lstItems;
    }

    /// <summary>Returns the rules that are present in the source rules but older than the rules with the
    /// same ID in the target rule list an modified.</summary>
    /// <returns>The rules that are present in the source rules but older than the rules with the
    /// same ID in the target rule list an modified.</returns>
    public ArrayList GetOldButModifiedSourceItems()
    {
      ArrayList lstItems = new ArrayList();

      // collect IDs to improve the search performance
      Hashtable hstSourceIds = new Hashtable();
      foreach (Object obj in SourceItems)
      {
        hstSourceIds.Add(DoGetKey(obj), obj);
      }
      Hashtable hstTargetIds = new Hashtable();
      foreach (Object obj in TargetItems)
      {
        hstTargetIds.Add(DoGetKey(obj), obj);
      }

      foreach (Object sourceObj in SourceItems)
      {
        object objKey = DoGetKey(sourceObj);
        Rule targetRule = (Rule)hstTargetIds[objKey];
        if (null != targetRule)
        {
          Rule sourceRule = (Rule)hstSourceIds[objKey];
          // An equal timestamp belongs to neither the newer nor the older set.
          if (sourceRule.Timestamp < targetRule.Timestamp)
          {
            // One modified setting is enough to report the rule, and break keeps it from being
            // added twice.
            foreach (Setting setting in sourceRule.Settings.Values)
            {
              if (setting.IsModified)
              {
                lstItems.Add(sourceRule);
                break;
              }
            }
          }
        }
      }

      return lstItems;
    }
  }
}
