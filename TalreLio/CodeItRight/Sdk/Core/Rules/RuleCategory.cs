/*
 * Builds the list of category names to show: seven built-in names plus each distinct category
 * taken from the given rules, sorted without regard to case, with "Other" always appended last.
 * Spelling is not seeded, so it appears only if some rule uses it. Example: rules in "Naming" and
 * "Custom" give Custom, Design, ExceptionHandling, General, Naming, Performance, Security, Usage,
 * Other, nine entries in all.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TalreLio.CodeItRight.Sdk.Core.Collections;

namespace TalreLio.CodeItRight.Sdk.Core.Rules {
  public sealed class RuleCategory {
    public const string General = "General";
    public const string Design = "Design";
    public const string ExceptionHandling = "ExceptionHandling";
    public const string Naming = "Naming";
    public const string Performance = "Performance";
    public const string Security = "Security";
    public const string Spelling = "Spelling";
    public const string Usage = "Usage";

    public const string Other = "Other";	
	
    RuleCategory() { }

    public static string[] GetCategories(RulesCollection rules) {
      // The list's comparer also governs Contains, so a rule category "naming" matches Naming and
      // is not added a second time.
      SortedList ht = new SortedList(new Sorter());
      ht.Add(General, General);
      ht.Add(Design, Design);
      ht.Add(ExceptionHandling, ExceptionHandling);
      ht.Add(Naming, Naming);
      ht.Add(Performance, Performance);
      ht.Add(Security, Security);
      ht.Add(Usage, Usage);
      // A null collection yields only the seeded names plus Other.
      if (rules != null) {
        int length = rules.Count;
        IRule rule;
        string category;
        for (int i = 0; i < length; i++) {
          rule = rules[i];
          if (rule != null) {
            category = rule.Category;
            if (!ht.Contains(category)) {
              ht.Add(category, category);
            }
          }
        }
      }
      // One extra slot so Other goes after the sorted names instead of being sorted among them.
      string[] results = new string[ht.Count + 1];
      ht.Values.CopyTo(results, 0);
      results[results.Length - 1] = RuleCategory.Other;
      return results;
    }

    #region Sorter class
    [Serializable]
    sealed class Sorter : IComparer {
      System.Collections.CaseInsensitiveComparer ObjectCompare;

      public Sorter() {
        this.ObjectCompare = new System.Collections.CaseInsensitiveComparer();
      }

      /// <summary>
      /// Casts assume every key is a string; comparison is case-insensitive under the current
      /// culture.
      /// </summary>
      public int Compare(object x, object y) {
        string xstr = (string)x;
        string ystr = (string)y;
        return ObjectCompare.Compare(xstr, ystr);
      }
    }
    #endregion
  }
}
