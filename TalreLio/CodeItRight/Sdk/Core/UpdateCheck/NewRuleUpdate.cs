/*
 * Describes an available rule update read from the attributes of one XML node. The url and cache
 * attributes become empty strings when absent, and so do description, date and updateDetails. The
 * size attribute is converted to a long, and the date is kept as the raw string rather than
 * parsed.
 */
using System;
using System.Xml;

namespace TalreLio.CodeItRight.Sdk.Core.UpdateCheck {
  [Serializable]
  public sealed class NewRuleUpdate {
    string _updateUrl = string.Empty;
    string _cache = string.Empty;
    long _cacheSize = 0;
    string _description = string.Empty;
    string _date = string.Empty;
    string _updateDetails = string.Empty;

    public NewRuleUpdate(XmlNode updateNode) {
      this._updateUrl = (updateNode.Attributes["url"] != null) ? updateNode.Attributes["url"].Value : string.Empty;
      this._cache = (updateNode.Attributes["cache"] != null) ? updateNode.Attributes["cache"].Value : string.Empty;
      // Convert.ToInt64 throws FormatException on non-numeric text, which leaves the constructor.
      this._cacheSize = Convert.ToInt64(updateNode.Attributes["size"].Value);
      if (updateNode.Attributes["description"] != null) {
        this._description = (updateNode.Attributes["description"].Value != null) ? updateNode.Attributes["description"].Value : string.Empty;
      }
      if (updateNode.Attributes["date"] != null) {
        this._date = (updateNode.Attributes["date"].Value != null) ? updateNode.Attributes["date"].Value : string.Empty;
      }
      // Read once into a local so the attribute lookup is not repeated for the null test and the
      // value.
      XmlAttribute ud = updateNode.Attributes["updateDetails"];
      if (ud != null) {
        this._updateDetails = (ud.Value != null) ? ud.Value : string.Empty;
      }
    }

    public string UpdateUrl {
      get { return this._updateUrl; }
    }

    public string Cache {
      get { return this._cache; }
    }

    public long CacheSize {
      get { return this._cacheSize; }
    }

    public string Description {
      get { return this._description; }
    }

    public string Date {
      get { return this._date; }
    }

    public string UpdateDetails {
      get { return this._updateDetails; }
    }
  }
}
