/*
 * Links a rule class to an FxCop category and a set of FxCop rule ids, and optionally to a scope,
 * target and message id. Match tells whether a given category and any of a given list of ids
 * correspond to this mapping, with both compared without regard to case.
 */
using System;

using TalreLio.Core;

namespace TalreLio.CodeItRight.Sdk.Core.Rules {
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class FxCopMappingAttribute : Attribute {
    string _category;
    string[] _ruleIds;

    public FxCopMappingAttribute(string category, params string[] ruleIds) {
      this._category = category;
      this._ruleIds = ruleIds;
    }

    /// <summary>
    /// Positional array: [0] category, [1] scope, [2] target, [3] message id; an array with fewer
    /// than four entries throws IndexOutOfRangeException.
    /// </summary>
    public FxCopMappingAttribute(string[] parameters, params string[] ruleIds)
      : this(parameters[0], ruleIds) {
      this._scope = parameters[1];
      this._target = parameters[2];
      this._messageId = parameters[3];
    }

    public string Category {
      get { return this._category; }
    }

    /// <summary>
    /// Returns the stored array itself, so a change to its elements by a caller changes this
    /// attribute's ids.
    /// </summary>
    public string[] GetRuleIds() {
      return this._ruleIds;
    }

    string _scope;
    public string Scope {
      get { return this._scope; }
    }

    string _target;
    public string Target {
      get { return this._target; }
    }

    string _messageId;
    public string MessageId {
      get { return this._messageId; }
    }

    /// <summary>
    /// True when the category equals this one ignoring case and any given id equals any own id
    /// ignoring case. Example: own "Microsoft.Design" with "CA1000", called with "microsoft.design"
    /// and {"CA2000", "ca1000"}, returns true on the second id. A null argument or a null own
    /// category returns false, as does an empty id list.
    /// </summary>
    public bool Match(string category, string[] ruleIds) {
      if (category != null) {
        if (ruleIds != null) {
          if (this._category != null) {
            string ruleId, ownRuleId;
            int length = ruleIds.Length;
            for (int i = 0; i < length; i++) {
              ruleId = ruleIds[i];
              // Comparing lengths first skips the full string comparison when the lengths differ;
              // the category test is repeated for each given id.
              if (category.Length == this._category.Length) {
                if (string.Compare(category, this._category, StringComparison.OrdinalIgnoreCase) == 0) {
                  int _length = this._ruleIds.Length;
                  for (int j = 0; j < _length; j++) {
                    ownRuleId = this._ruleIds[j];
                    // Null entries in the own id list are skipped rather than compared.
                    if (ownRuleId != null) {
                      if (ownRuleId.Length == ruleId.Length) {
                        if (string.Compare(ownRuleId, ruleId, System.StringComparison.OrdinalIgnoreCase) == 0) {
                          return true;
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      return false;
    }
  }
}
